/*
 * Handles the chapter flow: finishing a chapter or the game, loading a chapter from the menu, and
 * switching levels and movies. CompletedChapter passes the chapter's timer value to
 * UpdateChapterTime, which updates two per-chapter records, "best" (most Mudokons, then least
 * time) and "fastest" (least time, then most Mudokons), and then sends both to the leaderboard
 * handler. StartChapterLoadFromMenu resets the save state, restores earlier chapters' Mudokon
 * outcomes from the global state array, sets the story flags for the chosen chapter, and then
 * calls LoadChapter. LoadChapter calls SwitchLevel, which queues a Close state. Mudokon IDs are
 * 1-based throughout, so array access is always at ID - 1.
 */
using System.Collections.Generic;

using UnityEngine;


public partial class App : ScriptedObject
{
	/// <summary>
	/// Called when the current chapter ends. It first clears the chapter's scene data and stops the
	/// running chapter timer. It then uses m_eCurrentChapter to pick that chapter's completion
	/// flag, record fields, timer and leaderboard category. Trophy checks and the Mudokons-rescued
	/// leaderboard entry follow the switch.
	/// </summary>
	public void CompletedChapter()
	{
        ClearChapterData();
        if( m_cCurrentChapterTimer != null)
        { 
		    m_cCurrentChapterTimer.Stop();
        }
        // Some chapters keep no Mudokon-rescue record. For those, this local receives both Mudokon
        // out-values of UpdateChapterTime, so the result is discarded and the leaderboard gets 0
        // for those fields.
        int MudsRescuedDiscard = 0;
        switch( m_eCurrentChapter )
        {
            case LevelList.Chapters.RuptureFarms:
                m_bChapterRuptureFarmsCompleted = true;
                // The time passed in comes from this chapter's own timer object,
                // m_cChapterTimerRuptureFarms, not from m_cCurrentChapterTimer.
                UpdateChapterTime( ref m_fBestChapterTimeRuptureFarms, m_cChapterTimerRuptureFarms.m_fCountdownDuration, ref m_fBestChapterMudRescuedRuptureFarms, m_eCurrentChapter, ref m_fFastestChapterTimeRuptureFarms, ref m_fFastestChapterMudRescuedRuptureFarms );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime1RuptureFarms, m_eDifficultyLevel, m_fBestChapterTimeRuptureFarms, m_fBestChapterMudRescuedRuptureFarms, m_fFastestChapterTimeRuptureFarms, m_fFastestChapterMudRescuedRuptureFarms );
                CheckEscapeFartistTrophy();
                break;
            case LevelList.Chapters.StockyardEscape:
                m_bChapterStockyardEscapeCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeStockyardEscape, m_cChapterTimerStockyardEscape.m_fCountdownDuration, ref m_fBestChapterMudRescuedStockyardEscape, m_eCurrentChapter, ref m_fFastestChapterTimeStockyardEscape, ref m_fFastestChapterMudRescuedStockyardEscape );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime2StockyardEscape, m_eDifficultyLevel, m_fBestChapterTimeStockyardEscape, m_fBestChapterMudRescuedStockyardEscape, m_fFastestChapterTimeStockyardEscape, m_fFastestChapterMudRescuedStockyardEscape );
                CheckStillLifeTrophy();
                break;
            case LevelList.Chapters.MonsaicLines:
                m_bChapterMonsaicLinesCompleted = true;
                // Both Mudokon refs point at the same discard local, so only the time records of
                // MonsaicLines change.
                UpdateChapterTime( ref m_fBestChapterTimeMonsaicLines, m_cChapterTimerMonsaicLines.m_fCountdownDuration, ref MudsRescuedDiscard, m_eCurrentChapter, ref m_fFastestChapterTimeMonsaicLines, ref MudsRescuedDiscard );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime3MonsaicLines, m_eDifficultyLevel, m_fBestChapterTimeMonsaicLines, 0, m_fFastestChapterTimeMonsaicLines, 0 );
                break;
            case LevelList.Chapters.Paramonia:
                m_bChapterParamoniaCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeParamonia, m_cChapterTimerParamonia.m_fCountdownDuration, ref MudsRescuedDiscard, m_eCurrentChapter, ref m_fFastestChapterTimeParamonia, ref MudsRescuedDiscard );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime4Paramonia, m_eDifficultyLevel, m_fBestChapterTimeParamonia, 0, m_fFastestChapterTimeParamonia, 0 );
                break;
            case LevelList.Chapters.ParamonianTemple:
                m_bChapterParamonianTempleCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeParamonianTemple, m_cChapterTimerParamonianTemple.m_fCountdownDuration, ref m_fBestChapterMudRescuedParamonianTemple, m_eCurrentChapter, ref m_fFastestChapterTimeParamonianTemple, ref m_fFastestChapterMudRescuedParamonianTemple );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime5ParamonianTemple, m_eDifficultyLevel, m_fBestChapterTimeParamonianTemple, m_fBestChapterMudRescuedParamonianTemple, m_fFastestChapterTimeParamonianTemple, m_fFastestChapterMudRescuedParamonianTemple );
                break;
            case LevelList.Chapters.ParamonianNests:
                m_bChapterParamonianNestsCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeParamonianNests, m_cChapterTimerParamonianNests.m_fCountdownDuration, ref MudsRescuedDiscard, m_eCurrentChapter, ref m_fFastestChapterTimeParamonianNests, ref MudsRescuedDiscard );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime6ParamonianNests, m_eDifficultyLevel, m_fBestChapterTimeParamonianNests, 0, m_fFastestChapterTimeParamonianNests, 0 );
                break;
            case LevelList.Chapters.Scrabania:
                m_bChapterScrabaniaCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeScrabania, m_cChapterTimerScrabania.m_fCountdownDuration, ref MudsRescuedDiscard, m_eCurrentChapter, ref m_fFastestChapterTimeScrabania, ref MudsRescuedDiscard );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime7Scrabania, m_eDifficultyLevel, m_fBestChapterTimeScrabania, 0, m_fFastestChapterTimeScrabania, 0 );
                break;
            case LevelList.Chapters.ScrabanianTemple:
                m_bChapterScrabanianTempleCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeScrabanianTemple, m_cChapterTimerScrabanianTemple.m_fCountdownDuration, ref m_fBestChapterMudRescuedScrabanianTemple, m_eCurrentChapter, ref m_fFastestChapterTimeScrabanianTemple, ref m_fFastestChapterMudRescuedScrabanianTemple );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime8ScrabanianTemple, m_eDifficultyLevel, m_fBestChapterTimeScrabanianTemple, m_fBestChapterMudRescuedScrabanianTemple, m_fFastestChapterTimeScrabanianTemple, m_fFastestChapterMudRescuedScrabanianTemple );
                break;
            case LevelList.Chapters.ScrabanianNests:
                m_bChapterScrabanianNestsCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeScabanianNests, m_cChapterTimerScrabanianNests.m_fCountdownDuration, ref MudsRescuedDiscard, m_eCurrentChapter, ref m_fFastestChapterTimeScabanianNests, ref MudsRescuedDiscard );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime9ScrabanianNests, m_eDifficultyLevel, m_fBestChapterTimeScabanianNests, 0, m_fFastestChapterTimeScabanianNests, 0 );
                break;
            case LevelList.Chapters.FreeFireZone:
                m_bChapterFreeFireZoneCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeFreeFireZone, m_cChapterTimerFreeFireZone.m_fCountdownDuration, ref MudsRescuedDiscard, m_eCurrentChapter, ref m_fFastestChapterTimeFreeFireZone, ref MudsRescuedDiscard );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime10FreeFireZone, m_eDifficultyLevel, m_fBestChapterTimeFreeFireZone, 0, m_fFastestChapterTimeFreeFireZone, 0 );
                break;
            case LevelList.Chapters.RescueZulag1:
                m_bChapterRescueZulag1Completed = true;
                UpdateChapterTime( ref m_fBestChapterTimeRescueZulag1, m_cChapterTimerRescueZulag1.m_fCountdownDuration, ref m_fBestChapterMudRescuedRescueZulag1, m_eCurrentChapter, ref m_fFastestChapterTimeRescueZulag1, ref m_fFastestChapterMudRescuedRescueZulag1 );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime11RescueZulag1, m_eDifficultyLevel, m_fBestChapterTimeRescueZulag1, m_fBestChapterMudRescuedRescueZulag1, m_fFastestChapterTimeRescueZulag1, m_fFastestChapterMudRescuedRescueZulag1 );
                break;
            case LevelList.Chapters.RescueZulag2:
                m_bChapterRescueZulag2Completed = true;
                UpdateChapterTime( ref m_fBestChapterTimeRescueZulag2, m_cChapterTimerRescueZulag2.m_fCountdownDuration, ref m_fBestChapterMudRescuedRescueZulag2, m_eCurrentChapter, ref m_fFastestChapterTimeRescueZulag2, ref m_fFastestChapterMudRescuedRescueZulag2 );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime12RescueZulag2, m_eDifficultyLevel, m_fBestChapterTimeRescueZulag2, m_fBestChapterMudRescuedRescueZulag2, m_fFastestChapterTimeRescueZulag2, m_fFastestChapterMudRescuedRescueZulag2 );
                break;
            case LevelList.Chapters.RescueZulag3:
                m_bChapterRescueZulag3Completed = true;
                UpdateChapterTime( ref m_fBestChapterTimeRescueZulag3, m_cChapterTimerRescueZulag3.m_fCountdownDuration, ref m_fBestChapterMudRescuedRescueZulag3, m_eCurrentChapter, ref m_fFastestChapterTimeRescueZulag3, ref m_fFastestChapterMudRescuedRescueZulag3 );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime13RescueZulag3, m_eDifficultyLevel, m_fBestChapterTimeRescueZulag3, m_fBestChapterMudRescuedRescueZulag3, m_fFastestChapterTimeRescueZulag3, m_fFastestChapterMudRescuedRescueZulag3 );
                break;
            case LevelList.Chapters.RescueZulag4:
                m_bChapterRescueZulag4Completed = true;
                UpdateChapterTime( ref m_fBestChapterTimeRescueZulag4, m_cChapterTimerRescueZulag4.m_fCountdownDuration, ref m_fBestChapterMudRescuedRescueZulag4, m_eCurrentChapter, ref m_fFastestChapterTimeRescueZulag4, ref m_fFastestChapterMudRescuedRescueZulag4  );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime14RescueZulag4, m_eDifficultyLevel, m_fBestChapterTimeRescueZulag4, m_fBestChapterMudRescuedRescueZulag4, m_fFastestChapterTimeRescueZulag4, m_fFastestChapterMudRescuedRescueZulag4 );
                break;
            case LevelList.Chapters.TheBoardroom:
                m_bChapterTheBoardroomCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeTheBoardroom, m_cChapterTimerTheBoardroom.m_fCountdownDuration, ref m_fBestChapterMudRescuedTheBoardroom, m_eCurrentChapter, ref m_fFastestChapterTimeTheBoardroom, ref m_fFastestChapterMudRescuedTheBoardroom );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.ChapterTime15TheBoardroom, m_eDifficultyLevel, m_fBestChapterTimeTheBoardroom, m_fBestChapterMudRescuedTheBoardroom, m_fFastestChapterTimeTheBoardroom, m_fFastestChapterMudRescuedTheBoardroom );
                break;
            // The Alf chapter reads m_CChapterTimerAlfEscape and reports under CompletionTimeDLC
            // instead of a numbered chapter category.
            case LevelList.Chapters.Alf:
                m_bChapterAlfEscapeCompleted = true;
                UpdateChapterTime( ref m_fBestChapterTimeAlfEscape, m_CChapterTimerAlfEscape.m_fCountdownDuration, ref m_fBestChapterMudRescuedAlfEscape, m_eCurrentChapter, ref m_fFastestChapterTimeAlfEscape, ref m_fFastestChapterMudRescuedAlfEscape );
                LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.CompletionTimeDLC, m_eDifficultyLevel, m_fBestChapterTimeAlfEscape, m_fBestChapterMudRescuedAlfEscape, m_fFastestChapterTimeAlfEscape, m_fFastestChapterMudRescuedAlfEscape );
                break;
        }
        // These run after the switch for every chapter, including one that matched no case.
        // float.MaxValue and 0 fill the fastest-time fields, so this category gets no fastest
        // record.
        CheckNewNHastyTrophy();
        LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.MudokonsRescued, m_eDifficultyLevel, TotalTime, GlobalMudokonsRescued, float.MaxValue, 0 );
        // Every chapter except TheBoardroom starts the upload here. CompletedGame adds the
        // whole-game categories and then calls StartUploadToLeaderboards itself.
        if( m_eCurrentChapter != LevelList.Chapters.TheBoardroom )
        {
            LeaderBoardDataHandler.StartUploadToLeaderboards();
        }
	}
    /// <summary>
    /// Updates the two records for one chapter in place and returns true if either changed. The
    /// rescue count comes from MudokonList for eChapter, not from a parameter. "Best" prefers more
    /// Mudokons and breaks a tie with a lower time. "Fastest" prefers a lower time and breaks an
    /// exact tie with more Mudokons. Example: best is 40 Mudokons at 900, fastest is 850 with 30
    /// Mudokons, and this run is 42 Mudokons at 1000. Best becomes 42 at 1000; fastest stays,
    /// because 1000 is not below 850.
    /// </summary>
    bool UpdateChapterTime( ref float fBestTime, float fTime, ref int nBestMudRescued, LevelList.Chapters eChapter, ref float fFastestTime, ref int nFastestMudRescued )
    {
        bool nTimeChanged = false;
        int NumMudsOnChapter = 0;
        int nMudsRescued = 0;
        MudokonList.MudsStatesForChapter(eChapter, out NumMudsOnChapter, out nMudsRescued, false);
        // More Mudokons wins even with a slower time, so the best time can go up.
        if( nMudsRescued > nBestMudRescued )
        {
            nBestMudRescued = nMudsRescued;
            fBestTime = fTime;
            nTimeChanged = true;
        }
        else if( nMudsRescued == nBestMudRescued && fTime < fBestTime )
        {
            fBestTime = fTime;
            nTimeChanged = true;
        }

        // The fastest record updates apart from the best record, so one run can change both.
        if( fTime < fFastestTime )
        {
            fFastestTime = fTime;
            nFastestMudRescued = nMudsRescued;
            nTimeChanged = true;
        }
        else if( fTime == fFastestTime && nMudsRescued > nFastestMudRescued )
        {
            nFastestMudRescued = nMudsRescued;
            nTimeChanged = true;
        }
        return nTimeChanged;
    }

    /// <summary>
    /// Runs the final trophy checks and submits the whole-game leaderboard entries, then queues the
    /// credits movie. GlobalMudokonsRescued counts the global state array, not the per-playthrough
    /// one.
    /// </summary>
    void CompletedGame()
	{	
		CheckNewNHastyTrophy();
		CheckCompleteGameMudokonRescueTrophies();
		LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.CompletionTimeTotalChapterTimes, m_eDifficultyLevel, TotalTime, GlobalMudokonsRescued, TotalFastestTime, FastestMudokonsRescued );
        // The 299 Club entry is sent only when every Mudokon counted by m_nNumMudokonsConst is
        // rescued in the global states.
        if( GlobalMudokonsRescued == m_nNumMudokonsConst )
        { 
            LeaderBoardDataHandler.UpdateLeaderBoardHandler( LeaderBoardDataHandler.Category.CompletionTime299Club, m_eDifficultyLevel, TotalTime, GlobalMudokonsRescued, float.MaxValue, 0 );
        }	
		LeaderBoardDataHandler.StartUploadToLeaderboards();
        PlayMovie( Movie.eMovies.Credits );
	}

	/// <summary>
	/// Copies the global outcome of each Mudokon belonging to an earlier chapter into the current
	/// state array. Chapters are walked by enum value from 0 up to but not including cChapter.
	/// Example: for a chapter whose value is 2, the Mudokons of values 0 and 1 are restored, and
	/// all others keep the state already set. StartChapterLoadFromMenu calls this after
	/// NewGameResetSave has set every Mudokon to Present. Because of that order, the chosen chapter
	/// and later ones start fresh.
	/// </summary>
	void RestoreMudListUpToChapter( LevelList.Chapters cChapter )
	{
		List<int> lstMudsToRestore = new List<int>();

		for(int i = 0; i < (int)cChapter; i++ )
		{
			lstMudsToRestore.AddRange( MudokonList.GetMudIDsForChapter((LevelList.Chapters)i) );
		}

		for(int i = 0; i < lstMudsToRestore.Count; i++ )
		{
			int nMudId = lstMudsToRestore[i];
			// IDs are 1-based, so ID 1 maps to index 0 in both arrays.
			m_lstMudokonStates[ nMudId - 1 ] = m_lstGlobalMudokonStates[ nMudId - 1 ];
		}
	}		

	/// <summary>
	/// Maps a chapter to the text token shown while that chapter loads. None, and any value not
	/// listed, fall back to the first chapter's token.
	/// </summary>
	public string GetChapterNameToken( LevelList.Chapters cChapter )
	{
		switch( cChapter )
		{
			case LevelList.Chapters.RuptureFarms:		return "region_name1_caps";
			case LevelList.Chapters.StockyardEscape:	return "region_name2_caps";
			case LevelList.Chapters.MonsaicLines:		return "region_name3_caps";
			case LevelList.Chapters.Paramonia:			return "region_name4_caps";
			case LevelList.Chapters.ParamonianTemple:	return "region_name5_caps";
			case LevelList.Chapters.ParamonianNests:	return "region_name6_caps";
			case LevelList.Chapters.Scrabania:			return "region_name7_caps";
			case LevelList.Chapters.ScrabanianTemple:	return "region_name8_caps";
			case LevelList.Chapters.ScrabanianNests:	return "region_name9_caps";
			case LevelList.Chapters.FreeFireZone:		return "region_name10_caps";
			case LevelList.Chapters.RescueZulag1:		return "region_name11_caps";
			case LevelList.Chapters.RescueZulag2:		return "region_name12_caps";
			case LevelList.Chapters.RescueZulag3:		return "region_name13_caps";
			case LevelList.Chapters.RescueZulag4:		return "region_name14_caps";
			case LevelList.Chapters.TheBoardroom:		return "region_name15_caps";
			case LevelList.Chapters.Alf:    	        return "region_name_preorder_caps"; 
			default:									return "region_name1_caps";
		}		
	}

	/// <summary>
	/// Prepares and starts a chapter chosen from the menu. The quick save is dropped and the game
	/// state is reset, keeping trophy data because false is passed. Mudokon outcomes for earlier
	/// chapters are then restored. The switch below sets the story flags the chosen chapter
	/// expects.
	/// </summary>
	public void StartChapterLoadFromMenu( LevelList.Chapters cChapter )
	{	
		m_bClearCameraState = true;
		m_saveload.ClearQuickSaveData ();
		
		NewGameResetSave ( false );
		RestoreMudListUpToChapter( cChapter );

        if( m_cCurrentChapterTimer != null)
        {
		    m_cCurrentChapterTimer.Reset();
        }
		
		// NewGameResetSave has already cleared these flags. The cases set them again and mark as
		// complete what must already be done before that chapter.
		switch (cChapter) 
		{
			case LevelList.Chapters.RuptureFarms:
				m_bReturnToZulag = false;
				m_bParaTempleComplete = false;
				m_bScrabTempleComplete = false;
				m_bEscapeFartistTrophyFailed = false;
				break;
			case LevelList.Chapters.StockyardEscape:
				m_bReturnToZulag = false;
				m_bParaTempleComplete = false;
				m_bScrabTempleComplete = false;
				m_bStillLifeTrophyFailed = false;
				break;
			case LevelList.Chapters.MonsaicLines:
				m_bReturnToZulag = false;
				m_bParaTempleComplete = false;
				m_bScrabTempleComplete = false;	
				break;
			case LevelList.Chapters.Paramonia:
			case LevelList.Chapters.ParamonianTemple:
			case LevelList.Chapters.ParamonianNests:
				m_bReturnToZulag = false;
				m_bParaTempleComplete = false;
				m_bScrabTempleComplete = false;	
				// In the Paramonia chapters, the Scrabanian temple counts as complete only if the
				// scar was obtained in Scrabania first.
				if( m_eScarObtainedFirst == ScarObtainedFirst.Scrabania )
				{
					m_bScrabTempleComplete = true;
				}
				break;
			case LevelList.Chapters.Scrabania:
			case LevelList.Chapters.ScrabanianTemple:
			case LevelList.Chapters.ScrabanianNests:
				m_bReturnToZulag = false;
				m_bParaTempleComplete = false;
				m_bScrabTempleComplete = false;	
				// This mirrors the Paramonia cases: the Paramonian temple counts as complete if
				// its scar was obtained first.
				if( m_eScarObtainedFirst == ScarObtainedFirst.Paramonia )
				{
					m_bParaTempleComplete = true;
				}
				break;
			case LevelList.Chapters.FreeFireZone:
			case LevelList.Chapters.RescueZulag1:
			case LevelList.Chapters.RescueZulag2:
			case LevelList.Chapters.RescueZulag3:
			case LevelList.Chapters.RescueZulag4:
			case LevelList.Chapters.TheBoardroom:
				// From FreeFireZone onward, both temples count as done. m_bReturnToZulag also
				// makes LoadChapter use the second entry point.
				m_bReturnToZulag = true;
				m_bParaTempleComplete = true;
				m_bScrabTempleComplete = true;	
				break;
			// Alf resets only its own DLC flags and leaves the main story flags as
			// NewGameResetSave set them.
			case LevelList.Chapters.Alf:
				m_bAlfDLCReturn = false;
				m_bAlfDLCCompleted = false;
				m_bAlfDead = false;
				break;

		}

		m_bChapterLoad = true;
		// This is set before LoadChapter so the region text is in place when the level switch is
		// queued.
		m_ChapterLoadRegionText [ 0 ] = GetChapterNameToken ( cChapter );
		
		LoadChapter( cChapter );
	}


	/// <summary>
	/// None does nothing. Otherwise it loads the chapter's first scene.
	/// </summary>
	void LoadChapter ( LevelList.Chapters cChapter )
	{
		if (cChapter != LevelList.Chapters.None) 
		{
			// Uses the first scene listed for the chapter in LevelList.m_dictScenesPerChapter.
			MainMenuChapterSelectList.sceneData stData = m_cLevelList.getSceneData ( LevelList.m_dictScenesPerChapter [ cChapter ][ 0 ] );
			
			// Entry point index 0 is the normal start, and index 1 is used when returning to
			// Zulag. The scene data must therefore have two entry points for any chapter loaded
			// with that flag set.
			int nShift = ( m_bReturnToZulag ? 1 : 0 );
			// bSaveScene is false so the state just reset is not saved over, and bForceReload
			// makes the switch happen even when this level is already the pending one.
			SwitchLevel ( stData.m_scene, stData.m_entryPoint[ nShift ], false, true );
			TransitionFade ();
			
			InputManager.EnableHud( );
		}
	}

	/// <summary>
	/// Clears the per-scene state data and the pickup count that Abe carries across scenes, so the
	/// next chapter starts with neither.
	/// </summary>
	void ClearChapterData()
	{
		ClearSceneStateData();
		m_nAbeNumPickUpsAcrossScenes = 0;
	}
	
	private void ClearAbePickups()
	{
		m_Abe.ClearPickups();
	}
	
	/// <summary>
	/// Returns true only when the new level belongs to a chapter that differs from the old level's
	/// chapter. A new level with no chapter (None) returns false. Example: two levels both in
	/// StockyardEscape give false, and a StockyardEscape level followed by a MonsaicLines level
	/// gives true.
	/// </summary>
	private bool IsTransitioningToNewChapter( LevelList.ScriptedEventLevels eOldLevel, LevelList.ScriptedEventLevels eNewLevel )
	{
		LevelList.Chapters 	eOldChapter		=	LevelList.GetLevelChapter( eOldLevel );
		LevelList.Chapters 	eNewChapter		=	LevelList.GetLevelChapter( eNewLevel );
		
		if( eNewChapter == LevelList.Chapters.None ||
			eOldChapter == eNewChapter )
		{
			return false;
		}
		
		return true;
		
	}

	/// <summary>
	/// Resets the per-playthrough progress to a new-game state: hub trials, Zulag locks, every
	/// Mudokon set to Present, story flags, watched movies, health (100) and loading-text counters.
	/// The global Mudokon states are left alone, which lets RestoreMudListUpToChapter read them
	/// afterwards. Passing false also keeps achieved trophies and the records of loaded levels and
	/// seen deaths.
	/// </summary>
	public void NewGameResetSave ( bool bResetTrophyData = true)
	{
		for( int i = 0; i < m_lstParaHubTrials.Length; i++ )
			m_lstParaHubTrials[i] = false;
		for( int i = 0; i < m_lstScrabHubTrials.Length; i++ )
			m_lstScrabHubTrials[i] = false;
		m_bZulag1Lock = false;
		for( int i = 0; i < m_lstZulag2Lock.Length; i++ )
			m_lstZulag2Lock[i] = false;
		for( int i = 0; i < m_lstZulag3Lock.Length; i++ )
			m_lstZulag3Lock[i] = false;
		m_bZulag4Lock = false;
        for (int i = 0; i < m_lstMudokonStates.Length; i++ )
            m_lstMudokonStates[i] = MudokonState.Present;

        m_bReturnToZulag = false;
		m_bParaTempleComplete = false;
		m_bScrabTempleComplete = false;
		m_bEscapeFartistTrophyFailed = false;
		m_bStillLifeTrophyFailed = false;
		m_nMudokonsKilledForActOfOddTrophy = 0;
		if (bResetTrophyData)
		{
			for( int i = 0; i < m_abTrophiesAchieved.Length; i++ )
				m_abTrophiesAchieved[i] = false;
			for( int i = 0; i < m_abLevelLoadedAtLeastOnce.Length; i++ )
				m_abLevelLoadedAtLeastOnce[i] = false;
			for( int i = 0; i < m_abAbeDeathsWhichHaveOccurred.Length; i++ )
				m_abAbeDeathsWhichHaveOccurred[i] = false;
			for( int i = 0; i < m_abSligDeathsWhichHaveOccurred.Length; i++ )
				m_abSligDeathsWhichHaveOccurred[i] = false;
		}
		
		m_lstMineGamesMinesDeactivate.Clear();
		m_lstALongHardSlogDeathTimers.Clear();
        for (int i = 0; i < m_lstWatchedMovieThisGame.Length; i++)
            m_lstWatchedMovieThisGame[i] = false;

		// This also clears the scene state and the count of pickups Abe carries across scenes.
		ClearChapterData();

		m_nAbeNumShrykullAcrossScenes = 0;
		m_nAbeHealthAcrossScenes = 100;
		for( int i = 0; i < LoadingTextTransitionCount.Count; i++ )
		{
			LoadingTextTransitionCount[i] = 0;
		}
		m_endOfGame	= false;
	}
	
	/// <summary>
	/// Passes every Mudokon ID listed for RuptureFarms to killMudokon. No state filter is applied
	/// here, so the handling of Mudokons already rescued or dead is left to killMudokon.
	/// </summary>
	public void KillRemainingRFMuds()
	{
		List<int> lstRemainingUnsavedMuds = MudokonList.GetMudIDsForChapter( LevelList.Chapters.RuptureFarms );
		
		for( int i = 0; i < lstRemainingUnsavedMuds.Count; i++ )
		{
			killMudokon( lstRemainingUnsavedMuds[i], true );
		}
	}

	/// <summary>
	/// This is the byte form used by scripted events: byte 0 is the level and byte 1 is the entry
	/// point. Both enum values must therefore fit in a byte.
	/// </summary>
	public void SwitchLevel ( List< byte > lstBytes )
	{
		SwitchLevel ( ( LevelList.ScriptedEventLevels )lstBytes [ 0 ], ( EntryPoint.IdName )lstBytes [ 1 ] );
	}

	/// <summary>
	/// Reloads the current level under the name held by the scene's SplitLevel object. Byte 0 is
	/// the entry point. If no SplitLevel is found, only an error is logged and the level does not
	/// change.
	/// </summary>
	public void SwitchSplitLevel ( List< byte > lstBytes )
	{
		SplitLevel split = FindObjectOfType < SplitLevel > ();
		if( split )
		{
			m_strOverrideLevelToLoad = split.mSplitLevel;
			SwitchLevel ( curLevel, ( EntryPoint.IdName )lstBytes [ 0 ], true, true );
		}
		else
			Debug.LogError( "SwitchSplitLevel ERROR: no SplitLevel object found" );
	}

	/// <summary>
	/// The request is ignored if the target already matches the pending newLevel, unless
	/// bForceReload is set, so repeated triggers do not queue more than one Close. Looping sounds
	/// and all other sounds are stopped before the target is recorded. The Close state is queued
	/// first, and the current scene's state is saved only when bSaveScene is true.
	/// </summary>
	public void SwitchLevel ( LevelList.ScriptedEventLevels level, EntryPoint.IdName entry, bool bSaveScene = true, bool bForceReload = false )
	{
		if ( newLevel != level || bForceReload )
		{
			AkSoundEngine.PostEvent( "Stop_Birds_Flying_Loop", null);
			AkSoundEngine.PostEvent( "Stop_ambience_rupture_farms_ventshaft_fan", null);
			AkSoundEngine.PostEvent( "Stop_all", null );

			newLevel = level;
			newEntryPoint = entry;

			QueueState( new State( eState.Close, false ) );
			if ( bSaveScene )
				SaveSceneState();
		}	

	}

	/// <summary>
	/// Returns the enum name of curLevel, not a scene file name.
	/// </summary>
	public string GetCurrentLevelName()
	{
        return curLevel.ToString();
	}

    public LevelList.ScriptedEventLevels GetCurrentLevel()
    {
        return curLevel;
    }
	
	public void TransitionRipple()
	{
		LevelTransition = eLevelTransition.Fade;
	}

	/// <summary>
	/// LoadChapter calls this right after queueing its level switch.
	/// </summary>
	public void TransitionFade()
	{
		LevelTransition = eLevelTransition.Fade;
	}

	/// <summary>
	/// The byte form for scripted events: byte 0 is the movie. It uses the defaults, so a movie
	/// already watched in this game is not replayed.
	/// </summary>
	public void PlayMovie ( List< byte > lstBytes )
	{
		PlayMovie (( Movie.eMovies )lstBytes [ 0 ] );
	}

	/// <summary>
	/// The request is dropped if this movie is already the active state or is waiting in
	/// stateQueue, so a movie is never queued twice. bForce queues it even if it was watched this
	/// game. Otherwise it is queued only the first time in the current playthrough, tracked in
	/// m_lstWatchedMovieThisGame, which NewGameResetSave clears.
	/// </summary>
	public void PlayMovie( Movie.eMovies movie, bool bForce = false, bool bPlayedFromFrontEnd = false )
	{
		if( mState.mState == eState.Movie && ( ( MovieState )mState ).mMovie == movie )
		{
			return;
		}
		foreach( State state in stateQueue )
		{
			if( state.mState == eState.Movie && ( ( MovieState )state ).mMovie == movie )
			{
				return;
			}
		}

		if( bForce == true )
		{
			QueueState( new MovieState( movie, bPlayedFromFrontEnd ) );
		}
		else if( m_lstWatchedMovieThisGame[ ( int) movie ] == false )
        {
			m_lstWatchedMovieThisGame[ ( int) movie ] = true;
			QueueState( new MovieState( movie, bPlayedFromFrontEnd ) );
        }
		// This is cleared whenever the duplicate checks pass, even if nothing was queued because
		// the movie was already watched.
		m_OnLevelWasLoaded = false;
	}
	
	public override void StreamVolumeActive( bool active )
	{
	}
	
	void OnRenderObject()
	{
	}
	
	/// <summary>
	/// On each physics step, the motion update flag is set unless motion reactivation is pending.
	/// </summary>
	void FixedUpdate()
	{
		if( !m_bReactivateMotion )
		{
			m_bMotionUpdate = true;
		}
	}

	/// <summary>
	/// Both fades are handled by the loading screen object.
	/// </summary>
	public void StartFadeIn( float duration )
	{
		cLoadingScreen.FadeIn( duration );
	}

	public void StartFadeOut( float duration )
	{
		cLoadingScreen.FadeOut( duration );
	}

	/// <summary>
	/// Casts straight down from Abe's position, lifted by his height, against the floor layer only,
	/// with no distance limit. The checkpoint is saved at the floor point hit, so nothing is saved
	/// when no floor is below him.
	/// </summary>
	public void CheckPoint()
	{
		RaycastHit hit;
		Vector3 vOrigin = abe.transform.position + new Vector3( 0.0f, abe.Height, 0.0f );
		if( Physics.Raycast( vOrigin, -Vector3.up, out hit, float.PositiveInfinity, PhysicsMasks.FloorLayerMask ) )
		{
			SaveCheckpoint( hit.point );
		}
	}

	public void BoardroomGlukkonsActive()
	{
		m_bBoardroomGlukkonsActive = true;
	}

	/// <summary>
	/// Disables every camera Unity reports in Camera.allCameras, except cExclude, and then enables
	/// cCamera. This way cCamera and cExclude are the only cameras left active that this method
	/// touches.
	/// </summary>
	public void SetCamera( Camera cCamera, Camera cExclude = null )
	{
		// Disable all cameras except the active camera	
		Camera[] cameras = Camera.allCameras;
		for( int cameraIndex = 0 ; cameraIndex < cameras.Length ; cameraIndex++ )
		{
			Camera camera = cameras[ cameraIndex ];
			if( camera != cExclude )
			{	
				camera.enabled = false;
			}
		}
		cCamera.enabled = true;
	}
	
	/// <summary>
	/// This returns a constant false, so any branch on it takes the no-DLC path.
	/// </summary>
	public static bool HasPreorderDLC(  )
	{
        return false;
	}
	
	/// <summary>
	/// This also returns a constant false.
	/// </summary>
	public static bool HasAlfDLC()
	{
        return false;
	}

	/// <summary>
	/// Reads the persisted settings record of watched movies. This is different from
	/// m_lstWatchedMovieThisGame, which PlayMovie uses and which resets with each new game.
	/// </summary>
	public bool GetMovieWatched( Movie.eMovies eMovies )
	{

		return GlobalSettings.getSettingsData().m_lstPlayerWatchedMovie[ ( int )eMovies ];
	}

	/// <summary>
	/// IDs are 1-based. Any ID above the array length returns Present instead of indexing out of
	/// range. Example: with N entries, ID N+1 gives Present.
	/// </summary>
	public MudokonState GetGlobalMudokonState( int nID )
	{
		if( nID > m_lstGlobalMudokonStates.Length )
			return MudokonState.Present; // Leela has no global state entry, Abe can't get punched/die/etc
		
		return m_lstGlobalMudokonStates[ nID - 1 ];
	}

	/// <summary>
	/// Counts Rescued entries in the global state array, which is the array CompletedGame compares
	/// with m_nNumMudokonsConst.
	/// </summary>
	public int GlobalMudokonsRescued
	{
		get
		{
			int nCount = 0;
			for( int i = 0; i < m_lstGlobalMudokonStates.Length; i++)
			{
				if( m_lstGlobalMudokonStates[ i ] == MudokonState.Rescued )
					nCount++;
			}
			return nCount;
		}
	}

	/// <summary>
	/// Reads the per-playthrough state at ID - 1 and does no range check.
	/// </summary>
	public MudokonState GetMudokonState( int nID )
	{
		return m_lstMudokonStates[ nID - 1 ];
	}
	
	/// <summary>
	/// Counts Mudokons in the current playthrough that are still Present, which means neither
	/// rescued nor killed.
	/// </summary>
	public int MudokonCount
	{
		get
		{
			int nCount = 0;
			for( int i = 0; i < m_lstMudokonStates.Length; i++)
			{
				if( m_lstMudokonStates[ i ] == MudokonState.Present )
					nCount++;
			}
			return nCount;
		}
	}
	
	public int MudokonsRescued
	{
		get
		{
			int nCount = 0;
			for( int i = 0; i < m_lstMudokonStates.Length; i++)
			{
				if( m_lstMudokonStates[ i ] == MudokonState.Rescued )
					nCount++;
			}
			return nCount;
		}
	}
	
	public int MudokonsKilled
	{
		get
		{
			int nCount = 0;
			for( int i = 0; i < m_lstMudokonStates.Length; i++)
			{
				if( m_lstMudokonStates[ i ] == MudokonState.Killed )
					nCount++;
			}
			return nCount;
		}
	}	

	/// <summary>
	/// Sums the best time of each main chapter. float.MaxValue marks a chapter with no recorded
	/// best and is skipped so the sum stays finite. Example: 600 for RuptureFarms and 300 for
	/// StockyardEscape, with all other chapters at MaxValue, give 900. The Alf chapter's time is
	/// not included.
	/// </summary>
	public float TotalTime
	{
		get
		{
			float fReturn = 0.0f;
			if (m_fBestChapterTimeRuptureFarms < float.MaxValue) fReturn += m_fBestChapterTimeRuptureFarms;
			if (m_fBestChapterTimeStockyardEscape < float.MaxValue) fReturn += m_fBestChapterTimeStockyardEscape;
			if (m_fBestChapterTimeMonsaicLines < float.MaxValue) fReturn += m_fBestChapterTimeMonsaicLines;
			if (m_fBestChapterTimeParamonia < float.MaxValue) fReturn += m_fBestChapterTimeParamonia;
			if (m_fBestChapterTimeParamonianTemple < float.MaxValue) fReturn += m_fBestChapterTimeParamonianTemple;
			if (m_fBestChapterTimeParamonianNests < float.MaxValue) fReturn += m_fBestChapterTimeParamonianNests;
			if (m_fBestChapterTimeScrabania < float.MaxValue) fReturn += m_fBestChapterTimeScrabania;
			if (m_fBestChapterTimeScrabanianTemple < float.MaxValue) fReturn += m_fBestChapterTimeScrabanianTemple;
			if (m_fBestChapterTimeScabanianNests < float.MaxValue) fReturn += m_fBestChapterTimeScabanianNests;
			if (m_fBestChapterTimeFreeFireZone < float.MaxValue) fReturn += m_fBestChapterTimeFreeFireZone;
			if (m_fBestChapterTimeRescueZulag1 < float.MaxValue) fReturn += m_fBestChapterTimeRescueZulag1;
			if (m_fBestChapterTimeRescueZulag2 < float.MaxValue) fReturn += m_fBestChapterTimeRescueZulag2;
			if (m_fBestChapterTimeRescueZulag3 < float.MaxValue) fReturn += m_fBestChapterTimeRescueZulag3;
			if (m_fBestChapterTimeRescueZulag4 < float.MaxValue) fReturn += m_fBestChapterTimeRescueZulag4;
			if (m_fBestChapterTimeTheBoardroom < float.MaxValue) fReturn += m_fBestChapterTimeTheBoardroom;
			return fReturn;
		}
	}
}
