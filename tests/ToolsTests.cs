using UnityEngine;
using Xunit;

// The fly camera and keyboardInput, run by the frame loop.
public class ToolsTests
{
	public ToolsTests()
	{
		FrameLoop.Reset();
	}

	[Fact]
	public void FlyTurnsWithTheMouseAndMovesWithTheAxes()
	{
		Fly fly = new GameObject("fly").AddComponent<Fly>();
		Input.SetAxis("Mouse X", 2f);
		Input.SetAxis("Vertical", 1f);
		FrameLoop.Step();
		Input.SetAxis("Mouse X", 0f);
		FrameLoop.Step();
		// 2 mouse units at 10/2 degrees each turn it 10 degrees about y; it then moves forward along that heading.
		Assert.Equal(10f, fly.transform.eulerAngles.y, 3);
		Vector3 p = fly.transform.position;
		Assert.True(p.z > 0f && p.x > 0f, "moved " + p);
		Assert.Equal(2f * FrameLoop.DeltaTime * fly.speed, p.magnitude, 3);
	}

	[Fact]
	public void KeyboardInputSwitchesTheMainCameraRenderingPath()
	{
		GameObject cam = new GameObject("cam");
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		cam.AddComponent<keyboardInput>();
		Input.SetKey(KeyCode.Alpha2, true);
		FrameLoop.Step();
		Assert.Equal(RenderingPath.DeferredLighting, camera.renderingPath);
		Input.SetKey(KeyCode.Alpha2, false);
		Input.SetKey(KeyCode.Alpha1, true);
		FrameLoop.Step();
		Assert.Equal(RenderingPath.Forward, camera.renderingPath);
	}
}
