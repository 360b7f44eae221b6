/*
 * Runs the save-slot screen: three slot buttons are filled from the App's SaveSlotData, choosing
 * one loads that file, and a delete confirmation erases the slot held in m_nCurrentSlot. A
 * cross-save view with upload and download buttons is entered and left through per-slot
 * animations, and m_bIsInCrossSave steers input, focus and which offsets are enabled. Each frame
 * it checks for delete and cancel input and copies the controller's confirmation state onto the
 * slot buttons. It also maps chapters to materials.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveSlotSelectionPanel : MainMenuPanel
{
	SaveSlotData m_cSaveSlots;
	
	public SaveSlotSelectionButton	m_cSaveSlotButton1;
	public SaveSlotSelectionButton	m_cSaveSlotButton2;
	public SaveSlotSelectionButton	m_cSaveSlotButton3;
	public SaveSlotSelectionButton	m_cSaveSlotButtonCrossSave;
	
	/// <summary>
	/// Holds the slot number, 1 to 3, that delete, cross save and SlotExists act on; the DeleteSlot
	/// methods set it.
	/// </summary>
	public int m_nCurrentSlot;
	
	public Material m_matRuptureFarms;
	public Material	m_matStockyardEscape;
	
	public Material m_matMonsaicLines;
	
	public Material m_matParamonia;
	public Material m_matParamonianTemple;
	public Material m_matParamonianNests;
	
	public Material m_matScrabania;
	public Material m_matScrabanianTemple;
	public Material m_matScrabanianNests;
	
	public Material m_matFreeFireZone;
	
	public Material m_matRescueZulag1;
	public Material m_matRescueZulag2;
	public Material m_matRescueZulag3;
	public Material m_matRescueZulag4;
	
	public Material m_matTheBoardroom;
	
	public Material m_matDLC;
	
	Dictionary<LevelList.Chapters, Material> m_dctMaterialsForChapter = new Dictionary<LevelList.Chapters, Material>();
	
	bool m_bIsInCrossSave = false;
	public MainMenuButton m_cUploadButton;
	public MainMenuButton m_cDownloadButton;

	// Use this for initialization
	public override void Awake () 
	{
		base.Awake ();
		// Built here because a C# field initialiser cannot read other instance fields. Alf shares
		// the DLC material.
		m_dctMaterialsForChapter = new Dictionary<LevelList.Chapters, Material>
    	{
                {LevelList.Chapters.RuptureFarms, m_matRuptureFarms},
                {LevelList.Chapters.StockyardEscape, m_matStockyardEscape},
                {LevelList.Chapters.MonsaicLines, m_matMonsaicLines},
				{LevelList.Chapters.Paramonia, m_matParamonia},
				{LevelList.Chapters.ParamonianTemple, m_matParamonianTemple},
				{LevelList.Chapters.ParamonianNests, m_matParamonianNests},
				{LevelList.Chapters.Scrabania, m_matScrabania},
				{LevelList.Chapters.ScrabanianTemple, m_matScrabanianTemple},
				{LevelList.Chapters.ScrabanianNests, m_matScrabanianNests},
				{LevelList.Chapters.FreeFireZone, m_matFreeFireZone},
				{LevelList.Chapters.RescueZulag1, m_matRescueZulag1},
				{LevelList.Chapters.RescueZulag2, m_matRescueZulag2},
				{LevelList.Chapters.RescueZulag3, m_matRescueZulag3},
				{LevelList.Chapters.RescueZulag4, m_matRescueZulag4},
				{LevelList.Chapters.TheBoardroom, m_matTheBoardroom},
				{LevelList.Chapters.Alf, m_matDLC},
    	};
	}
	
	void Update()
	{
		// Input is handled only while this panel is the controller's current panel and its
		// controls are not disabled.
		if (m_cMenuController.m_currentPanel == this && !m_cMenuController.AreControlsDisabled())
		{
			// if deleting stuff
			if (SlotExists() && InputManager.MenuInteractButton() && !m_bIsInCrossSave && InputManager.IsGamepadConnected())
			{
				//The BPS Y button (also called PS3 laser pointer) is commonly used to delete the marked file(s).
				m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.DeleteSave);
			}
			else if (UnityEngine.Input.GetKeyDown(UICamera.eventHandler.cancelKey0) || UnityEngine.Input.GetKeyDown(UICamera.eventHandler.cancelKey1))
			{
				// Cancel matters only inside cross save; outside it, this panel does nothing with
				// cancel.
				if(m_bIsInCrossSave)
				{
					LeaveCrossSave();
					AkSoundEngine.PostEvent("Play_fe_ui_exit",gameObject);
				}
			}
		}
		
		// Cross save button stuff
		{
			// If we're in a confirmation, disable all the cross save buttons
			if(m_cMenuController.m_bIsInConfirmation)
			{
				// This is a static flag, so it disables every SaveSlotSelectionButton at once, and
				// it is rewritten every frame to follow the confirmation state.
				SaveSlotSelectionButton.m_bDisabled = true;
			}
			else
				SaveSlotSelectionButton.m_bDisabled = false;
		}
	}
	
	public void DeleteSlot1()
	{
		// The slot must be recorded before the confirmation opens, because EraseSlot reads
		// m_nCurrentSlot.
		m_nCurrentSlot = 1;
		m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.DeleteSave);
	}
	
	public void DeleteSlot2()
	{
		m_nCurrentSlot = 2;
		m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.DeleteSave);
	}
	
	public void DeleteSlot3()
	{
		m_nCurrentSlot = 3;
		m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.DeleteSave);
	}
	
	public void GoToCrossSave()
	{
		m_bIsInCrossSave = true;
		
		// Clears the cross-save slot display and stores the slot on the App, so that
		// SetSelectedObject can refocus this slot's button after leaving cross save.
		m_cSaveSlotButtonCrossSave.UpdateData(null);
		App.getInstance().CurrentSaveSlot = m_nCurrentSlot;
		
		AnimateCrossSave("In");
	}
	
	public void LeaveCrossSave()
	{
		m_bIsInCrossSave = false;
		
		AnimateCrossSave("Out");
	}
	
	void AnimateCrossSave(string strAnimType)
	{
		// Focus is cleared first so that no button is selected while the panel animates.
		UICamera.selectedObject = null;
		
		m_cMenuController.StartTransition();
		
		// The clip name joins the slot number and direction, so slot 2 entering plays "Slot2In".
		// Its finish calls FinishTransition on the controller, ending the transition started
		// above.
		ActiveAnimation pAnim = ActiveAnimation.Play(m_cAnimator, "Slot" + m_nCurrentSlot + strAnimType , AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
		pAnim.eventReceiver = m_cMenuController.gameObject;
		pAnim.callWhenFinished = "FinishTransition";
	}
	
	public void DoCrossSaveDownload()
	{}
	
	public void DoCrossSaveUpload()
	{}
	
	public void UpdateSaveSlotButtons()
	{
		// The data is fetched again from the App on each call, and SlotExists and EraseSlot read
		// this cached copy. With no data, all three buttons receive null.
		m_cSaveSlots = App.getInstance().GetSaveSlotData();
		
		if(m_cSaveSlots != null)
		{
			m_cSaveSlotButton1.UpdateData(m_cSaveSlots.GetSaveSlotData(1));
			m_cSaveSlotButton2.UpdateData(m_cSaveSlots.GetSaveSlotData(2));
			m_cSaveSlotButton3.UpdateData(m_cSaveSlots.GetSaveSlotData(3));
		}
		else
		{		
			m_cSaveSlotButton1.UpdateData(null);
			m_cSaveSlotButton2.UpdateData(null);
			m_cSaveSlotButton3.UpdateData(null);
		}
	}
	
	public void UpdateCrossSaveSlot(App.AppObjectState state)
	{
		SaveSlotData.IndividualSaveSlotData cSlotData = new SaveSlotData.IndividualSaveSlotData();
		cSlotData.m_eRescueStatus = state.m_eSavedRescueStatus;
		// For example, a saved value of 42 becomes the text "42%".
		cSlotData.m_strMudsRescuedPercentage = state.m_nSavedMudsRescuedPercentage.ToString() + "%";
		
		cSlotData.m_fTimePlayed = state.TotalTime;
		
		cSlotData.m_eDifficulty = state.m_eDifficultyLevel;
			
		// Records the time of this call, not the time the state was saved, formatted as
		// hours:minutes.seconds followed by day/month/two-digit year.
		cSlotData.m_strTimeDateSaved = System.DateTime.Now.ToString("HH:mm.ss - dd/MM/yy");
		
		cSlotData.m_eChapter = state.m_eSavedCurrentChapter;
		
		m_cSaveSlotButtonCrossSave.UpdateData(cSlotData);
		
	}
	
	public void SelectSlot(int nSlot)
	{
		AkSoundEngine.PostEvent("Play_fe_ui_enter",m_cMenuController.gameObject);
		(m_cMenuController as MainMenuController).StartTransitionNoConfirmation();
		// The no-confirmation transition starts before loading, and if LoadSaveFile returns false
		// the controller's SaveSlotToFrontEnd is called.
		if(!App.getInstance().LoadSaveFile(nSlot))
		{
			(m_cMenuController as MainMenuController).SaveSlotToFrontEnd();
		}
	}
	
	public override void SetSelectedObject()
	{
		if(m_bIsInCrossSave)
		{
			m_firstButton = m_cUploadButton;
			
			EnableScrossSaveOffsets();
		}
		else
		{
			// Focus follows the App's current slot; any value other than 1 to 3 keeps the previous
			// m_firstButton.
			switch(App.getInstance().CurrentSaveSlot)
			{
				case 1:
				m_firstButton = m_cSaveSlotButton1;
				break;
					
				case 2:
				m_firstButton = m_cSaveSlotButton2;
				break;
					
				case 3:
				m_firstButton = m_cSaveSlotButton3;
				break;
			}
			
			EnableSaveSlotOffsets();
		}
		
		if (m_firstButton != null)
		{
			UICamera.selectedObject = m_firstButton.gameObject;
		}
	}
	
	void EnableSaveSlotOffsets()
	{
		m_cSaveSlotButton1.m_offest.enabled = true;
		m_cSaveSlotButton2.m_offest.enabled = true;
		m_cSaveSlotButton3.m_offest.enabled = true;
	}
	
	void EnableScrossSaveOffsets()
	{
		m_cUploadButton.m_offest.enabled = true;
		m_cDownloadButton.m_offest.enabled = true;
	}
	
	public void EraseSlot()
	{
		AkSoundEngine.PostEvent("Play_fe_ui_save_delete", m_cMenuController.gameObject);
		// The cached slot data is erased first, then the App's file, and then the buttons are
		// refreshed from the App.
		m_cSaveSlots.EraseData(m_nCurrentSlot, false);
		App.getInstance().EraseSaveFile(m_nCurrentSlot);
		UpdateSaveSlotButtons();
	}
	
	bool SlotExists()
	{
		if(m_cSaveSlots != null)
		{
			// Returns true when the cached data has an entry for m_nCurrentSlot; before
			// UpdateSaveSlotButtons has filled the cache, it returns false.
			return (m_cSaveSlots.GetSaveSlotData(m_nCurrentSlot) != null);
		}
		return false;
	}
	
	public Material GetMaterialForChapter(LevelList.Chapters eChapter)
	{
		// The dictionary indexer is used, so a chapter missing from the map throws
		// KeyNotFoundException.
		return m_dctMaterialsForChapter[eChapter];
	}
}
