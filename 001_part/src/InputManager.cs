using UnityEngine;

// The controls that gameplay and the menus poll. InputManager reads the engine's Input when it is
// asked and keeps no per-frame update: "pressed" means pressed this frame (Input.GetKeyDown),
// "held" means down now (Input.GetKey). The mapping (joystick buttons named as on the PlayStation
// pad, as the game's own comments name them):
//
//   action                 keyboard                  joystick
//   walk left/right        Left/Right arrow, A/D     axis "Horizontal" (right +), past 0.2
//   run                    + Left/Right Shift        axis "Horizontal" from 0.9, or + R1 (Joystick1Button5)
//   up/down, stand         Up/Down arrow, W/S        axis "Vertical" (up +), past 0.5 (pulley: 0.2)
//   sneak (held/pressed)   Left Alt                  L3 (Joystick1Button10)
//   jump                   Space                     Cross (Joystick1Button1)
//   crouch                 C                         Circle (Joystick1Button2)
//   interact               E                         Triangle (Joystick1Button3)
//   throw, shoot           F                         R2 (Joystick1Button7)
//   beat (Slig)            B                         Square (Joystick1Button0)
//   aim (held)             R                         axes "RightStickHorizontal"/"RightStickVertical"
//                                                    (right stick, down +), past 0.5
//   chant (held)           Q                         L1 + L2 (Joystick1Button4 + Joystick1Button6)
//   gamespeak              1..9                      L1 + Triangle/Square/Cross/Circle: words 1..4,
//                                                    L2 + Triangle/Square/Cross/Circle: words 5..8,
//                                                    L1 + R1: word 9
//   gamespeak page 2 held  Left Control              L2
//   menu accept            Return, Keypad Enter      Cross
//   menu back              Escape, Backspace         Circle
//   menu directions        arrows, WASD (pressed: arrows/WASD only)   left stick past 0.5
//   menu interact          E                         Triangle
//   leaderboard area, category left/right   Tab, Z, X   Square, L1, R1
//   pause                  P                         Options (Joystick1Button9)
//   quick save, quick load F5, F9                    Share (Joystick1Button8): tap saves, hold loads
//   debug level select     F1                        R3 (Joystick1Button11)
//   touch                  left mouse button (KeyCode.Mouse0) at Input.mousePosition
//
// Gamespeak words 1..9: Abe Hello, FollowMe, Wait, Angry, Whistle1, Whistle2, Laugh, Fart, AllOYa;
// a possessed Slig Hi, HereBoy, Freeze, GitIm, LookOut, BS, SmoBS, Laugh. While L1 or L2 is held
// the face buttons speak instead of jumping, crouching, interacting or beating.
// A gamepad is connected while Input.GetJoystickNames() names a joystick.
// Gameplay input reads as nothing while IgnorePlayerInput is set; menu input does not.
public static class InputManager
{
	public enum Direction
	{
		None,
		Left,
		Right
	}

	public enum HorizontalStickAction
	{
		Idle,
		Walk,
		Run
	}

	public enum HorizontalStickPosition
	{
		Left,
		Centre,
		Right
	}

	public struct HorizontalStickState
	{
		public HorizontalStickAction Action;
		public HorizontalStickPosition Position;
	}

	/// <summary>
	/// Saved with the game: whether player input was being ignored.
	/// </summary>
	public struct InputManagerState
	{
		public bool m_bSavedIgnorePlayerInput;

		public void StoreState()
		{
			m_bSavedIgnorePlayerInput = IgnorePlayerInput;
		}

		/// <summary>
		/// With bResetInput the player gets control whatever was saved.
		/// </summary>
		public void RestoreState(bool bResetInput)
		{
			IgnorePlayerInput = !bResetInput && m_bSavedIgnorePlayerInput;
			ResetHorizontalAxisStateChanged();
			ClearJumpPressedRecently();
			m_fCrouchPressedTime = NEVER;
		}

		public void IO()
		{
			IOStream.IO(ref m_bSavedIgnorePlayerInput);
		}
	}

	private const float STICK_DEAD_ZONE = 0.2f;
	private const float STICK_RUN = 0.9f;
	private const float STICK_PUSHED = 0.5f;
	private const float MIN_WALK_SPEED = 0.5f;
	private const float RECENT_PRESS_TIME = 0.5f;
	private const float NEVER = -1000f;
	private const float DOTS_PER_INCH = 160f;
	private const float MIN_TOUCH_LAYOUT_SCALE = 0.5f;
	private const float MAX_TOUCH_LAYOUT_SCALE = 1.5f;
	private const float TOUCH_BUTTON_SIZE = 0.5f;
	private const float SLIDE_DISTANCE = 0.3f;

	private const KeyCode PAD_SQUARE = KeyCode.Joystick1Button0;
	private const KeyCode PAD_CROSS = KeyCode.Joystick1Button1;
	private const KeyCode PAD_CIRCLE = KeyCode.Joystick1Button2;
	private const KeyCode PAD_TRIANGLE = KeyCode.Joystick1Button3;
	private const KeyCode PAD_L1 = KeyCode.Joystick1Button4;
	private const KeyCode PAD_R1 = KeyCode.Joystick1Button5;
	private const KeyCode PAD_L2 = KeyCode.Joystick1Button6;
	private const KeyCode PAD_R2 = KeyCode.Joystick1Button7;
	private const KeyCode PAD_SHARE = KeyCode.Joystick1Button8;
	private const KeyCode PAD_OPTIONS = KeyCode.Joystick1Button9;
	private const KeyCode PAD_L3 = KeyCode.Joystick1Button10;
	private const KeyCode PAD_R3 = KeyCode.Joystick1Button11;

	private static readonly KeyCode[] m_aeGamespeakKeys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9 };
	private static readonly KeyCode[] m_aeGamespeakPadKeys = { PAD_TRIANGLE, PAD_SQUARE, PAD_CROSS, PAD_CIRCLE };
	private static readonly Character.States[] m_aeAbeGamespeak =
	{
		Character.States.GamespeakHello, Character.States.GamespeakFollowMe, Character.States.GamespeakWait, Character.States.GamespeakAngry,
		Character.States.GamespeakWhistle1, Character.States.GamespeakWhistle2, Character.States.GamespeakLaugh, Character.States.GamespeakFart,
		Character.States.GamespeakAllOYa
	};
	private static readonly Character.States[] m_aeSligGamespeak =
	{
		Character.States.GamespeakHi, Character.States.GamespeakHereBoy, Character.States.GamespeakFreeze, Character.States.GamespeakGitIm,
		Character.States.GamespeakLookOut, Character.States.GamespeakBS, Character.States.GamespeakSmoBS, Character.States.GamespeakLaugh
	};
	private static readonly KeyCode[] m_aeAnyButtonKeys =
	{
		KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S,
		KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftAlt, KeyCode.LeftControl, KeyCode.Space, KeyCode.C, KeyCode.E, KeyCode.F,
		KeyCode.B, KeyCode.R, KeyCode.Q, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Escape, KeyCode.Backspace, KeyCode.P,
		PAD_SQUARE, PAD_CROSS, PAD_CIRCLE, PAD_TRIANGLE, PAD_L1, PAD_R1, PAD_L2, PAD_R2, PAD_SHARE, PAD_OPTIONS, PAD_L3, PAD_R3
	};

	public static KeyCode m_eMenuAcceptKeyCode = PAD_CROSS;
	public static KeyCode m_eMenuBackKeyCode = PAD_CIRCLE;

	public static bool IgnorePlayerInput = false;
	public static bool isChantingInFE = false;
	public static bool isJumpingSlide = false;
	public static Vector2 mScreenResolution = new Vector2(Screen.width, Screen.height);

	private static bool m_bGamepadConnected = false;
	private static HorizontalStickState m_sLastHorizontalStickState = new HorizontalStickState { Action = HorizontalStickAction.Idle, Position = HorizontalStickPosition.Centre };
	private static int m_nSampledFrame = -1;
	private static float m_fJumpPressedTime = NEVER;
	private static float m_fCrouchPressedTime = NEVER;
	private static Vector3 m_vecSlideStart;

	private static bool m_bHudEnabled = true;
	private static bool m_bMenuBackRequested = false;
	private static bool m_bMoviePopup = false;

	private static bool m_bEditingTouchLayout = false;
	private static float m_fTouchLayoutScale = 1f;
	private static Rect m_rectExitButton;
	private static Rect m_rectSkipMovieButton;
	private static Rect m_rectResumeMovieButton;

	static InputManager()
	{
		InitButtons();
	}

	#region Movement
	public static Direction GetDirection
	{
		get
		{
			switch (CurrentHorizontalStickPosition)
			{
			case HorizontalStickPosition.Left: return Direction.Left;
			case HorizontalStickPosition.Right: return Direction.Right;
			default: return Direction.None;
			}
		}
	}

	public static HorizontalStickState CurrentHorizontalStickState
	{
		get
		{
			HorizontalStickState sState;
			sState.Action = CurrentHorizontalStickAction;
			sState.Position = CurrentHorizontalStickPosition;
			return sState;
		}
	}

	public static HorizontalStickAction CurrentHorizontalStickAction
	{
		get
		{
			bool bFromKeys;
			float fAxis = Mathf.Abs(HorizontalAxis(out bFromKeys));
			if (fAxis < STICK_DEAD_ZONE)
			{
				return HorizontalStickAction.Idle;
			}
			if (RunModifier() || (!bFromKeys && fAxis >= STICK_RUN))
			{
				return HorizontalStickAction.Run;
			}
			return HorizontalStickAction.Walk;
		}
	}

	public static HorizontalStickPosition CurrentHorizontalStickPosition
	{
		get
		{
			bool bFromKeys;
			float fAxis = HorizontalAxis(out bFromKeys);
			if (fAxis <= -STICK_DEAD_ZONE)
			{
				return HorizontalStickPosition.Left;
			}
			if (fAxis >= STICK_DEAD_ZONE)
			{
				return HorizontalStickPosition.Right;
			}
			return HorizontalStickPosition.Centre;
		}
	}

	/// <summary>
	/// True when the stick's action or position differs from what the last call saw.
	/// </summary>
	public static bool HorizontalAxisStateChanged()
	{
		HorizontalStickState sState = CurrentHorizontalStickState;
		bool bChanged = sState.Action != m_sLastHorizontalStickState.Action || sState.Position != m_sLastHorizontalStickState.Position;
		m_sLastHorizontalStickState = sState;
		return bChanged;
	}

	/// <summary>
	/// Takes the stick as it is now as seen, so a direction already held is no change.
	/// </summary>
	public static void ResetHorizontalAxisStateChanged()
	{
		m_sLastHorizontalStickState = CurrentHorizontalStickState;
	}

	public static bool StickNeutral()
	{
		return CurrentHorizontalStickPosition == HorizontalStickPosition.Centre;
	}

	/// <summary>
	/// The walking speed the stick asks for, from MIN_WALK_SPEED up to 1; keys walk at 1.
	/// </summary>
	public static float WalkSpeed()
	{
		bool bFromKeys;
		float fAxis = Mathf.Abs(HorizontalAxis(out bFromKeys));
		if (bFromKeys)
		{
			return 1f;
		}
		return Mathf.Clamp(fAxis / STICK_RUN, MIN_WALK_SPEED, 1f);
	}

	public static bool Left()
	{
		return GetDirection == Direction.Left;
	}

	public static bool Right()
	{
		return GetDirection == Direction.Right;
	}

	public static bool AnalogUp()
	{
		return PlayerHeld(KeyCode.UpArrow, KeyCode.W) || PlayerAxis("Vertical") >= STICK_PUSHED;
	}

	public static bool AnalogDown()
	{
		return PlayerHeld(KeyCode.DownArrow, KeyCode.S) || PlayerAxis("Vertical") <= -STICK_PUSHED;
	}

	/// <summary>
	/// Down for riding a pulley lift, which answers to a lighter push of the stick.
	/// </summary>
	public static bool AnalogDownPulley()
	{
		return PlayerHeld(KeyCode.DownArrow, KeyCode.S) || PlayerAxis("Vertical") <= -STICK_DEAD_ZONE;
	}

	/// <summary>
	/// Up pressed on the keys, to stand from a crouch without a gamepad.
	/// </summary>
	public static bool Stand()
	{
		return PlayerPressed(KeyCode.UpArrow, KeyCode.W);
	}

	public static bool RunModifier()
	{
		return PlayerHeld(KeyCode.LeftShift, KeyCode.RightShift) || PlayerHeld(PAD_R1, PAD_R1);
	}

	public static bool Sneak()
	{
		return PlayerPressed(KeyCode.LeftAlt, PAD_L3);
	}

	public static bool SneakHold()
	{
		return PlayerHeld(KeyCode.LeftAlt, PAD_L3);
	}
	#endregion

	#region Actions
	public static bool Jump()
	{
		return PlayerActionPressed(KeyCode.Space, PAD_CROSS);
	}

	public static bool JumpPressed()
	{
		return Jump();
	}

	/// <summary>
	/// A jump pressed within the last RECENT_PRESS_TIME seconds, as seen by any gameplay input call.
	/// </summary>
	public static bool JumpPressedRecently()
	{
		SamplePresses();
		return IsRecent(m_fJumpPressedTime);
	}

	public static void ClearJumpPressedRecently()
	{
		m_fJumpPressedTime = NEVER;
	}

	public static bool Crouch()
	{
		return PlayerActionPressed(KeyCode.C, PAD_CIRCLE);
	}

	public static bool CrouchHeld()
	{
		return !IgnorePlayerInput && (Input.GetKey(KeyCode.C) || (!GamespeakModifierHeld() && Input.GetKey(PAD_CIRCLE)));
	}

	public static bool CrouchPressedRecently()
	{
		SamplePresses();
		return IsRecent(m_fCrouchPressedTime);
	}

	public static bool Interact()
	{
		return PlayerActionPressed(KeyCode.E, PAD_TRIANGLE);
	}

	public static bool InteractPressed()
	{
		return Interact();
	}

	public static bool Throw()
	{
		return PlayerPressed(KeyCode.F, PAD_R2);
	}

	public static bool Shoot()
	{
		return PlayerHeld(KeyCode.F, PAD_R2);
	}

	public static bool ShootPressed()
	{
		return Throw();
	}

	public static bool Beat()
	{
		return PlayerActionPressed(KeyCode.B, PAD_SQUARE);
	}

	public static bool Aiming()
	{
		if (IgnorePlayerInput)
		{
			return false;
		}
		Vector2 vecStick = new Vector2(RightStickHorizontalAxis(), RightStickVerticalAxis());
		return Input.GetKey(KeyCode.R) || vecStick.magnitude >= STICK_PUSHED;
	}

	public static float RightStickHorizontalAxis()
	{
		return Input.GetAxis("RightStickHorizontal");
	}

	public static float RightStickVerticalAxis()
	{
		return Input.GetAxis("RightStickVertical");
	}

	/// <summary>
	/// Held; also true while the front end's touch chant button is down.
	/// </summary>
	public static bool Chant()
	{
		if (isChantingInFE)
		{
			return true;
		}
		return !IgnorePlayerInput && (Input.GetKey(KeyCode.Q) || (Input.GetKey(PAD_L1) && Input.GetKey(PAD_L2)));
	}

	/// <summary>
	/// The word Abe is asked to say this frame, or null.
	/// </summary>
	public static Character.States? AbeGamespeak()
	{
		int nSlot = GamespeakSlot();
		if (nSlot < 0)
		{
			return null;
		}
		return m_aeAbeGamespeak[nSlot];
	}

	/// <summary>
	/// The word a possessed Slig is asked to say this frame, or null.
	/// </summary>
	public static Character.States? SligGamespeak()
	{
		int nSlot = GamespeakSlot();
		if (nSlot < 0 || nSlot >= m_aeSligGamespeak.Length)
		{
			return null;
		}
		return m_aeSligGamespeak[nSlot];
	}

	/// <summary>
	/// The second gamespeak page is held, whatever IgnorePlayerInput says.
	/// </summary>
	public static bool GameSpeakAltRaw()
	{
		return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(PAD_L2);
	}
	#endregion

	#region Menus
	public static bool MenuAccept()
	{
		return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(m_eMenuAcceptKeyCode);
	}

	/// <summary>
	/// Back pressed, or asked for by a touch exit button since the last call.
	/// </summary>
	public static bool MenuBack()
	{
		if (m_bMenuBackRequested)
		{
			m_bMenuBackRequested = false;
			return true;
		}
		return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(m_eMenuBackKeyCode);
	}

	public static void SetMenuBack()
	{
		m_bMenuBackRequested = true;
	}

	public static bool MenuUp()
	{
		return Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W) || Input.GetAxis("Vertical") >= STICK_PUSHED;
	}

	public static bool MenuDown()
	{
		return Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S) || Input.GetAxis("Vertical") <= -STICK_PUSHED;
	}

	public static bool MenuLeft()
	{
		return Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A) || Input.GetAxis("Horizontal") <= -STICK_PUSHED;
	}

	public static bool MenuRight()
	{
		return Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D) || Input.GetAxis("Horizontal") >= STICK_PUSHED;
	}

	public static bool MenuNavigationInput()
	{
		return MenuUp() || MenuDown() || MenuLeft() || MenuRight();
	}

	public static bool NoMenuNavigationInput()
	{
		return !MenuNavigationInput();
	}

	public static bool MenuInteractButton()
	{
		return Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(PAD_TRIANGLE);
	}

	public static bool m_bUpPressed
	{
		get { return Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W); }
	}

	public static bool m_bDownPressed
	{
		get { return Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S); }
	}

	public static bool m_bLeftPressed
	{
		get { return Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A); }
	}

	public static bool m_bRightPressed
	{
		get { return Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D); }
	}

	public static bool LeaderBoardMenuAreaChange()
	{
		return Input.GetKeyDown(KeyCode.Tab) || Input.GetKeyDown(PAD_SQUARE);
	}

	public static bool LeaderBoardMenuCategoryLeft()
	{
		return Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(PAD_L1);
	}

	public static bool LeaderBoardMenuCategoryRight()
	{
		return Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(PAD_R1);
	}

	public static bool FrontEndDebugLevelSelectButton()
	{
		return Input.GetKeyDown(KeyCode.F1) || Input.GetKeyDown(PAD_R3);
	}

	/// <summary>
	/// Pause pressed while the HUD is up; with the HUD off (a directory panel is open) the press is
	/// blocked instead.
	/// </summary>
	public static bool PauseMenu()
	{
		return m_bHudEnabled && PausePressed();
	}

	public static bool IsPauseMenuBlocked()
	{
		return !m_bHudEnabled && PausePressed();
	}

	public static bool QuickSave()
	{
		return Input.GetKeyDown(KeyCode.F5);
	}

	public static bool QuickLoad()
	{
		return Input.GetKeyDown(KeyCode.F9);
	}

	/// <summary>
	/// Held: App saves on a short press and loads on a long one.
	/// </summary>
	public static bool QuickSaveLoad()
	{
		return Input.GetKey(PAD_SHARE);
	}

	public static void SetQuickSaveTextTimer()
	{
	}

	public static void SetQuickLoadTextTimer()
	{
	}

	/// <summary>
	/// Any key or button of the mapping held down.
	/// </summary>
	public static bool AnyButton()
	{
		for (int i = 0; i < m_aeAnyButtonKeys.Length; i++)
		{
			if (Input.GetKey(m_aeAnyButtonKeys[i]))
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Gamepad and touch screen
	/// <summary>
	/// A gamepad is connected while the engine names a joystick. When that changes, App shows the
	/// gamepad objects or the touch screen objects.
	/// </summary>
	public static bool IsGamepadConnected()
	{
		bool bConnected = false;
		string[] astrJoysticks = Input.GetJoystickNames();
		for (int i = 0; i < astrJoysticks.Length; i++)
		{
			if (!string.IsNullOrEmpty(astrJoysticks[i]))
			{
				bConnected = true;
			}
		}
		if (bConnected != m_bGamepadConnected)
		{
			m_bGamepadConnected = bConnected;
			App cApp = App.getInstance();
			if (cApp != null)
			{
				if (bConnected)
				{
					cApp.DisableAllTouchscreenObjects();
					cApp.EnableAllGamepadObjects();
				}
				else
				{
					cApp.DisableAllGamepadObjects();
					cApp.EnableAllTouchscreenObjects();
				}
			}
		}
		return bConnected;
	}

	/// <summary>
	/// The screen touched this frame.
	/// </summary>
	public static bool ScreenPressed()
	{
		return Input.GetKeyDown(KeyCode.Mouse0);
	}

	/// <summary>
	/// The screen touched this frame inside the box collider as cCamera sees it.
	/// </summary>
	public static bool BoxColliderPressed(Camera cCamera, BoxCollider cCollider, Transform cTransform)
	{
		if (!ScreenPressed() || cCamera == null || cCollider == null)
		{
			return false;
		}
		Vector2 vecMin = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 vecMax = new Vector2(float.MinValue, float.MinValue);
		Vector3 vecHalf = cCollider.size * 0.5f;
		for (int i = 0; i < 8; i++)
		{
			Vector3 vecCorner = cCollider.center + new Vector3((i & 1) == 0 ? -vecHalf.x : vecHalf.x, (i & 2) == 0 ? -vecHalf.y : vecHalf.y, (i & 4) == 0 ? -vecHalf.z : vecHalf.z);
			Vector3 vecScreen = cCamera.WorldToScreenPoint(cTransform.TransformPoint(vecCorner));
			vecMin = new Vector2(Mathf.Min(vecMin.x, vecScreen.x), Mathf.Min(vecMin.y, vecScreen.y));
			vecMax = new Vector2(Mathf.Max(vecMax.x, vecScreen.x), Mathf.Max(vecMax.y, vecScreen.y));
		}
		Vector3 vecTouch = Input.mousePosition;
		return vecTouch.x >= vecMin.x && vecTouch.x <= vecMax.x && vecTouch.y >= vecMin.y && vecTouch.y <= vecMax.y;
	}

	/// <summary>
	/// A touch dragged down by SLIDE_DISTANCE inches since it began or since the last slide.
	/// </summary>
	public static bool DidSlideDown
	{
		get { return Slide(-1f); }
	}

	public static bool DidSlideUp
	{
		get { return Slide(1f); }
	}

	public static float InchesToPixels(float fInches)
	{
		return fInches * DOTS_PER_INCH;
	}

	public static void SetResolution(float fWidth, float fHeight)
	{
		mScreenResolution = new Vector2(fWidth, fHeight);
	}

	/// <summary>
	/// Lays the touch buttons out for the screen resolution and the touch layout scale.
	/// </summary>
	public static void InitButtons()
	{
		float fSize = InchesToPixels(TOUCH_BUTTON_SIZE) * m_fTouchLayoutScale;
		m_rectExitButton = new Rect(mScreenResolution.x - fSize, 0f, fSize, fSize);
		m_rectResumeMovieButton = new Rect(mScreenResolution.x * 0.5f - fSize * 1.5f, mScreenResolution.y * 0.5f, fSize, fSize);
		m_rectSkipMovieButton = new Rect(mScreenResolution.x * 0.5f + fSize * 0.5f, mScreenResolution.y * 0.5f, fSize, fSize);
	}

	public static void SetDefaultTouchLayout()
	{
		m_fTouchLayoutScale = 1f;
		InitButtons();
	}

	public static void TouchLayoutIncScale(float fAmount)
	{
		m_fTouchLayoutScale = Mathf.Clamp(m_fTouchLayoutScale + fAmount, MIN_TOUCH_LAYOUT_SCALE, MAX_TOUCH_LAYOUT_SCALE);
		InitButtons();
	}

	public static void BeginEditingTouchLayout()
	{
		m_bEditingTouchLayout = true;
	}

	public static void EndEditingTouchLayout()
	{
		m_bEditingTouchLayout = false;
	}

	public static bool IsEditingTouchLayout()
	{
		return m_bEditingTouchLayout;
	}

	/// <summary>
	/// The touch layout, kept in the settings file.
	/// </summary>
	public static void IO()
	{
		IOStream.IO(ref m_fTouchLayoutScale);
	}

	public static void EnableHud()
	{
		m_bHudEnabled = true;
	}

	public static void DisableHud()
	{
		m_bHudEnabled = false;
	}

	/// <summary>
	/// Called every frame a panel with an exit button is open: a touch on the button asks for back.
	/// </summary>
	public static void EnableMenuBackButton()
	{
		if (TouchedIn(m_rectExitButton))
		{
			SetMenuBack();
		}
	}

	public static void DrawExitButton()
	{
		GUI.Box(m_rectExitButton, "X");
	}

	public static void TriggerMoviePopup()
	{
		m_bMoviePopup = true;
	}

	public static void CancelMoviePopup()
	{
		m_bMoviePopup = false;
	}

	public static void DrawMoviePopupTouch()
	{
		GUI.Box(m_rectResumeMovieButton, ">");
		GUI.Box(m_rectSkipMovieButton, ">>");
	}

	public static bool SkipMovieButtonPressed()
	{
		return m_bMoviePopup && (MenuBack() || TouchedIn(m_rectSkipMovieButton));
	}

	public static bool ResumeMovieButtonPressed()
	{
		return m_bMoviePopup && (MenuAccept() || TouchedIn(m_rectResumeMovieButton));
	}

	public static void TriggerTutorialPopup(RenderTexture[] acLines)
	{
	}
	#endregion

	#region Reading the engine
	/// <summary>
	/// The left stick, or -1/1 from the keys (bFromKeys), 0 while player input is ignored.
	/// </summary>
	private static float HorizontalAxis(out bool bFromKeys)
	{
		SamplePresses();
		bFromKeys = false;
		if (IgnorePlayerInput)
		{
			return 0f;
		}
		bool bLeft = Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A);
		bool bRight = Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D);
		if (bLeft != bRight)
		{
			bFromKeys = true;
			return bLeft ? -1f : 1f;
		}
		return Input.GetAxis("Horizontal");
	}

	private static float PlayerAxis(string strAxis)
	{
		SamplePresses();
		return IgnorePlayerInput ? 0f : Input.GetAxis(strAxis);
	}

	private static bool PlayerHeld(KeyCode eKey, KeyCode eOtherKey)
	{
		SamplePresses();
		return !IgnorePlayerInput && (Input.GetKey(eKey) || Input.GetKey(eOtherKey));
	}

	private static bool PlayerPressed(KeyCode eKey, KeyCode eOtherKey)
	{
		SamplePresses();
		return !IgnorePlayerInput && (Input.GetKeyDown(eKey) || Input.GetKeyDown(eOtherKey));
	}

	/// <summary>
	/// A face button acts only while no gamespeak page is held; the key always acts.
	/// </summary>
	private static bool PlayerActionPressed(KeyCode eKey, KeyCode ePadKey)
	{
		SamplePresses();
		return !IgnorePlayerInput && (Input.GetKeyDown(eKey) || (!GamespeakModifierHeld() && Input.GetKeyDown(ePadKey)));
	}

	private static bool GamespeakModifierHeld()
	{
		return Input.GetKey(PAD_L1) || Input.GetKey(PAD_L2);
	}

	/// <summary>
	/// 0..8 for the gamespeak word pressed this frame (see the mapping above), else -1.
	/// </summary>
	private static int GamespeakSlot()
	{
		if (IgnorePlayerInput)
		{
			return -1;
		}
		for (int i = 0; i < m_aeGamespeakKeys.Length; i++)
		{
			if (Input.GetKeyDown(m_aeGamespeakKeys[i]))
			{
				return i;
			}
		}
		bool bPage1 = Input.GetKey(PAD_L1);
		bool bPage2 = Input.GetKey(PAD_L2);
		if (bPage1 && Input.GetKeyDown(PAD_R1))
		{
			return 8;
		}
		for (int i = 0; i < m_aeGamespeakPadKeys.Length; i++)
		{
			if (Input.GetKeyDown(m_aeGamespeakPadKeys[i]))
			{
				if (bPage1)
				{
					return i;
				}
				if (bPage2)
				{
					return i + 4;
				}
			}
		}
		return -1;
	}

	private static bool PausePressed()
	{
		return Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(PAD_OPTIONS);
	}

	/// <summary>
	/// Notes the time of jump and crouch presses, once a frame, whenever gameplay input is read,
	/// for JumpPressedRecently and CrouchPressedRecently.
	/// </summary>
	private static void SamplePresses()
	{
		if (Time.frameCount == m_nSampledFrame)
		{
			return;
		}
		m_nSampledFrame = Time.frameCount;
		if (IgnorePlayerInput)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Space) || (!GamespeakModifierHeld() && Input.GetKeyDown(PAD_CROSS)))
		{
			m_fJumpPressedTime = Time.time;
		}
		if (Input.GetKeyDown(KeyCode.C) || (!GamespeakModifierHeld() && Input.GetKeyDown(PAD_CIRCLE)))
		{
			m_fCrouchPressedTime = Time.time;
		}
	}

	/// <summary>
	/// Within RECENT_PRESS_TIME before now; a time ahead of the clock (the engine started over) is
	/// not recent.
	/// </summary>
	private static bool IsRecent(float fTime)
	{
		float fAge = Time.time - fTime;
		return fAge >= 0f && fAge <= RECENT_PRESS_TIME;
	}

	/// <summary>
	/// The screen touched this frame inside rect, in GUI coordinates (y down).
	/// </summary>
	private static bool TouchedIn(Rect rect)
	{
		if (!ScreenPressed())
		{
			return false;
		}
		Vector3 vecTouch = Input.mousePosition;
		float fGuiY = mScreenResolution.y - vecTouch.y;
		return vecTouch.x >= rect.x && vecTouch.x <= rect.x + rect.width && fGuiY >= rect.y && fGuiY <= rect.y + rect.height;
	}

	private static bool Slide(float fDirection)
	{
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			m_vecSlideStart = Input.mousePosition;
		}
		if (!Input.GetKey(KeyCode.Mouse0))
		{
			return false;
		}
		if ((Input.mousePosition.y - m_vecSlideStart.y) * fDirection >= InchesToPixels(SLIDE_DISTANCE))
		{
			m_vecSlideStart = Input.mousePosition;
			return true;
		}
		return false;
	}
	#endregion
}
