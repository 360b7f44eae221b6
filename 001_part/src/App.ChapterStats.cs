using UnityEngine;
using System.Security.Cryptography;

#if UNITY_PSP2
using SonyVitaSavedGames;
using MadCommons_MMC;
#endif

public partial class App : ScriptedObject
{
	public float GetBestChapterTime(LevelList.Chapters eChapter)
	{
		switch (eChapter)
		{
		case LevelList.Chapters.RuptureFarms:
			return m_fBestChapterTimeRuptureFarms;
		case LevelList.Chapters.StockyardEscape:
			return m_fBestChapterTimeStockyardEscape;
		case LevelList.Chapters.MonsaicLines:
			return m_fBestChapterTimeMonsaicLines;
		case LevelList.Chapters.Paramonia:
			return m_fBestChapterTimeParamonia;
		case LevelList.Chapters.ParamonianTemple:
			return m_fBestChapterTimeParamonianTemple;
		case LevelList.Chapters.ParamonianNests:
			return m_fBestChapterTimeParamonianNests;
		case LevelList.Chapters.Scrabania:
			return m_fBestChapterTimeScrabania;
		case LevelList.Chapters.ScrabanianTemple:
			return m_fBestChapterTimeScrabanianTemple;
		case LevelList.Chapters.ScrabanianNests:
			return m_fBestChapterTimeScabanianNests;
		case LevelList.Chapters.FreeFireZone:
			return m_fBestChapterTimeFreeFireZone;
		case LevelList.Chapters.RescueZulag1:
			return m_fBestChapterTimeRescueZulag1;
		case LevelList.Chapters.RescueZulag2:
			return m_fBestChapterTimeRescueZulag2;
		case LevelList.Chapters.RescueZulag3:
			return m_fBestChapterTimeRescueZulag3;
		case LevelList.Chapters.RescueZulag4:
			return m_fBestChapterTimeRescueZulag4;
		case LevelList.Chapters.TheBoardroom:
			return m_fBestChapterTimeTheBoardroom;
		case LevelList.Chapters.Alf:
			return m_fBestChapterTimeAlfEscape;
		default:
			return float.MaxValue;
		}
	}

	private void SetCurrentChapterTimer(LevelList.Chapters eChapter)
	{
		switch (eChapter)
		{
		case LevelList.Chapters.RuptureFarms:
			m_cCurrentChapterTimer = m_cChapterTimerRuptureFarms;
			break;
		case LevelList.Chapters.StockyardEscape:
			m_cCurrentChapterTimer = m_cChapterTimerStockyardEscape;
			break;
		case LevelList.Chapters.MonsaicLines:
			m_cCurrentChapterTimer = m_cChapterTimerMonsaicLines;
			break;
		case LevelList.Chapters.Paramonia:
			m_cCurrentChapterTimer = m_cChapterTimerParamonia;
			break;
		case LevelList.Chapters.ParamonianTemple:
			m_cCurrentChapterTimer = m_cChapterTimerParamonianTemple;
			break;
		case LevelList.Chapters.ParamonianNests:
			m_cCurrentChapterTimer = m_cChapterTimerParamonianNests;
			break;
		case LevelList.Chapters.Scrabania:
			m_cCurrentChapterTimer = m_cChapterTimerScrabania;
			break;
		case LevelList.Chapters.ScrabanianTemple:
			m_cCurrentChapterTimer = m_cChapterTimerScrabanianTemple;
			break;
		case LevelList.Chapters.ScrabanianNests:
			m_cCurrentChapterTimer = m_cChapterTimerScrabanianNests;
			break;
		case LevelList.Chapters.FreeFireZone:
			m_cCurrentChapterTimer = m_cChapterTimerFreeFireZone;
			break;
		case LevelList.Chapters.RescueZulag1:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag1;
			break;
		case LevelList.Chapters.RescueZulag2:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag2;
			break;
		case LevelList.Chapters.RescueZulag3:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag3;
			break;
		case LevelList.Chapters.RescueZulag4:
			m_cCurrentChapterTimer = m_cChapterTimerRescueZulag4;
			break;
		case LevelList.Chapters.TheBoardroom:
			m_cCurrentChapterTimer = m_cChapterTimerTheBoardroom;
			break;
		case LevelList.Chapters.Alf:
			m_cCurrentChapterTimer = m_CChapterTimerAlfEscape;
			break;
		}
	}

	public int GetBestChapterMudRescued(LevelList.Chapters eChapter)
	{
		switch (eChapter)
		{
		case LevelList.Chapters.RuptureFarms:
			return m_fBestChapterMudRescuedRuptureFarms;
		case LevelList.Chapters.StockyardEscape:
			return m_fBestChapterMudRescuedStockyardEscape;
		case LevelList.Chapters.ParamonianTemple:
			return m_fBestChapterMudRescuedParamonianTemple;
		case LevelList.Chapters.ScrabanianTemple:
			return m_fBestChapterMudRescuedScrabanianTemple;
		case LevelList.Chapters.RescueZulag1:
			return m_fBestChapterMudRescuedRescueZulag1;
		case LevelList.Chapters.RescueZulag2:
			return m_fBestChapterMudRescuedRescueZulag2;
		case LevelList.Chapters.RescueZulag3:
			return m_fBestChapterMudRescuedRescueZulag3;
		case LevelList.Chapters.RescueZulag4:
			return m_fBestChapterMudRescuedRescueZulag4;
		case LevelList.Chapters.TheBoardroom:
			return m_fBestChapterMudRescuedTheBoardroom;
		case LevelList.Chapters.Alf:
			return m_fBestChapterMudRescuedAlfEscape;
		default:
			return -1;
		}
	}

	public float TotalFastestTime
	{
		get
		{
			float fTotalFastestTime = 0;

			if (m_fFastestChapterTimeRuptureFarms < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeRuptureFarms; }
			if (m_fFastestChapterTimeStockyardEscape < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeStockyardEscape; }
			if (m_fFastestChapterTimeMonsaicLines < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeMonsaicLines; }
			if (m_fFastestChapterTimeParamonia < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeParamonia; }
			if (m_fFastestChapterTimeParamonianTemple < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeParamonianTemple; }
			if (m_fFastestChapterTimeParamonianNests < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeParamonianNests; }
			if (m_fFastestChapterTimeScrabania < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeScrabania; }
			if (m_fFastestChapterTimeScrabanianTemple < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeScrabanianTemple; }
			if (m_fFastestChapterTimeScabanianNests < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeScabanianNests; }
			if (m_fFastestChapterTimeFreeFireZone < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeFreeFireZone; }
			if (m_fFastestChapterTimeRescueZulag1 < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeRescueZulag1; }
			if (m_fFastestChapterTimeRescueZulag2 < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeRescueZulag2; }
			if (m_fFastestChapterTimeRescueZulag3 < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeRescueZulag3; }
			if (m_fFastestChapterTimeRescueZulag4 < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeRescueZulag4; }
			if (m_fFastestChapterTimeTheBoardroom < float.MaxValue)
			{ fTotalFastestTime += m_fFastestChapterTimeTheBoardroom; }

			return fTotalFastestTime;
		}
	}

	public int FastestMudokonsRescued
	{
		get
		{
			int nMudokonsRescued = 0;

			nMudokonsRescued += m_fFastestChapterMudRescuedRuptureFarms;
			nMudokonsRescued += m_fFastestChapterMudRescuedStockyardEscape;
			nMudokonsRescued += m_fFastestChapterMudRescuedParamonianTemple;
			nMudokonsRescued += m_fFastestChapterMudRescuedScrabanianTemple;
			nMudokonsRescued += m_fFastestChapterMudRescuedRescueZulag1;
			nMudokonsRescued += m_fFastestChapterMudRescuedRescueZulag2;
			nMudokonsRescued += m_fFastestChapterMudRescuedRescueZulag3;
			nMudokonsRescued += m_fFastestChapterMudRescuedRescueZulag4;
			nMudokonsRescued += m_fFastestChapterMudRescuedTheBoardroom;
			nMudokonsRescued += m_fFastestChapterMudRescuedAlfEscape;

			return nMudokonsRescued;
		}
	}

	public bool GetChapterStarted(LevelList.Chapters eChapter)
	{
		switch (eChapter)
		{
		case LevelList.Chapters.RuptureFarms:
			return m_bChapterRuptureFarmsStarted;
		case LevelList.Chapters.StockyardEscape:
			return m_bChapterStockyardEscapeStarted;
		case LevelList.Chapters.MonsaicLines:
			return m_bChapterMonsaicLinesStarted;
		case LevelList.Chapters.Paramonia:
			return m_bChapterParamoniaStarted;
		case LevelList.Chapters.ParamonianTemple:
			return m_bChapterParamonianTempleStarted;
		case LevelList.Chapters.ParamonianNests:
			return m_bChapterParamonianNestsStarted;
		case LevelList.Chapters.Scrabania:
			return m_bChapterScrabaniaStarted;
		case LevelList.Chapters.ScrabanianTemple:
			return m_bChapterScrabanianTempleStarted;
		case LevelList.Chapters.ScrabanianNests:
			return m_bChapterScrabanianNestsStarted;
		case LevelList.Chapters.FreeFireZone:
			return m_bChapterFreeFireZoneStarted;
		case LevelList.Chapters.RescueZulag1:
			return m_bChapterRescueZulag1Started;
		case LevelList.Chapters.RescueZulag2:
			return m_bChapterRescueZulag2Started;
		case LevelList.Chapters.RescueZulag3:
			return m_bChapterRescueZulag3Started;
		case LevelList.Chapters.RescueZulag4:
			return m_bChapterRescueZulag4Started;
		case LevelList.Chapters.TheBoardroom:
			return m_bChapterTheBoardroomStarted;
		case LevelList.Chapters.Alf:
			return m_bChapterAlfEscapeStarted;
		default:
			return false;
		}
	}

	public bool GetChapterCompleted(LevelList.Chapters eChapter)
	{
		switch (eChapter)
		{
		case LevelList.Chapters.RuptureFarms:
			return m_bChapterRuptureFarmsCompleted;
		case LevelList.Chapters.StockyardEscape:
			return m_bChapterStockyardEscapeCompleted;
		case LevelList.Chapters.MonsaicLines:
			return m_bChapterMonsaicLinesCompleted;
		case LevelList.Chapters.Paramonia:
			return m_bChapterParamoniaCompleted;
		case LevelList.Chapters.ParamonianTemple:
			return m_bChapterParamonianTempleCompleted;
		case LevelList.Chapters.ParamonianNests:
			return m_bChapterParamonianNestsCompleted;
		case LevelList.Chapters.Scrabania:
			return m_bChapterScrabaniaCompleted;
		case LevelList.Chapters.ScrabanianTemple:
			return m_bChapterScrabanianTempleCompleted;
		case LevelList.Chapters.ScrabanianNests:
			return m_bChapterScrabanianNestsCompleted;
		case LevelList.Chapters.FreeFireZone:
			return m_bChapterFreeFireZoneCompleted;
		case LevelList.Chapters.RescueZulag1:
			return m_bChapterRescueZulag1Completed;
		case LevelList.Chapters.RescueZulag2:
			return m_bChapterRescueZulag2Completed;
		case LevelList.Chapters.RescueZulag3:
			return m_bChapterRescueZulag3Completed;
		case LevelList.Chapters.RescueZulag4:
			return m_bChapterRescueZulag4Completed;
		case LevelList.Chapters.TheBoardroom:
			return m_bChapterTheBoardroomCompleted;
		case LevelList.Chapters.Alf:
			return m_bChapterAlfEscapeCompleted;
		default:
			return false;
		}
	}

	private void ResetChapterData()
	{
		m_cChapterTimerRuptureFarms.Reset();
		m_cChapterTimerStockyardEscape.Reset();
		m_cChapterTimerMonsaicLines.Reset();
		m_cChapterTimerParamonia.Reset();
		m_cChapterTimerParamonianTemple.Reset();
		m_cChapterTimerParamonianNests.Reset();
		m_cChapterTimerScrabania.Reset();
		m_cChapterTimerScrabanianTemple.Reset();
		m_cChapterTimerScrabanianNests.Reset();
		m_cChapterTimerFreeFireZone.Reset();
		m_cChapterTimerRescueZulag1.Reset();
		m_cChapterTimerRescueZulag2.Reset();
		m_cChapterTimerRescueZulag3.Reset();
		m_cChapterTimerRescueZulag4.Reset();
		m_cChapterTimerTheBoardroom.Reset();
		m_CChapterTimerAlfEscape.Reset();

		m_fBestChapterTimeRuptureFarms = float.MaxValue;
		m_fBestChapterTimeStockyardEscape = float.MaxValue;
		m_fBestChapterTimeMonsaicLines = float.MaxValue;
		m_fBestChapterTimeParamonia = float.MaxValue;
		m_fBestChapterTimeParamonianTemple = float.MaxValue;
		m_fBestChapterTimeParamonianNests = float.MaxValue;
		m_fBestChapterTimeScrabania = float.MaxValue;
		m_fBestChapterTimeScrabanianTemple = float.MaxValue;
		m_fBestChapterTimeScabanianNests = float.MaxValue;
		m_fBestChapterTimeFreeFireZone = float.MaxValue;
		m_fBestChapterTimeRescueZulag1 = float.MaxValue;
		m_fBestChapterTimeRescueZulag2 = float.MaxValue;
		m_fBestChapterTimeRescueZulag3 = float.MaxValue;
		m_fBestChapterTimeRescueZulag4 = float.MaxValue;
		m_fBestChapterTimeTheBoardroom = float.MaxValue;
		m_fBestChapterTimeAlfEscape = float.MaxValue;

		m_fFastestChapterTimeRuptureFarms = float.MaxValue;
		m_fFastestChapterTimeStockyardEscape = float.MaxValue;
		m_fFastestChapterTimeMonsaicLines = float.MaxValue;
		m_fFastestChapterTimeParamonia = float.MaxValue;
		m_fFastestChapterTimeParamonianTemple = float.MaxValue;
		m_fFastestChapterTimeParamonianNests = float.MaxValue;
		m_fFastestChapterTimeScrabania = float.MaxValue;
		m_fFastestChapterTimeScrabanianTemple = float.MaxValue;
		m_fFastestChapterTimeScabanianNests = float.MaxValue;
		m_fFastestChapterTimeFreeFireZone = float.MaxValue;
		m_fFastestChapterTimeRescueZulag1 = float.MaxValue;
		m_fFastestChapterTimeRescueZulag2 = float.MaxValue;
		m_fFastestChapterTimeRescueZulag3 = float.MaxValue;
		m_fFastestChapterTimeRescueZulag4 = float.MaxValue;
		m_fFastestChapterTimeTheBoardroom = float.MaxValue;
		m_fFastestChapterTimeAlfEscape = float.MaxValue;

		m_fFastestChapterMudRescuedRuptureFarms = 0;
		m_fFastestChapterMudRescuedStockyardEscape = 0;
		m_fFastestChapterMudRescuedParamonianTemple = 0;
		m_fFastestChapterMudRescuedScrabanianTemple = 0;
		m_fFastestChapterMudRescuedRescueZulag1 = 0;
		m_fFastestChapterMudRescuedRescueZulag2 = 0;
		m_fFastestChapterMudRescuedRescueZulag3 = 0;
		m_fFastestChapterMudRescuedRescueZulag4 = 0;
		m_fFastestChapterMudRescuedTheBoardroom = 0;
		m_fFastestChapterMudRescuedAlfEscape = 0;


		m_bChapterRuptureFarmsStarted = false;
		m_bChapterStockyardEscapeStarted = false;
		m_bChapterMonsaicLinesStarted = false;
		m_bChapterParamoniaStarted = false;
		m_bChapterParamonianTempleStarted = false;
		m_bChapterParamonianNestsStarted = false;
		m_bChapterScrabaniaStarted = false;
		m_bChapterScrabanianTempleStarted = false;
		m_bChapterScrabanianNestsStarted = false;
		m_bChapterFreeFireZoneStarted = false;
		m_bChapterRescueZulag1Started = false;
		m_bChapterRescueZulag2Started = false;
		m_bChapterRescueZulag3Started = false;
		m_bChapterRescueZulag4Started = false;
		m_bChapterTheBoardroomStarted = false;
		m_bChapterAlfEscapeStarted = false;

		m_bChapterRuptureFarmsCompleted = false;
		m_bChapterStockyardEscapeCompleted = false;
		m_bChapterMonsaicLinesCompleted = false;
		m_bChapterParamoniaCompleted = false;
		m_bChapterParamonianTempleCompleted = false;
		m_bChapterParamonianNestsCompleted = false;
		m_bChapterScrabaniaCompleted = false;
		m_bChapterScrabanianTempleCompleted = false;
		m_bChapterScrabanianNestsCompleted = false;
		m_bChapterFreeFireZoneCompleted = false;
		m_bChapterRescueZulag1Completed = false;
		m_bChapterRescueZulag2Completed = false;
		m_bChapterRescueZulag3Completed = false;
		m_bChapterRescueZulag4Completed = false;
		m_bChapterTheBoardroomCompleted = false;
		m_bChapterAlfEscapeCompleted = false;
	}

	// Return true if the current level is in Rupture Farms.
	//  Chapters in Rupture Farm are:
	//		RuptureFarms, StockyardEscape, FreeFireZone
	//		RescueZulag1, RescueZulag2, RescueZulag3, RescueZulag4
	//		TheBoardroom, AlfEscape
	public bool InRuptureFarms()
	{
		if (m_eCurrentChapter == LevelList.Chapters.MonsaicLines ||
			m_eCurrentChapter == LevelList.Chapters.Paramonia ||
			m_eCurrentChapter == LevelList.Chapters.ParamonianTemple ||
			m_eCurrentChapter == LevelList.Chapters.ParamonianNests ||
			m_eCurrentChapter == LevelList.Chapters.Scrabania ||
			m_eCurrentChapter == LevelList.Chapters.ScrabanianTemple ||
			m_eCurrentChapter == LevelList.Chapters.ScrabanianNests)
		{
			return false;
		}

		return true;
	}

	public void ResetGlobalVariables()
	{
		m_lstGlobalMudokonStates = new MudokonState[m_nNumMudokonsConst];

		m_fBestChapterMudRescuedRuptureFarms = 0;
		m_fBestChapterMudRescuedStockyardEscape = 0;
		m_fBestChapterMudRescuedParamonianTemple = 0;
		m_fBestChapterMudRescuedScrabanianTemple = 0;
		m_fBestChapterMudRescuedRescueZulag1 = 0;
		m_fBestChapterMudRescuedRescueZulag2 = 0;
		m_fBestChapterMudRescuedRescueZulag3 = 0;
		m_fBestChapterMudRescuedRescueZulag4 = 0;
		m_fBestChapterMudRescuedTheBoardroom = 0;
		m_fBestChapterMudRescuedAlfEscape = 0;
		UpdatePercentageAndRescueStatus();

		ResetChapterData();
	}


	private void SetQuickLoadWarning()
	{
		m_bDoQuickLoadWarning = true;
		m_cQuickLoadWarningTimer.Stop();
	}

	private void ResetQuickLoadWarning()
	{
		m_bDoQuickLoadWarning = false;
		m_cQuickLoadWarningTimer.Reset();
		m_cQuickLoadWarningTimer.Start(m_fQuickLoadWarningTime);
	}
}
