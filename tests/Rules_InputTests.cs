/*
 * Drives InputManager by setting the engine's key and axis state directly and stepping FrameLoop,
 * then reads its movement, jump, gamespeak and menu queries. The constructor resets the frame loop
 * and clears IgnorePlayerInput, which is static and which one test turns on. Press sets one key
 * and steps a single frame, so queries tied to the frame a button goes down see it at once. Keys
 * set with Input.SetKey alone are only picked up by queries that need a frame after the next step.
 */
using UnityEngine;
using Xunit;

// What InputManager makes of the engine's keys, buttons and axes for Abe and the menus.
public class Rules_InputTests
{
	public Rules_InputTests()
	{
		FrameLoop.Reset();
		// IgnorePlayerInput is static, so it is cleared here; left set, it would blank gameplay
		// input in later tests.
		InputManager.IgnorePlayerInput = false;
	}

	static void Press(KeyCode eKey, bool bDown)
	{
		Input.SetKey(eKey, bDown);
		FrameLoop.Step();
	}

	[Fact]
	public void KeysAxesAndPadMapToMovementJumpAndGamespeak()
	{
		// Right arrow is held without a step; the Shift press steps one frame with both keys down,
		// which reads as Run.
		Input.SetKey(KeyCode.RightArrow, true);
		Press(KeyCode.LeftShift, true);
		Assert.Equal(InputManager.HorizontalStickAction.Run, InputManager.CurrentHorizontalStickAction);
		Input.SetKey(KeyCode.LeftShift, false);
		Press(KeyCode.RightArrow, false);
		// No step follows SetAxis, so the stick action is read from the axis when asked: -0.5 is
		// Walk to the left, -0.95 Run, 0.1 Idle.
		Input.SetAxis("Horizontal", -0.5f);
		Assert.Equal(InputManager.HorizontalStickAction.Walk, InputManager.CurrentHorizontalStickAction);
		Assert.Equal(InputManager.Direction.Left, InputManager.GetDirection);
		Input.SetAxis("Horizontal", -0.95f);
		Assert.Equal(InputManager.HorizontalStickAction.Run, InputManager.CurrentHorizontalStickAction);
		Input.SetAxis("Horizontal", 0.1f);
		Assert.Equal(InputManager.HorizontalStickAction.Idle, InputManager.CurrentHorizontalStickAction);

		// Jump is the frame Cross (or Space) goes down, not the frames it stays down.
		Press(KeyCode.Joystick1Button1, true);
		Assert.True(InputManager.Jump());
		// One more frame with the button still down: Jump is false, but JumpPressedRecently still
		// reports the earlier press.
		FrameLoop.Step();
		Assert.False(InputManager.Jump());
		Assert.True(InputManager.JumpPressedRecently());
		Press(KeyCode.Joystick1Button1, false);

		// With L1 or L2 held the face buttons speak instead.
		Input.SetKey(KeyCode.Joystick1Button4, true);
		Press(KeyCode.Joystick1Button1, true);
		Assert.False(InputManager.Jump());
		Assert.Equal(Character.States.GamespeakWait, InputManager.AbeGamespeak());
		Assert.Equal(Character.States.GamespeakFreeze, InputManager.SligGamespeak());
		Input.SetKey(KeyCode.Joystick1Button4, false);
		// Swapping the held button and pressing another face button gives a different word, the
		// whistle.
		Input.SetKey(KeyCode.Joystick1Button6, true);
		Press(KeyCode.Joystick1Button3, true);
		Assert.Equal(Character.States.GamespeakWhistle1, InputManager.AbeGamespeak());
	}

	[Fact]
	public void IgnoringPlayerInputBlanksGameplayButNotTheMenus()
	{
		// With the flag set, the gameplay queries read as if nothing were held, while the menu
		// queries still see Return and both axes (Vertical at -1 is MenuDown).
		InputManager.IgnorePlayerInput = true;
		Input.SetKey(KeyCode.Space, true);
		Input.SetKey(KeyCode.Return, true);
		Input.SetAxis("Horizontal", 1f);
		Input.SetAxis("Vertical", -1f);
		FrameLoop.Step();
		Assert.False(InputManager.Jump());
		Assert.Equal(InputManager.HorizontalStickAction.Idle, InputManager.CurrentHorizontalStickAction);
		Assert.False(InputManager.AnalogDown());
		Assert.True(InputManager.MenuAccept());
		Assert.True(InputManager.MenuDown());
		Assert.True(InputManager.MenuRight());
		InputManager.IgnorePlayerInput = false;
		// Clearing the flag with no step between brings back the held Space and Vertical axis on
		// that same frame.
		Assert.True(InputManager.Jump());
		Assert.True(InputManager.AnalogDown());
	}
}
