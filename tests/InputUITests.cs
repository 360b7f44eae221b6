/*
 * Checks two input behaviours through the frame loop. GamepadObject and TouchscreenObject show or
 * hide their objects from the joystick names Input reports, and holding Q runs the AbeChant
 * vibration at 0.25, zero during a player pause, then None at zero.
 */
using UnityEngine;
using Xunit;

// Gamepad and touchscreen objects follow the connected controller; Abe's chant rumbles the pad, except
// while the game is paused, until it ends.
public class InputUITests
{
	public InputUITests()
	{
		FrameLoop.Reset();
		// xUnit builds a new instance per test, so each test gets its own temp directory and never
		// sees another test's saved data.
		Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("jf").FullName;
		Scenes.BuildBoot();
	}

	[Fact]
	public void GamepadAndTouchscreenObjectsShowWithTheirController()
	{
		GameObject pad = new GameObject("pad");
		pad.AddComponent<GamepadObject>();
		GameObject touch = new GameObject("touch");
		touch.AddComponent<TouchscreenObject>();
		// A single empty name counts as no pad connected.
		Input.SetJoystickNames(new string[] { "" });
		FrameLoop.Step();
		Assert.False(pad.activeSelf);
		Assert.True(touch.activeSelf);

		// One named entry among empty ones is enough for the pad to count as connected.
		Input.SetJoystickNames(new string[] { "", "Wireless Controller" });
		FrameLoop.Step();
		Assert.True(pad.activeSelf);
		Assert.False(touch.activeSelf);

		Input.SetJoystickNames(new string[0]);
		FrameLoop.Step();
		Assert.False(pad.activeSelf);
		Assert.True(touch.activeSelf);
	}

	[Fact]
	public void AbesChantRumblesExceptWhileTheGameIsPausedAndStopsWithIt()
	{
		Assert.True(Scenes.StartNewGameFromMenu(() => true, 600));
		DeviceVibration rumble = App.DeviceVibration;
		Input.SetKey(KeyCode.Q, true);
		Assert.True(Scenes.RunUntil(() => rumble.m_eCurrentVibrationEvent == DeviceVibration.VibrationEvents.AbeChant, 30));
		Assert.Equal(0.25f, rumble.m_fCurrentStrength);

		App.getInstance().PauseGamePlay(App.PauseType.Player);
		FrameLoop.Step();
		Assert.Equal(0f, rumble.m_fCurrentStrength);
		// No frame is stepped here, so the strength must already be back when UnPauseGamePlay
		// returns.
		App.getInstance().UnPauseGamePlay();
		Assert.Equal(0.25f, rumble.m_fCurrentStrength);

		Input.SetKey(KeyCode.Q, false);
		Assert.True(Scenes.RunUntil(() => rumble.m_eCurrentVibrationEvent == DeviceVibration.VibrationEvents.None, 30));
		Assert.Equal(0f, rumble.m_fCurrentStrength);
	}
}
