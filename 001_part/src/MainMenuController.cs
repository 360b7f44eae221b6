/*
 * Drives the front-end menu by moving between panels through chains of animation callbacks rather
 * than direct calls. A typical forward move plays a panel's Out animation and has Abe say
 * follow-me with a pending FinishedFollowMeAction. When FinishedFollowMe runs, it climbs him out
 * and plays a camera animation whose finish callback names the method that enables the next panel;
 * back moves run the same chain in reverse. Update handles back input, movie completion, the
 * level-select cheat, debug toggles and a deferred load-corrupt error each frame. A new game
 * detours through a load screen whose continuation is stored as a method name and sent once the
 * player dismisses it, while shared flags such as m_isInSubBegin, m_isInSubExtras and m_lastPanel
 * decide where back goes and which button gets focus on return.
 */
using UnityEngine;

public class MainMenuController : MenuController
{
	public MainMenuPanel			m_frontEnd;
	public MainMenuPanel			m_gameSpeak;
	public MainMenuPanel			m_begin;
	public MainMenuPanel 			m_modeSelect;
	public MainMenuPanel			m_levelSelect;
	public MainMenuPanel			m_levelSelectDebug;
	public SaveSlotSelectionPanel	m_cSaveSlotSelection;
	public MainMenuPanel			m_cExtras;
	public MainMenuPanel			m_cMoviePlayer;
	public LeaderBoardPanel			m_cLeaderBoard;
	public Transform 				m_frontEndPos;
	public Transform 				m_levelSelectPos;
	public Animator					m_cDoorAnimator;
	public AbeFace					m_abe;
	public GameObject 				m_levelSelectParent;
	public GameObject				m_NewGameParent;
	public TweenColor				m_cLoadScreenOverlay;
	public MainMenuButton			m_cLoadGameButton;
	/// <summary>
	/// Position in the level-select cheat sequence, from 0 to 7; each correct direction advances it
	/// and any wrong one sets it back to 0, as traced in CheckLevelSelectCheatInput.
	/// </summary>
	public int           			m_nLevelUnlockCheatCounter;
	/// <summary>
	/// While true, Update does not start tracking a playing movie, so no camera return is triggered
	/// when it ends; ResetAfterAttractMode clears it.
	/// </summary>
	public bool						m_bAttractModePlaying;
	public MainMenuButton 			m_cAbeScrubButton;
	public MainMenuButton			m_cAlfDLCExtrasButton;
	public UILabel					m_zulagReturnLable;
	public UILabel					m_gameModeLable;

	private Timer m_cAttractModeTimer	= TimerManager.GetTimer(false);
	public float m_fAttractModeTimeoutDuration = 30.0f;
	
	private bool m_menuStarted			= false;
	/// <summary>
	/// Set by BackViaTouch and read by Update as if a back key were pressed; it is cleared only
	/// when that back is actually accepted, so a blocked touch back stays queued.
	/// </summary>
	private bool m_backViaTouch			= false;

	/// <summary>
	/// Latched by Update when a movie is seen playing, so the frame it stops can start the camera
	/// return.
	/// </summary>
	private bool m_bMovieStarted		= false;

	private bool m_firstTransition		= true;
	private bool m_selectingPlayers;
	private bool m_isInSubBegin			= false;
	private bool m_isInDebugLevelList	= false;
	private bool m_isInSubExtras		= false;
	/// <summary>
	/// Tells the movie-finished branch in Update to return to extras instead of the movie player.
	/// </summary>
	private bool m_bCreditsMovieStarted	= false;
	private bool m_bInChapterSelectFromExtras = false;
	/// <summary>
	/// Set when Start takes the leaderboard shortcut, so leaving the leaderboard goes to the front
	/// end rather than extras; DeactivateLeaderBoard clears it.
	/// </summary>
	private bool m_bStartedInLeaderBoard = false;
	/// <summary>
	/// Set by LoadCorruptError and acted on later in Update, which waits until the current panel
	/// can show the error.
	/// </summary>
	private bool m_bLoadCorruptError	= false;

	private const int NUM_HELP			= 9;
	private int mTouchHelpIdx			= 0;


	/// <summary>
	/// Follow-up chosen when Abe's climb-out finishes; StartClimbOut stores it and FinishClimbOut
	/// runs it.
	/// </summary>
	public enum FinishedClimbOutAction
	{
		Invalid = 0,
		Nothing,
		CloseDoor,
		ActivateSaveSlot,
		ToCredits
	};
	private FinishedClimbOutAction m_eFinishedClimbOutAction		= FinishedClimbOutAction.Invalid;

	/// <summary>
	/// Follow-up chosen when the follow-me line finishes; StartFollowMe stores it and
	/// FinishedFollowMe dispatches it, each real case climbing Abe out and most starting a camera
	/// move.
	/// </summary>
	public enum FinishedFollowMeAction
	{
		Invalid = 0,
		Nothing,
		ClimbOut,
		NewGame,
		ToChapterSelect,
		ToDebugLevelSelect,
		ContinueGame,
		ToMoviePlayer,
		ToLeaderBoard,
		ToAchievements
	};
	private FinishedFollowMeAction m_eFinishedFollowMeAction		= FinishedFollowMeAction.Invalid;

	/// <summary>
	/// Direction inputs fed to the cheat tracker, at most one per frame.
	/// </summary>
	private enum LevelSelectCheatInput
	{
		Up = 0,
		Down,
		Left,
		Right
	};

	/// <summary>
	/// m_bInLoadScreen lets a gamepad accept press dismiss the load screen;
	/// m_bLoadScreenPendingDismiss lets that dismissal open the warning dialog only once per load
	/// screen.
	/// </summary>
	private bool m_bInLoadScreen			= false;
	private bool m_bLoadScreenPendingDismiss= false;

	private bool m_bSelectingSaveSlot		= false;

	/// <summary>
	/// Method name to SendMessage once the load screen is dismissed; set by AnimateCamera when
	/// bFaceLoadScreen is true and cleared by DoLoadScreenAction.
	/// </summary>
	private string strCallAfterLoadScreenFade		= string.Empty;

	/// <summary>
	/// Touch help pages in display order, filled by name in Awake; one page is shown at a time,
	/// indexed by mTouchHelpIdx.
	/// </summary>
	private GameObject[] HELP_OBJECTS					= new GameObject[NUM_HELP];

	public void SayHello()
	{
		m_abe.SayHello();
	}
	public void SayFollowMe()
	{
		m_abe.SayFollowMe();
	}
	public void SayWait()
	{
		m_abe.SayWait();
	}
	public void SayAlloya()
	{
		m_abe.SayAlloya();
	}
	public void SayWhistle1()
	{
		m_abe.SayWhistle1();
	}
	public void SayFart()
	{
		m_abe.SayFart();
	}
	public void SayWhistle2()
	{
		m_abe.SayWhistle2();
	}
	public void SayLaugh()
	{
		m_abe.SayLaugh();
	}
	public void SayChant()
	{
		// With a gamepad Abe chants directly; otherwise the chant is left to the input layer
		// through isChantingInFE, which CancelChant clears.
		if (InputManager.IsGamepadConnected())
		{
			m_abe.SayChant();
		}
		else
		{
			InputManager.isChantingInFE = true;;
		}
	}
	public void CancelChant()
	{
		InputManager.isChantingInFE = false;
	}

	void Awake()
	{
		// Registers with App before anything else so other systems can reach this controller from
		// Awake on.
		App.getInstance().m_cMainMenuController = this;
		m_bLoadCorruptError = false;
		mTouchHelpIdx = 0;
		HELP_OBJECTS[0] = GameObject.Find("HelpWalkRun");
		HELP_OBJECTS[1] = GameObject.Find("HelpJump");
		HELP_OBJECTS[2] = GameObject.Find("HelpUse");
		HELP_OBJECTS[3] = GameObject.Find("HelpCrouch");
		HELP_OBJECTS[4] = GameObject.Find("HelpSneak");
		HELP_OBJECTS[5] = GameObject.Find("HelpChant");
		HELP_OBJECTS[6] = GameObject.Find("HelpThrow");
		HELP_OBJECTS[7] = GameObject.Find("HelpGamespeak1");
		HELP_OBJECTS[8] = GameObject.Find("HelpGamespeak2");
		
		// All help pages are hidden and only the first shown, so the help sequence opens on page 0
		// with mTouchHelpIdx at 0.
		for (int i=0; i < NUM_HELP; i++)
		{
			HELP_OBJECTS[i].SetActive(false);
		}
		HELP_OBJECTS[0].SetActive(true);
	}

	void Start ()
	{
		App.getInstance().SetCamera(m_cCamera);

		base.Start();

		// Both background parents are switched on then off, leaving them hidden;
		// SetBackgroundPanelsActive later shows whichever a camera move needs.
		m_levelSelectParent.SetActive(true);
		m_NewGameParent.SetActive(true);
		m_levelSelectParent.SetActive(false);
		m_NewGameParent.SetActive(false);


		// Every panel is enabled, the DLC extras buttons are initialised, and every panel is
		// disabled again, so all menus start hidden after each has been active once.
		enablePanel(m_frontEnd);
		enablePanel(m_gameSpeak);
		enablePanel(m_begin);
		enablePanel(m_modeSelect);
		enablePanel(m_levelSelect);
		enablePanel(m_levelSelectDebug);
		enablePanel(m_cSaveSlotSelection);
		enablePanel(m_cExtras);
		enablePanel(m_cMoviePlayer);
		enablePanel(m_cLeaderBoard);

		InitExtrasDLCButtons();
		
		disablePanel(m_frontEnd);
		disablePanel(m_gameSpeak);
		disablePanel(m_begin);
		disablePanel(m_modeSelect);
		disablePanel(m_levelSelect);
		disablePanel(m_levelSelectDebug);
		disablePanel(m_cSaveSlotSelection);
		disablePanel(m_cExtras);
		disablePanel(m_cMoviePlayer);
		disablePanel(m_cLeaderBoard);

		m_isInSubSettings			= false;
		m_selectingPlayers			= false;
		m_isInSubBegin				= false;
		m_isInSubExtras				= false;
		m_bInChapterSelectFromExtras= false;

		// Three entry paths: straight to the leaderboard when App asked for it; straight into the
		// front end when a game was already played this session or no valid save exists, creating
		// one first; otherwise the save-slot picker.
		if (App.getInstance().m_bLoadFrontEndAtLeaderBoard)
		{
			if (App.getInstance().m_bSetToAlfDLCLeaderboard)
			{
				App.getInstance().m_bSetToAlfDLCLeaderboard = false;
				m_cLeaderBoard.SetToAlfDLCLeaderboard();
			}
			App.getInstance().m_bLoadFrontEndAtLeaderBoard = false;
			m_bStartedInLeaderBoard = true;
			InitiliseMenuAtLeaderBoard();		// shortcut through menu to go straight to leader boards
		}
		else if (App.getInstance().m_bHasPlayedGameThisSession || !App.getInstance().HasValidSavedData())
		{
			if (!App.getInstance().HasValidSavedData())
			{
				App.getInstance().CreateInitialSaveData();
			}

			// m_currentPanel is set to the slot panel so DoInitialAbeTransitionIn, reached through
			// SaveSlotToFrontEnd, disables that panel rather than whatever was current.
			m_currentPanel = m_cSaveSlotSelection;
			SaveSlotToFrontEnd();
		}
		else
		{
			InitSaveSlotUI();
		}

		// Debug labels show the current toggles; Update rewrites them in the same format when
		// those toggles change.
		m_zulagReturnLable.text = "Zulag Return (Triangle to toggle): " + (App.getInstance().m_bReturnToZulag ? "Return" : "Escape");
		m_gameModeLable.text = "Game Mode (Square to toggle): " + App.getInstance().m_gameMode.ToString();

	}
	private void InitFrontEndWithNoSaveSlotData()
	{
		// Same no-save path as Start: create initial data, then go from the slot panel into the
		// front end.
		App.getInstance().CreateInitialSaveData();
		m_currentPanel = m_cSaveSlotSelection;
		SaveSlotToFrontEnd();
	}

	private void InitExtrasDLCButtons()
	{
	}

	public void ToggleAbeScrub()
	{
		// Flips the preorder skin flag in the shared settings data.
		GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin = !GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin;
		SetAbeScrubText();
	}
	private void SetAbeScrubText()
	{
	}

	// This function tracks the user's attempt to unlock all the levels.
	// Input:   Each directional input moves the cheat code "forward,"
	//			and if it ever gets to the end, all the levels will be unlocked.
	private void CheckLevelSelectCheatInput( LevelSelectCheatInput eInput )
	{
		// bail if already unlocked
		if ( App.getInstance().m_bLevelSelectCheatActive == true )
			return;
	
		// Accepted order is Up, Left, Right, Left, Right, Left, Right, Down. Up only counts at 0,
		// Left at 1, 3 or 5, Right at 2, 4 or 6, and Down at 7 unlocks. For example, Up then Left
		// leaves the counter at 2, and a Down there resets it to 0; a repeated Up mid-sequence
		// also resets to 0 rather than restarting at 1.
		switch (eInput)
		{
		case LevelSelectCheatInput.Up:
			if ( m_nLevelUnlockCheatCounter == 0 )
				++m_nLevelUnlockCheatCounter;
			else
				ResetLevelSelectCheat();
			break;
				
		case LevelSelectCheatInput.Down:
			if ( m_nLevelUnlockCheatCounter == 7 )
				UnlockAllLevels();
			else
				ResetLevelSelectCheat();
			break;
			
		case LevelSelectCheatInput.Left:
			if ( m_nLevelUnlockCheatCounter == 1 || m_nLevelUnlockCheatCounter == 3 || m_nLevelUnlockCheatCounter == 5 )
				++m_nLevelUnlockCheatCounter;
			else
				ResetLevelSelectCheat();
			break;
			
		case LevelSelectCheatInput.Right:
			if ( m_nLevelUnlockCheatCounter == 2 || m_nLevelUnlockCheatCounter == 4 || m_nLevelUnlockCheatCounter == 6 )
				++m_nLevelUnlockCheatCounter;
			else
				ResetLevelSelectCheat();
			break;
		}
	}
	
	private void UnlockAllLevels()
	{
		// The cheat state lives in App; the early return in CheckLevelSelectCheatInput reads that
		// same flag, so further input is ignored after unlocking.
		App.getInstance().ActivateLevelSelectCheat();
	}

	// This function runs every Update loop and tracks whether the player is trying to enter the
	//  "level select" cheat code.  The proper input has been determined to be from the Extras
	//  menu.  Inputs are chosen to be one of
	//  the four controller direction inputs.  This choice excludes the backside buttons.
	private void CheckLevelSelectCheat()
	{
		if ( m_currentPanel == m_cExtras )
		{
			// Only one direction is fed per frame, in Up, Down, Left, Right priority, so two
			// directions pressed in the same frame count as the first.
			if ( InputManager.m_bUpPressed )
				CheckLevelSelectCheatInput( LevelSelectCheatInput.Up );
				
			else if ( InputManager.m_bDownPressed )
				CheckLevelSelectCheatInput( LevelSelectCheatInput.Down );
				
			else if ( InputManager.m_bLeftPressed )
				CheckLevelSelectCheatInput( LevelSelectCheatInput.Left );
				
			else if ( InputManager.m_bRightPressed )
				CheckLevelSelectCheatInput( LevelSelectCheatInput.Right );
		}
		else
		{	// turn it off
			ResetLevelSelectCheat();
		}
	}

	private void ResetLevelSelectCheat()
	{
		m_nLevelUnlockCheatCounter = 0;
	}
	
	private void Update()
	{
		// Check to see if an attract mode movie has been started by another system
		if( m_bAttractModePlaying == false && App.getInstance().IsMoviePlaying() == true)
		{
			m_bMovieStarted = true;
		}
		
		// Check for attract mode movie completion
		if( m_bMovieStarted == true && App.getInstance().IsMoviePlaying() == false)
		{
			m_bMovieStarted = false;
			
			// The credits route reverses the camera back into extras with Abe climbing in; any
			// other movie, such as one started from the movie player, moves the camera to the
			// movie player panel.
			if( m_bCreditsMovieStarted == true )
			{
				m_bCreditsMovieStarted = false;
				
				App.getInstance().SetCamera(m_cCamera);
				StartClimbIn();
				AnimateCamera(AnimationOrTween.Direction.Reverse, "Cam_FE_IntoHole", gameObject, "ActivateExtras", false, false, true, false);
			}
			else
			{
				App.getInstance().SetCamera(m_cCamera);
				AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_MovieIn", gameObject, "ActivateMoviePlayer", false, true, false, false);
			}
		}
		
		if ( App.getInstance().m_bAllowCheats )
		{
			CheckLevelSelectCheat();
		}

		// Runs each frame until FinishedHello sets m_menuStarted; the greeting and level music
		// begin once Abe is idle.
		if (!m_menuStarted && m_abe.m_eState == AbeFace.abeFaceStates.Idle)
		{
			m_abe.SayHello();

			GetComponent<MusicSystem>().StartLevelMusic();
		}

		bool bBackHandled = false;
		// Back comes from the menu-back input, either NGUI cancel key, or a touch request recorded
		// by BackViaTouch.
		if (InputManager.MenuBack() || Input.GetKeyDown(UICamera.eventHandler.cancelKey0) || Input.GetKeyDown(UICamera.eventHandler.cancelKey1) || m_backViaTouch)
		{
			// Back is ignored while controls are disabled, and on the save-slot screen unless a
			// confirmation is open. The chain picks the deepest open layer first: confirmation,
			// controller layout, sub-settings (ending touch layout editing if active), player
			// selection, begin sub-screens, extras sub-screens, then front end back to save slots,
			// else back to the front end.
			if (!AreControlsDisabled() && (!m_bSelectingSaveSlot || m_bIsInConfirmation))
			{
				m_backViaTouch = false;
				UICamera.selectedObject = null;
				if (m_bIsInConfirmation)
				{
					BackFromConfirmation();
				}
				else if (m_bIsInControllerLayout)
				{
					BackFromControllerLayout();
				}
				else if (m_isInSubSettings)
				{
					if (InputManager.IsEditingTouchLayout())
					{
						EndButtonLayout();
					}
					else
					{
						BackToSettings();
					}
				}
				else if (m_selectingPlayers)
				{
					BackToModeSelect();
				}
				else if (m_isInSubBegin)
				{
					// Chapter select opened from extras goes back to extras instead of the begin
					// panel.
					if (m_bInChapterSelectFromExtras)
					{
						m_isInSubBegin = false;
						m_bInChapterSelectFromExtras = false;
						BackToExtras();
					}
					else
					{
						BackToBegin();						
					}
				}						
				else if (m_isInSubExtras)
				{
					BackToExtras();
				}
				else if (m_currentPanel == m_frontEnd)
				{
					BackToSaveSlotSelect();
				}
				else
				{
					BackToFrontEnd();
				}
				AkSoundEngine.PostEvent("Play_fe_ui_exit", this.gameObject);
				bBackHandled = true;
			}
		}

		//	Save slot to front end has a special ESC dialog
		if ( !bBackHandled && m_bSelectingSaveSlot == true && Input.GetKeyDown(KeyCode.Escape) == true )
		{
			ActivateConfirmation(ConfirmationPanel.ConfirmationType.ExitGame);
		}

		if (InputManager.IsGamepadConnected())
		{
			// With a gamepad, accept on the load screen dismisses it; ControllerLayoutDismiss
			// ignores repeats once the warning dialog has been opened.
			if( m_bInLoadScreen == true && InputManager.MenuAccept() == true )
			{
				ControllerLayoutDismiss();
			}
		}

		if (App.getInstance().m_bAllowCheats)
		{
			if (InputManager.FrontEndDebugLevelSelectButton())
			{
				ToDebugLevelSelect();
			}
		}

		// In the debug level list, the face buttons toggle App's Zulag return and game mode, and
		// the labels are rewritten in the format used in Start.
		if (m_isInDebugLevelList)
		{
			if (Input.GetKeyDown(KeyCode.Joystick1Button3))
			{
				App.getInstance().toggleZulagReturn();
				m_zulagReturnLable.text = "Zulag Return (Triangle to toggle): " + (App.getInstance().m_bReturnToZulag ? "Return" : "Escape");
			}

			if (Input.GetKeyDown(KeyCode.Joystick1Button0))
			{
				App.getInstance().toggleGameMode();
				m_gameModeLable.text = "Game Mode (Square to toggle): " + App.getInstance().m_gameMode.ToString();
			}
		}

		// Every save slot is erased on each frame the flag stays set. On the slot screen the error
		// shows at once; on the front end it waits until the menu has started and no panel
		// animation runs; on any other panel the front end is re-run from Abe's intro without
		// showing the error.
		if (m_bLoadCorruptError)
		{
			App.getInstance().m_saveload.EraseAllSlots();
			if (m_currentPanel == m_cSaveSlotSelection)
			{
				m_bLoadCorruptError = false;
				ActivateConfirmation(ConfirmationPanel.ConfirmationType.LoadCorruptError);
			}
			else if (m_currentPanel == m_frontEnd)
			{
				if (m_menuStarted && !m_bPanelAnimation)
				{
					m_bLoadCorruptError = false;
					ActivateConfirmation(ConfirmationPanel.ConfirmationType.LoadCorruptError);
				}
			}
			else
			{
				m_bLoadCorruptError = false;
				ReInitFrontEnd();
			}
		}

		//lastPanel not getting set
		if (m_bIsInConfirmation && m_currentPanel != m_cConfimationPanel)
		{
			// Once a confirmation is open, the panel beneath it is kept in m_lastPanel and the
			// confirmation becomes current; the condition is then false, so this runs once per
			// confirmation.
			m_lastPanel = m_currentPanel;
			m_currentPanel = m_cConfimationPanel;
		}
	}
	public void ResetAfterAttractMode()
	{
		// Only undoes attract mode when it was flagged, restoring controls and the menu camera.
		if (m_bAttractModePlaying)
		{
			EnableControls();
			App.getInstance().SetCamera(m_cCamera);
			m_bAttractModePlaying = false;
		}
	}


	public void ReInitFrontEnd()
	{
		// Clearing m_menuStarted lets Update replay the greeting, after which FinishedHello shows
		// the front end again.
		m_menuStarted = false;
		DoInitialAbeTransitionIn();
		m_bSelectingSaveSlot = false;
	}

	public void DeactivateFrontEnd()
	{
		StartTransition();

		// FrontEndDeactivate runs when the panel's Out animation ends and starts the attract
		// movie.
		ActiveAnimation anim = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
   		anim.eventReceiver = gameObject;
   		anim.callWhenFinished = "FrontEndDeactivate";
	}
	public void FrontEndDeactivate()
	{
		App.getInstance().PlayMovie(Movie.eMovies.Attract, false);
	}
	private void DoInitialAbeTransitionIn()
	{
		// Clears the NGUI selection and hides the current panel, then has Abe climb in at normal
		// speed and opens the door; the menu itself appears later through FinishedHello.
		UICamera.selectedObject = null;
		disablePanel(m_currentPanel);
		StartTransition();
		StartClimbIn(false);
		OpenDoor();
		AkSoundEngine.PostEvent("Play_music_intro_sting", this.gameObject);
	}

	public override void StartTransition()
	{
		// Abe says OK after a 0.5 second delay alongside the base transition;
		// StartTransitionNoConfirmation skips that line.
		m_abe.SayOKDelayed(0.5f);
		base.StartTransition();
	}
	public void StartTransitionNoConfirmation()
	{
		base.StartTransition();
	}
	public void BackToSaveSlotFromConfirmation()
	{
		// Restores the current panel's selected button before ending the transition.
		m_currentPanel.SetSelectedObject();
		FinishTransition();
	}

	public void ChangeHelpImage(int on, int off)
	{
		HELP_OBJECTS[on].SetActive(true);
		HELP_OBJECTS[off].SetActive(false);
	}

	public void PrevTouchHelp()
	{
		// Wraps backward: from page 0 it goes to page 8 (NUM_HELP - 1) and hides page 0.
		int temp = (mTouchHelpIdx == 0 ? (NUM_HELP - 1) : mTouchHelpIdx - 1);
		ChangeHelpImage(temp, mTouchHelpIdx);
		mTouchHelpIdx = temp;
	}

	public void NextTouchHelp()
	{
		// Forward does not wrap: on the last page (8) it calls ControllerLayoutDismiss, which only
		// acts while a load screen awaits dismissal.
		if (mTouchHelpIdx == (NUM_HELP - 1))
		{
			ControllerLayoutDismiss();
		}
		else
		{
			AkSoundEngine.PostEvent("Play_fe_ui_enter", this.gameObject);
			int temp = mTouchHelpIdx + 1;
			ChangeHelpImage(temp, mTouchHelpIdx);
			mTouchHelpIdx = temp;
		}
	}

	// --- BACK BUTTON ---
	public void BackToFrontEnd()
	{
		Debug.Log("BackToFrontEnd called");
		ResetSubFrontEndButtons();

		// Leaving settings or extras sets App's settings-serialise flag; leaving other panels does
		// not.
		if (m_currentPanel == m_cSettingsTopLevelPanel || m_currentPanel == m_cExtras)
		{
			App.getInstance().m_bSerializeSettings = true;
		}

		BackToFrontEndAnimation();
	}	
	public void BackToFrontEndAnimation()
	{
		// ActivateFrontEnd is called only after the current panel's Out animation finishes.
		StartTransition();
		ActiveAnimation anim = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
   		anim.eventReceiver = gameObject;
   		anim.callWhenFinished = "ActivateFrontEnd";
	}

	public void ActivateFrontEnd()
	{
		// The DLC notice takes priority once: DLCAvailableConfim marks it seen and saves, so later
		// calls take the normal path. It needs an existing save file and the DLC.
		if (!GlobalSettings.getSettingsData().m_bPlayerSeenAlfDLCMessage 
			&& App.SaveLoadSystem.DoesFileExist(App.getInstance().m_strSaveFilePath) 
			&& App.HasAlfDLC())
		{
			DLCAvailableConfim ();
		}
		else
		{
			moveCameras(m_frontEndPos.position);
			enablePanelAnimation(m_frontEnd);
			
			// Button focus on return depends on the previous panel: begin or mode select gives
			// button 0, game speak 1, settings 2, extras 3; any other origin keeps the panel's
			// current first button.
			if (m_lastPanel == m_begin || m_lastPanel == m_modeSelect)
			{
				m_isInSubBegin = false;
				m_frontEnd.updateFirstButton(m_frontEnd.m_buttons[0]);
			}
			else if (m_lastPanel == m_gameSpeak)
			{
				m_frontEnd.updateFirstButton(m_frontEnd.m_buttons[1]);
				m_abe.m_menuIsGamespeak = false;
			}
			else if (m_lastPanel == m_cSettingsTopLevelPanel)
			{
				m_frontEnd.updateFirstButton(m_frontEnd.m_buttons[2]);
			}
			else if (m_lastPanel == m_cExtras)
			{
				m_frontEnd.updateFirstButton(m_frontEnd.m_buttons[3]);
			}
			m_selectingPlayers = false;
		}
	}	
	public override void BackToSettings()
	{
		base.BackToSettings();

		// After the base settings back, the door opens and Abe climbs in quickly, reversing
		// StartSettingsToSubSettingsTransition, which closes the door on climb-out.
		OpenDoor();
		StartClimbIn(true);
	}
	private void BackToModeSelect()
	{
		(m_modeSelect as ModeSelectPanel).BackToModeSelect();
		// Clearing m_selectingPlayers makes the next back leave mode select through the normal
		// path.
		m_selectingPlayers = false;
	}
	private void BackToBegin()
	{
		ResetSubBeginButtons();
		m_isInSubBegin = false;
		// Debug level select is hidden at once with no Out animation before the camera reverses;
		// chapter select animates its background and panel out first, and the camera reverses when
		// that ends.
		if (m_currentPanel == m_levelSelect || m_currentPanel == m_levelSelectDebug)
		{
			StartTransition();
			if (m_currentPanel == m_levelSelectDebug)
			{
				disablePanel(m_currentPanel);
				AnimateCameraBackToMainMenu();
			}
			else
			{
				(m_levelSelect as ChapterSelectPanel).AnimateBackgroundOut();
				ActiveAnimation anim = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
				AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
				anim.eventReceiver = gameObject;
				anim.callWhenFinished = "AnimateCameraBackToMainMenu";
			}
		}
		else
		{
			BackToBeginAnimation();
		}
	}
	public void BackToExtras()
	{
		ResetSubExtrasButtons();
		m_isInSubExtras = false;
		// Movie player and chapter select animate out before the camera reverses into extras; the
		// leaderboard fades its overlay instead; any other extras sub-panel plays Out straight
		// into ActivateExtras.
		if (m_currentPanel == m_cMoviePlayer)
		{
			StartTransition();
			(m_cMoviePlayer as ScrollViewPanel).AnimateBackgroundOut();
			ActiveAnimation anim = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   			AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
   			anim.eventReceiver = gameObject;
   			anim.callWhenFinished = "AnimateCameraBackToExtras";
		}
		else if (m_currentPanel == m_cLeaderBoard)
		{
			BackFromLeaderBoards();
		}
		else if (m_currentPanel == m_levelSelect)
		{
			StartTransition();
			(m_levelSelect as ChapterSelectPanel).AnimateBackgroundOut();
			ActiveAnimation anim = ActiveAnimation.Play(m_levelSelect.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   			AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
   			anim.eventReceiver = gameObject;
   			anim.callWhenFinished = "AnimateCameraBackToExtras";

		}
		else
		{
			BackToExtrasAnimation();
		}
	}
	public void AnimateCameraBackFromLeaderBoard()
	{
		// DeactivateLeaderBoard, called when the reversed camera move ends, decides between the
		// front end and extras.
		disablePanel(m_cLeaderBoard);
		AnimateCamera(AnimationOrTween.Direction.Reverse, "Cam_FE_IntoHole", gameObject, "DeactivateLeaderBoard", false, false, true, false);
		StartClimbIn();
	}

	// --- BACK BUTTON ---
	private void AnimateCameraBackToExtras()
	{
		// Reverses Cam_FE_IntoHole with the chapter-select background shown, then calls
		// ActivateExtras; Abe climbs back in meanwhile.
		AnimateCamera(AnimationOrTween.Direction.Reverse, "Cam_FE_IntoHole", gameObject, "ActivateExtras", false, true, true, false);
		StartClimbIn();
	}
	private void AnimateCameraBackToMainMenu()
	{
		AnimateCamera(AnimationOrTween.Direction.Reverse, "Cam_FE_IntoHole", gameObject, "ActivateBegin", false, true, true, false);
		StartClimbIn();
	}

	private void BackToBeginAnimation()
	{
		StartTransition();
		ActiveAnimation anim = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
   		anim.eventReceiver = gameObject;
   		anim.callWhenFinished = "ActivateBegin";
	}
	private void ActivateBegin()
	{
		ClearCameraOnFinishedAnimation();
		enablePanelAnimation(m_begin);

		// Returning from either level list hides the chapter background, focuses button 1 and ends
		// the debug-list handling in Update.
		if (m_lastPanel == m_levelSelect || m_lastPanel == m_levelSelectDebug)
		{
			m_levelSelectParent.SetActive(false);
			m_begin.updateFirstButton(m_begin.m_buttons[1]);
			m_isInDebugLevelList = false;
		}
	}	
	
	// --- EXIT GAME BUTTON ---
	public void ExitGame()
	{
		// Quitting always goes through a confirmation; ExitToOS is the direct quit.
		ActivateConfirmation(ConfirmationPanel.ConfirmationType.ExitGame);
	}

	public void ExitToOS()
	{
		Application.Quit();
	}	




	// --- FRONT END MENU ---
	public void FrontEndToGameSpeak()
	{
		enablePanelAnimation(m_gameSpeak);
		// ActivateFrontEnd clears m_menuIsGamespeak again when returning from game speak.
		m_abe.m_menuIsGamespeak = true;
	}
	public void FrontEndToBegin()
	{
		// Without a save file there is nothing to continue, so begin is skipped and mode select
		// opens directly.
		if(App.SaveLoadSystem.DoesFileExist(App.getInstance().m_strSaveFilePath))
			enablePanelAnimation(m_begin);
		else
			ToNewGame();
	}
	public void FrontEndToSettings()
	{
		ActivateSettings();
	}

	
	public void ContinuePress()
	{
		StartContinueGameTransition();
	}

	public void StartContinueGameTransition()
	{
		// Uses the transition without Abe's OK line; BeginToContinueGame runs once the panel's Out
		// animation ends.
		StartTransitionNoConfirmation();
		UICamera.selectedObject = null;

		ActiveAnimation anim = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
   		anim.eventReceiver = gameObject;
   		anim.callWhenFinished = "BeginToContinueGame";
	}

	public void BeginToContinueGame()
	{
		//Check ownership check here.
		//If the content is not owned, show confirmation.
		if (!App.HasAlfDLC() && App.SaveLoadSystem.IsCurrentSaveGameDLC())
		{
			ActivateConfirmation(ConfirmationPanel.ConfirmationType.AlfDLCRevoked);
		}
		else
		{
			StartFollowMe(FinishedFollowMeAction.ContinueGame);
		}
	}

	private void ContinueGame()
	{
		// Reached as the camera callback of the ContinueGame follow-me action; marks the continue
		// in App before handing over.
		m_isInSubBegin = true;
		App.getInstance().m_bContinuingGame = true;
		App.getInstance().ContinueGameFromFrontEnd();
	}


	public void ToNewGame()
	{
		// Mode select opens on the difficulty buttons with the player buttons hidden;
		// DifficultyToPlayerSelect moves on from there.
		enablePanelAnimation(m_modeSelect);
		AkSoundEngine.PostEvent("Play_fe_ui_canvas_slide_in", gameObject);
		(m_modeSelect as ModeSelectPanel).SetDifficultyButtonsActive(true);
		(m_modeSelect as ModeSelectPanel).SetPlayerButtonsActive(false);	
	}

	// CHAPTER SELECT
	public void ChapterSelectPress()
	{
		BeginToChapterSelect();
	}
	public void BeginToChapterSelect()
	{
		// The begin panel's Out animation has no callback; the follow-me chain drives the rest and
		// ends in ActivateChapterSelect. The chapter list is reset to its first screenshot and
		// first button beforehand.
		StartTransition();
		UICamera.selectedObject = null;
		ActiveAnimation.Play(m_begin.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		StartFollowMe(FinishedFollowMeAction.ToChapterSelect);
		(m_levelSelect as ScrollViewPanel).SetScreenShotPlaneMaterial((m_levelSelect as ScrollViewPanel).m_matScreenFirst);
		m_levelSelect.updateFirstButton(m_levelSelect.m_buttons[0]);
	}
	public void ActivateChapterSelect()
	{
		enablePanelAnimation(m_levelSelect);
		(m_levelSelect as ChapterSelectPanel).AnimateBackgroundIn();
		// m_isInSubBegin routes back input to BackToBegin, or to BackToExtras when chapter select
		// was entered from extras.
		m_isInSubBegin = true;
	}

	// DEBUG LEVEL SELECT
	public void ToDebugLevelSelect()
	{
		// Unlike other routes, the debug panel is shown immediately, and its follow-me camera move
		// has no receiver, so nothing runs when that move ends.
		StartTransition();
		StartFollowMe(FinishedFollowMeAction.ToDebugLevelSelect);
		disablePanel(m_currentPanel);
		ActivateDebugLevelSelect();
	}
	public void ActivateDebugLevelSelect()
	{
		m_isInSubBegin = true;
		enablePanel(m_levelSelectDebug);
		m_isInDebugLevelList = true;
		FinishTransition();
	}

	public void ChapterSelectLoadScreen()
	{
		// The camera moves into the movie view first; LoadChapter runs when that animation ends.
		AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_MovieIn", gameObject, "LoadChapter", false, false, false);
	}

	public void LoadChapter()
	{
		// None means no chapter was picked, so nothing is loaded.
		if ((m_levelSelect as ChapterSelectPanel).m_eChapterToLoad != LevelList.Chapters.None)
		{
			App.getInstance().StartChapterLoadFromMenu((m_levelSelect as ChapterSelectPanel).m_eChapterToLoad);
		}
	}


	// SETTINGS

	public void StartSettingsToSubSettingsTransition()
	{
		// Abe climbs out and the door closes behind him through FinishClimbOut's CloseDoor action.
		StartTransition();
		StartClimbOut(FinishedClimbOutAction.CloseDoor);
	}

	// EXTRAS

	public void ToExtras()
	{
		// Starts a platform sign-in when not signed in; the extras panel opens without waiting for
		// the result.
		JBESocial socialHandler = JBESocial.getInstance();
		if(!socialHandler.IsSignedIn())
		{
			socialHandler.UserSignIn();
		}

		InitExtrasDLCButtons();

		enablePanelAnimation(m_cExtras);
	}
	public void ExtrasToMoviePlayer()
	{
		StartTransition();
		StartFollowMe(FinishedFollowMeAction.ToMoviePlayer);
		ResetMovieSliderToFirstItem();
		(m_cMoviePlayer as ScrollViewPanel).SetScreenShotPlaneMaterial((m_cMoviePlayer as ScrollViewPanel).m_matScreenFirst);
	}

	private void InitiliseMenuAtLeaderBoard()
	{
		StartTransition();
		OpenDoor();
		// Skips the follow-me and climb-out: the camera goes straight into the hole and the
		// leaderboard is enabled at once, with its data loaded when the camera arrives.
		AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "FinishLeaderBoardTransition", false, false, true, false);
		ActivateLeaderBoard();
	}

	public void ExtrasToLeaderBoard()
	{
		JBESocial socialHandler = JBESocial.getInstance();
		// Shows the platform's own leaderboard UI rather than m_cLeaderBoard.
		socialHandler.ShowLeaderboards();
	}
	public void ExtrasToAchievements()
	{
		JBESocial socialHandler = JBESocial.getInstance();
		socialHandler.ShowAchievements();
	}

	private void DeactivateLeaderBoard()
	{
		// The shortcut flag is one-shot, so only the first exit after a leaderboard start goes to
		// the front end.
		if (m_bStartedInLeaderBoard)
		{
			m_bStartedInLeaderBoard = false;
			ActivateFrontEnd();
		}
		else
		{
			ActivateExtras();
		}
	}

	private void ActivateExtras()
	{
		ClearCameraOnFinishedAnimation();
		ToExtras();
		// Focus on return: leaderboard gives button 0, movie player gives 1 and resets the movie
		// list focus, extras gives 4, chapter select gives 2.
		if (m_lastPanel == m_cLeaderBoard)
		{
			m_cExtras.updateFirstButton(m_cExtras.m_buttons[0]);
		}
		else if (m_lastPanel == m_cMoviePlayer)
		{
			m_cExtras.updateFirstButton(m_cExtras.m_buttons[1]);
			m_cMoviePlayer.updateFirstButton(m_cMoviePlayer.m_buttons[0]);
		}
		else if (m_lastPanel == m_cExtras)
		{
			m_cExtras.updateFirstButton(m_cExtras.m_buttons[4]);
		}
		else if (m_lastPanel == m_levelSelect)
		{
			m_cExtras.updateFirstButton(m_cExtras.m_buttons[2]);	
		}
	}

	// --- BACK BUTTON ---
	private void BackToExtrasAnimation()
	{
		StartTransition();
		ActiveAnimation anim = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
   		anim.eventReceiver = gameObject;
   		anim.callWhenFinished = "ActivateExtras";
	}
	public void ActivateMoviePlayer()
	{
		m_isInSubExtras = true;
		enablePanelAnimation(m_cMoviePlayer);
		(m_cMoviePlayer as ScrollViewPanel).AnimateBackgroundIn();
	}
	public void ActivateLeaderBoard()
	{
		m_isInSubExtras = true;
		enablePanel(m_cLeaderBoard);
	}
	public void FinishLeaderBoardTransition()
	{
		m_cLeaderBoard.FadeOverlayOut();
		m_cLeaderBoard.InitLeaderboardData();
	}
	public void FinishAchievementsTransition()
	{
	}

	// CODE SENT BACK FROM SONY DIALIOG WHN USER SLECTS OK
	public void AfterPerformanceDialog(string sel)
	{
		// Callback named in ControllerLayoutDismiss's system dialog; the selection string is not
		// read, so closing the dialog always continues the load.
		DoLoadScreenAction();
	}

	public void ControllerLayoutDismiss()
	{
		// Guarded so repeated accept presses, or the last help page, open the warning dialog only
		// once per load screen; the stored continuation then runs from AfterPerformanceDialog.
		if (m_bLoadScreenPendingDismiss)
		{
			AkSoundEngine.PostEvent("Play_fe_ui_enter", this.gameObject);
			Utilities.ShowSystemDialog(this.gameObject, "AfterPerformanceDialog", null,
									   "SLOWDOWN_WARNING",
									   "jaw_nav_ok", 0, null, null);
			m_bLoadScreenPendingDismiss = false;
		}
	}
	
	

	// --- BACK BUTTON ---
	public void BackFromLeaderBoards()
	{
		m_isInSubExtras = false;
		StartTransition();
		// Only starts the exit: the overlay fades in and the loading notification is hidden; the
		// camera return is in AnimateCameraBackFromLeaderBoard.
		m_cLeaderBoard.FadeOverlayIn();
		App.getInstance().HideLoadingNotification();
	}
	
	public void PlayMovieFromMoviePlayer()
	{
		(m_cMoviePlayer as MoviePlayerPanel).PlayMovie();
	}

	public void ResetMovieSliderToFirstItem()
	{
		(m_cMoviePlayer as MoviePlayerPanel).ResetSliderToFirstItem();
	}

	public void StartCreditsTransition()
	{
		StartTransition();
		StartClimbOut(FinishedClimbOutAction.ToCredits);
		// Update checks this flag when the movie stops, so the return goes to extras instead of
		// the movie player.
		m_bCreditsMovieStarted = true;
	}

	private void PlayCredits()
	{
		App.getInstance().PlayMovie(Movie.eMovies.Credits, true, true);
	}

	// Toggle between Chapter Select from Main Menu and Extras
	public void ExtrasToChapterSelect()
	{
		// The flag makes back from chapter select return to extras; the DLC button gets first
		// focus instead of button 0.
		m_bInChapterSelectFromExtras = true;
		StartTransition();
		UICamera.selectedObject = null;
		ActiveAnimation.Play(m_cExtras.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		StartFollowMe(FinishedFollowMeAction.ToChapterSelect);
		(m_levelSelect as ScrollViewPanel).SetScreenShotPlaneMaterial((m_levelSelect as ScrollViewPanel).m_matScreenFirst);
		m_levelSelect.updateFirstButton((m_levelSelect as ChapterSelectPanel).m_cDLCButton);
	}

	public void DifficultyToPlayerSelect()
	{
		(m_modeSelect as ModeSelectPanel).DifficultySelected();
		// m_selectingPlayers makes the next back call BackToModeSelect instead of leaving the
		// panel.
		m_selectingPlayers = true;
		FinishTransition();
	}

	// Transitions
	public void StartClimbOut(FinishedClimbOutAction eNextAction)
	{
		m_abe.ClimbOut();
		// Only one pending action is kept; a second call before the climb-out ends replaces the
		// first.
		m_eFinishedClimbOutAction = eNextAction;
	}
	public void FinishClimbOut()
	{
		// Runs the stored action once and resets it to Invalid. Nothing returns before that reset,
		// leaving Nothing stored; ActivateSaveSlot also stops the level music before showing the
		// slot picker.
		switch (m_eFinishedClimbOutAction)
		{
		case FinishedClimbOutAction.Nothing:
			return;
			
		case FinishedClimbOutAction.CloseDoor:
			CloseDoor();
			break;

		case FinishedClimbOutAction.ActivateSaveSlot:
			CloseDoor();
			GetComponent<MusicSystem>().StopLevelMusic();
			ActivateSaveSlotSelection();
			break;

		case FinishedClimbOutAction.ToCredits:
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "PlayCredits", false, false, true, false);
			break;

		case FinishedClimbOutAction.Invalid:
		default:
			break;
		}
		m_eFinishedClimbOutAction = FinishedClimbOutAction.Invalid;
	}

	public void StartClimbIn(bool bQuick = false)
	{
		m_abe.ClimbIn(bQuick);
	}
	public void FinishClimbIn()
	{
	}

	public void StartFollowMe(FinishedFollowMeAction eNextAction, bool bDelayed = true)
	{
		// The delayed form waits 0.5 seconds, matching the delay of the OK line from
		// StartTransition.
		if (bDelayed)
		{
			m_abe.SayFollowMeDelayed(0.5f);
		}
		else
		{
			m_abe.SayFollowMe();
		}
		m_eFinishedFollowMeAction = eNextAction;
	}
	public void FinishedFollowMe()
	{
		// Each real action climbs Abe out with the Nothing climb-out action and lets the camera
		// carry the chain by naming the next method. NewGame shows the load-screen background and
		// routes through the load screen; ToDebugLevelSelect has no receiver because its panel is
		// already shown.
		switch (m_eFinishedFollowMeAction)
		{
		case FinishedFollowMeAction.Nothing:
			return;
			
		case FinishedFollowMeAction.ClimbOut:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			break;

		case FinishedFollowMeAction.NewGame:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "StartNewGame", true, false, true, true);
			break;

		case FinishedFollowMeAction.ToChapterSelect:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "ActivateChapterSelect", false, true, true, false);
			break;

		case FinishedFollowMeAction.ToDebugLevelSelect:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", null, string.Empty, true, false, true, false);
			break;

		case FinishedFollowMeAction.ContinueGame:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "ContinueGame", false, false, true, false);
			break;

		case FinishedFollowMeAction.ToMoviePlayer:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "ActivateMoviePlayer", false, true, true, false);
			break;

		case FinishedFollowMeAction.ToLeaderBoard:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "FinishLeaderBoardTransition", false, false, true, false);
			break;

		case FinishedFollowMeAction.ToAchievements:
			StartClimbOut(FinishedClimbOutAction.Nothing);
			AnimateCamera(AnimationOrTween.Direction.Forward, "Cam_FE_IntoHole", gameObject, "FinishAchievementsTransition", false, false, true, false);
			break;

		case FinishedFollowMeAction.Invalid:
		default:
			break;
		}
		m_eFinishedFollowMeAction = FinishedFollowMeAction.Invalid;
	}

	public void AnimateCamera(AnimationOrTween.Direction eDirection, string strAnimation, GameObject cEventReciever, string strOnFinished, bool bLoadScreenActive, bool bChapterSelectBackgroundActive, bool bWithSound = true, bool bFaceLoadScreen = false)
	{
		// Any callback left on the camera from an earlier move is cleared first, so only this
		// call's callback fires.
		ClearCameraOnFinishedAnimation();

		if (bWithSound)
		{
			AkSoundEngine.PostEvent("Play_fe_ui_gamebegin", this.gameObject);
		}

		ActiveAnimation anim = ActiveAnimation.Play(m_cCamera.animation, strAnimation, eDirection);
		anim.eventReceiver = cEventReciever;
		// With bFaceLoadScreen the load screen fades in first, and strOnFinished waits in
		// strCallAfterLoadScreenFade until the player dismisses it; for example, NewGame stores
		// StartNewGame.
		if (bFaceLoadScreen)
		{
			anim.callWhenFinished = "FadeLoadScreenIn";
			strCallAfterLoadScreenFade = strOnFinished;
		}
		else
		{
			anim.callWhenFinished = strOnFinished;
		}
		
		// Background parents are set when the move starts, not when it ends.
		SetBackgroundPanelsActive(bLoadScreenActive, bChapterSelectBackgroundActive);
		
		DoScreenChangeVibration();
	}
	private void FadeLoadScreenIn()
	{
		// Arms both load-screen flags before the overlay tween so a dismiss can act as soon as it
		// plays.
		m_bInLoadScreen = true;
		m_bLoadScreenPendingDismiss = true;
		m_cLoadScreenOverlay.PlayForward();
	}
	private void DoLoadScreenAction()
	{
		// SendMessage calls the stored method by name on this object; the name and load-screen
		// flag are then cleared.
		SendMessage(strCallAfterLoadScreenFade, this);
		strCallAfterLoadScreenFade = string.Empty;
		m_bInLoadScreen = false;
	}

	public void FinishedHello()
	{
		// Only the first greeting after a (re)start opens the front end; later hellos do nothing
		// here.
		if (!m_menuStarted)
		{
			m_menuStarted = true;
			ActivateFrontEnd();
		}
	}

	public void StartGoodbye()
	{
		m_abe.SayGoodbye();
	}
	public void FinishedGoodbye()
	{
		// Last step of going back to save slots: after the goodbye, the climb-out closes the door,
		// stops the music and shows the slot picker.
		StartClimbOut(FinishedClimbOutAction.ActivateSaveSlot);
	}

	private void OpenDoor()
	{
		ActiveAnimation.Play(m_cDoorAnimator, "Open Door", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
	}
	private void CloseDoor()
	{
		ActiveAnimation.Play(m_cDoorAnimator, "Close Door", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
	}

	public void StartNewGameAnimations(App.DifficultyLevel eDifficulty)
	{
		// Difficulty is stored in App before the follow-me chain, which ends in StartNewGame
		// through the load screen.
		App.getInstance().m_eDifficultyLevel = eDifficulty;
		StartFollowMe(FinishedFollowMeAction.NewGame);
		DoStartNewGameVibration();
	}
	public void StartNewGame()
	{
		App.getInstance().StartNewGame();
	}	

	// CAMERA!
	private void moveCameras( Vector3 pos )
	{
		m_cCamera.transform.rotation = Quaternion.identity;
	}

	// ---------- SAVE SLOT SELECTION LOGIC ----------------

	public bool IsSelectingSaveSlot()
	{
		return m_bSelectingSaveSlot;
	}
	public void InitSaveSlotUI()
	{
		m_cSaveSlotSelection.UpdateSaveSlotButtons();
		// Buttons are refreshed from save data before the panel shows; m_bSelectingSaveSlot blocks
		// ordinary back handling in Update and enables the Escape exit dialog.
		m_bSelectingSaveSlot = true;
		enablePanel(m_cSaveSlotSelection);
		m_currentPanel.SetSelectedObject();
	}


	public void SaveSlotToFrontEnd()
	{
		// Co-op is switched off and all panel data reloaded before the intro runs, so each entry
		// from the slot picker starts the menus fresh.
		m_cLeaderBoard.SetDifficultyToGameDifficulty();
		GlobalSettings.getSettingsData().m_bCoop = false;
		ReloadFrontEndData();
		m_bSelectingSaveSlot = false;

		DoInitialAbeTransitionIn();
	}
	
	private void BackToSaveSlotSelect()
	{
		// Controls stay disabled through the goodbye and climb-out, and clearing m_menuStarted
		// lets the greeting run again on the next entry.
		m_frontEnd.ResetFirstButton();
		m_menuStarted = false;
		m_currentPanel.TurnOffOffest();
		DisableControls();

		ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward,
   		AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);

		StartGoodbye();
	}

	public void BackViaTouch()
	{
		m_backViaTouch = true;
	}

	private void ActivateSaveSlotSelection()
	{
		m_bSelectingSaveSlot = true;
		FinishTransition();
		InitSaveSlotUI();
	}

	private void ClearCameraOnFinishedAnimation()
	{
		// The lookup is repeated for each access; when the camera has no ActiveAnimation yet,
		// there is nothing to clear.
		if (m_cCamera.animation.GetComponent<ActiveAnimation>())
		{
			m_cCamera.animation.GetComponent<ActiveAnimation>().eventReceiver = null;
			m_cCamera.animation.GetComponent<ActiveAnimation>().callWhenFinished = string.Empty;
		}
	}

	public void SetBackgroundPanelsActive(bool bLoadScreenActive, bool bChapterSelectBackgroundActive)
	{
		m_NewGameParent.SetActive(bLoadScreenActive);
		m_levelSelectParent.SetActive(bChapterSelectBackgroundActive);
	}

	// ---------------- RESET BUTTON DATA ---------------
	private void ReloadFrontEndData()
	{
		(m_levelSelect as ChapterSelectPanel).InitChapterData();
		(m_cMoviePlayer as MoviePlayerPanel).InitMovieData();
		// Chapter and movie lists are rebuilt, then every panel's first-button focus is reset.
		m_frontEnd.ResetFirstButton();
		
		ResetSubFrontEndButtons();
		ResetSubBeginButtons();
		ResetSubSettingsButtons();
		ResetSubExtrasButtons();
	}

	private void ResetSubFrontEndButtons()
	{
		m_cSettingsTopLevelPanel.ResetFirstButton();
		m_begin.ResetFirstButton();
		m_cExtras.ResetFirstButton();
	}
	private void ResetSubBeginButtons()
	{
		m_modeSelect.ResetFirstButton();
		m_levelSelect.ResetFirstButton();
		m_levelSelectDebug.ResetFirstButton();
	}
	private void ResetSubExtrasButtons()
	{
		m_cMoviePlayer.ResetFirstButton();
	}

	public void LoadCorruptError()
	{
		// Only sets the flag; Update decides when and how the error is shown.
		m_bLoadCorruptError = true;
	}

	public void DLCAvailableConfim()
	{
		// The seen flag is set and saved when the notice opens, so it shows only once however the
		// dialog is answered.
		GlobalSettings.getSettingsData().m_bPlayerSeenAlfDLCMessage = true;
		ActivateConfirmation (ConfirmationPanel.ConfirmationType.AlfDLCAvailable);
		App.SaveLoadSystem.SerializeSettingsData ();
	}
}
