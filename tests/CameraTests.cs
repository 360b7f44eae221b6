using UnityEngine;
using Xunit;

// In the first level the dynamic camera follows Abe, then the Slig he possesses; camera
// volumes and hot spots reframe it; a scripted shake shakes it and settles.
public class CameraTests
{
	public CameraTests()
	{
		CreatureLevel.Level();
	}

	[Fact]
	public void TheCameraFollowsAbeThenThePossessedSlig()
	{
		Transform cam = App.camera.transform;
		Assert.Same(App.abe.transform, App.camera.Target);
		// Abe is put 6 m along the floor; the camera eases after him.
		App.abe.Teleport(new Vector3(6f, 0f, 0f), App.abe.transform.rotation);
		FrameLoop.Step();
		float abeX = App.abe.transform.position.x;
		Assert.True(cam.position.x < abeX - 1f, "camera at " + cam.position.x);
		CreatureLevel.Step(60);
		Assert.InRange(cam.position.x, abeX - 2.5f, abeX);

		// Abe's chant possesses the Slig: it becomes the player and the camera goes to it.
		Slig slig = CreatureLevel.Slig(abeX - 5f, -90f, Slig.InitialStates.Patrol);
		slig.gameObject.SetActive(true);
		CreatureLevel.Step(5);
		Input.SetKey(KeyCode.Q, true);
		Assert.True(Scenes.RunUntil(() => App.Player == slig, 60));
		Input.SetKey(KeyCode.Q, false);
		CreatureLevel.Step(90);
		Assert.Same(slig, App.Player);
		Assert.Same(slig.transform, App.camera.Target);
		Assert.InRange(cam.position.x, slig.transform.position.x - 2f, slig.transform.position.x + 2f);
	}

	[Fact]
	public void ShakesSettleAndVolumesAndHotSpotsReframeTheCamera()
	{
		Transform cam = App.camera.transform;
		CreatureLevel.Step(30);
		Quaternion still = cam.rotation;

		// Abe stands in a scripted trigger that shakes the camera (magnitude 2, 4 Hz, 1 s).
		GameObject trigger = new GameObject("ShakeTrigger");
		trigger.transform.position = App.abe.transform.position;
		trigger.AddComponent<BoxCollider>().isTrigger = true;
		ScriptedEvent shake = trigger.AddComponent<ScriptedEvent>();
		shake.ScriptedInputs[0].InputEvent = ScriptedEvent.ScriptedEventMethod.TriggerEnter;
		ScriptedEvent.ScriptedInput.ScriptedOutput output = shake.ScriptedInputs[0].ScriptedOutputs[0];
		output.OutputEvent = ScriptedEvent.ScriptedEventMethod.ShakeCamera;
		output.OutputTransform = cam;
		output.Bytes.AddRange(new byte[] { 32, 64, 16 });
		float most = 0f;
		for (int i = 0; i < 15; i++)
		{
			FrameLoop.Step();
			most = Mathf.Max(most, Quaternion.Angle(still, cam.rotation));
		}
		Assert.True(most > 0.5f, "shook " + most);
		CreatureLevel.Step(30);
		Assert.True(Quaternion.Angle(still, cam.rotation) < 0.01f);

		// A volume around Abe: 6 units away, pitched down 20 degrees.
		GameObject volume = new GameObject("CameraVolume");
		volume.transform.position = App.abe.transform.position;
		volume.transform.localScale = new Vector3(30f, 10f, 10f);
		CameraVolume cVolume = volume.AddComponent<CameraVolume>();
		cVolume.cameraDistance = 6f;
		cVolume.cameraPitch = 20f;
		CreatureLevel.Step(200);
		Assert.Equal(20f, cam.eulerAngles.x, 0);
		Assert.Equal(-6f * Mathf.Cos(20f * Mathf.Deg2Rad), cam.position.z, 1);

		// A hot spot above Abe pulls the framing half way up to it.
		float y = cam.position.y;
		GameObject spot = new GameObject("HotSpot");
		spot.transform.position = App.abe.transform.position + new Vector3(0f, 4f, 0f);
		spot.transform.localScale = new Vector3(5f, 5f, 5f);
		CameraHotSpot hotSpot = spot.AddComponent<CameraHotSpot>();
		hotSpot.InnerRadius = 5f;
		hotSpot.heat = 1f;
		CreatureLevel.Step(200);
		Assert.InRange(cam.position.y - y, 1.5f, 2.5f);
	}
}
