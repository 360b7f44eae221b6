/*
 * Drives the in-game pause menu on top of the MenuController base. It fades the game out, shows
 * either the main pause panel or a start confirmation, and routes back presses through the
 * confirmation, controller-layout, touch-layout and panel levels. Leaving the menu plays
 * out-animations whose finish callback, named by string, calls ResumeGame, which unpauses and then
 * runs any load stored in m_eLoadState. If a leave request arrives while a confirmation or
 * controller layout is open, m_bUnPauseGameAfterTransition is set and that view closes first. The
 * overridden finish callbacks then call AnimateMenuBackToGame again. The controller also cycles a
 * fixed set of touch-help images that are looked up by name in Awake.
 */
using UnityEngine;

public class pauseMenuController : MenuController
{
	private enum LoadState
	{
		None,
		Load,
		Checkpoint,
		Chapter,
	}

	public MainMenuPanel m_cMainPausePanel;
	public MainMenuPanel m_cLoadGamePanel;
	public Animator m_cBackgroundAnimator;
	public TweenColor m_cColourTween;
	public MainMenuButton m_cLoadQuickSaveButton;
	/// <summary>
	/// Invalid opens the menu on the main pause panel. Any other value opens straight into that
	/// confirmation, and finishing it closes the whole menu.
	/// </summary>
	public ConfirmationPanel.ConfirmationType m_eStartConfirmationScreen = ConfirmationPanel.ConfirmationType.Invalid;

	/// <summary>
	/// Set in DoInitialTransitionIn. When true, closing is driven by the background animation alone
	/// and the confirmation's finish returns to the game.
	/// </summary>
	private bool m_bIsConfirmationScreen = false;
	private int mTouchHelpIdx = 0;		// current index
	private const int NUM_HELP = 9;
	/// <summary>
	/// Filled by name in Awake. Slot indices are the values mTouchHelpIdx steps through.
	/// </summary>
	private GameObject[] HELP_OBJECTS = new GameObject[NUM_HELP];
	/// <summary>
	/// Set when leaving had to close a confirmation or controller layout first. The matching finish
	/// callback clears it and resumes the exit.
	/// </summary>
	private bool m_bUnPauseGameAfterTransition = false;

	/// <summary>
	/// Tells ResumeGame which load to run after unpausing. ResumeGame resets it to None.
	/// </summary>
	private LoadState m_eLoadState = LoadState.None;

	private void Awake()
	{
		// set help 
		mTouchHelpIdx = 0;
		// GameObject.Find returns only active objects, so each help object must be active when
		// Awake runs. A missing one stays null, and the SetActive calls below would throw.
		HELP_OBJECTS[0] = GameObject.Find("HelpWalkRun");
		HELP_OBJECTS[1] = GameObject.Find("HelpJump");
		HELP_OBJECTS[2] = GameObject.Find("HelpUse");
		HELP_OBJECTS[3] = GameObject.Find("HelpCrouch");
		HELP_OBJECTS[4] = GameObject.Find("HelpSneak");
		HELP_OBJECTS[5] = GameObject.Find("HelpChant");
		HELP_OBJECTS[6] = GameObject.Find("HelpThrow");
		HELP_OBJECTS[7] = GameObject.Find("HelpGamespeak1");
		HELP_OBJECTS[8] = GameObject.Find("HelpGamespeak2");

		// Hides every image and then shows only slot 0, so the display matches mTouchHelpIdx = 0.
		for (int i = 0; i < NUM_HELP; ++i) {
			HELP_OBJECTS[i].SetActive(false);
		}
		HELP_OBJECTS[0].SetActive(true);
	}
	
	/// <summary>
	/// Shows on before hiding off; if both were equal, the object would end hidden. Prev and Next
	/// never pass equal indices while NUM_HELP &gt; 1.
	/// </summary>
	public void ChangeHelpImage( int on, int off  )
	{
		HELP_OBJECTS[on].SetActive(true);
		HELP_OBJECTS[off].SetActive(false);
	}

	public void PrevTouchHelp()
	{
		// Wraps backward, so index 0 goes to 8; otherwise it steps down by one.
		int new_idx = (mTouchHelpIdx == 0) ?
			NUM_HELP - 1 :
			mTouchHelpIdx - 1;
		ChangeHelpImage(new_idx, mTouchHelpIdx );
		mTouchHelpIdx = new_idx;
	}

	public void NextTouchHelp()
	{
		AkSoundEngine.PostEvent( "Play_fe_ui_enter", gameObject );
		
		// Wraps forward, so index 8 goes to 0; otherwise it steps up by one.
		int new_idx = (mTouchHelpIdx == NUM_HELP - 1) ?
			0 :
				mTouchHelpIdx + 1;
		ChangeHelpImage(new_idx, mTouchHelpIdx );
		mTouchHelpIdx = new_idx;
		
	}

	private void Start() 
	{
		// Hidden until the In animation with EnableThenPlay turns it back on in
		// DoInitialTransitionIn.
		m_cBackgroundAnimator.gameObject.SetActive(false);
		// The camera is handed to App before base.Start runs.
		App.getInstance().SetCamera(Camera.main, m_cCamera );

		base.Start();
		// Each panel is enabled and then disabled, leaving both hidden before the transition shows
		// one. m_currentPanel starts as the main panel, so the back-button logic treats the menu
		// as the top level.
		enablePanel(m_cMainPausePanel);
		enablePanel(m_cLoadGamePanel);
		disablePanel(m_cMainPausePanel);
		disablePanel(m_cLoadGamePanel);
		m_currentPanel = m_cMainPausePanel;

		FadeGameOut();

		// Without a quick save, the load button is removed and the load panel's first selection
		// moves to button index 1.
		if( App.getInstance().m_saveload.CanLoadQuickSave() == false ) 
		{
			m_cLoadQuickSaveButton.RemoveElementFromMenu();
			m_cLoadGamePanel.updateFirstButton(m_cLoadGamePanel.m_buttons[1]);
		}
	}

	private void FadeGameIn()
	{
		// Plays the same colour tween as FadeGameOut in reverse.
		m_cColourTween.PlayReverse();
	}

	private void FadeGameOut()
	{
		m_cColourTween.PlayForward();
		DoInitialTransitionIn();
	}

	private void DoInitialTransitionIn()
	{
		StartTransition();

		if(m_eStartConfirmationScreen == ConfirmationPanel.ConfirmationType.Invalid)
		{
			m_bIsConfirmationScreen = false;
			ActivateMainPauseMenu();
		}
		else
		{
			m_bIsConfirmationScreen = true;
			ActivateConfirmation(m_eStartConfirmationScreen);
		}

		// EnableThenPlay re-enables the background object that Start hid, then plays its In clip.
		ActiveAnimation Anim = ActiveAnimation.Play( m_cBackgroundAnimator, "In", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable );
	} 


	private void Update()
	{
		// HAX - Clear the selected object when you hit back to stop selection popping
		if (InputManager.MenuBack() || Input.GetKeyDown(UICamera.eventHandler.cancelKey0) || Input.GetKeyDown(UICamera.eventHandler.cancelKey1))
		{
			// Clear the selected object when you hit back to stop selection popping
			UICamera.selectedObject = null;
			
			// Back presses close the innermost open view first: confirmation, then controller
			// layout, then touch-layout editing or sub-panels.
			if(m_bIsInConfirmation)
			{
				BackFromConfirmation();
			}
			else if(m_bIsInControllerLayout)
			{
				BackFromControllerLayout();
			}
			else
			{
				// At the top-level panel, back closes the whole menu and resumes the game.
				if (m_currentPanel == m_cMainPausePanel)
				{
					AnimateMenuBackToGame();
				}
				else if (InputManager.IsEditingTouchLayout())
				{
					EndButtonLayout();
				}
				else
				{
					if (m_currentPanel == m_cSettingsSubLevelPanel)
					{
						BackToSettings();
						AkSoundEngine.PostEvent("Play_fe_ui_exit", gameObject);
					}
					else if (m_currentPanel == m_cLoadGamePanel || m_currentPanel == m_cSettingsTopLevelPanel)
					{
						AnimateMenuBackToMainPauseMenu();
						AkSoundEngine.PostEvent("Play_fe_ui_exit", gameObject);
					}
				}
			}
		}
	}

	public void QuitConfirmation()
	{
		ActivateConfirmation(ConfirmationPanel.ConfirmationType.QuitGame);
	}

	public void StartQuitGameTransition()
	{
		StartTransition();
		// The background and the panel animate out together. Only the panel animation's finish
		// calls QuitToMainMenu, by name.
		ActiveAnimation Anim = ActiveAnimation.Play( m_cBackgroundAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable );
		ActiveAnimation EndAnim = ActiveAnimation.Play( m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable );
		EndAnim.eventReceiver = gameObject;
		EndAnim.callWhenFinished = "QuitToMainMenu";
	}

	public override void FinishConfirmationTransition()
	{
		base.FinishConfirmationTransition();
		// A menu that opened on a confirmation closes entirely once that confirmation finishes.
		if(m_bIsConfirmationScreen)
		{
			AnimateMenuBackToGame();
		}
	}

	public void ActivateMainPauseMenu()
	{
		enablePanelAnimation(m_cMainPausePanel);

		// Moves the first selection to button 2 after the load panel and to button 3 after the top
		// settings panel. Otherwise the panel keeps its current first button.
		if (m_lastPanel == m_cLoadGamePanel)
		{
			m_cMainPausePanel.updateFirstButton(m_cMainPausePanel.m_buttons[2]);
		}
		else if (m_lastPanel == m_cSettingsTopLevelPanel)
		{
			m_cMainPausePanel.updateFirstButton(m_cMainPausePanel.m_buttons[3]);
		}
	}

	public void ActivateLoadGameMenu()
	{
		enablePanelAnimation(m_cLoadGamePanel);
	}

	public void AnimateMenuBackToGame()
	{
		// An open confirmation or controller layout must close first. The flag makes its finish
		// callback call this method again.
		if(m_bIsInConfirmation)
		{
			m_bUnPauseGameAfterTransition = true;
			BackFromConfirmation();
		}
		else if(m_bIsInControllerLayout)
		{
			m_bUnPauseGameAfterTransition = true;
			BackFromControllerLayout();
		}
		else
		{
			FadeGameIn();
			ActiveAnimation Anim = ActiveAnimation.Play( m_cBackgroundAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable );
			StartTransition();

			// When the menu opened on a confirmation, no panel out-animation is played, so the
			// background animation's finish calls ResumeGame.
			if(m_bIsConfirmationScreen)
			{
				Anim.eventReceiver = gameObject;
				Anim.callWhenFinished = "ResumeGame";
			}
			else
			{
				if (m_currentPanel == m_cSettingsSubLevelPanel)
				{
					m_cSettingsSubLevelPanel.AnimateBannerOut();
				}
    		
				// DisableAfterForward hides the panel once its Out clip ends, and the finish then
				// calls ResumeGame by name.
				ActiveAnimation ButtonAnim = ActiveAnimation.Play( m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward );
				ButtonAnim.eventReceiver = gameObject;
				ButtonAnim.callWhenFinished = "ResumeGame";
			}

			AkSoundEngine.PostEvent( "Play_resume_game", gameObject );
		}
	}

	public void AnimateMenuBackToMainPauseMenu()
	{
		StartTransition();
		// The current panel animates out and is disabled, then ActivateMainPauseMenu runs by name.
		ActiveAnimation Anim = ActiveAnimation.Play( m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward );
		Anim.eventReceiver = gameObject;
		Anim.callWhenFinished = "ActivateMainPauseMenu";

		// Leaving the top settings panel sets App's m_bSerializeSettings flag.
		if(m_currentPanel == m_cSettingsTopLevelPanel)
		{
			App.getInstance().m_bSerializeSettings = true;
		}
	}

	public void BackFromControllerLayout()
	{
		disablePanel(m_cControllerLayout);
		enablePanelAnimation(m_cMainPausePanel);
	}

	public override void FinishFromControllerLayoutTransition()
	{
		base.FinishFromControllerLayoutTransition();

		// The flag is cleared before calling AnimateMenuBackToGame, so that call takes its normal
		// exit path instead of looping.
		if(m_bUnPauseGameAfterTransition)
		{
			m_bUnPauseGameAfterTransition = false;
			AnimateMenuBackToGame();
		}
	}

	public override void BackFromConfirmationCallback()
	{
		base.BackFromConfirmationCallback();

		// The flag is cleared before calling AnimateMenuBackToGame, so that call takes its normal
		// exit path instead of looping.
		if(m_bUnPauseGameAfterTransition)
		{
			m_bUnPauseGameAfterTransition = false;
			AnimateMenuBackToGame();
		}
	}

	/// <summary>
	/// Runs as a finish callback named by string from the exit animations. It unpauses first and
	/// then starts the stored load; None starts nothing.
	/// </summary>
	public void ResumeGame()
	{
		App.getInstance().unPauseGame();

		switch(m_eLoadState)
		{
			case LoadState.Load : 		App.getInstance().LoadQuickSave(); 									break;
			case LoadState.Checkpoint : App.getInstance().LoadCheckpoint(); 								break;
			case LoadState.Chapter : 	App.getInstance().StartChapterLoadFromMenu(App.getInstance().m_eCurrentChapter);	break;
		}
		m_eLoadState = LoadState.None;
	}

	public void DoQuickSave()
	{
		App.getInstance().SaveQuickSave();
	}

	public void QuickLoadConfirmation()
	{
		ActivateConfirmation(ConfirmationPanel.ConfirmationType.LoadQuickSave);
	}

	public void DoQuickLoad()
	{
		// Records the load for ResumeGame and closes the menu. The quick load therefore starts
		// only after the exit animation finishes.
		m_eLoadState = LoadState.Load;
		AnimateMenuBackToGame();
	}

	public void RestartCheckpointConfirmation()
	{
		ActivateConfirmation(ConfirmationPanel.ConfirmationType.RestartCheckpoint);
	}

	public void DoRestartCheckpoint()
	{
		// The checkpoint reload waits for ResumeGame in the same way.
		m_eLoadState = LoadState.Checkpoint;
		AnimateMenuBackToGame();
	}

	public void RestartChapterConfirmation()
	{
		ActivateConfirmation(ConfirmationPanel.ConfirmationType.RestartChapter);
	}

	public void DoRestartChapter()
	{
		// Restarts the chapter held in App's m_eCurrentChapter once ResumeGame runs.
		m_eLoadState = LoadState.Chapter;
		AnimateMenuBackToGame();
	}

	public void QuitToMainMenu()
	{
		App.getInstance().QuitGameToFrontEnd(true);
	}

	private void ResetSubPauseMenuButtons()
	{
		m_cSettingsTopLevelPanel.ResetFirstButton();
		m_cLoadGamePanel.ResetFirstButton();
	}
}
