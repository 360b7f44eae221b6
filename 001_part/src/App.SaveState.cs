/*
 * Copies the App's game progress into an AppObjectState snapshot and back, and defines small
 * serializable types for loading-screen text and for the app's state objects. StoreState builds a
 * new snapshot on every call and fills it field by field. It turns the player and the mine list
 * into references and the chapter timers into saved timer states; UpdateState just calls it.
 * RestoreState reads the same snapshot back and resolves those references, but brings back
 * trophies, chapter timers, chapter records and chapter flags only when the load comes from a save
 * slot. Pause and unpause calls are passed on to the device vibration object.
 */
using System;
using UnityEngine;

public partial class App : ScriptedObject
{
	#region SaveState
	/// <summary>
	/// Always returns true. Because each call creates a new AppObjectState, the snapshot reflects
	/// the fields only as they stand at the moment of this call.
	/// </summary>
	public override bool StoreState()
	{
		// A new object is created every time, so no value from an earlier snapshot carries over
		// into this one.
		ObjectState = new AppObjectState();
		AppObjectState objectState = ObjectState as AppObjectState;
		
		// The base call comes after ObjectState is replaced, so the base class works with the new
		// snapshot rather than the previous one.
		base.StoreState();

		// Plain values and collections are assigned straight across. RestoreState holds the
		// matching reads and has to be kept in step whenever a field is added or removed here.
		objectState.m_bSavedPlayer1Controlling				= m_bPlayer1Controlling;
		objectState.m_lstSavedParaHubTrials					= m_lstParaHubTrials;
		objectState.m_lstSavedScrabHubTrials				= m_lstScrabHubTrials;
		objectState.m_bSavedZulag1Lock						= m_bZulag1Lock;	
		objectState.m_lstSavedZulag2Lock					= m_lstZulag2Lock;				
		objectState.m_lstSavedZulag3Lock					= m_lstZulag3Lock;					
		objectState.m_bSavedZulag4Lock						= m_bZulag4Lock;		
		objectState.m_nSavedTrialSuccess					= m_nTrialSuccess;	
		objectState.m_lstSavedGlobalMudokonStates			= m_lstGlobalMudokonStates;			
		objectState.m_lstSavedMudokonStates					= m_lstMudokonStates;	
		objectState.m_bSavedReturnToZulag					= m_bReturnToZulag;	
		objectState.m_bSavedAlfDLCReturn					= m_bAlfDLCReturn;		
		objectState.m_bSavedParaTempleComplete				= m_bParaTempleComplete;				
		objectState.m_bSavedScrabTempleComplete				= m_bScrabTempleComplete;
		objectState.m_eSavedScarObtainedFirst				= m_eScarObtainedFirst;
		objectState.m_lstSavedWatchedMovieThisGame			= m_lstWatchedMovieThisGame;
		// This will allow the player to watch the Para, ScrabSerious, SP, and Attract Movie again after beating the game
		if (m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEndGame)
		{
			// Each movie enum is cast to int and used as an index, so the watched-movie list must
			// have an entry at every one of these positions or the store throws. Only end-of-game
			// saves clear these four flags; every other save type keeps them unchanged.
			objectState.m_lstSavedWatchedMovieThisGame[(int)Movie.eMovies.ParamoniaScar] = false;
			objectState.m_lstSavedWatchedMovieThisGame[(int)Movie.eMovies.ScrabaniaScar] = false;
			objectState.m_lstSavedWatchedMovieThisGame[(int)Movie.eMovies.ShrkullTransform] = false;
			objectState.m_lstSavedWatchedMovieThisGame[(int)Movie.eMovies.Attract] = false;
		}
		objectState.m_lstSavedChapterSceneStates			= m_lstChapterSceneStates;
		objectState.m_nSavedAbeHealthAcrossScenes			= m_nAbeHealthAcrossScenes;
		objectState.m_nSavedAbeNumPickUpsAcrossScenes		= m_nAbeNumPickUpsAcrossScenes;	
		objectState.m_nSavedAbeNumShrykullAcrossScenes		= m_nAbeNumShrykullAcrossScenes;
		// The input state and the vibration state save themselves through their own StoreState
		// methods rather than field by field. The vibration state reads from m_cDeviceVibration,
		// which RestoreState later writes back through a ref.
		objectState.mInputManagerState.StoreState();
		objectState.m_cSavedDeviceVibrationState.StoreState(m_cDeviceVibration);
		// The player is stored as a character reference through Savable, not as the object itself.
		// RestoreState turns it back into a character with Savable.GetCharacter.
		objectState.m_cSavedPlayerReference					= Savable.GetCharacterReference(m_player);
		// These trophy, level-loaded and death fields are always stored. RestoreState reads most
		// of them back only for save-slot loads; the escape trophy flag and the kill count are the
		// exceptions and are restored on every call.
		objectState.m_bSavedStillLifeTrophyFailed			= m_bStillLifeTrophyFailed;	
		objectState.m_bSavedEscapeFartistTrophyFailed		= m_bEscapeFartistTrophyFailed;
		objectState.m_nSavedMudokonsKilledForAchievement	= m_nMudokonsKilledForActOfOddTrophy;
		objectState.m_abSavedTrophiesAchieved				= m_abTrophiesAchieved;
		objectState.m_abSavedLevelLoadedAtLeastOnce			= m_abLevelLoadedAtLeastOnce;	
		// The mine list is saved as references in the same way as the player, and
		// Savable.GetToggleMineList resolves them again on restore.
		objectState.m_lstSavedMineGamesMinesDeactivatedReferences = Savable.GetToggleMineListReference(m_lstMineGamesMinesDeactivate);

		objectState.m_abSavedAbeDeathsWhichHaveOccurred = m_abAbeDeathsWhichHaveOccurred;
		objectState.m_abSavedSligDeathsWhichHaveOccurred = m_abSligDeathsWhichHaveOccurred;
		
		objectState.m_eSavedCurrentChapter					= m_eCurrentChapter;
		objectState.m_eSavedLevel							= curLevel;
		objectState.m_eSavedRescueStatus					= m_eRescueStatus;
		objectState.m_nSavedMudsRescuedPercentage			= m_nMudsRescuedPercentage;
		
		// Each of the sixteen chapter timers becomes a saved timer state through
		// Savable.SaveTimerState. These calls pair one-to-one with the RestoreTimerState calls in
		// RestoreState.
		objectState.m_cSavedChapterTimerRuptureFarms		= Savable.SaveTimerState(m_cChapterTimerRuptureFarms);
		objectState.m_cSavedChapterTimerStockyardEscape		= Savable.SaveTimerState(m_cChapterTimerStockyardEscape);
		objectState.m_cSavedChapterTimerMonsaicLines		= Savable.SaveTimerState(m_cChapterTimerMonsaicLines);
		objectState.m_cSavedChapterTimerParamonia			= Savable.SaveTimerState(m_cChapterTimerParamonia);
		objectState.m_cSavedChapterTimerParamonianTemple	= Savable.SaveTimerState(m_cChapterTimerParamonianTemple);
		objectState.m_cSavedChapterTimerParamonianNests		= Savable.SaveTimerState(m_cChapterTimerParamonianNests);
		objectState.m_cSavedChapterTimerScrabania			= Savable.SaveTimerState(m_cChapterTimerScrabania);
		objectState.m_cSavedChapterTimerScrabanianTemple	= Savable.SaveTimerState(m_cChapterTimerScrabanianTemple);
		objectState.m_cSavedChapterTimerScrabanianNests		= Savable.SaveTimerState(m_cChapterTimerScrabanianNests);
		objectState.m_cSavedChapterTimerFreeFireZone		= Savable.SaveTimerState(m_cChapterTimerFreeFireZone);
		objectState.m_cSavedChapterTimerRescueZulag1		= Savable.SaveTimerState(m_cChapterTimerRescueZulag1);
		objectState.m_cSavedChapterTimerRescueZulag2		= Savable.SaveTimerState(m_cChapterTimerRescueZulag2);
		objectState.m_cSavedChapterTimerRescueZulag3		= Savable.SaveTimerState(m_cChapterTimerRescueZulag3);
		objectState.m_cSavedChapterTimerRescueZulag4		= Savable.SaveTimerState(m_cChapterTimerRescueZulag4);
		objectState.m_cSavedChapterTimerTheBoardroom		= Savable.SaveTimerState(m_cChapterTimerTheBoardroom);
		// The live Alf escape timer field is spelled m_CChapterTimerAlfEscape, with a capital C,
		// in both store and restore.
		objectState.m_cSavedChapterTimerAlfEscape			= Savable.SaveTimerState(m_CChapterTimerAlfEscape);
		
		// Per-chapter records are copied as plain values in four groups: best time, best rescue,
		// fastest time and fastest rescue. The two rescue groups cover only ten chapters and leave
		// out Monsaic Lines, Paramonia, both Nests chapters, Scrabania and Free Fire Zone.
		objectState.m_fSavedBestChapterTimeRuptureFarms				= m_fBestChapterTimeRuptureFarms;
		objectState.m_fSavedBestChapterTimeStockyardEscape			= 	m_fBestChapterTimeStockyardEscape;
		objectState.m_fSavedBestChapterTimeMonsaicLines				= 	m_fBestChapterTimeMonsaicLines;
		objectState.m_fSavedBestChapterTimeParamonia				= 	m_fBestChapterTimeParamonia;
		objectState.m_fSavedBestChapterTimeParamonianTemple			= 	m_fBestChapterTimeParamonianTemple;
		objectState.m_fSavedBestChapterTimeParamonianNests			= 	m_fBestChapterTimeParamonianNests;
		objectState.m_fSavedBestChapterTimeScrabania				= 	m_fBestChapterTimeScrabania;
		objectState.m_fSavedBestChapterTimeScrabanianTemple			= 	m_fBestChapterTimeScrabanianTemple;
		// ScabanianNests is spelled this way in both the live and the saved field names, so the
		// pair still matches.
		objectState.m_fSavedBestChapterTimeScabanianNests			= 	m_fBestChapterTimeScabanianNests;
		objectState.m_fSavedBestChapterTimeFreeFireZone				= 	m_fBestChapterTimeFreeFireZone;
		objectState.m_fSavedBestChapterTimeRescueZulag1				= 	m_fBestChapterTimeRescueZulag1;
		objectState.m_fSavedBestChapterTimeRescueZulag2				= 	m_fBestChapterTimeRescueZulag2;
		objectState.m_fSavedBestChapterTimeRescueZulag3				= 	m_fBestChapterTimeRescueZulag3;
		objectState.m_fSavedBestChapterTimeRescueZulag4				= 	m_fBestChapterTimeRescueZulag4;
		objectState.m_fSavedBestChapterTimeTheBoardroom				= 	m_fBestChapterTimeTheBoardroom;
		objectState.m_fSavedBestChapterTimeAlfEscape				= 	m_fBestChapterTimeAlfEscape;
		
		objectState.m_fSavedBestChapterMudRescuedRuptureFarms		= m_fBestChapterMudRescuedRuptureFarms;
		objectState.m_fSavedBestChapterMudRescuedStockyardEscape	= 	m_fBestChapterMudRescuedStockyardEscape;
		objectState.m_fSavedBestChapterMudRescuedParamonianTemple	= 	m_fBestChapterMudRescuedParamonianTemple;
		objectState.m_fSavedBestChapterMudRescuedScrabanianTemple	= 	m_fBestChapterMudRescuedScrabanianTemple;
		objectState.m_fSavedBestChapterMudRescuedRescueZulag1		= 	m_fBestChapterMudRescuedRescueZulag1;
		objectState.m_fSavedBestChapterMudRescuedRescueZulag2		= 	m_fBestChapterMudRescuedRescueZulag2;
		objectState.m_fSavedBestChapterMudRescuedRescueZulag3		= 	m_fBestChapterMudRescuedRescueZulag3;
		objectState.m_fSavedBestChapterMudRescuedRescueZulag4		= 	m_fBestChapterMudRescuedRescueZulag4;
		objectState.m_fSavedBestChapterMudRescuedTheBoardroom		= 	m_fBestChapterMudRescuedTheBoardroom;
		objectState.m_fSavedBestChapterMudRescuedAlfEscape			= 	m_fBestChapterMudRescuedAlfEscape;
		
		objectState.m_fSavedFastestChapterTimeRuptureFarms			= m_fFastestChapterTimeRuptureFarms;
		objectState.m_fSavedFastestChapterTimeStockyardEscape		= 	m_fFastestChapterTimeStockyardEscape;
		objectState.m_fSavedFastestChapterTimeMonsaicLines			= 	m_fFastestChapterTimeMonsaicLines;
		objectState.m_fSavedFastestChapterTimeParamonia				= 	m_fFastestChapterTimeParamonia;
		objectState.m_fSavedFastestChapterTimeParamonianTemple		= 	m_fFastestChapterTimeParamonianTemple;
		objectState.m_fSavedFastestChapterTimeParamonianNests		= 	m_fFastestChapterTimeParamonianNests;
		objectState.m_fSavedFastestChapterTimeScrabania				= 	m_fFastestChapterTimeScrabania;
		objectState.m_fSavedFastestChapterTimeScrabanianTemple		= 	m_fFastestChapterTimeScrabanianTemple;
		objectState.m_fSavedFastestChapterTimeScabanianNests		= 	m_fFastestChapterTimeScabanianNests;
		objectState.m_fSavedFastestChapterTimeFreeFireZone			= 	m_fFastestChapterTimeFreeFireZone;
		objectState.m_fSavedFastestChapterTimeRescueZulag1			= 	m_fFastestChapterTimeRescueZulag1;
		objectState.m_fSavedFastestChapterTimeRescueZulag2			= 	m_fFastestChapterTimeRescueZulag2;
		objectState.m_fSavedFastestChapterTimeRescueZulag3			= 	m_fFastestChapterTimeRescueZulag3;
		objectState.m_fSavedFastestChapterTimeRescueZulag4			= 	m_fFastestChapterTimeRescueZulag4;
		objectState.m_fSavedFastestChapterTimeTheBoardroom			= 	m_fFastestChapterTimeTheBoardroom;
		objectState.m_fSavedFastestChapterTimeAlfEscape				= 	m_fFastestChapterTimeAlfEscape;
		
		objectState.m_fSavedFastestChapterMudRescuedRuptureFarms	= m_fFastestChapterMudRescuedRuptureFarms;
		objectState.m_fSavedFastestChapterMudRescuedStockyardEscape	= 	m_fFastestChapterMudRescuedStockyardEscape;
		objectState.m_fSavedFastestChapterMudRescuedParamonianTemple=	m_fFastestChapterMudRescuedParamonianTemple;
		objectState.m_fSavedFastestChapterMudRescuedScrabanianTemple=	m_fFastestChapterMudRescuedScrabanianTemple;
		objectState.m_fSavedFastestChapterMudRescuedRescueZulag1	= 	m_fFastestChapterMudRescuedRescueZulag1;
		objectState.m_fSavedFastestChapterMudRescuedRescueZulag2	= 	m_fFastestChapterMudRescuedRescueZulag2;
		objectState.m_fSavedFastestChapterMudRescuedRescueZulag3	= 	m_fFastestChapterMudRescuedRescueZulag3;
		objectState.m_fSavedFastestChapterMudRescuedRescueZulag4	= 	m_fFastestChapterMudRescuedRescueZulag4;
		objectState.m_fSavedFastestChapterMudRescuedTheBoardroom	= 	m_fFastestChapterMudRescuedTheBoardroom;
		objectState.m_fSavedFastestChapterMudRescuedAlfEscape		= 	m_fFastestChapterMudRescuedAlfEscape;
		
		// There are started and completed flags for all sixteen chapters, and RestoreState brings
		// them back only on save-slot loads.
		objectState.m_bSavedChapterRuptureFarmsStarted				= m_bChapterRuptureFarmsStarted;
		objectState.m_bSavedChapterStockyardEscapeStarted			= m_bChapterStockyardEscapeStarted;
		objectState.m_bSavedChapterMonsaicLinesStarted				= m_bChapterMonsaicLinesStarted;
		objectState.m_bSavedChapterParamoniaStarted					= m_bChapterParamoniaStarted;
		objectState.m_bSavedChapterParamonianTempleStarted			= m_bChapterParamonianTempleStarted;
		objectState.m_bSavedChapterParamonianNestsStarted			= m_bChapterParamonianNestsStarted;
		objectState.m_bSavedChapterScrabaniaStarted					= m_bChapterScrabaniaStarted;
		objectState.m_bSavedChapterScrabanianTempleStarted			= m_bChapterScrabanianTempleStarted;
		objectState.m_bSavedChapterScrabanianNestsStarted			= m_bChapterScrabanianNestsStarted;
		objectState.m_bSavedChapterFreeFireZoneStarted				= m_bChapterFreeFireZoneStarted;
		objectState.m_bSavedChapterRescueZulag1Started				= m_bChapterRescueZulag1Started;
		objectState.m_bSavedChapterRescueZulag2Started				= m_bChapterRescueZulag2Started;
		objectState.m_bSavedChapterRescueZulag3Started				= m_bChapterRescueZulag3Started;
		objectState.m_bSavedChapterRescueZulag4Started				= m_bChapterRescueZulag4Started;
		objectState.m_bSavedChapterTheBoardroomStarted				= m_bChapterTheBoardroomStarted;
		objectState.m_bSavedChapterAlfEscapeStarted					= m_bChapterAlfEscapeStarted;
		
		objectState.m_bSavedChapterRuptureFarmsCompleted			= m_bChapterRuptureFarmsCompleted;
		objectState.m_bSavedChapterStockyardEscapeCompleted			= m_bChapterStockyardEscapeCompleted;
		objectState.m_bSavedChapterMonsaicLinesCompleted			= m_bChapterMonsaicLinesCompleted;
		objectState.m_bSavedChapterParamoniaCompleted				= m_bChapterParamoniaCompleted;
		objectState.m_bSavedChapterParamonianTempleCompleted		= m_bChapterParamonianTempleCompleted;
		objectState.m_bSavedChapterParamonianNestsCompleted			= m_bChapterParamonianNestsCompleted;
		objectState.m_bSavedChapterScrabaniaCompleted				= m_bChapterScrabaniaCompleted;
		objectState.m_bSavedChapterScrabanianTempleCompleted		= m_bChapterScrabanianTempleCompleted;
		objectState.m_bSavedChapterScrabanianNestsCompleted			= m_bChapterScrabanianNestsCompleted;
		objectState.m_bSavedChapterFreeFireZoneCompleted			= m_bChapterFreeFireZoneCompleted;
		objectState.m_bSavedChapterRescueZulag1Completed			= m_bChapterRescueZulag1Completed;
		objectState.m_bSavedChapterRescueZulag2Completed			= m_bChapterRescueZulag2Completed;
		objectState.m_bSavedChapterRescueZulag3Completed			= m_bChapterRescueZulag3Completed;
		objectState.m_bSavedChapterRescueZulag4Completed			= m_bChapterRescueZulag4Completed;
		objectState.m_bSavedChapterTheBoardroomCompleted			= m_bChapterTheBoardroomCompleted;
		objectState.m_bSavedChapterAlfEscapeCompleted				= m_bChapterAlfEscapeCompleted;

		// The list is copied into a new int array of the same length, so the snapshot holds its
		// own counts. For example, a list holding 4 counts gives an array of length 4, filled in
		// the same order.
		objectState.m_SavedLoadingTextTransitionCount				= new int[LoadingTextTransitionCount.Count];
		for (int i = 0; i < LoadingTextTransitionCount.Count; ++i)
		{
			objectState.m_SavedLoadingTextTransitionCount[i] = LoadingTextTransitionCount[i];
		}
		
		
		// Difficulty is stored last, and RestoreState restores it on every call as its final step.
		objectState.m_eDifficultyLevel = m_eDifficultyLevel;
		return true;
	}

	/// <summary>
	/// Reads the snapshot made by StoreState back into the fields. One part is restored on every
	/// call and another only for save-slot loads. Afterwards the loading-text counts are rebuilt
	/// and padded up to the number of transitions.
	/// </summary>
	public override void RestoreState(bool bForceRestore = false)
	{
		// A forced restore skips the WillResetOnLevelLoad check. Otherwise, when that check is
		// true, nothing is restored, not even the base state.
		if (!bForceRestore && WillResetOnLevelLoad())
			return;
		
		// This assumes ObjectState holds an AppObjectState, as StoreState creates. Any other type
		// gives null here, and the first field read then throws a NullReferenceException.
		AppObjectState objectState = ObjectState as AppObjectState;

		// The base class always receives false here, whatever value bForceRestore had.
		base.RestoreState(false);
		
		// Everything from here down to the save-type check is restored for every save type.
		m_lstParaHubTrials						= objectState.m_lstSavedParaHubTrials;		
		m_lstScrabHubTrials						= objectState.m_lstSavedScrabHubTrials;	
		m_bZulag1Lock							= objectState.m_bSavedZulag1Lock;	
		m_lstZulag2Lock							= objectState.m_lstSavedZulag2Lock;				
		m_lstZulag3Lock							= objectState.m_lstSavedZulag3Lock;					
		m_bZulag4Lock							= objectState.m_bSavedZulag4Lock;		
		m_nTrialSuccess							= objectState.m_nSavedTrialSuccess;	
		m_lstGlobalMudokonStates				= objectState.m_lstSavedGlobalMudokonStates;			
		m_lstMudokonStates						= objectState.m_lstSavedMudokonStates;	
		m_bReturnToZulag						= objectState.m_bSavedReturnToZulag;	
		m_bAlfDLCReturn							= objectState.m_bSavedAlfDLCReturn;		
		m_bParaTempleComplete					= objectState.m_bSavedParaTempleComplete;				
		m_bScrabTempleComplete					= objectState.m_bSavedScrabTempleComplete;
		m_eScarObtainedFirst					= objectState.m_eSavedScarObtainedFirst;
		m_lstWatchedMovieThisGame				= objectState.m_lstSavedWatchedMovieThisGame;
		m_lstChapterSceneStates					= objectState.m_lstSavedChapterSceneStates;
		m_nAbeHealthAcrossScenes				= objectState.m_nSavedAbeHealthAcrossScenes;
		m_nAbeNumPickUpsAcrossScenes			= objectState.m_nSavedAbeNumPickUpsAcrossScenes	;
		m_nAbeNumShrykullAcrossScenes			= objectState.m_nSavedAbeNumShrykullAcrossScenes;
		// The nested input and vibration states restore themselves; the vibration state writes
		// into m_cDeviceVibration through a ref.
		objectState.mInputManagerState.RestoreState(false);
		objectState.m_cSavedDeviceVibrationState.RestoreState(ref m_cDeviceVibration);
		// Resolves the stored character reference back into the player object.
		m_player								= Savable.GetCharacter(objectState.m_cSavedPlayerReference);
		m_nMudokonsKilledForActOfOddTrophy		= objectState.m_nSavedMudokonsKilledForAchievement;				
		// Turns the saved mine references back into the live mine list.
		m_lstMineGamesMinesDeactivate			= Savable.GetToggleMineList(objectState.m_lstSavedMineGamesMinesDeactivatedReferences);
		m_eCurrentChapter						= objectState.m_eSavedCurrentChapter;
		m_eRescueStatus							= objectState.m_eSavedRescueStatus;
		m_nMudsRescuedPercentage				= objectState.m_nSavedMudsRescuedPercentage;
		
		m_bEscapeFartistTrophyFailed			= objectState.m_bSavedEscapeFartistTrophyFailed;
		// Only save-slot loads bring back player control, trophy and death records, chapter
		// timers, record times and chapter flags. For any other save type, such as the end-game
		// save, these keep their current in-memory values.
		if (m_saveload.SaveGameType == SaveLoad.eSaveGameType.eSaveSlot)
		{	
			m_bPlayer1Controlling					= objectState.m_bSavedPlayer1Controlling;
			m_abAbeDeathsWhichHaveOccurred			= objectState.m_abSavedAbeDeathsWhichHaveOccurred;
			m_abSligDeathsWhichHaveOccurred			= objectState.m_abSavedSligDeathsWhichHaveOccurred;

			m_bStillLifeTrophyFailed				= objectState.m_bSavedStillLifeTrophyFailed;	
			m_abTrophiesAchieved					= objectState.m_abSavedTrophiesAchieved;
			m_abLevelLoadedAtLeastOnce				= objectState.m_abSavedLevelLoadedAtLeastOnce;	
			
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerRuptureFarms,			ref m_cChapterTimerRuptureFarms);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerStockyardEscape,		ref	m_cChapterTimerStockyardEscape);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerMonsaicLines,			ref	m_cChapterTimerMonsaicLines);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerParamonia,			ref	m_cChapterTimerParamonia);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerParamonianTemple,		ref	m_cChapterTimerParamonianTemple);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerParamonianNests,		ref	m_cChapterTimerParamonianNests);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerScrabania,			ref	m_cChapterTimerScrabania);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerScrabanianTemple,		ref	m_cChapterTimerScrabanianTemple);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerScrabanianNests,		ref	m_cChapterTimerScrabanianNests);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerFreeFireZone,			ref	m_cChapterTimerFreeFireZone);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerRescueZulag1,			ref	m_cChapterTimerRescueZulag1);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerRescueZulag2,			ref	m_cChapterTimerRescueZulag2);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerRescueZulag3,			ref	m_cChapterTimerRescueZulag3);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerRescueZulag4,			ref	m_cChapterTimerRescueZulag4);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerTheBoardroom,			ref	m_cChapterTimerTheBoardroom);
			Savable.RestoreTimerState(objectState.m_cSavedChapterTimerAlfEscape,			ref	m_CChapterTimerAlfEscape);
			
			m_fBestChapterTimeRuptureFarms					= objectState.m_fSavedBestChapterTimeRuptureFarms;		
			m_fBestChapterTimeStockyardEscape				= objectState.m_fSavedBestChapterTimeStockyardEscape;		
			m_fBestChapterTimeMonsaicLines					= objectState.m_fSavedBestChapterTimeMonsaicLines;		
			m_fBestChapterTimeParamonia						= objectState.m_fSavedBestChapterTimeParamonia;			
			m_fBestChapterTimeParamonianTemple				= objectState.m_fSavedBestChapterTimeParamonianTemple;	
			m_fBestChapterTimeParamonianNests				= objectState.m_fSavedBestChapterTimeParamonianNests;	
			m_fBestChapterTimeScrabania						= objectState.m_fSavedBestChapterTimeScrabania;			
			m_fBestChapterTimeScrabanianTemple				= objectState.m_fSavedBestChapterTimeScrabanianTemple;	
			m_fBestChapterTimeScabanianNests				= objectState.m_fSavedBestChapterTimeScabanianNests;	
			m_fBestChapterTimeFreeFireZone					= objectState.m_fSavedBestChapterTimeFreeFireZone;		
			m_fBestChapterTimeRescueZulag1					= objectState.m_fSavedBestChapterTimeRescueZulag1;		
			m_fBestChapterTimeRescueZulag2					= objectState.m_fSavedBestChapterTimeRescueZulag2;		
			m_fBestChapterTimeRescueZulag3					= objectState.m_fSavedBestChapterTimeRescueZulag3;		
			m_fBestChapterTimeRescueZulag4					= objectState.m_fSavedBestChapterTimeRescueZulag4;		
			m_fBestChapterTimeTheBoardroom					= objectState.m_fSavedBestChapterTimeTheBoardroom;		
			m_fBestChapterTimeAlfEscape						= objectState.m_fSavedBestChapterTimeAlfEscape;			
			
			m_fBestChapterMudRescuedRuptureFarms			= objectState.m_fSavedBestChapterMudRescuedRuptureFarms;	
			m_fBestChapterMudRescuedStockyardEscape			= objectState.m_fSavedBestChapterMudRescuedStockyardEscape;
			m_fBestChapterMudRescuedParamonianTemple		= objectState.m_fSavedBestChapterMudRescuedParamonianTemple;
			m_fBestChapterMudRescuedScrabanianTemple		= objectState.m_fSavedBestChapterMudRescuedScrabanianTemple;
			m_fBestChapterMudRescuedRescueZulag1			= objectState.m_fSavedBestChapterMudRescuedRescueZulag1;	
			m_fBestChapterMudRescuedRescueZulag2			= objectState.m_fSavedBestChapterMudRescuedRescueZulag2;	
			m_fBestChapterMudRescuedRescueZulag3			= objectState.m_fSavedBestChapterMudRescuedRescueZulag3;	
			m_fBestChapterMudRescuedRescueZulag4			= objectState.m_fSavedBestChapterMudRescuedRescueZulag4;	
			m_fBestChapterMudRescuedTheBoardroom			= objectState.m_fSavedBestChapterMudRescuedTheBoardroom;	
			m_fBestChapterMudRescuedAlfEscape				= objectState.m_fSavedBestChapterMudRescuedAlfEscape;	
			
			m_fFastestChapterTimeRuptureFarms				= objectState.m_fSavedFastestChapterTimeRuptureFarms;		
			m_fFastestChapterTimeStockyardEscape			= objectState.m_fSavedFastestChapterTimeStockyardEscape;	
			m_fFastestChapterTimeMonsaicLines				= objectState.m_fSavedFastestChapterTimeMonsaicLines;		
			m_fFastestChapterTimeParamonia					= objectState.m_fSavedFastestChapterTimeParamonia;		
			m_fFastestChapterTimeParamonianTemple			= objectState.m_fSavedFastestChapterTimeParamonianTemple;	
			m_fFastestChapterTimeParamonianNests			= objectState.m_fSavedFastestChapterTimeParamonianNests;	
			m_fFastestChapterTimeScrabania					= objectState.m_fSavedFastestChapterTimeScrabania;		
			m_fFastestChapterTimeScrabanianTemple			= objectState.m_fSavedFastestChapterTimeScrabanianTemple;	
			m_fFastestChapterTimeScabanianNests				= objectState.m_fSavedFastestChapterTimeScabanianNests;	
			m_fFastestChapterTimeFreeFireZone				= objectState.m_fSavedFastestChapterTimeFreeFireZone;		
			m_fFastestChapterTimeRescueZulag1				= objectState.m_fSavedFastestChapterTimeRescueZulag1;		
			m_fFastestChapterTimeRescueZulag2				= objectState.m_fSavedFastestChapterTimeRescueZulag2;		
			m_fFastestChapterTimeRescueZulag3				= objectState.m_fSavedFastestChapterTimeRescueZulag3;		
			m_fFastestChapterTimeRescueZulag4				= objectState.m_fSavedFastestChapterTimeRescueZulag4;		
			m_fFastestChapterTimeTheBoardroom				= objectState.m_fSavedFastestChapterTimeTheBoardroom;		
			m_fFastestChapterTimeAlfEscape					= objectState.m_fSavedFastestChapterTimeAlfEscape;		
			
			m_fFastestChapterMudRescuedRuptureFarms			= objectState.m_fSavedFastestChapterMudRescuedRuptureFarms;	
			m_fFastestChapterMudRescuedStockyardEscape		= objectState.m_fSavedFastestChapterMudRescuedStockyardEscape;
			m_fFastestChapterMudRescuedParamonianTemple		= objectState.m_fSavedFastestChapterMudRescuedParamonianTemple;
			m_fFastestChapterMudRescuedScrabanianTemple		= objectState.m_fSavedFastestChapterMudRescuedScrabanianTemple;
			m_fFastestChapterMudRescuedRescueZulag1			= objectState.m_fSavedFastestChapterMudRescuedRescueZulag1;	
			m_fFastestChapterMudRescuedRescueZulag2			= objectState.m_fSavedFastestChapterMudRescuedRescueZulag2;	
			m_fFastestChapterMudRescuedRescueZulag3			= objectState.m_fSavedFastestChapterMudRescuedRescueZulag3;	
			m_fFastestChapterMudRescuedRescueZulag4			= objectState.m_fSavedFastestChapterMudRescuedRescueZulag4;	
			m_fFastestChapterMudRescuedTheBoardroom			= objectState.m_fSavedFastestChapterMudRescuedTheBoardroom;	
			m_fFastestChapterMudRescuedAlfEscape			= objectState.m_fSavedFastestChapterMudRescuedAlfEscape;			

			m_bChapterRuptureFarmsStarted					= objectState.m_bSavedChapterRuptureFarmsStarted;
			m_bChapterStockyardEscapeStarted				= objectState.m_bSavedChapterStockyardEscapeStarted;
			m_bChapterMonsaicLinesStarted					= objectState.m_bSavedChapterMonsaicLinesStarted;
			m_bChapterParamoniaStarted						= objectState.m_bSavedChapterParamoniaStarted;
			m_bChapterParamonianTempleStarted				= objectState.m_bSavedChapterParamonianTempleStarted;
			m_bChapterParamonianNestsStarted				= objectState.m_bSavedChapterParamonianNestsStarted;
			m_bChapterScrabaniaStarted						= objectState.m_bSavedChapterScrabaniaStarted;
			m_bChapterScrabanianTempleStarted				= objectState.m_bSavedChapterScrabanianTempleStarted;
			m_bChapterScrabanianNestsStarted				= objectState.m_bSavedChapterScrabanianNestsStarted;
			m_bChapterFreeFireZoneStarted					= objectState.m_bSavedChapterFreeFireZoneStarted;
			m_bChapterRescueZulag1Started					= objectState.m_bSavedChapterRescueZulag1Started;
			m_bChapterRescueZulag2Started					= objectState.m_bSavedChapterRescueZulag2Started;
			m_bChapterRescueZulag3Started					= objectState.m_bSavedChapterRescueZulag3Started;
			m_bChapterRescueZulag4Started					= objectState.m_bSavedChapterRescueZulag4Started;
			m_bChapterTheBoardroomStarted					= objectState.m_bSavedChapterTheBoardroomStarted;
			m_bChapterAlfEscapeStarted						= objectState.m_bSavedChapterAlfEscapeStarted;
			
			m_bChapterRuptureFarmsCompleted					= objectState.m_bSavedChapterRuptureFarmsCompleted;
			m_bChapterStockyardEscapeCompleted				= objectState.m_bSavedChapterStockyardEscapeCompleted;
			m_bChapterMonsaicLinesCompleted					= objectState.m_bSavedChapterMonsaicLinesCompleted;
			m_bChapterParamoniaCompleted					= objectState.m_bSavedChapterParamoniaCompleted;
			m_bChapterParamonianTempleCompleted				= objectState.m_bSavedChapterParamonianTempleCompleted;
			m_bChapterParamonianNestsCompleted				= objectState.m_bSavedChapterParamonianNestsCompleted;
			m_bChapterScrabaniaCompleted					= objectState.m_bSavedChapterScrabaniaCompleted;
			m_bChapterScrabanianTempleCompleted				= objectState.m_bSavedChapterScrabanianTempleCompleted;
			m_bChapterScrabanianNestsCompleted				= objectState.m_bSavedChapterScrabanianNestsCompleted;
			m_bChapterFreeFireZoneCompleted					= objectState.m_bSavedChapterFreeFireZoneCompleted;
			m_bChapterRescueZulag1Completed					= objectState.m_bSavedChapterRescueZulag1Completed;
			m_bChapterRescueZulag2Completed					= objectState.m_bSavedChapterRescueZulag2Completed;
			m_bChapterRescueZulag3Completed					= objectState.m_bSavedChapterRescueZulag3Completed;
			m_bChapterRescueZulag4Completed					= objectState.m_bSavedChapterRescueZulag4Completed;
			m_bChapterTheBoardroomCompleted					= objectState.m_bSavedChapterTheBoardroomCompleted;
			m_bChapterAlfEscapeCompleted					= objectState.m_bSavedChapterAlfEscapeCompleted;
		}
		
        // The count list is rebuilt from the saved array. Clearing it first stops the saved
        // entries from being appended after the old ones.
        LoadingTextTransitionCount.Clear();
		// Reads every entry of the saved array. A zero-length array leaves the list empty before
		// the padding step.
		for (int i = 0; i < objectState.m_SavedLoadingTextTransitionCount.Length; ++i)
		{
			LoadingTextTransitionCount.Add(objectState.m_SavedLoadingTextTransitionCount[i]);
		}
			
			
        // Pads with zeros when the saved data has fewer counts than there are transitions. For
        // example, 3 saved counts and 5 transitions add 2 zeros, for a total of 5. A longer saved
        // list is kept as it is, not trimmed.
        if (LoadingTextTransitionCount.Count < LoadingTextTransitions.Count)
        {
            int numToAdd = (LoadingTextTransitions.Count - LoadingTextTransitionCount.Count);
			for (int i = 0; i < numToAdd; ++i)
            {
				LoadingTextTransitionCount.Add(0);
            }
        }
		
		m_eDifficultyLevel				= objectState.m_eDifficultyLevel;
	}
	
    /*
      App.UpdateState
    */
    public override bool UpdateState()
    {
        // Updating works the same as a full store, so each call builds a fresh AppObjectState.
        return StoreState();
    }

    /*
      App.PauseObject
    */
    public override void PauseObject()
    {
		// Pausing affects only the device vibration object; unpausing below mirrors it.
		m_cDeviceVibration.PauseObject();
    }

    /*
      App.UnPauseObject
    */
    public override void UnPauseObject()
    {
		m_cDeviceVibration.UnPauseObject();
    }
	#endregion

	public void GarbageCollect()
	{
	}

	/// <summary>
	/// Unloads assets that Unity finds unused, then forces a full garbage collection with
	/// GC.Collect. UnloadUnusedAssets returns an AsyncOperation, which is not awaited here.
	/// </summary>
	private void MyGarbageCollect()
	{ 
		Resources.UnloadUnusedAssets();
        System.GC.Collect();
	}

	/// <summary>
	/// Marked Serializable so Unity can serialize it; it holds one hint's set of strings.
	/// </summary>
	[Serializable]
	public class LoadingTextHint
	{
	    public string[] hintStrings;
	}

	/// <summary>
	/// A group of hints shown in one color, which is white unless set otherwise.
	/// </summary>
	[Serializable]
	public class LoadingTextHintGroup
	{
	    public LoadingTextHint[] hints;
	    public Color color = Color.white;
	}

	/// <summary>
	/// Loading text for one level change, keyed by the from and to levels; its color also defaults
	/// to white.
	/// </summary>
	[Serializable]
	public class LoadingTextTransition
	{
		public LevelList.ScriptedEventLevels from;
		public LevelList.ScriptedEventLevels to;

		public string[] loadingStrings;
		
		public int hintGroup;
	    public Color color = Color.white;
	}

	/// <summary>
	/// Pairs an eState value with a flag saying whether that state may be entered again from
	/// itself.
	/// </summary>
	public class State
	{
		public State(eState state, bool reentrant = false)
		{
			mState = state;
			mReentrant = reentrant;
		}

		public eState mState;

		// True means you can re-enter from a state to itself, for example from-FMVToFMV where a movie queues another movie
		public bool mReentrant;
	}

	/// <summary>
	/// The state used for movie playback. It is always eState.Movie and always reentrant, so one
	/// movie can follow another. It also records which movie is playing and whether it was started
	/// from the front end.
	/// </summary>
	public class MovieState : State
	{
		public MovieState(Movie.eMovies movie, bool bPlayedFromFrontEnd)
			: base(eState.Movie, true)
		{
			mMovie = movie;
			m_bPlayedFromFrontEnd = bPlayedFromFrontEnd;
		}

		public Movie.eMovies mMovie;
		public bool m_bPlayedFromFrontEnd;
	}
}
