/*
 * Runs a two-step new-game screen where the player first picks a difficulty and then one player or
 * co-op, and the result is passed to MainMenuController.StartNewGameAnimations. The flags
 * m_bInPlayerSelect and m_b1PSelected decide which title key appears and which of three
 * description widgets SetDifficultyText shows. Each transition pairs
 * MenuController.StartTransition with FinishTransition, toggles the parent objects of the button
 * groups, and fades the title out and back in with refreshed text. Going back to difficulty plays
 * "From Player Select", and that animation calls FinishModeSelectTransition when it finishes.
 */
using UnityEngine;

public class ModeSelectPanel : MainMenuPanel
{
	public TweenAlpha m_cTitleFader;
	public TweenAlpha m_cDifficultyFader;
	
	public UIWidget m_cDifficultyWidget;
	public UIWidget m_cTitleWidget;
	
	public JALVINOMenuLocalisation m_cTitleText;
	public JALVINOMenuLocalisation m_cDifficultyText;
	
	public UIWidget m_cMediumDifficultyWidget;
	public UIWidget m_cSinglePlayerWidget;
	public UIWidget m_cEasyHardCoopWidget;
	
	public MainMenuButton m_cEasyButton;
	public MainMenuButton m_cMediumButton;
	public MainMenuButton m_cHardButton;
	MainMenuButton m_cCurrentDifficultyButton;
	
	public MainMenuButton m_c1PlayerButton;
	public MainMenuButton m_cCoopButton;
	MainMenuButton m_cCurrentPlayerButton;
	
	/// <summary>
	/// Defaults to Normal, which matches m_cMediumButton, the starting difficulty button set in
	/// Awake.
	/// </summary>
	App.DifficultyLevel m_eSelectedDifficulty = App.DifficultyLevel.Normal;
	
	bool m_bInPlayerSelect = false;
	bool m_b1PSelected = true;

	// Use this for initialization
	public override void Awake () 
	{
		base.Awake();
		
		m_cCurrentDifficultyButton = m_cMediumButton;
		m_cCurrentPlayerButton = m_c1PlayerButton;
		
		// Both flags are at their defaults here, so Normal shows the medium widget with an empty
		// label.
		SetDifficultyText();
	}
	
	public void FadeDifficultyTextIn()
	{
		m_cDifficultyFader.PlayForward();
	}
	
	public void FadeDifficultyTextOut()
	{
		m_cDifficultyFader.PlayReverse();
	}
	
	void FadeTitleIn()
	{
		SetDifficultyText();
		SetTitleText();
		
		m_cTitleFader.PlayForward();
		// The handler removes itself, so a later finish of the title tween does not call
		// FadeTitleIn again.
		m_cTitleFader.RemoveOnFinished(new EventDelegate(this, "FadeTitleIn"));
	}
	
	void FadeTitleOut()
	{
		m_cTitleFader.PlayReverse();
		// When the reverse fade ends, FadeTitleIn sets the text for the new step and fades it back
		// in, so the label only changes while it is hidden.
		m_cTitleFader.SetOnFinished(new EventDelegate(this, "FadeTitleIn"));
	}
	
	void SetTitleText()
	{
		if(m_bInPlayerSelect)
		{
			m_cTitleText.SetKey("fend_selectplayers");
		}
		else
		{
			m_cTitleText.SetKey("fend_selectdiff");
		}
	}
	
	public void StartModeSelectTransition()
	{
		// The flags are set before the fade, so text refreshed at fade-in describes the player
		// step with single player chosen. BackToModeSelect clears m_bInPlayerSelect immediately
		// after calling this, before the fade ends.
		m_b1PSelected = true;
		m_bInPlayerSelect = true;
		
		m_cMenuController.StartTransition();		
		
		// Both button groups stay enabled while the animation plays, and a later step hides one of
		// them.
		SetDifficultyButtonsActive(true);
		SetPlayerButtonsActive(true);
		
		FadeTitleOut();
		FadeDifficultyTextOut();
	}
	
	public void FinishModeSelectTransition()
	{
		m_cMenuController.FinishTransition();
		
		SetPlayerButtonsActive(false);
		FadeDifficultyTextIn();
	}
	
	public void DifficultySelected()
	{
		// Focus moves to the last player button chosen (1 player at start), but only if that
		// button's element is active.
		updateFirstButton(m_cCurrentPlayerButton);
		
		SetDifficultyButtonsActive(false);
		FadeDifficultyTextIn();
	}
	
	public void BackToModeSelect()
	{
		StartModeSelectTransition();
		
		m_bInPlayerSelect = false;
		
		updateFirstButton(m_cCurrentDifficultyButton);
		
		// When the animation ends, it calls FinishModeSelectTransition on this object, which ends
		// the controller transition.
		ActiveAnimation pAnim = ActiveAnimation.Play(m_cAnimator, "From Player Select", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
		pAnim.eventReceiver = gameObject;
		pAnim.callWhenFinished = "FinishModeSelectTransition";
	}
	
	public void SetDifficultyButtonsActive(bool bActive)
	{
		// The parent object is toggled rather than the button itself, so everything under that
		// parent shows or hides with it.
		m_cEasyButton.transform.parent.gameObject.SetActive(bActive);
		m_cMediumButton.transform.parent.gameObject.SetActive(bActive);
		m_cHardButton.transform.parent.gameObject.SetActive(bActive);
	}
	
	public void SetPlayerButtonsActive(bool bActive)
	{
		m_c1PlayerButton.transform.parent.gameObject.SetActive(bActive);
		m_cCoopButton.transform.parent.gameObject.SetActive(bActive);
	}
	
	public void SelectEasy()
	{		
		m_eSelectedDifficulty = App.DifficultyLevel.Easy;
		
		m_cCurrentDifficultyButton = m_cEasyButton;
		
		SetDifficultyText();
		
		// Choosing a difficulty also resets the player choice to single player, which refreshes
		// the text a second time.
		SinglePlayerButtonSelected();
	}
	
	public void SelectMedium()
	{
		m_eSelectedDifficulty = App.DifficultyLevel.Normal;
		
		m_cCurrentDifficultyButton = m_cMediumButton;
			
		SetDifficultyText();
		
		SinglePlayerButtonSelected();
	}
	
	public void SelectHard()
	{
		m_eSelectedDifficulty = App.DifficultyLevel.Hard;
		
		m_cCurrentDifficultyButton = m_cHardButton;
		
		SetDifficultyText();
		
		SinglePlayerButtonSelected();
	}
	
	void SetDifficultyText()
	{
		// In player select, 1P shows the single-player widget, while co-op shows the shared
		// easy/hard/co-op widget with "fend_2p_desc". Otherwise the difficulty decides: for
		// example, Easy puts "fend_desc_easy" in the shared widget, and Normal clears the label
		// and shows the medium widget. Each branch leaves exactly one of the three widgets active.
		if(m_bInPlayerSelect)
		{
			if(m_b1PSelected)
			{
				m_cSinglePlayerWidget.gameObject.SetActive(true);
				m_cEasyHardCoopWidget.gameObject.SetActive(false);
				m_cMediumDifficultyWidget.gameObject.SetActive(false);
			}
			else
			{
				m_cDifficultyText.SetKey("fend_2p_desc");
				m_cEasyHardCoopWidget.gameObject.SetActive(true);
				m_cSinglePlayerWidget.gameObject.SetActive(false);
				m_cMediumDifficultyWidget.gameObject.SetActive(false);
			}
		}
		else
		{
			switch(m_eSelectedDifficulty)
			{
			case App.DifficultyLevel.Easy:
				m_cDifficultyText.SetKey("fend_desc_easy");
				m_cEasyHardCoopWidget.gameObject.SetActive(true);
				m_cSinglePlayerWidget.gameObject.SetActive(false);
				m_cMediumDifficultyWidget.gameObject.SetActive(false);
			break;
			case App.DifficultyLevel.Normal:
				m_cDifficultyText.SetLabel(string.Empty);
				m_cMediumDifficultyWidget.gameObject.SetActive(true);
				m_cSinglePlayerWidget.gameObject.SetActive(false);
				m_cEasyHardCoopWidget.gameObject.SetActive(false);
			break;
			case App.DifficultyLevel.Hard:
				m_cDifficultyText.SetKey("fend_desc_hard");
				m_cEasyHardCoopWidget.gameObject.SetActive(true);
				m_cSinglePlayerWidget.gameObject.SetActive(false);
				m_cMediumDifficultyWidget.gameObject.SetActive(false);
			break;
			}
		}
	}
	
	public void PlayerModeSelected()
	{
		// The player count is passed through the global settings flag, while the difficulty goes
		// to the controller as an argument.
		GlobalSettings.getSettingsData().m_bCoop = false;
		
		(m_cMenuController as MainMenuController).StartNewGameAnimations(m_eSelectedDifficulty);
	}
	
	public void CoopModeSelected()
	{
		GlobalSettings.getSettingsData().m_bCoop = true;
		
		(m_cMenuController as MainMenuController).StartNewGameAnimations(m_eSelectedDifficulty);
	}

	public void SinglePlayerButtonSelected()
	{
		m_b1PSelected = true;
		SetDifficultyText();
	}
	
	public void CoopButtonSelected()
	{
		m_b1PSelected = false;
		SetDifficultyText();
	}

}
