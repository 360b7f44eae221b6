/*
 * Defines two App states and the App's saveable state record. FadeInState carries a fade length
 * and start delay under the FadeIn tag, while CoopTransitionText gets a timer when it is built and
 * starts it at once with the given delay. AppObjectState is a flat record of progress flags,
 * Mudokon tables, trophy and death flags, and per-chapter timers and statistics. Its copy
 * constructor, reached through Clone, first lets the base ScriptedObjectState copy run and then
 * assigns every field from the source. Fixed-size arrays copy only the overlap of the two lengths,
 * so a source of another size never overruns and leaves unmatched entries at their defaults.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class App : ScriptedObject
{
	/// <summary>
	/// Pairs the eState.FadeIn tag with a fade length and a start delay, both public so they can be
	/// read or changed after construction.
	/// </summary>
	public class FadeInState : State
	{
		/// <summary>
		/// The 0.0 starting value is always replaced, because the only constructor assigns both
		/// fields from its arguments.
		/// </summary>
		public float mTime = 0.0f;
		public float mDelay = 0.0f;

		/// <summary>
		/// Called with no arguments this gives mTime 0.3 and mDelay 0.0; the second argument passed
		/// to the base State constructor is false for this state.
		/// </summary>
		public FadeInState(float time = 0.3f, float delay = 0.0f) : base (eState.FadeIn, false)
		{
			mTime = time;
			mDelay = delay;
		}
	}

	/// <summary>
	/// State tagged eState.TransitionText that owns a timer which starts counting as soon as the
	/// object is constructed.
	/// </summary>
	public class CoopTransitionText : State
	{
		/// <summary>
		/// Field initializers run before the constructor body, so this timer already exists when
		/// the constructor starts it; each instance makes its own GetTimer(false) call.
		/// </summary>
		public Timer m_cDelayTimer = TimerManager.GetTimer(false);
		public CoopTransitionText(float fDelay = 0) : base(eState.TransitionText, false)
		{
			// Starting the timer here means the delay is measured from construction, not from any
			// later moment the state is handled; with the default argument the delay is 0.
			m_cDelayTimer.Start(fDelay);
		}
	}
   
    public partial class AppObjectState : ScriptedObjectState
    {
        const int	 	 nVersion = 0;
        public bool 	m_bSavedPlayer1Controlling = false;
        /// <summary>
        /// Hub trial flags have fixed lengths of 6 and 8; the copy constructor keeps these lengths
        /// whatever size the source arrays have.
        /// </summary>
        public bool[] 	m_lstSavedParaHubTrials = new bool[6];
        public bool[] 	m_lstSavedScrabHubTrials = new bool[8];
        public bool 	m_bSavedZulag1Lock = false;
        /// <summary>
        /// Both multi-entry Zulag lock arrays are fixed at 3 entries, while Zulag 1 and 4 are
        /// single flags.
        /// </summary>
        public bool[] 	m_lstSavedZulag2Lock = new bool[3];
        public bool[] 	m_lstSavedZulag3Lock = new bool[3];
        public bool 	m_bSavedZulag4Lock = false;
        public int 		m_nSavedTrialSuccess = 0;

        /// <summary>
        /// Each MudokonState table has 299 slots; the copy constructor fills at most 299 entries of
        /// each, one table at a time.
        /// </summary>
        public MudokonState[] m_lstSavedGlobalMudokonStates = new MudokonState[299];
        public MudokonState[] m_lstSavedMudokonStates		= new MudokonState[299];

        public bool 	m_bSavedReturnToZulag = false;
        public bool 	m_bSavedAlfDLCReturn = false;
        public bool 	m_bSavedParaTempleComplete = false;
        public bool 	m_bSavedScrabTempleComplete = false;
        public ScarObtainedFirst m_eSavedScarObtainedFirst;
        /// <summary>
        /// Fixed at 22 entries; a longer source array is cut to 22 when copied.
        /// </summary>
        public bool[] 	m_lstSavedWatchedMovieThisGame = new bool[22];

        public LevelList.ScriptedEventLevels m_eSavedLevel;
        /// <summary>
        /// Starts empty, which the copy constructor relies on, since it only appends the source's
        /// entries.
        /// </summary>
        public List<SceneSave> m_lstSavedChapterSceneStates = new List<SceneSave>();
        public int	m_nSavedAbeHealthAcrossScenes = 0;
        public int	m_nSavedAbeNumPickUpsAcrossScenes = 0;
        public int	m_nSavedAbeNumShrykullAcrossScenes = 0;

        public InputManager.InputManagerState mInputManagerState;
        public DeviceVibration.DeviceVibrationState m_cSavedDeviceVibrationState;
        public int m_cSavedPlayerReference;

		/// <summary>
		/// Sized from the number of names in the Trophies enum, so adding a member to that enum
		/// grows the array with no change here; with 12 names this is a bool[12].
		/// </summary>
		public bool[] 	m_abSavedTrophiesAchieved = new bool[Enum.GetNames(typeof(Trophies)).Length];
		public bool 	m_bSavedStillLifeTrophyFailed 		= false;
		public bool 	m_bSavedEscapeFartistTrophyFailed 	= false;

		public int m_nSavedMudokonsKilledForAchievement = 0;

        /// <summary>
        /// Same enum-sized pattern: one flag per name in LevelList.ScriptedEventLevels, all false
        /// at first.
        /// </summary>
        public bool[] 	m_abSavedLevelLoadedAtLeastOnce 	= new bool[Enum.GetNames(typeof(LevelList.ScriptedEventLevels)).Length];

        /// <summary>
        /// The 3 is an initial capacity, not a length; the list starts with Count 0.
        /// </summary>
        public List<int> m_lstSavedMineGamesMinesDeactivatedReferences = new List<int>(3);

        /// <summary>
        /// One flag per name in AbeDeathTypes and, on the next line, per name in SligDeathTypes, so
        /// both arrays track their enums' sizes.
        /// </summary>
        public bool[] m_abSavedAbeDeathsWhichHaveOccurred = new bool[Enum.GetNames(typeof(AbeDeathTypes)).Length];
        public bool[] m_abSavedSligDeathsWhichHaveOccurred = new bool[Enum.GetNames(typeof(SligDeathTypes)).Length];

        public LevelList.Chapters m_eSavedCurrentChapter;
        public MudokonList.RescueStatus m_eSavedRescueStatus;
        public int m_nSavedMudsRescuedPercentage = 0;

        /// <summary>
        /// Sixteen chapters each get a timer here, and the same sixteen get best time, fastest
        /// time, started and completed fields below.
        /// </summary>
        public TimerState m_cSavedChapterTimerRuptureFarms;
        public TimerState m_cSavedChapterTimerStockyardEscape;
        public TimerState m_cSavedChapterTimerMonsaicLines;
        public TimerState m_cSavedChapterTimerParamonia;
        public TimerState m_cSavedChapterTimerParamonianTemple;
        public TimerState m_cSavedChapterTimerParamonianNests;
        public TimerState m_cSavedChapterTimerScrabania;
        public TimerState m_cSavedChapterTimerScrabanianTemple;
        public TimerState m_cSavedChapterTimerScrabanianNests;
        public TimerState m_cSavedChapterTimerFreeFireZone;
        public TimerState m_cSavedChapterTimerRescueZulag1;
        public TimerState m_cSavedChapterTimerRescueZulag2;
        public TimerState m_cSavedChapterTimerRescueZulag3;
        public TimerState m_cSavedChapterTimerRescueZulag4;
        public TimerState m_cSavedChapterTimerTheBoardroom;
        public TimerState m_cSavedChapterTimerAlfEscape;

        public float m_fSavedBestChapterTimeRuptureFarms;
        public float m_fSavedBestChapterTimeStockyardEscape;
        public float m_fSavedBestChapterTimeMonsaicLines;
        public float m_fSavedBestChapterTimeParamonia;
        public float m_fSavedBestChapterTimeParamonianTemple;
        public float m_fSavedBestChapterTimeParamonianNests;
        public float m_fSavedBestChapterTimeScrabania;
        public float m_fSavedBestChapterTimeScrabanianTemple;
        public float m_fSavedBestChapterTimeScabanianNests;
        public float m_fSavedBestChapterTimeFreeFireZone;
        public float m_fSavedBestChapterTimeRescueZulag1;
        public float m_fSavedBestChapterTimeRescueZulag2;
        public float m_fSavedBestChapterTimeRescueZulag3;
        public float m_fSavedBestChapterTimeRescueZulag4;
        public float m_fSavedBestChapterTimeTheBoardroom;
        public float m_fSavedBestChapterTimeAlfEscape;

        /// <summary>
        /// Rescue counts exist for only ten of the sixteen chapters; MonsaicLines, Paramonia,
        /// ParamonianNests, Scrabania, ScrabanianNests and FreeFireZone have none.
        /// </summary>
        public int m_fSavedBestChapterMudRescuedRuptureFarms;
        public int m_fSavedBestChapterMudRescuedStockyardEscape;
        public int m_fSavedBestChapterMudRescuedParamonianTemple;
        public int m_fSavedBestChapterMudRescuedScrabanianTemple;
        public int m_fSavedBestChapterMudRescuedRescueZulag1;
        public int m_fSavedBestChapterMudRescuedRescueZulag2;
        public int m_fSavedBestChapterMudRescuedRescueZulag3;
        public int m_fSavedBestChapterMudRescuedRescueZulag4;
        public int m_fSavedBestChapterMudRescuedTheBoardroom;
        public int m_fSavedBestChapterMudRescuedAlfEscape;

        public float m_fSavedFastestChapterTimeRuptureFarms;
        public float m_fSavedFastestChapterTimeStockyardEscape;
        public float m_fSavedFastestChapterTimeMonsaicLines;
        public float m_fSavedFastestChapterTimeParamonia;
        public float m_fSavedFastestChapterTimeParamonianTemple;
        public float m_fSavedFastestChapterTimeParamonianNests;
        public float m_fSavedFastestChapterTimeScrabania;
        public float m_fSavedFastestChapterTimeScrabanianTemple;
        public float m_fSavedFastestChapterTimeScabanianNests;
        public float m_fSavedFastestChapterTimeFreeFireZone;
        public float m_fSavedFastestChapterTimeRescueZulag1;
        public float m_fSavedFastestChapterTimeRescueZulag2;
        public float m_fSavedFastestChapterTimeRescueZulag3;
        public float m_fSavedFastestChapterTimeRescueZulag4;
        public float m_fSavedFastestChapterTimeTheBoardroom;
        public float m_fSavedFastestChapterTimeAlfEscape;

        public int m_fSavedFastestChapterMudRescuedRuptureFarms;
        public int m_fSavedFastestChapterMudRescuedStockyardEscape;
        public int m_fSavedFastestChapterMudRescuedParamonianTemple;
        public int m_fSavedFastestChapterMudRescuedScrabanianTemple;
        public int m_fSavedFastestChapterMudRescuedRescueZulag1;
        public int m_fSavedFastestChapterMudRescuedRescueZulag2;
        public int m_fSavedFastestChapterMudRescuedRescueZulag3;
        public int m_fSavedFastestChapterMudRescuedRescueZulag4;
        public int m_fSavedFastestChapterMudRescuedTheBoardroom;
        public int m_fSavedFastestChapterMudRescuedAlfEscape;

        public bool m_bSavedChapterRuptureFarmsStarted;
        public bool m_bSavedChapterStockyardEscapeStarted;
        public bool m_bSavedChapterMonsaicLinesStarted;
        public bool m_bSavedChapterParamoniaStarted;
        public bool m_bSavedChapterParamonianTempleStarted;
        public bool m_bSavedChapterParamonianNestsStarted;
        public bool m_bSavedChapterScrabaniaStarted;
        public bool m_bSavedChapterScrabanianTempleStarted;
        public bool m_bSavedChapterScrabanianNestsStarted;
        public bool m_bSavedChapterFreeFireZoneStarted;
        public bool m_bSavedChapterRescueZulag1Started;
        public bool m_bSavedChapterRescueZulag2Started;
        public bool m_bSavedChapterRescueZulag3Started;
        public bool m_bSavedChapterRescueZulag4Started;
        public bool m_bSavedChapterTheBoardroomStarted;
        public bool m_bSavedChapterAlfEscapeStarted;

        public bool m_bSavedChapterRuptureFarmsCompleted;
        public bool m_bSavedChapterStockyardEscapeCompleted;
        public bool m_bSavedChapterMonsaicLinesCompleted;
        public bool m_bSavedChapterParamoniaCompleted;
        public bool m_bSavedChapterParamonianTempleCompleted;
        public bool m_bSavedChapterParamonianNestsCompleted;
        public bool m_bSavedChapterScrabaniaCompleted;
        public bool m_bSavedChapterScrabanianTempleCompleted;
        public bool m_bSavedChapterScrabanianNestsCompleted;
        public bool m_bSavedChapterFreeFireZoneCompleted;
        public bool m_bSavedChapterRescueZulag1Completed;
        public bool m_bSavedChapterRescueZulag2Completed;
        public bool m_bSavedChapterRescueZulag3Completed;
        public bool m_bSavedChapterRescueZulag4Completed;
        public bool m_bSavedChapterTheBoardroomCompleted;
        public bool m_bSavedChapterAlfEscapeCompleted;

		/// <summary>
		/// Has no initializer, so a state from the parameterless constructor holds null here until
		/// something assigns it.
		/// </summary>
		public int [] m_SavedLoadingTextTransitionCount;
        public DifficultyLevel m_eDifficultyLevel;

        public int m_iSplitLevel;

        /// <summary>
        /// Leaves every field at its initializer value and uses the parameterless base constructor.
        /// </summary>
        public AppObjectState() { }
        /// <summary>
        /// The base ScriptedObjectState copy runs before any line of this body. Any field added to
        /// this class must also be assigned here, or a clone carries only that field's initializer
        /// value.
        /// </summary>
        public AppObjectState(AppObjectState state) : base(state)
        {
            m_bSavedPlayer1Controlling 		= state.m_bSavedPlayer1Controlling;
			// Copies only the overlap of the two arrays: this array always has 6 entries, so a
			// 4-entry source copies indices 0 to 3 and leaves 4 and 5 false, while an 8-entry
			// source copies 0 to 5 and drops the rest. The source array must not be null, since
			// its Length is read.
			int nLeastNumberOfItemsInArray = m_lstSavedParaHubTrials.Length;
            if (state.m_lstSavedParaHubTrials.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_lstSavedParaHubTrials.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_lstSavedParaHubTrials[i] = state.m_lstSavedParaHubTrials[i];

			// nLeastNumberOfItemsInArray is shared by every array block, so each block first
			// resets it to the destination length before comparing; here the cap is 8.
			nLeastNumberOfItemsInArray = m_lstSavedScrabHubTrials.Length;
			if (state.m_lstSavedScrabHubTrials.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_lstSavedScrabHubTrials.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_lstSavedScrabHubTrials[i] = state.m_lstSavedScrabHubTrials[i];

            m_bSavedZulag1Lock = state.m_bSavedZulag1Lock;
			// Same overlap copy with a cap of 3; a 5-entry source copies indices 0 to 2 only.
			nLeastNumberOfItemsInArray = m_lstSavedZulag2Lock.Length;
			if (state.m_lstSavedZulag2Lock.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_lstSavedZulag2Lock.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_lstSavedZulag2Lock[i] = state.m_lstSavedZulag2Lock[i];

			nLeastNumberOfItemsInArray = m_lstSavedZulag3Lock.Length;
			if (state.m_lstSavedZulag3Lock.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_lstSavedZulag3Lock.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_lstSavedZulag3Lock[i] = state.m_lstSavedZulag3Lock[i];

            m_bSavedZulag4Lock = state.m_bSavedZulag4Lock;
            m_nSavedTrialSuccess = state.m_nSavedTrialSuccess;

            // Global Mudokon States Holder
			nLeastNumberOfItemsInArray = m_lstSavedGlobalMudokonStates.Length;
			// Up to 299 entries are assigned slot by slot; slots past the source's length keep
			// their default values.
			if (state.m_lstSavedGlobalMudokonStates.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_lstSavedGlobalMudokonStates.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_lstSavedGlobalMudokonStates[i] = state.m_lstSavedGlobalMudokonStates[i];

			nLeastNumberOfItemsInArray = m_lstSavedMudokonStates.Length;
			if (state.m_lstSavedMudokonStates.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_lstSavedMudokonStates.Length;
            // The second table is capped on its own, so the two tables may copy different counts
            // if the source arrays differ in size.
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_lstSavedMudokonStates[i] = state.m_lstSavedMudokonStates[i];

            m_bSavedReturnToZulag 	   = state.m_bSavedReturnToZulag;
            m_bSavedAlfDLCReturn 	   = state.m_bSavedAlfDLCReturn;
            m_bSavedParaTempleComplete = state.m_bSavedParaTempleComplete;
            m_bSavedScrabTempleComplete= state.m_bSavedScrabTempleComplete;
            m_eSavedScarObtainedFirst  = state.m_eSavedScarObtainedFirst;

			// Copies at most 22 watched-movie flags; a 20-entry source leaves the last two false.
			nLeastNumberOfItemsInArray = m_lstSavedWatchedMovieThisGame.Length;
			if (state.m_lstSavedWatchedMovieThisGame.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_lstSavedWatchedMovieThisGame.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_lstSavedWatchedMovieThisGame[i] = state.m_lstSavedWatchedMovieThisGame[i];

            m_eSavedLevel 		 	   = state.m_eSavedLevel;

            // Each source entry is passed to the SceneSave constructor, so this list holds new
            // SceneSave objects in the source's order, and its count equals the source's because
            // it started empty.
            for (int i = 0; i < state.m_lstSavedChapterSceneStates.Count; ++i) m_lstSavedChapterSceneStates.Add(new SceneSave(state.m_lstSavedChapterSceneStates[i]));

			m_nSavedAbeHealthAcrossScenes= state.m_nSavedAbeHealthAcrossScenes;
			m_nSavedAbeNumPickUpsAcrossScenes = state.m_nSavedAbeNumPickUpsAcrossScenes;
			m_nSavedAbeNumShrykullAcrossScenes = state.m_nSavedAbeNumShrykullAcrossScenes;

            // Input, vibration and player reference values are assigned directly, with no
            // element-wise copy.
            mInputManagerState = state.mInputManagerState;
            m_cSavedDeviceVibrationState = state.m_cSavedDeviceVibrationState;
            m_cSavedPlayerReference = state.m_cSavedPlayerReference;

			// The destination length comes from the Trophies enum when this object is built, so a
			// shorter source array leaves the trailing trophy flags false and a longer one is cut
			// to the enum's size.
			nLeastNumberOfItemsInArray  = m_abSavedTrophiesAchieved.Length;
			if (state.m_abSavedTrophiesAchieved.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_abSavedTrophiesAchieved.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_abSavedTrophiesAchieved[i] = state.m_abSavedTrophiesAchieved[i];

			// Trophy-failure flags and the kill count are plain values, assigned directly.
			m_bSavedStillLifeTrophyFailed	= state.m_bSavedStillLifeTrophyFailed;
			m_bSavedEscapeFartistTrophyFailed = state.m_bSavedEscapeFartistTrophyFailed;

			m_nSavedMudokonsKilledForAchievement = state.m_nSavedMudokonsKilledForAchievement;

			// Capped by the ScriptedEventLevels name count, so a source with more entries than the
			// enum has names is cut to that count.
			nLeastNumberOfItemsInArray = m_abSavedLevelLoadedAtLeastOnce.Length;
			if (state.m_abSavedLevelLoadedAtLeastOnce.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_abSavedLevelLoadedAtLeastOnce.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_abSavedLevelLoadedAtLeastOnce[i] = state.m_abSavedLevelLoadedAtLeastOnce[i];

            // This replaces the list made by the field initializer with the source's List
            // instance, so both states then refer to the same list and a change through one is
            // seen through the other.
            m_lstSavedMineGamesMinesDeactivatedReferences = state.m_lstSavedMineGamesMinesDeactivatedReferences;

			// Both death arrays use the overlap copy, each capped by its own enum's name count.
			nLeastNumberOfItemsInArray = m_abSavedAbeDeathsWhichHaveOccurred.Length;
			if (state.m_abSavedAbeDeathsWhichHaveOccurred.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_abSavedAbeDeathsWhichHaveOccurred.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_abSavedAbeDeathsWhichHaveOccurred[i] = state.m_abSavedAbeDeathsWhichHaveOccurred[i];

			nLeastNumberOfItemsInArray = m_abSavedSligDeathsWhichHaveOccurred.Length;
			if (state.m_abSavedSligDeathsWhichHaveOccurred.Length < nLeastNumberOfItemsInArray) nLeastNumberOfItemsInArray = state.m_abSavedSligDeathsWhichHaveOccurred.Length;
            for (int i = 0; i < nLeastNumberOfItemsInArray; ++i) m_abSavedSligDeathsWhichHaveOccurred[i] = state.m_abSavedSligDeathsWhichHaveOccurred[i];

            // Chapter, rescue status and percentage are assigned directly; the percentage is not
            // recomputed here.
            m_eSavedCurrentChapter = state.m_eSavedCurrentChapter;
            m_eSavedRescueStatus = state.m_eSavedRescueStatus;
            m_nSavedMudsRescuedPercentage = state.m_nSavedMudsRescuedPercentage;

            // Chapter timers are assigned field by field in the same chapter order the fields are
            // declared in.
            m_cSavedChapterTimerRuptureFarms = state.m_cSavedChapterTimerRuptureFarms;
            m_cSavedChapterTimerStockyardEscape = state.m_cSavedChapterTimerStockyardEscape;
            m_cSavedChapterTimerMonsaicLines = state.m_cSavedChapterTimerMonsaicLines;
            m_cSavedChapterTimerParamonia = state.m_cSavedChapterTimerParamonia;
            m_cSavedChapterTimerParamonianTemple = state.m_cSavedChapterTimerParamonianTemple;
            m_cSavedChapterTimerParamonianNests = state.m_cSavedChapterTimerParamonianNests;
            m_cSavedChapterTimerScrabania = state.m_cSavedChapterTimerScrabania;
            m_cSavedChapterTimerScrabanianTemple = state.m_cSavedChapterTimerScrabanianTemple;
            m_cSavedChapterTimerScrabanianNests = state.m_cSavedChapterTimerScrabanianNests;
            m_cSavedChapterTimerFreeFireZone = state.m_cSavedChapterTimerFreeFireZone;
            m_cSavedChapterTimerRescueZulag1 = state.m_cSavedChapterTimerRescueZulag1;
            m_cSavedChapterTimerRescueZulag2 = state.m_cSavedChapterTimerRescueZulag2;
            m_cSavedChapterTimerRescueZulag3 = state.m_cSavedChapterTimerRescueZulag3;
            m_cSavedChapterTimerRescueZulag4 = state.m_cSavedChapterTimerRescueZulag4;
            m_cSavedChapterTimerTheBoardroom = state.m_cSavedChapterTimerTheBoardroom;
            m_cSavedChapterTimerAlfEscape = state.m_cSavedChapterTimerAlfEscape;

            // floating point data
            m_fSavedBestChapterTimeRuptureFarms = state.m_fSavedBestChapterTimeRuptureFarms;
            // Best times are assigned directly; nothing here compares them with the fastest times.
            m_fSavedBestChapterTimeStockyardEscape = state.m_fSavedBestChapterTimeStockyardEscape;
            m_fSavedBestChapterTimeMonsaicLines = state.m_fSavedBestChapterTimeMonsaicLines;
            m_fSavedBestChapterTimeParamonia = state.m_fSavedBestChapterTimeParamonia;
            m_fSavedBestChapterTimeParamonianTemple = state.m_fSavedBestChapterTimeParamonianTemple;
            m_fSavedBestChapterTimeParamonianNests = state.m_fSavedBestChapterTimeParamonianNests;
            m_fSavedBestChapterTimeScrabania = state.m_fSavedBestChapterTimeScrabania;
            m_fSavedBestChapterTimeScrabanianTemple = state.m_fSavedBestChapterTimeScrabanianTemple;
            m_fSavedBestChapterTimeScabanianNests = state.m_fSavedBestChapterTimeScabanianNests;
            m_fSavedBestChapterTimeFreeFireZone = state.m_fSavedBestChapterTimeFreeFireZone;
            m_fSavedBestChapterTimeRescueZulag1 = state.m_fSavedBestChapterTimeRescueZulag1;
            m_fSavedBestChapterTimeRescueZulag2 = state.m_fSavedBestChapterTimeRescueZulag2;
            m_fSavedBestChapterTimeRescueZulag3 = state.m_fSavedBestChapterTimeRescueZulag3;
            m_fSavedBestChapterTimeRescueZulag4 = state.m_fSavedBestChapterTimeRescueZulag4;
            m_fSavedBestChapterTimeTheBoardroom = state.m_fSavedBestChapterTimeTheBoardroom;
            m_fSavedBestChapterTimeAlfEscape = state.m_fSavedBestChapterTimeAlfEscape;

            // int data
            m_fSavedBestChapterMudRescuedRuptureFarms = state.m_fSavedBestChapterMudRescuedRuptureFarms;
            // Rescue counts exist only for the ten chapters that declare them, so this block is
            // shorter than the time blocks.
            m_fSavedBestChapterMudRescuedStockyardEscape = state.m_fSavedBestChapterMudRescuedStockyardEscape;
            m_fSavedBestChapterMudRescuedParamonianTemple = state.m_fSavedBestChapterMudRescuedParamonianTemple;
            m_fSavedBestChapterMudRescuedScrabanianTemple = state.m_fSavedBestChapterMudRescuedScrabanianTemple;
            m_fSavedBestChapterMudRescuedRescueZulag1 = state.m_fSavedBestChapterMudRescuedRescueZulag1;
            m_fSavedBestChapterMudRescuedRescueZulag2 = state.m_fSavedBestChapterMudRescuedRescueZulag2;
            m_fSavedBestChapterMudRescuedRescueZulag3 = state.m_fSavedBestChapterMudRescuedRescueZulag3;
            m_fSavedBestChapterMudRescuedRescueZulag4 = state.m_fSavedBestChapterMudRescuedRescueZulag4;
            m_fSavedBestChapterMudRescuedTheBoardroom = state.m_fSavedBestChapterMudRescuedTheBoardroom;
            m_fSavedBestChapterMudRescuedAlfEscape = state.m_fSavedBestChapterMudRescuedAlfEscape;
            
            // floating point data
            m_fSavedFastestChapterTimeRuptureFarms = state.m_fSavedFastestChapterTimeRuptureFarms;
            // Fastest times follow the same sixteen-chapter order as the best times above.
            m_fSavedFastestChapterTimeStockyardEscape = state.m_fSavedFastestChapterTimeStockyardEscape;
            m_fSavedFastestChapterTimeMonsaicLines = state.m_fSavedFastestChapterTimeMonsaicLines;
            m_fSavedFastestChapterTimeParamonia = state.m_fSavedFastestChapterTimeParamonia;
            m_fSavedFastestChapterTimeParamonianTemple = state.m_fSavedFastestChapterTimeParamonianTemple;
            m_fSavedFastestChapterTimeParamonianNests = state.m_fSavedFastestChapterTimeParamonianNests;
            m_fSavedFastestChapterTimeScrabania = state.m_fSavedFastestChapterTimeScrabania;
            m_fSavedFastestChapterTimeScrabanianTemple = state.m_fSavedFastestChapterTimeScrabanianTemple;
            m_fSavedFastestChapterTimeScabanianNests = state.m_fSavedFastestChapterTimeScabanianNests;
            m_fSavedFastestChapterTimeFreeFireZone = state.m_fSavedFastestChapterTimeFreeFireZone;
            m_fSavedFastestChapterTimeRescueZulag1 = state.m_fSavedFastestChapterTimeRescueZulag1;
            m_fSavedFastestChapterTimeRescueZulag2 = state.m_fSavedFastestChapterTimeRescueZulag2;
            m_fSavedFastestChapterTimeRescueZulag3 = state.m_fSavedFastestChapterTimeRescueZulag3;
            m_fSavedFastestChapterTimeRescueZulag4 = state.m_fSavedFastestChapterTimeRescueZulag4;
            m_fSavedFastestChapterTimeTheBoardroom = state.m_fSavedFastestChapterTimeTheBoardroom;
            m_fSavedFastestChapterTimeAlfEscape = state.m_fSavedFastestChapterTimeAlfEscape;

            // int data
            m_fSavedFastestChapterMudRescuedRuptureFarms = state.m_fSavedFastestChapterMudRescuedRuptureFarms;
            // Fastest rescue counts cover the same ten chapters as the best rescue counts.
            m_fSavedFastestChapterMudRescuedStockyardEscape = state.m_fSavedFastestChapterMudRescuedStockyardEscape;
            m_fSavedFastestChapterMudRescuedParamonianTemple = state.m_fSavedFastestChapterMudRescuedParamonianTemple;
            m_fSavedFastestChapterMudRescuedScrabanianTemple = state.m_fSavedFastestChapterMudRescuedScrabanianTemple;
            m_fSavedFastestChapterMudRescuedRescueZulag1 = state.m_fSavedFastestChapterMudRescuedRescueZulag1;
            m_fSavedFastestChapterMudRescuedRescueZulag2 = state.m_fSavedFastestChapterMudRescuedRescueZulag2;
            m_fSavedFastestChapterMudRescuedRescueZulag3 = state.m_fSavedFastestChapterMudRescuedRescueZulag3;
            m_fSavedFastestChapterMudRescuedRescueZulag4 = state.m_fSavedFastestChapterMudRescuedRescueZulag4;
            m_fSavedFastestChapterMudRescuedTheBoardroom = state.m_fSavedFastestChapterMudRescuedTheBoardroom;
            m_fSavedFastestChapterMudRescuedAlfEscape = state.m_fSavedFastestChapterMudRescuedAlfEscape;


            // bool variables
            m_bSavedChapterRuptureFarmsStarted = state.m_bSavedChapterRuptureFarmsStarted;
            // Started flags for all sixteen chapters, in declaration order.
            m_bSavedChapterStockyardEscapeStarted = state.m_bSavedChapterStockyardEscapeStarted;
            m_bSavedChapterMonsaicLinesStarted = state.m_bSavedChapterMonsaicLinesStarted;
            m_bSavedChapterParamoniaStarted = state.m_bSavedChapterParamoniaStarted;
            m_bSavedChapterParamonianTempleStarted = state.m_bSavedChapterParamonianTempleStarted;
            m_bSavedChapterParamonianNestsStarted = state.m_bSavedChapterParamonianNestsStarted;
            m_bSavedChapterScrabaniaStarted = state.m_bSavedChapterScrabaniaStarted;
            m_bSavedChapterScrabanianTempleStarted = state.m_bSavedChapterScrabanianTempleStarted;
            m_bSavedChapterScrabanianNestsStarted = state.m_bSavedChapterScrabanianNestsStarted;
            m_bSavedChapterFreeFireZoneStarted = state.m_bSavedChapterFreeFireZoneStarted;
            m_bSavedChapterRescueZulag1Started = state.m_bSavedChapterRescueZulag1Started;
            m_bSavedChapterRescueZulag2Started = state.m_bSavedChapterRescueZulag2Started;
            m_bSavedChapterRescueZulag3Started = state.m_bSavedChapterRescueZulag3Started;
            m_bSavedChapterRescueZulag4Started = state.m_bSavedChapterRescueZulag4Started;
            m_bSavedChapterTheBoardroomStarted = state.m_bSavedChapterTheBoardroomStarted;
            m_bSavedChapterAlfEscapeStarted = state.m_bSavedChapterAlfEscapeStarted;

            // bool variables
            m_bSavedChapterRuptureFarmsCompleted = state.m_bSavedChapterRuptureFarmsCompleted;
            // Completed flags for all sixteen chapters, in declaration order.
            m_bSavedChapterStockyardEscapeCompleted = state.m_bSavedChapterStockyardEscapeCompleted;
            m_bSavedChapterMonsaicLinesCompleted = state.m_bSavedChapterMonsaicLinesCompleted;
            m_bSavedChapterParamoniaCompleted = state.m_bSavedChapterParamoniaCompleted;
            m_bSavedChapterParamonianTempleCompleted = state.m_bSavedChapterParamonianTempleCompleted;
            m_bSavedChapterParamonianNestsCompleted = state.m_bSavedChapterParamonianNestsCompleted;
            m_bSavedChapterScrabaniaCompleted = state.m_bSavedChapterScrabaniaCompleted;
            m_bSavedChapterScrabanianTempleCompleted = state.m_bSavedChapterScrabanianTempleCompleted;
            m_bSavedChapterScrabanianNestsCompleted = state.m_bSavedChapterScrabanianNestsCompleted;
            m_bSavedChapterFreeFireZoneCompleted = state.m_bSavedChapterFreeFireZoneCompleted;
            m_bSavedChapterRescueZulag1Completed = state.m_bSavedChapterRescueZulag1Completed;
            m_bSavedChapterRescueZulag2Completed = state.m_bSavedChapterRescueZulag2Completed;
            m_bSavedChapterRescueZulag3Completed = state.m_bSavedChapterRescueZulag3Completed;
            m_bSavedChapterRescueZulag4Completed = state.m_bSavedChapterRescueZulag4Completed;
            m_bSavedChapterTheBoardroomCompleted = state.m_bSavedChapterTheBoardroomCompleted;
            m_bSavedChapterAlfEscapeCompleted = state.m_bSavedChapterAlfEscapeCompleted;

            // Unlike the fixed-size arrays, this one is recreated at exactly the source's length,
            // so its size follows the source; a source still holding null here throws when Length
            // is read.
            m_SavedLoadingTextTransitionCount = new int[state.m_SavedLoadingTextTransitionCount.Length];
            // Every element is copied into the new array, so later changes to the source's array
            // do not show up in this one.
            for (int i = 0; i < state.m_SavedLoadingTextTransitionCount.Length; ++i) m_SavedLoadingTextTransitionCount[i] = state.m_SavedLoadingTextTransitionCount[i];

            // Difficulty and split level are assigned directly, the last fields set before the
            // copy is complete.
            m_eDifficultyLevel = state.m_eDifficultyLevel;

            m_iSplitLevel = state.m_iSplitLevel;
        }

        /// <summary>
        /// Returns a new AppObjectState built by the copy constructor from this one; the declared
        /// return type is the base ScriptedObjectState, so a caller must cast the result to reach
        /// these fields.
        /// </summary>
        override public ScriptedObjectState Clone()
        {
            return new AppObjectState(this);
        }
    }
}
