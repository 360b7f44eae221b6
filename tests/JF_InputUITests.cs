using UnityEngine;
using Xunit;

// J44: gamepad and touchscreen objects follow the connected controller; rumble events run, end,
// stop and hold while the game is paused.
public class JF_InputUITests
{
	public JF_InputUITests()
	{
		FrameLoop.Reset();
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
		Input.SetJoystickNames(new string[] { "" });
		FrameLoop.Step();
		Assert.False(pad.activeSelf);
		Assert.True(touch.activeSelf);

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
	public void VibrationEventsRunEndStopAndHoldWhileTheGameIsPaused()
	{
		DeviceVibration rumble = App.DeviceVibration;
		rumble.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeChant);
		rumble.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerShot);
		Assert.Equal(DeviceVibration.VibrationEvents.PlayerShot, rumble.m_eCurrentVibrationEvent);
		Assert.Equal(0.6f, rumble.m_fCurrentStrength);

		// Paused, the shot keeps its time and nothing rumbles.
		App.getInstance().PauseGamePlay(App.PauseType.Player);
		for (int i = 0; i < 20; i++)
		{
			FrameLoop.Step();
		}
		Assert.Equal(DeviceVibration.VibrationEvents.PlayerShot, rumble.m_eCurrentVibrationEvent);
		Assert.Equal(0f, rumble.m_fCurrentStrength);
		App.getInstance().UnPauseGamePlay();
		Assert.Equal(0.6f, rumble.m_fCurrentStrength);

		// The shot ends after its 0.3 s; the chant goes on until it is stopped. Stopping one that
		// is not running changes nothing.
		for (int i = 0; i < 10; i++)
		{
			FrameLoop.Step();
		}
		Assert.Equal(DeviceVibration.VibrationEvents.AbeChant, rumble.m_eCurrentVibrationEvent);
		Assert.Equal(0.25f, rumble.m_fCurrentStrength);
		rumble.StopVibrationEvent(DeviceVibration.VibrationEvents.PlayerShot);
		Assert.Equal(DeviceVibration.VibrationEvents.AbeChant, rumble.m_eCurrentVibrationEvent);
		rumble.StopVibrationEvent(DeviceVibration.VibrationEvents.AbeChant);
		Assert.Equal(DeviceVibration.VibrationEvents.None, rumble.m_eCurrentVibrationEvent);
		Assert.Equal(0f, rumble.m_fCurrentStrength);
	}
}
