/*
 * Drives a menu panel that shows eight ranked leaderboard rows and lets the player cycle the
 * difficulty, the area (global, friends, around own score) and the category, and page through
 * ranks. Each selector change calls StartGetLeaderboardData. That method sets the static
 * downloading flag, shows a loading notice and asks LeaderBoardDataHandler for rows, naming
 * OnGotLeaderboradData as the callback. OnGotLeaderboradData records the outcome in static flags
 * rather than touching the rows. Update reads and clears those flags each frame, filling the rows
 * or opening a confirmation panel, but only after InitLeaderboardData has marked the transition
 * finished. FadeOverlayOut and FadeOverlayIn run the overlay tween in each direction and route its
 * finish message.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderBoardPanel : MainMenuPanel
{
    /// <summary>
    /// Order matters: ChangeAreaText adds one and wraps from Last back to leaderboard_global, so
    /// Last must stay the final member and is never displayed.
    /// </summary>
    private enum Area
    { 
        leaderboard_global,
        leaderboard_friends,
        leaderboard_myscore,
        Last
    }

	// Overlay fade colour
	public TweenColor		m_cOverlayColourTween;

	// Text Labels for leader board display
	public UILabel		m_cAreaLabel;
	public JALVINOMenuLocalisation		m_cDifficultyLabel;
	public UILabel		m_cCategoryLabel;
	public UILabel		m_cResultsLabel;
	
	// Leader board data lines that are the scroll lists
	public LeaderBoardDataLine		m_cLine1;
	public LeaderBoardDataLine		m_cLine2;
	public LeaderBoardDataLine		m_cLine3;
	public LeaderBoardDataLine		m_cLine4;
	public LeaderBoardDataLine		m_cLine5;
	public LeaderBoardDataLine		m_cLine6;
	public LeaderBoardDataLine		m_cLine7;
	public LeaderBoardDataLine		m_cLine8;
	/// <summary>
	/// Holds the eight row references in screen order and is filled in Awake; its Length of 8 is
	/// the page size used for paging and for download counts.
	/// </summary>
	private LeaderBoardDataLine[]	aDataLines = new LeaderBoardDataLine[8];
	
	// Leader board parameters
	private App.DifficultyLevel		m_eCurrentlyDisplayedDifficulty				= App.DifficultyLevel.Normal;
	private LeaderBoardDataHandler.Category		m_eCurrentlyDisplayedCategory	= LeaderBoardDataHandler.Category.MudokonsRescued;
	private Area	  m_eCurrentlyDisplayedArea                                     = Area.leaderboard_myscore;
	/// <summary>
	/// One-based rank of the first requested row; ChangePage and OnGotUserRankData keep it at 1 or
	/// more.
	/// </summary>
	private int 		m_currentDisplayRank										= 1;
	
	/// <summary>
	/// Static so the download callbacks can post results that Update consumes on a later frame;
	/// each result flag is cleared by Update as it acts on it.
	/// </summary>
	private static bool s_bGotNewLeaderboardData 					= false;
	private static bool s_bGotLeaderboardNetworkError 		= false;
	private static bool s_bGotLeaderboardLoginError 			= false;
	private static bool s_bGotLeaderboardAgeError 			= false;
	private static bool s_bGotUpdateAvailableError 				= false;
	/// <summary>
	/// True from a request until OnGotLeaderboradData runs; while it is set, Update ignores all
	/// panel input and skips the signed-out prompt.
	/// </summary>
	private static bool s_bDownloadingData 									= false;
	/// <summary>
	/// Stops the signed-out prompt from reopening every frame; only Awake resets it.
	/// </summary>
	private static bool s_bShowingSignedOutError 			= false;
	
	
	/// <summary>
	/// Seconds until the next periodic upload; starting at 0 makes the first idle frame after the
	/// transition upload at once, and later uploads come every 5 seconds.
	/// </summary>
	private float		m_UploadTimer							= 0;
	private int				m_numRanks;
	/// <summary>
	/// Gates all result handling in Update; InitLeaderboardData sets it and FadeOverlayOut clears
	/// it.
	/// </summary>
	private bool			m_bFinishedTransitionToLBoard			= false;

	ulong test;

    

	/// <summary>
	/// SetInfoText only touches labels, so it can run before the array is filled;
	/// ClearLeaderBoardText iterates aDataLines, so it must come after the eight assignments or it
	/// would dereference null entries.
	/// </summary>
	void Awake()
	{
		SetInfoText();
		
		aDataLines[0] = m_cLine1;
		aDataLines[1] = m_cLine2;
		aDataLines[2] = m_cLine3;
		aDataLines[3] = m_cLine4;
		aDataLines[4] = m_cLine5;
		aDataLines[5] = m_cLine6;
		aDataLines[6] = m_cLine7;
		aDataLines[7] = m_cLine8;
		
		ClearLeaderBoardText();
		
		s_bShowingSignedOutError = false;
	}

	float time = 0;
	int count;
	/// <summary>
	/// Debounce flags make a held up or down input turn only one page per press; each resets on the
	/// first frame its input is released.
	/// </summary>
	private bool m_bDebouncePageUpInput = false;
	private bool m_bDebouncePageDownInput = false;
	void Update()
	{
        // Input is taken only when this panel is current, controls are enabled and no download is
        // pending, so input cannot start a second request while one is in flight.
        if (m_cMenuController.m_currentPanel == this 
			&& m_cMenuController.AreControlsDisabled() == false
			&& s_bDownloadingData == false)
		{	
			
			//Take input
			if (InputManager.InteractPressed() == true)
			{
				ChangeDifficultyText();
			}
			
			if (InputManager.LeaderBoardMenuAreaChange() == true)
			{
				ChangeAreaText();	
			}
			
			if (InputManager.LeaderBoardMenuCategoryLeft() == true)
			{
				ChangeCategoryText(-1);
			}
			
			if (InputManager.LeaderBoardMenuCategoryRight() == true)
			{
				ChangeCategoryText(1);
			}

            // Page up and page down 
            if (InputManager.MenuUp() == true)
            {
                // MenuUp calls ChangePage(1), which raises the start rank by 8; MenuDown lowers it
                // by 8.
                if (m_bDebouncePageUpInput == false)
                {
                    ChangePage(1);
                    m_bDebouncePageUpInput = true;
                }
            }
            else
            {
                m_bDebouncePageUpInput = false;
            }
            if (InputManager.MenuDown() == true)
            {
                if (m_bDebouncePageDownInput == false)
                {
                    ChangePage(-1);
                    m_bDebouncePageDownInput = true;
                }
            }
            else
            {
                m_bDebouncePageDownInput = false;
            }
		}
		
		// The else-chain acts on at most one outcome per frame, in this priority: new data, login
		// error, age error, update available, network error, then the signed-out check. The upload
		// timer runs only when none of these applies.
		if (m_bFinishedTransitionToLBoard == true)
		{
			if (s_bGotNewLeaderboardData == true)
			{
				s_bGotNewLeaderboardData = false;
				UpdateLeaderboradData();
			}
			else
			{
				if (s_bGotLeaderboardLoginError == true)
				{
					s_bGotLeaderboardLoginError = false;
					m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.LoginError);
				}
				else
				if (s_bGotLeaderboardAgeError == true)
				{
					s_bGotLeaderboardAgeError = false;
					m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.AgeError);
				}
				else
                if (s_bGotUpdateAvailableError == true)
                {
                    s_bGotUpdateAvailableError = false;
                    m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.UpdateAvailable);
                }
				else
				if (s_bGotLeaderboardNetworkError == true)
				{
					s_bGotLeaderboardNetworkError = false;
					m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.NetworkError);
				}
				else
				if (LeaderBoardDataHandler.IsSignedIn() == false && s_bShowingSignedOutError == false && s_bDownloadingData == false) 
				{
					s_bShowingSignedOutError = true;
					m_cMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.LoginError);
				}
                else
                {
                    // For example, at 60 frames per second the timer drops about 0.017 each frame,
                    // so roughly 300 idle frames pass between uploads.
                    m_UploadTimer -= Time.deltaTime;
                    if (m_UploadTimer < 0)
                    {
                        m_UploadTimer = 5;
                        LeaderBoardDataHandler.StartUploadToLeaderboards();
                    }
                }
            }
						
		}
	}
	
	/// <summary>
	/// Clearing the flag first stops Update from handling results and uploading while the overlay
	/// fades. The tween then sends FinishTransitionToLeaderBoard by name to this object.
	/// </summary>
	public void FadeOverlayOut()
	{
		m_bFinishedTransitionToLBoard = false;
		
		ClearLeaderBoardText();
		
		m_cOverlayColourTween.PlayForward();
		m_cOverlayColourTween.eventReceiver = this.gameObject;
		m_cOverlayColourTween.callWhenFinished = "FinishTransitionToLeaderBoard";
	}

	void FinishTransitionToLeaderBoard()
	{
		m_cMenuController.FinishTransition();
	}
	
	/// <summary>
	/// Opens result handling, pushes an upload and requests data for the current selectors with the
	/// start rank reset.
	/// </summary>
	public void InitLeaderboardData()
	{
		m_bFinishedTransitionToLBoard = true;
		LeaderBoardDataHandler.StartUploadToLeaderboards();
		StartGetLeaderboardData();
	}
	
	/// <summary>
	/// Reverses the overlay tween and sends its finish message to the menu controller's object, so
	/// the named method runs there rather than on this panel.
	/// </summary>
	public void FadeOverlayIn()
	{
        m_cOverlayColourTween.PlayReverse();
        m_cOverlayColourTween.eventReceiver = m_cMenuController.gameObject;
		m_cOverlayColourTween.callWhenFinished = "AnimateCameraBackFromLeaderBoard";
	}
	
	private void ChangeDifficultyText()
	{	
		// Advances one step and wraps past Hard to Easy, which relies on Easy through Hard being
		// consecutive enum values; for example, Hard plus one exceeds Hard and becomes Easy.
		m_eCurrentlyDisplayedDifficulty = m_eCurrentlyDisplayedDifficulty + 1;
		if (m_eCurrentlyDisplayedDifficulty > App.DifficultyLevel.Hard)
		{	m_eCurrentlyDisplayedDifficulty = App.DifficultyLevel.Easy;	}
		
		m_cDifficultyLabel.SetKey(App.getInstance().GetLocalisedDifficulty(m_eCurrentlyDisplayedDifficulty));
		StartGetLeaderboardData();
	}
	
	private void ChangeAreaText()
	{
		// From leaderboard_myscore, adding one gives Last, which wraps to leaderboard_global; the
		// enum member's name doubles as the localisation key for the label.
		m_eCurrentlyDisplayedArea = m_eCurrentlyDisplayedArea + 1;
		if ( m_eCurrentlyDisplayedArea == Area.Last )
		{	m_eCurrentlyDisplayedArea = Area.leaderboard_global;	}
        m_cAreaLabel.text = LanguageManager.GetText(m_eCurrentlyDisplayedArea.ToString());
		StartGetLeaderboardData();
	}
	private void ChangeCategoryText(int nIncrement)
	{
		// Wraps both ways: stepping right past the last real category reaches Last and becomes
		// MudokonsRescued, while stepping left below MudokonsRescued becomes CompletionTimeDLC.
		m_eCurrentlyDisplayedCategory = m_eCurrentlyDisplayedCategory + nIncrement;
		if ( m_eCurrentlyDisplayedCategory == LeaderBoardDataHandler.Category.Last)
		{	m_eCurrentlyDisplayedCategory = LeaderBoardDataHandler.Category.MudokonsRescued;	}
		else if (m_eCurrentlyDisplayedCategory < LeaderBoardDataHandler.Category.MudokonsRescued)
		{	m_eCurrentlyDisplayedCategory = LeaderBoardDataHandler.Category.CompletionTimeDLC;	}
		
		m_cCategoryLabel.text = GetLocalisedCategory(m_eCurrentlyDisplayedCategory); 
			
		StartGetLeaderboardData();
	}

	/// <summary>
	/// Sets the category and its label without starting a download, so the next
	/// StartGetLeaderboardData call, such as the one in InitLeaderboardData, fetches this category.
	/// </summary>
	public void SetToAlfDLCLeaderboard()
	{
		m_eCurrentlyDisplayedCategory = LeaderBoardDataHandler.Category.CompletionTimeDLC;
		m_cCategoryLabel.text = GetLocalisedCategory(m_eCurrentlyDisplayedCategory);
	}
	
	private void ChangePage(int nIncrement)
	{
		// Moves the start rank by a full page of 8. For example, rank 1 with +1 gives 9, and rank
		// 1 with -1 gives -7, which is clamped to 1. Passing false keeps this rank instead of
		// resetting it.
		m_currentDisplayRank += nIncrement * aDataLines.Length;
		if (m_currentDisplayRank <= 0)
		{
			m_currentDisplayRank = 1;
		}
        StartGetLeaderboardData(false);
	}
	
	/// <summary>
	/// With resetStartRank, global and friends restart at rank 1 and ask for one page, while
	/// myscore first asks for the user's rank and continues in OnGotUserRankData. Without it, the
	/// current start rank is kept and myscore pages like global, since only friends sets
	/// bFriendsOnly.
	/// </summary>
	public void StartGetLeaderboardData(bool resetStartRank = true)
	{
		s_bDownloadingData = true;
		App.getInstance().ShowLoadingNotification(Screen.width/3, Screen.height/3);
		if (resetStartRank == true)
		{
			if (m_eCurrentlyDisplayedArea == Area.leaderboard_global)
			{
				m_currentDisplayRank = 1;
				LeaderBoardDataHandler.StartDownloadLeaderboardData(m_eCurrentlyDisplayedDifficulty, m_eCurrentlyDisplayedCategory, m_currentDisplayRank, aDataLines.Length, false, OnGotLeaderboradData);
			}
			else if (m_eCurrentlyDisplayedArea == Area.leaderboard_myscore)
			{
				LeaderBoardDataHandler.StartDownloadUserRankData(m_eCurrentlyDisplayedDifficulty, m_eCurrentlyDisplayedCategory, OnGotUserRankData);
			}
			else if(m_eCurrentlyDisplayedArea == Area.leaderboard_friends)
			{
				m_currentDisplayRank = 1;
                LeaderBoardDataHandler.StartDownloadLeaderboardData(m_eCurrentlyDisplayedDifficulty, m_eCurrentlyDisplayedCategory, m_currentDisplayRank, aDataLines.Length, true, OnGotLeaderboradData);
			}
		}
		else
		{	
			bool	bFriendsOnly = m_eCurrentlyDisplayedArea == Area.leaderboard_friends;
            LeaderBoardDataHandler.StartDownloadLeaderboardData(m_eCurrentlyDisplayedDifficulty, m_eCurrentlyDisplayedCategory, m_currentDisplayRank, aDataLines.Length, bFriendsOnly , OnGotLeaderboradData);
		}
	}
	
	/// <summary>
	/// Runs as the download callback and only records the outcome for Update. An age restriction
	/// wins over other errors, then update available, and otherwise the error is treated as a
	/// network error. With no error but no sign-in, the login flag is set. On success the loading
	/// notice stays up until UpdateLeaderboradData hides it.
	/// </summary>
	public void OnGotLeaderboradData()
	{
		s_bDownloadingData = false;
		if ( LeaderBoardDataHandler.HasError() == true )
		{
			App.getInstance().HideLoadingNotification();

			if ( LeaderBoardDataHandler.IsAgeRestricted() == true )
			{
				s_bGotLeaderboardAgeError = true;
			}
            else
			if ( LeaderBoardDataHandler.HasError() == true )
			{
				App.getInstance().HideLoadingNotification();

                if (LeaderBoardDataHandler.IsUpdateAvailable() == true )
                {
                    s_bGotUpdateAvailableError = true;
                }
                else
			    {
			        s_bGotLeaderboardNetworkError = true;
			    }
			}

		}
		else
		if ( LeaderBoardDataHandler.IsSignedIn() == false)
		{
			App.getInstance().HideLoadingNotification();
			s_bGotLeaderboardLoginError = true;
		}
		else
		{
			s_bGotNewLeaderboardData = true;
		}
	}
	
	/// <summary>
	/// Starts the view 4 ranks above the user and asks for 12 rows. For example, rank 10 gives
	/// start 6, and rank 3 gives -1, which is clamped to 1. The downloading flag stays set until
	/// the follow-up request reaches OnGotLeaderboradData.
	/// </summary>
	public void OnGotUserRankData()
	{
		m_currentDisplayRank = LeaderBoardDataHandler.GetLastUserRankData();
		m_currentDisplayRank -= 4;
		if (m_currentDisplayRank<=0)
		{
			m_currentDisplayRank=1;
		}
			
        LeaderBoardDataHandler.StartDownloadLeaderboardData(m_eCurrentlyDisplayedDifficulty, m_eCurrentlyDisplayedCategory, m_currentDisplayRank, (aDataLines.Length + 4), false, OnGotLeaderboradData);
	}
	
	private void UpdateLeaderboradData()
	{
		App.getInstance().HideLoadingNotification();
		
		ClearLeaderBoardText();
		
		List<LeaderBoardDataHandler.IndividualLeaderBoardDataLine> aRankDatas = LeaderBoardDataHandler.GetLastLeaderboardData();
		
		// Caps the count at 8 rows, so extra entries, such as the surplus from the 12-row request,
		// are dropped. An empty list leaves every row cleared.
		m_numRanks = aRankDatas.Count;
		if (m_numRanks > aDataLines.Length)
		{	m_numRanks = aDataLines.Length;	}
		
        int currentlyDisplayedLines = 0; 
		for(int i=0;i<m_numRanks;i++)
		{
			aDataLines[currentlyDisplayedLines].SetText(aRankDatas[i]);
			currentlyDisplayedLines++;
			if (currentlyDisplayedLines >= aDataLines.Length)
			{
				break;
			}
		}
	}
	
	private void ClearLeaderBoardText()
	{
		for(int i=0;i<aDataLines.Length;i++)
		{
			aDataLines[i].ClearText();
		}
	}

	/// <summary>
	/// Writes all three selector labels from the current fields, so at Awake they show the defaults
	/// of myscore, Normal and MudokonsRescued before any input.
	/// </summary>
	private void SetInfoText()
	{
        m_cAreaLabel.text                   = LanguageManager.GetText(m_eCurrentlyDisplayedArea.ToString());
		m_cDifficultyLabel.SetKey(App.getInstance().GetLocalisedDifficulty(m_eCurrentlyDisplayedDifficulty));
		m_cCategoryLabel.text = GetLocalisedCategory(m_eCurrentlyDisplayedCategory);
	}
	
	/// <summary>
	/// Matches the panel to the game's current difficulty and updates the label, but requests no
	/// data.
	/// </summary>
	public void SetDifficultyToGameDifficulty()
	{
		m_eCurrentlyDisplayedDifficulty = App.getInstance().m_eDifficultyLevel;
		m_cDifficultyLabel.SetKey(App.getInstance().GetLocalisedDifficulty(m_eCurrentlyDisplayedDifficulty));
	}
	
	/// <summary>
	/// Builds each label from a shared time prefix plus a per-chapter region key, except the
	/// mudokons category, which has its own key. Any value without a case, such as Last, gives an
	/// empty string.
	/// </summary>
	private string GetLocalisedCategory( LeaderBoardDataHandler.Category eCategory )
	{
		switch( eCategory )
		{
			case LeaderBoardDataHandler.Category.MudokonsRescued:      				
				return LanguageManager.GetText("leaderboard_cat_mudokons");
			
			case LeaderBoardDataHandler.Category.CompletionTimeTotalChapterTimes:      
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("leaderboard_cat_full");

			case LeaderBoardDataHandler.Category.CompletionTime299Club:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("leaderboard_cat_allmuds");
				
			case LeaderBoardDataHandler.Category.ChapterTime1RuptureFarms:     		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name1");

			case LeaderBoardDataHandler.Category.ChapterTime2StockyardEscape:     	
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name2");

			case LeaderBoardDataHandler.Category.ChapterTime3MonsaicLines:     		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name3");

			case LeaderBoardDataHandler.Category.ChapterTime4Paramonia:
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name4");

			case LeaderBoardDataHandler.Category.ChapterTime5ParamonianTemple:      
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name5");
			
			case LeaderBoardDataHandler.Category.ChapterTime6ParamonianNests:      	
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name6");

			case LeaderBoardDataHandler.Category.ChapterTime7Scrabania:      			
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name7");

			case LeaderBoardDataHandler.Category.ChapterTime8ScrabanianTemple:      	
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name8");
				
			case LeaderBoardDataHandler.Category.ChapterTime9ScrabanianNests:      	
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name9");
				
			case LeaderBoardDataHandler.Category.ChapterTime10FreeFireZone:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name10");
				
			case LeaderBoardDataHandler.Category.ChapterTime11RescueZulag1:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name11");

			case LeaderBoardDataHandler.Category.ChapterTime12RescueZulag2:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name12");
				
			case LeaderBoardDataHandler.Category.ChapterTime13RescueZulag3:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name13");
				
			case LeaderBoardDataHandler.Category.ChapterTime14RescueZulag4:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name14");
				
			case LeaderBoardDataHandler.Category.ChapterTime15TheBoardroom:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name15");
			
			case LeaderBoardDataHandler.Category.CompletionTimeDLC:      		
				return LanguageManager.GetText("leaderboard_cat_time") + " - " + LanguageManager.GetText("region_name_preorder");

		}

		return string.Empty;
	}
}
