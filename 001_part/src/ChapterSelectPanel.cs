/*
 * A chapter-select menu panel that caches display strings for each chapter (rescue status,
 * percentage rescued, best time) and tracks which chapter is picked for loading. With a gamepad,
 * the Load...Chapter methods set m_eChapterToLoad and ConfirmChapterSelection opens the
 * controller's confirmation. With touch, Instaload selects on the first tap and confirms on a
 * second tap of the same chapter, and each frame UpdateTouch hides the buttons while confirmation
 * is up and steps the selection on slide gestures. Button index i stands for GetChapter(i), for
 * fifteen fixed chapters; the DLC chapter has no index in that range.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterSelectPanel : ScrollViewPanel
{
	public MainMenuChapterSelectList m_cLevelList;

	public JALVINOMenuLocalisation m_cChapterRescueStatus;
	public UILabel	m_cChapterMudPercentage;
	public UILabel	m_cChapterTime;
	public ChapterSelectButton m_cDLCButton;

	/// <summary>
	/// Chapter that the confirmation would load. The gamepad and touch paths share it, and both
	/// reset it to RuptureFarms in Start and OnEnable.
	/// </summary>
	public LevelList.Chapters m_eChapterToLoad;

	/// <summary>
	/// Set while the confirmation is showing, so that on the first frame after it closes
	/// UpdateTouch selects and centres the button for m_eChapterToLoad again.
	/// </summary>
	private bool m_bWasInConfirmation = false;

	public struct ChapterInfo
	{
		public string			m_strRescueStatus;
		public string			m_strMudsRescuedPercentage;
		public string			m_strTime;
	}
	/// <summary>
	/// Length of GetChapter's array and the bound of every m_buttons loop, so the first fifteen
	/// buttons must be in the same order as that array.
	/// </summary>
	private const int		NUM_CHAPTERS = 15;

	/// <summary>
	/// SetChapterInfo reads entries with the indexer, which throws KeyNotFoundException for a
	/// chapter that was never added, such as Alf when there is no DLC.
	/// </summary>
	private Dictionary<LevelList.Chapters, ChapterInfo>		m_dctChapterInfo = new Dictionary<LevelList.Chapters, ChapterInfo>();

	
	/// <summary>
	/// The cache is filled here and again only when InitChapterData is called, so save progress
	/// made later shows up only after that call.
	/// </summary>
	void Start()
	{
		InitChapterData();
		m_eChapterToLoad = LevelList.Chapters.RuptureFarms;

	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		// Labels stay blank until SetChapterInfo fills them for a chapter.
		ClearChapterInfo();
		m_eChapterToLoad = LevelList.Chapters.RuptureFarms;
        // Highlights only the button for the reset chapter, index 0, so the visible selection
        // matches m_eChapterToLoad.
        for (int i = 0; i < NUM_CHAPTERS; ++i)
        {
            if (GetChapter(i) == m_eChapterToLoad)
            {
                m_buttons[i].OnSelect(true);

            }
            else
            {
                m_buttons[i].OnSelect(false);
            }
        }
    }

	/// <summary>
	/// Maps a button index to its chapter. An index outside 0 to 14 throws
	/// IndexOutOfRangeException. The array is rebuilt on each call.
	/// </summary>
	private LevelList.Chapters GetChapter(int idx)
	{
        LevelList.Chapters[] eChapters = { LevelList.Chapters.RuptureFarms, 
                                                                 LevelList.Chapters.StockyardEscape, 
                                                                 LevelList.Chapters.MonsaicLines,
                                                                 LevelList.Chapters.Paramonia,
                                                                 LevelList.Chapters.ParamonianTemple,
                                                                 LevelList.Chapters.ParamonianNests,
                                                                 LevelList.Chapters.Scrabania,
                                                                 LevelList.Chapters.ScrabanianTemple,
                                                                 LevelList.Chapters.ScrabanianNests,
                                                                 LevelList.Chapters.FreeFireZone,
                                                                 LevelList.Chapters.RescueZulag1,
                                                                 LevelList.Chapters.RescueZulag2,
                                                                 LevelList.Chapters.RescueZulag3,
                                                                 LevelList.Chapters.RescueZulag4,
                                                                 LevelList.Chapters.TheBoardroom
                                                               };
        return eChapters[idx];
	}

    public void InitChapterData()
    {
        // A fresh dictionary is needed because Add throws on a key that already exists, which
        // would happen on a second call.
        m_dctChapterInfo = new Dictionary<LevelList.Chapters, ChapterInfo>();
        m_dctChapterInfo.Add(LevelList.Chapters.RuptureFarms, GetChapterInfo(LevelList.Chapters.RuptureFarms));
        m_dctChapterInfo.Add(LevelList.Chapters.StockyardEscape, GetChapterInfo(LevelList.Chapters.StockyardEscape));
        m_dctChapterInfo.Add(LevelList.Chapters.MonsaicLines, GetChapterInfo(LevelList.Chapters.MonsaicLines));
        m_dctChapterInfo.Add(LevelList.Chapters.Paramonia, GetChapterInfo(LevelList.Chapters.Paramonia));
        m_dctChapterInfo.Add(LevelList.Chapters.ParamonianTemple, GetChapterInfo(LevelList.Chapters.ParamonianTemple));
        m_dctChapterInfo.Add(LevelList.Chapters.ParamonianNests, GetChapterInfo(LevelList.Chapters.ParamonianNests));
        m_dctChapterInfo.Add(LevelList.Chapters.Scrabania, GetChapterInfo(LevelList.Chapters.Scrabania));
        m_dctChapterInfo.Add(LevelList.Chapters.ScrabanianTemple, GetChapterInfo(LevelList.Chapters.ScrabanianTemple));
        m_dctChapterInfo.Add(LevelList.Chapters.ScrabanianNests, GetChapterInfo(LevelList.Chapters.ScrabanianNests));
        m_dctChapterInfo.Add(LevelList.Chapters.FreeFireZone, GetChapterInfo(LevelList.Chapters.FreeFireZone));
        m_dctChapterInfo.Add(LevelList.Chapters.RescueZulag1, GetChapterInfo(LevelList.Chapters.RescueZulag1));
        m_dctChapterInfo.Add(LevelList.Chapters.RescueZulag2, GetChapterInfo(LevelList.Chapters.RescueZulag2));
        m_dctChapterInfo.Add(LevelList.Chapters.RescueZulag3, GetChapterInfo(LevelList.Chapters.RescueZulag3));
        m_dctChapterInfo.Add(LevelList.Chapters.RescueZulag4, GetChapterInfo(LevelList.Chapters.RescueZulag4));
        m_dctChapterInfo.Add(LevelList.Chapters.TheBoardroom, GetChapterInfo(LevelList.Chapters.TheBoardroom));

        // Called before the DLC check, so lock toggling covers every scroll-view button except the
        // DLC one whether or not the DLC is owned.
        UpdateButtons();

        //add in the dlc chapter info if the player has dlc
        if (App.HasAlfDLC())
        {
            // Alf gets an entry only when the DLC is owned. Otherwise its button is removed from
            // the menu.
            m_dctChapterInfo.Add(LevelList.Chapters.Alf, GetChapterInfo(LevelList.Chapters.Alf));
        }
        else
        {
            //disable DLC-specific stuff
            DisableDLCButton();
        }
    }
    
    /// <summary>
    /// Walks m_acScrollViewButtons rather than m_buttons and skips the DLC button by reference.
    /// </summary>
    void UpdateButtons()
    {
        for (int i = 0; i < m_acScrollViewButtons.Length; ++i)
        {
            if (m_acScrollViewButtons[i] != m_cDLCButton)
            {
                m_acScrollViewButtons[i].DoToggleLocked();
            }
        }
    }

    void Update()
    {
        // Touch navigation runs only when no gamepad is connected. Gamepad navigation is left to
        // the button components.
        if (!InputManager.IsGamepadConnected())
        {
            UpdateTouch();
        }
    }

    void DisableDLCButton()
    {
        //hide the panel
        m_cDLCButton.RemoveElementFromMenu();
    }

	/// <summary>
	/// Percentage comes from MudokonList unless the chapter is completed. In that case it is the
	/// floored best rescued count over the chapter's mud ID count; for example 23 of 30 gives
	/// 76.66, stored as 76. A best time of float.MaxValue means no recorded time.
	/// </summary>
	private ChapterInfo GetChapterInfo(LevelList.Chapters eChapter)
	{
		ChapterInfo		tCI = new ChapterInfo();

		int pctDiff;
		bool found = false;

		int pct = MudokonList.GetMudsRescuedPercentageForChapter(eChapter);
		// A value of -1 means no percentage data. found is set only here, so a completed chapter
		// still shows "-" when this lookup returns -1.
		found = pct != -1;

		if (App.getInstance().GetChapterCompleted(eChapter))
		{          
            pctDiff = Mathf.FloorToInt((float)App.getInstance().GetBestChapterMudRescued(eChapter) / (float)MudokonList.GetMudIDsForChapter(eChapter).Count * 100.0f);
		}
		else
		{
			pctDiff = pct;
		}

		if (found)
		{
			// Stores a localisation key, not display text. SetChapterInfo tells it apart from the
			// "-" marker.
			tCI.m_strRescueStatus = MudokonList.GetRescueStatusLocalisationKey(MudokonList.GetRescueStatusForPercentage(pctDiff));
			
			tCI.m_strMudsRescuedPercentage	= pctDiff.ToString() + "%";
		}
		else
		{
			tCI.m_strRescueStatus = "-";
			
			tCI.m_strMudsRescuedPercentage	= "-";
		}
		
		
		
		float time = App.getInstance().GetBestChapterTime(eChapter);		
		if (time < float.MaxValue)
		{
			tCI.m_strTime = Utilities.FloatToHHMMSS(time);
		}
		else
		{
			tCI.m_strTime = "-";
		}

		return tCI;
	}

	public void SetChapterInfo(LevelList.Chapters eChapter, Material matScreen)
	{
		// "-" is set as literal text because it is a placeholder, not a localisation key.
		if (m_dctChapterInfo[eChapter].m_strRescueStatus == "-")
        {
            m_cChapterRescueStatus.SetLabel("-");
        }
		else
		{
            m_cChapterRescueStatus.SetKey(m_dctChapterInfo[eChapter].m_strRescueStatus);
		}
		m_cChapterMudPercentage.text	= m_dctChapterInfo[eChapter].m_strMudsRescuedPercentage;
		m_cChapterTime.text				= m_dctChapterInfo[eChapter].m_strTime;
		
		// The screenshot material is passed in by the caller and not read from the cache.
		SetScreenShotPlaneMaterial(matScreen);
	}
	
	private void ClearChapterInfo()
	{
        m_cChapterRescueStatus.SetLabel(string.Empty);
		m_cChapterMudPercentage.text	= string.Empty;
		m_cChapterTime.text				= string.Empty;
	}

	public void StartChapterSelectedTransition()
	{
		// Starts the controller's transition, plays the panel's "Out" animation (which disables it
		// after playing forward), animates the background, then runs the "Cam_FE_MovieOut" camera
		// animation with the controller's object and "ChapterSelectLoadScreen" as arguments.
		m_cMenuController.StartTransition();

		// Animate the Chapter Select Panel Out
		ActiveAnimation.Play(m_cAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
		
		// Animate the Background Out
		AnimateBackgroundOut();
			
		((MainMenuController)m_cMenuController).AnimateCamera(AnimationOrTween.Direction.Forward, 
								"Cam_FE_MovieOut", 
								m_cMenuController.gameObject, 
								"ChapterSelectLoadScreen",
								false,
								true,
								true,
								false
								);
	}

	public void ConfirmChapterSelection()
	{
		// Gamepad path. The chapter was already set by a Load...Chapter method. Confirmation opens
		// only for a started chapter, with the level-select cheat active, or for Alf; otherwise
		// nothing happens.
		if (InputManager.IsGamepadConnected())
		{
			if (App.getInstance().GetChapterStarted(m_eChapterToLoad) ||
			    App.getInstance().m_bLevelSelectCheatActive ||
			    m_eChapterToLoad == LevelList.Chapters.Alf)
			{        
                m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.ChapterSelect, null, null, null);
			}
		}
	}

	public void ConfirmChapterSelectionTouch(LevelList.Chapters ChapterToLoad)
	{
		if (!InputManager.IsGamepadConnected())
		{
			// Assigned before the gate, so a chapter that has not been started still becomes the
			// selection even though no confirmation opens.
			m_eChapterToLoad = ChapterToLoad;

			if (App.getInstance().GetChapterStarted(ChapterToLoad) ||
			    App.getInstance().m_bLevelSelectCheatActive ||
			    ChapterToLoad == LevelList.Chapters.Alf)
			{
				m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.ChapterSelect, null, null, null);
			}
		}
	}

    /// <summary>
    /// Shows or hides only the first fifteen buttons.
    /// </summary>
    void SetAllButtonsToState(bool state)
    {
        for (int i = 0; i < NUM_CHAPTERS; ++i)
        {
            NGUITools.SetActive(m_buttons[i].gameObject, state);
        }
    }

	void UpdateTouch()
	{
		// Buttons are hidden for every frame the confirmation is open.
		if (m_cMenuController.m_bIsInConfirmation)
		{
			m_bWasInConfirmation = true;
			SetAllButtonsToState(false);
		}
		else
		{
			if (m_bWasInConfirmation)
			{
				// Runs once after the confirmation closes and gives selection and centring back to
				// the current chapter's button.
				for (int i = 0; i < NUM_CHAPTERS; ++i)
				{
					if (GetChapter(i) == m_eChapterToLoad)
					{
						m_buttons[i].OnSelect(true);
						UICamera.selectedObject = m_buttons[i].gameObject;
						CenterOnButton();
						break;
					}
				}
			}
			m_bWasInConfirmation = false;
			// Buttons are made active on every frame with no confirmation, not just on the frame
			// it closes.
			SetAllButtonsToState(true);
		}

		if (!m_cMenuController.m_bIsInConfirmation)
		{
			if (InputManager.DidSlideDown)
			{
				// The enum's zero value is treated as "no chapter", so it resets to RuptureFarms
				// and button 0 before the step below.
				if (m_eChapterToLoad == 0)
				{
					m_eChapterToLoad = LevelList.Chapters.RuptureFarms;
					UICamera.selectedObject = m_buttons[0].gameObject;
					CenterOnButton();
				}

				// A slide down moves to the previous index. For example, Paramonia at index 3
				// becomes MonsaicLines at index 2. At index 0, or for Alf, which has no index,
				// nothing changes.
				for (int idx = 0; idx < NUM_CHAPTERS; ++idx)
				{
					if (GetChapter(idx) == m_eChapterToLoad && idx > 0)
					{
						m_eChapterToLoad = GetChapter(idx - 1);
						m_buttons[idx].OnSelect(false);
						m_buttons[idx - 1].OnSelect(true);
						UICamera.selectedObject = m_buttons[idx - 1].gameObject;
						CenterOnButton();
						break;
					}
				}
			}
			
			if (InputManager.DidSlideUp)
			{
				if (m_eChapterToLoad == 0)
				{
					m_eChapterToLoad = LevelList.Chapters.RuptureFarms;
					UICamera.selectedObject = m_buttons[0].gameObject;
					CenterOnButton();
				}

				// A slide up moves to the next index and stops at TheBoardroom, index 14. For
				// example, FreeFireZone at 9 becomes RescueZulag1 at 10.
				for (int idx = 0; idx < NUM_CHAPTERS; ++idx)
				{
					if (GetChapter(idx) == m_eChapterToLoad && idx < NUM_CHAPTERS - 1)
					{
						m_eChapterToLoad = GetChapter(idx + 1);
						m_buttons[idx].OnSelect(false);
						m_buttons[idx + 1].OnSelect(true);
						UICamera.selectedObject = m_buttons[idx + 1].gameObject;
						CenterOnButton();
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Every Load...Chapter method down to LoadDLCChapter sets its fixed chapter only when a
	/// gamepad is connected, so touch presses routed here do nothing.
	/// </summary>
	public void LoadRuptureFarmsChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.RuptureFarms;        
		}
	}
	
	public void LoadStockyardEscapeChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.StockyardEscape;        
		}
	}
	
	public void LoadMonsaicLinesChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.MonsaicLines;        
		}
	}
	
	public void LoadParamoniaChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.Paramonia;        
		}
	}
	
	public void LoadParamonianTempleChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.ParamonianTemple;        
		}
	}
	
	public void LoadParamonianNestsChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.ParamonianNests;        
		}
	}
	
	public void LoadScrabaniaChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.Scrabania;        
		}
	}
	
	public void LoadScrabanianTempleChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.ScrabanianTemple;        
		}
	}
	
	public void LoadScrabanianNestsChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.ScrabanianNests;        
		}
	}
	
	public void LoadFreeFireZoneChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.FreeFireZone;        
		}
	}
	
	public void LoadRescueZulag1Chapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.RescueZulag1;        
		}
	}
	
	public void LoadRescueZulag2Chapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.RescueZulag2;        
		}
	}
	
	public void LoadRescueZulag3Chapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.RescueZulag3;        
		}
	}
	
	public void LoadRescueZulag4Chapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.RescueZulag4;        
		}
	}
	
	public void LoadTheBoardroomChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.TheBoardroom;        
		}
	}
	
	public void LoadDLCChapter()
	{
		if (InputManager.IsGamepadConnected())
		{
			m_eChapterToLoad = LevelList.Chapters.Alf;        
		}
	}

    /// <summary>
    /// Deselects every other button. The matching one is made the UICamera selection and centred,
    /// but OnSelect(true) is not called on it. For Alf nothing matches, so all fifteen are
    /// deselected and the selection is left unchanged.
    /// </summary>
    void HighlightButton(LevelList.Chapters chapter)
    {
        for (int i = 0; i < NUM_CHAPTERS; ++i)
        {
            if (GetChapter(i) == chapter)
            {
                UICamera.selectedObject = m_buttons[i].gameObject;
                CenterOnButton();
            }
            else
            {
                m_buttons[i].OnSelect(false);
            }
        }
    }

    /// <summary>
    /// Does nothing while the confirmation is open. A tap on a new chapter only selects and
    /// highlights it; a second tap on the same chapter goes to ConfirmChapterSelectionTouch, which
    /// does nothing when a gamepad is connected.
    /// </summary>
    void Instaload(LevelList.Chapters chapter)
    {
        if (!m_cMenuController.m_bIsInConfirmation)
        {
            if (m_eChapterToLoad == chapter)
            {
                ConfirmChapterSelectionTouch(chapter);
            }
            else
            {
                m_eChapterToLoad = chapter;
                HighlightButton(chapter);
            }
        }
    }

    /// <summary>
    /// Each InstaLoad...Chapter method only passes its fixed chapter to Instaload.
    /// </summary>
    public void InstaLoadRuptureFarmsChapter()
    {
        Instaload(LevelList.Chapters.RuptureFarms);
    }

    public void InstaLoadStockyardEscapeChapter()
    {
        Instaload(LevelList.Chapters.StockyardEscape);
    }

    public void InstaLoadMonsaicLinesChapter()
    {
        Instaload(LevelList.Chapters.MonsaicLines);
    }

    public void InstaLoadParamoniaChapter()
    {
        Instaload(LevelList.Chapters.Paramonia);
    }

    public void InstaLoadParamonianTempleChapter()
    {
        Instaload(LevelList.Chapters.ParamonianTemple);
    }

    public void InstaLoadParamonianNestsChapter()
    {
        Instaload(LevelList.Chapters.ParamonianNests);
    }

    public void InstaLoadScrabaniaChapter()
    {
        Instaload(LevelList.Chapters.Scrabania);
    }

    public void InstaLoadScrabanianTempleChapter()
    {
        Instaload(LevelList.Chapters.ScrabanianTemple);
    }

    public void InstaLoadScrabanianNestsChapter()
    {
        Instaload(LevelList.Chapters.ScrabanianNests);
    }

    public void InstaLoadFreeFireZoneChapter()
    {
        Instaload(LevelList.Chapters.FreeFireZone);
    }

    public void InstaLoadRescueZulag1Chapter()
    {
        Instaload(LevelList.Chapters.RescueZulag1);
    }

    public void InstaLoadRescueZulag2Chapter()
    {
        Instaload(LevelList.Chapters.RescueZulag2);
    }

    public void InstaLoadRescueZulag3Chapter()
    {
        Instaload(LevelList.Chapters.RescueZulag3);
    }

    public void InstaLoadRescueZulag4Chapter()
    {
        Instaload(LevelList.Chapters.RescueZulag4);
    }

    public void InstaLoadTheBoardroomChapter()
    {
        Instaload(LevelList.Chapters.TheBoardroom);
    }

    public void InstaLoadDLCChapter()
    {
        Instaload(LevelList.Chapters.Alf);
    }
}
