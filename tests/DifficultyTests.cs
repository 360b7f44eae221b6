/*
 * Builds throwaway objects tagged with GameDifficulty flags or a GameMode, loads a scene holding
 * them under two difficulties, and checks which of them remain; then checks that
 * DifficultyValuesInt and DifficultyValuesFloat look up App's current difficulty. Each test starts
 * from a reset frame loop with a save folder of its own, set up in the constructor before anything
 * boots.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Objects made for another difficulty or game mode remove themselves when their scene loads, and
// DifficultyValues give the value of the chosen difficulty.
public class DifficultyTests
{
	public DifficultyTests()
	{
		FrameLoop.Reset();
		// A new GUID per test keeps one test's saves out of another's folder; the "N" format gives
		// 32 hex digits without hyphens.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "difficulty-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>
	/// Each flag marks a difficulty the object belongs to, so "EasyOnly" is true, false, false and
	/// "NormalHard" is false, true, true.
	/// </summary>
	static GameObject Variant(string name, bool bEasy, bool bNormal, bool bHard)
	{
		GameObject go = new GameObject(name);
		GameDifficulty cDifficulty = go.AddComponent<GameDifficulty>();
		cDifficulty.m_bEasy = bEasy;
		cDifficulty.m_bNormal = bNormal;
		cDifficulty.m_bHard = bHard;
		return go;
	}

	static void ModeVariant(string name, GameMode.Mode eMode)
	{
		new GameObject(name).AddComponent<GameMode>().m_gameMode = eMode;
	}

	[Fact]
	public void ObjectsOfOtherDifficultiesAndModesRemoveThemselvesOnLoad()
	{
		// The builder runs on every LoadLevel of "Variants", so each load makes the four objects
		// again, and the checks see only what removed itself on that load.
		FrameLoop.RegisterScene("Variants", () =>
		{
			Variant("EasyOnly", true, false, false);
			Variant("NormalHard", false, true, true);
			ModeVariant("Classic", GameMode.Mode.ClassicOnly);
			ModeVariant("NnT", GameMode.Mode.NnTOnly);
		});
		// Booting to the front end first makes App exist, and it holds the difficulty the loaded
		// objects read.
		Scenes.BuildBoot();
		Assert.True(Scenes.RunUntil(Scenes.FrontEndShows, 600));
		App.getInstance().m_eDifficultyLevel = App.DifficultyLevel.Hard;
		Application.LoadLevel("Variants");
		// Each load is followed by two frame steps before anything is asserted.
		FrameLoop.Step();
		FrameLoop.Step();
		Assert.Null(GameObject.Find("EasyOnly"));
		Assert.NotNull(GameObject.Find("NormalHard"));
		// Hard plays the classic mode.
		Assert.NotNull(GameObject.Find("Classic"));
		Assert.Null(GameObject.Find("NnT"));

		// Easy reverses every result: EasyOnly stays, NormalHard goes, and the NnT-only object
		// stays while the classic one goes.
		App.getInstance().m_eDifficultyLevel = App.DifficultyLevel.Easy;
		Application.LoadLevel("Variants");
		FrameLoop.Step();
		FrameLoop.Step();
		Assert.NotNull(GameObject.Find("EasyOnly"));
		Assert.Null(GameObject.Find("NormalHard"));
		Assert.Null(GameObject.Find("Classic"));
		Assert.NotNull(GameObject.Find("NnT"));
	}

	[Fact]
	public void DifficultyValuesFollowTheChosenDifficultyAndAMissingOneGivesNothing()
	{
		Scenes.BuildBoot();
		// There is no Normal entry, so Normal falls through to 0: Hard gives 50, Easy gives 10,
		// and Normal gives 0.
		DifficultyValuesInt cDamage = new DifficultyValuesInt(
			new DifficultyValuesInt.DifficultyDataInt(App.DifficultyLevel.Easy, 10),
			new DifficultyValuesInt.DifficultyDataInt(App.DifficultyLevel.Hard, 50));
		DifficultyValuesFloat cFuse = new DifficultyValuesFloat(
			new DifficultyValuesFloat.DifficultyDataFloat(App.DifficultyLevel.Normal, 2.5f));
		App.getInstance().m_eDifficultyLevel = App.DifficultyLevel.Hard;
		Assert.Equal(50, cDamage.GetDifficultyValue());
		App.getInstance().m_eDifficultyLevel = App.DifficultyLevel.Easy;
		Assert.Equal(10, cDamage.GetDifficultyValue());
		// The fuse has only a Normal entry, so Easy gives 0f here and Normal gives 2.5f.
		Assert.Equal(0f, cFuse.GetDifficultyValue());
		App.getInstance().m_eDifficultyLevel = App.DifficultyLevel.Normal;
		Assert.Equal(0, cDamage.GetDifficultyValue());
		Assert.Equal(2.5f, cFuse.GetDifficultyValue());
	}
}

