using System.IO;
using UnityEngine;
using Xunit;

// A checkpoint writes the save slot's file and restarting from it puts the objects back as they were;
// quick save and quick load do the same with the quick save; a damaged file fails its check;
// a fog plane read from a stream older than version 1 keeps its return values.
public class SaveTests
{
	readonly string m_strPath;

	public SaveTests()
	{
		FrameLoop.Reset();
		m_strPath = TestLevel.NewDataPath();
	}

	[Fact]
	public void CheckpointAndQuickSaveBringTheLevelBack()
	{
		Abe abe = TestLevel.StartNewGame(() =>
		{
			TestLevel.Prop("Crate", 50, 4f);
			TestLevel.Output(TestLevel.Volume("Checkpoint", 2f, ScriptedEvent.ScriptedEventMask.Abe), ScriptedEvent.ScriptedEventMethod.CheckPoint);
		});
		string strSlot = Path.Combine(m_strPath, "SaveSlot1.NnT");
		Assert.False(File.Exists(strSlot));
		Assert.True(TestLevel.PlaceAbeUntil(2f, () => File.Exists(strSlot), 60));
		ScriptedObject crate = TestLevel.Find("Crate").GetComponent<ScriptedObject>();

		// F5 saves the quick save (and its file); F9 brings it back after changes.
		TestLevel.PlaceAbeUntil(-3f, () => true, 1);
		long nCheckpointOnly = new FileInfo(strSlot).Length;
		Scenes.Press(KeyCode.F5);
		Assert.True(Scenes.RunUntil(() => App.SaveLoadSystem.CanLoadQuickSave(), 10));
		Assert.True(new FileInfo(strSlot).Length > nCheckpointOnly);
		crate.Active = false;
		TestLevel.PlaceAbeUntil(5f, () => true, 1);
		Scenes.Press(KeyCode.F9);
		Assert.True(crate.gameObject.activeSelf);
		Assert.Equal(-3f, abe.transform.position.x, 1);

		// After changes, restarting the checkpoint (as the pause menu and a death do) puts them back.
		crate.Active = false;
		TestLevel.PlaceAbeUntil(6f, () => true, 1);
		App.getInstance().LoadCheckpoint();
		FrameLoop.Step();
		Assert.True(crate.gameObject.activeSelf);
		Assert.Equal(2f, abe.transform.position.x, 1);
	}

	[Fact]
	public void AFogPlaneLoadedFromAStreamBeforeVersion1KeepsItsReturnValues()
	{
		TestLevel.StartNewGame();
		FogPlane fog = new GameObject("fog").AddComponent<FogPlane>();
		fog.StoreState();
		IOStream.Open(IOStream.IOMethod.Write, 1024);
		IOStream.IOFileHeader(1, 0);
		fog.ObjectState.IO();
		byte[] abData = IOStream.GetIOStreamBuffer();
		IOStream.Close();
		fog.ObjectState = new FogPlane.FogPlaneObjectState();
		IOStream.Open(IOStream.IOMethod.Read, 0, abData);
		IOStream.IOFileHeader(1, 0);
		fog.ObjectState.IO();
		IOStream.Close();

		fog.m_fogDensityReturn = 3f;
		fog.RestoreState(true);
		Assert.Equal(3f, fog.m_fogDensityReturn);
	}

	[Fact]
	public void ASlotFileThatFailsItsCheckIsErased()
	{
		TestLevel.StartNewGame();
		App.getInstance().CheckPoint();
		string strSlot = Path.Combine(m_strPath, "SaveSlot1.NnT");
		Assert.True(Scenes.RunUntil(() => File.Exists(strSlot), 60));
		byte[] abFile = File.ReadAllBytes(strSlot);

		App.getInstance().LoadSaveFile(1);
		Assert.True(App.SaveLoadSystem.CanLoadCheckpoint());

		abFile[abFile.Length / 2] ^= 0xFF;
		File.WriteAllBytes(strSlot, abFile);
		App.getInstance().LoadSaveFile(1);
		Assert.False(App.SaveLoadSystem.CanLoadCheckpoint());
		Assert.False(File.Exists(strSlot));
	}
}
