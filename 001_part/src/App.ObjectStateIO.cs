/*
 * Declares the app's state and gameplay enums and serialises the app's saved progress.
 * AppObjectState.IO runs one fixed sequence of IOStream calls for both saving and loading, and
 * checks IOStream.m_eIOMethod only where the two directions differ. Fields added in later stream
 * versions are gated on GetCurrentVersion(). When an older stream is read, those fields get
 * defaults instead: float.MaxValue for missing times, and zero, false or a new TimerState
 * otherwise. Nested states, the scene-state list and the chapter timers go through their own IO
 * helpers in between, and base.IO() runs last; TotalTime then sums the best chapter times that
 * hold a recorded value.
 */
using UnityEngine;


public partial class App : ScriptedObject
{
	//The states of the app.
	public enum eState
	{
		Invalid,
		//States are resposible for the switching of the states.
		//Only one Unity MonoBehaviour with a "State and State_*" based Update() and OnRenderObject is allowed to call a new state.
		//Only the cameras are allow to call new states.
	
		//Intiates the Ripple.
		Ripple,				//In Playing
		//Does a LoadingRipple for a few seconds initialy.
		LoadingFadeOut,		//In Walk out ir Play
		//A fade is being performed that has already been initalised.
		FadeIn,
		//Something is being loaded, if fade screen is active fade in
		Loading,
		//While Loading Also Contains AllClearPreRelease
		//Game is Paused
		Paused,
		//playing pre actual game while pretty background still up
		PrePlaying,			//In Hollywood or Play
		//Normal
		Playing,			//In Hollywood or Play
		//Dead.
		Dead,
		//Movies and FrontEnd
		FrontEnd,
		//Save state so that you can go back to the game
		Close,
		//Is playing a movie
		Movie,
		//After loading a save we must re-initialise art dierctors they cannot pickup the new state in first version
		Reset,
		//Is playing in the editor
		InEditor,
		//A prototype variable level has loaded via PauseMenu, waiting for LevelInfo to be ready
		FinaliseLoading,
		//A very simple fade out, states like Ripple will handle it differently and can't be used
		FadeOut,
		//Display transition text
		TransitionText,
	};

	private enum eLevelTransition
	{
		None,
		Ripple,
		Fade,
		LoadingScreen
	}

	public enum ActionsAfterSaveSystemLoadedLevel
	{
		None,
		QuickLoad,
		Continue
	}

	/// <summary>
	/// Saved through IOEnum near the end of IO, so its members are part of the save data as well.
	/// </summary>
	public enum DifficultyLevel
	{
		Easy,
		Normal,
		Hard
	}

	public enum PauseType
	{
		None,
		Player,
		Directory,
		Transition
	}

	/// <summary>
	/// Stored per Mudokon in the two lists passed through IOEnum in IO, so these members are part
	/// of the save data.
	/// </summary>
	public enum MudokonState
	{
		Present,
		Rescued,
		Killed
	}

	public enum AbeDeathTypes
	{
		Shot,
		DeathPit,
		Grinder,
		FlyingMine,
		ProximityMine,
		ToggleMine,
		TimedMine,
		FallingMeat,
		Grenade,
		Paramite,
		Scrab,
		Slog,
		Bat,
		Bees,
		AbeMoon,
		NativeSlingshot,
		ElectricGate,
		UnderfloorMeatGrinder,
		Trapdoor,
		Impender,
		SwingingRock,
		Gas,
		BadEnding,
		FallingRock,
	}

	public enum SligDeathTypes
	{
		Shot,
		DeathPit,
		Grinder,
		FlyingMine,
		ProximityMine,
		ToggleMine,
		TimedMine,
		FallingMeat,
		Grenade,
		Slog,
		Bees,
		ElectricGate,
		UnderfloorMeatGrinder,
		Trapdoor,
		Depossess,
		Shrykull,
		GoodEnding,
		FallingRock,
	}

	public enum Trophies
	{
		AgainstAllOdds,
		FreeRange,
		SpiritsUnrest,
		ShrykullAwakened,
		EmployeeOfTheYear,
		TheFinalHour,
		LiberatorOfTheMudokon,
		MudokonPop,
		DiscipleOfOdd,
		ShepherdOfOdd,
		ProphetOfOdd,
		SaviourOfOdd,
		OddMessiah,
		NoPlaceLikeHome,
		ActOfOdd,
		SpeedOfTheMudomo,
		SpeedOfTheMudanchee,
		CloseShave,
		HitTheDeck,
		StillLife,
		MineGames,
		CloseEncountersOfTheSligKind,
		CookedToPerfection,
		OddsAndRockers,
		UnderNewManagement,
		ComingSoon,
		Mudokonga,
		DontGetMadGetElum,
		NineTenthsOfTheLaw,
		ALongHardSlog,
		ValveTime,
		Oops,
		RockinMudokon,
		EscapeFartist,
		WhyDoBirdsSuddenlyAppear,
		RuptureFarmsNowHiring,
		NewNHasty,
	}

	/// <summary>
	/// NumItems equals the number of entries before it (3 here), so it can serve as an array size
	/// or loop bound as long as it stays last.
	/// </summary>
	private enum ComingSoonStrings
	{
		GalakZ,
		Poncho,
		Velocity,

		NumItems
	}

	/// <summary>
	/// Serialised through IOEnum in IO, like the other saved enums.
	/// </summary>
	public enum ScarObtainedFirst
	{
		None,
		Paramonia,
		Scrabania
	}

	public partial class AppObjectState : ScriptedObjectState
	{
		/// <summary>
		/// Each call moves the next value between the stream and a field without any key, so the
		/// calls below are the save layout. On reading, every field must be visited in exactly the
		/// order it was written, and inserting or moving a call shifts everything after it for
		/// saves already written.
		/// </summary>
		public override void IO()
		{
			int oSLSID = 0;

			// Before writing at version 3 or later, a level of Zulag3_p3b is stored as Zulag3_p3
			// with m_iSplitLevel set to 1, and any other level clears the flag. The flag itself is
			// written near the end of IO, and the check at the bottom restores p3b.
			if( IOStream.GetCurrentVersion() >= 3 &&
			    IOStream.m_eIOMethod == IOStream.IOMethod.Write )
			{
				if( m_eSavedLevel == LevelList.ScriptedEventLevels.Zulag3_p3b )
				{
					m_eSavedLevel = LevelList.ScriptedEventLevels.Zulag3_p3;
					m_iSplitLevel = 1;
				}
				else
				{
					m_iSplitLevel = 0;
				}
			}
			
			IOStream.IO( ref oSLSID );

			IOStream.IO( ref m_bSavedPlayer1Controlling );
			IOStream.IO( ref m_lstSavedParaHubTrials );
			IOStream.IO( ref m_lstSavedScrabHubTrials );
			IOStream.IO(ref m_bSavedZulag1Lock);
			IOStream.IO(ref m_lstSavedZulag2Lock);
			IOStream.IO(ref m_lstSavedZulag3Lock);
			IOStream.IO(ref m_bSavedZulag4Lock);
			IOStream.IO( ref m_nSavedTrialSuccess );
			IOStream.IOEnum<MudokonState>( ref m_lstSavedGlobalMudokonStates );
			IOStream.IOEnum<MudokonState>( ref m_lstSavedMudokonStates );
			IOStream.IO( ref m_bSavedReturnToZulag );

			// Fields introduced in stream version 1 follow this pattern: they are read or written
			// when the stream is at least version 1. Otherwise they are given a default on read,
			// so a state loaded from an older save still gets a defined value.
			if( IOStream.GetCurrentVersion() >= 1 )
			{
				IOStream.IO( ref m_bSavedAlfDLCReturn );
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				m_bSavedAlfDLCReturn = false;
			}

			IOStream.IO( ref m_bSavedParaTempleComplete );
			IOStream.IO( ref m_bSavedScrabTempleComplete );
			IOStream.IOEnum<ScarObtainedFirst>( ref m_eSavedScarObtainedFirst );
			IOStream.IO( ref m_lstSavedWatchedMovieThisGame );
			// The level is read here, before m_iSplitLevel, so its p3b form can only be restored
			// after the flag is read further down.
			IOStream.IOEnum<LevelList.ScriptedEventLevels>( ref m_eSavedLevel );
			// The chapter scene-state list goes through the save-load system's own helper rather
			// than IOStream directly, but it still sits at this fixed position in the sequence.
			App.getInstance().m_saveload.IOSceneStateList( ref m_lstSavedChapterSceneStates );
			IOStream.IO(ref m_nSavedAbeHealthAcrossScenes);
			IOStream.IO(ref m_nSavedAbeNumPickUpsAcrossScenes);
			IOStream.IO(ref m_nSavedAbeNumShrykullAcrossScenes);
			// The input and vibration states serialise themselves with their own IO methods, into
			// the same stream at this point.
			mInputManagerState.IO();
			m_cSavedDeviceVibrationState.IO();
			IOStream.IO(ref m_cSavedPlayerReference);
			IOStream.IO(ref m_bSavedStillLifeTrophyFailed);
			IOStream.IO(ref m_bSavedEscapeFartistTrophyFailed);
			IOStream.IO(ref m_nSavedMudokonsKilledForAchievement);
			IOStream.IOEnum<LevelList.Chapters>(ref m_eSavedCurrentChapter);
			IOStream.IOEnum<MudokonList.RescueStatus>( ref m_eSavedRescueStatus );
			IOStream.IO(ref m_nSavedMudsRescuedPercentage);
			IOStream.IO( ref m_abSavedTrophiesAchieved );
			IOStream.IO( ref m_abSavedLevelLoadedAtLeastOnce );
			IOStream.IO( ref m_lstSavedMineGamesMinesDeactivatedReferences );
			IOStream.IO(ref m_abSavedAbeDeathsWhichHaveOccurred);
			IOStream.IO(ref m_abSavedSligDeathsWhichHaveOccurred);

			// Chapter timers use the IOTimerState helper in this fixed chapter order, which the
			// best-time, started and completed groups below repeat.
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerRuptureFarms);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerStockyardEscape);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerMonsaicLines);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerParamonia);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerParamonianTemple);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerParamonianNests);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerScrabania);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerScrabanianTemple);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerScrabanianNests);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerFreeFireZone);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerRescueZulag1);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerRescueZulag2);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerRescueZulag3);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerRescueZulag4);
			App.SaveLoadSystem.IOTimerState(ref m_cSavedChapterTimerTheBoardroom);

			if( IOStream.GetCurrentVersion() >= 1 )
			{
				App.SaveLoadSystem.IOTimerState( ref m_cSavedChapterTimerAlfEscape );
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				// A save from before version 1 has no timer for this chapter, so a fresh
				// TimerState is created rather than leaving the field as it was.
				m_cSavedChapterTimerAlfEscape = new TimerState();
			}

			IOStream.IO(ref m_fSavedBestChapterTimeRuptureFarms);
			IOStream.IO(ref m_fSavedBestChapterTimeStockyardEscape);
			IOStream.IO(ref m_fSavedBestChapterTimeMonsaicLines);
			IOStream.IO(ref m_fSavedBestChapterTimeParamonia);
			IOStream.IO(ref m_fSavedBestChapterTimeParamonianTemple);
			IOStream.IO(ref m_fSavedBestChapterTimeParamonianNests);
			IOStream.IO(ref m_fSavedBestChapterTimeScrabania);
			IOStream.IO(ref m_fSavedBestChapterTimeScrabanianTemple);
			IOStream.IO(ref m_fSavedBestChapterTimeScabanianNests);
			IOStream.IO(ref m_fSavedBestChapterTimeFreeFireZone);
			IOStream.IO(ref m_fSavedBestChapterTimeRescueZulag1);
			IOStream.IO(ref m_fSavedBestChapterTimeRescueZulag2);
			IOStream.IO(ref m_fSavedBestChapterTimeRescueZulag3);
			IOStream.IO(ref m_fSavedBestChapterTimeRescueZulag4);
			IOStream.IO(ref m_fSavedBestChapterTimeTheBoardroom);

			if( IOStream.GetCurrentVersion() >= 1 )
			{
				IOStream.IO( ref m_fSavedBestChapterTimeAlfEscape );
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				// float.MaxValue stands for no recorded time; it is the same value TotalTime
				// filters out of the other best times.
				m_fSavedBestChapterTimeAlfEscape = float.MaxValue;
			}

			// The Mudokon-rescued records cover fewer chapters than the time records above, and
			// only the listed ones are stored.
			IOStream.IO(ref m_fSavedBestChapterMudRescuedRuptureFarms);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedStockyardEscape);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedParamonianTemple);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedScrabanianTemple);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedRescueZulag1);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedRescueZulag2);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedRescueZulag3);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedRescueZulag4);
			IOStream.IO(ref m_fSavedBestChapterMudRescuedTheBoardroom);

			if( IOStream.GetCurrentVersion() >= 1 )
			{
				IOStream.IO(ref m_fSavedBestChapterMudRescuedAlfEscape);
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				m_fSavedBestChapterMudRescuedAlfEscape = 0;
			}

			// The fastest-run records all arrived in version 1, so one check gates the whole group
			// of times and rescue values. On an older read the times start at float.MaxValue and
			// the rescue values at 0, the same defaults as the best records.
			if( IOStream.GetCurrentVersion() >= 1 )
			{
				IOStream.IO(ref m_fSavedFastestChapterTimeRuptureFarms);
				IOStream.IO(ref m_fSavedFastestChapterTimeStockyardEscape);
				IOStream.IO(ref m_fSavedFastestChapterTimeMonsaicLines);
				IOStream.IO(ref m_fSavedFastestChapterTimeParamonia);
				IOStream.IO(ref m_fSavedFastestChapterTimeParamonianTemple);
				IOStream.IO(ref m_fSavedFastestChapterTimeParamonianNests);
				IOStream.IO(ref m_fSavedFastestChapterTimeScrabania);
				IOStream.IO(ref m_fSavedFastestChapterTimeScrabanianTemple);
				IOStream.IO(ref m_fSavedFastestChapterTimeScabanianNests);
				IOStream.IO(ref m_fSavedFastestChapterTimeFreeFireZone);
				IOStream.IO(ref m_fSavedFastestChapterTimeRescueZulag1);
				IOStream.IO(ref m_fSavedFastestChapterTimeRescueZulag2);
				IOStream.IO(ref m_fSavedFastestChapterTimeRescueZulag3);
				IOStream.IO(ref m_fSavedFastestChapterTimeRescueZulag4);
				IOStream.IO(ref m_fSavedFastestChapterTimeTheBoardroom);
				IOStream.IO(ref m_fSavedFastestChapterTimeAlfEscape);

				IOStream.IO(ref m_fSavedFastestChapterMudRescuedRuptureFarms);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedStockyardEscape);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedParamonianTemple);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedScrabanianTemple);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedRescueZulag1);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedRescueZulag2);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedRescueZulag3);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedRescueZulag4);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedTheBoardroom);
				IOStream.IO(ref m_fSavedFastestChapterMudRescuedAlfEscape);
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				m_fSavedFastestChapterTimeRuptureFarms = float.MaxValue;
				m_fSavedFastestChapterTimeStockyardEscape = float.MaxValue;
				m_fSavedFastestChapterTimeMonsaicLines = float.MaxValue;
				m_fSavedFastestChapterTimeParamonia = float.MaxValue;
				m_fSavedFastestChapterTimeParamonianTemple = float.MaxValue;
				m_fSavedFastestChapterTimeParamonianNests = float.MaxValue;
				m_fSavedFastestChapterTimeScrabania = float.MaxValue;
				m_fSavedFastestChapterTimeScrabanianTemple = float.MaxValue;
				m_fSavedFastestChapterTimeScabanianNests = float.MaxValue;
				m_fSavedFastestChapterTimeFreeFireZone = float.MaxValue;
				m_fSavedFastestChapterTimeRescueZulag1 = float.MaxValue;
				m_fSavedFastestChapterTimeRescueZulag2 = float.MaxValue;
				m_fSavedFastestChapterTimeRescueZulag3 = float.MaxValue;
				m_fSavedFastestChapterTimeRescueZulag4 = float.MaxValue;
				m_fSavedFastestChapterTimeTheBoardroom = float.MaxValue;
				m_fSavedFastestChapterTimeAlfEscape = float.MaxValue;

				m_fSavedFastestChapterMudRescuedRuptureFarms = 0;
				m_fSavedFastestChapterMudRescuedStockyardEscape = 0;
				m_fSavedFastestChapterMudRescuedParamonianTemple = 0;
				m_fSavedFastestChapterMudRescuedScrabanianTemple = 0;
				m_fSavedFastestChapterMudRescuedRescueZulag1 = 0;
				m_fSavedFastestChapterMudRescuedRescueZulag2 = 0;
				m_fSavedFastestChapterMudRescuedRescueZulag3 = 0;
				m_fSavedFastestChapterMudRescuedRescueZulag4 = 0;
				m_fSavedFastestChapterMudRescuedTheBoardroom = 0;
				m_fSavedFastestChapterMudRescuedAlfEscape = 0;
			}

			IOStream.IO(ref m_bSavedChapterRuptureFarmsStarted);
			IOStream.IO(ref m_bSavedChapterStockyardEscapeStarted);
			IOStream.IO(ref m_bSavedChapterMonsaicLinesStarted);
			IOStream.IO(ref m_bSavedChapterParamoniaStarted);
			IOStream.IO(ref m_bSavedChapterParamonianTempleStarted);
			IOStream.IO(ref m_bSavedChapterParamonianNestsStarted);
			IOStream.IO(ref m_bSavedChapterScrabaniaStarted);
			IOStream.IO(ref m_bSavedChapterScrabanianTempleStarted);
			IOStream.IO(ref m_bSavedChapterScrabanianNestsStarted);
			IOStream.IO(ref m_bSavedChapterFreeFireZoneStarted);
			IOStream.IO(ref m_bSavedChapterRescueZulag1Started);
			IOStream.IO(ref m_bSavedChapterRescueZulag2Started);
			IOStream.IO(ref m_bSavedChapterRescueZulag3Started);
			IOStream.IO(ref m_bSavedChapterRescueZulag4Started);
			IOStream.IO(ref m_bSavedChapterTheBoardroomStarted);

			if( IOStream.GetCurrentVersion() >= 1 )
			{
				IOStream.IO(ref m_bSavedChapterAlfEscapeStarted);
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				m_bSavedChapterAlfEscapeStarted = false;
			}

			IOStream.IO(ref m_bSavedChapterRuptureFarmsCompleted);
			IOStream.IO(ref m_bSavedChapterStockyardEscapeCompleted);
			IOStream.IO(ref m_bSavedChapterMonsaicLinesCompleted);
			IOStream.IO(ref m_bSavedChapterParamoniaCompleted);
			IOStream.IO(ref m_bSavedChapterParamonianTempleCompleted);
			IOStream.IO(ref m_bSavedChapterParamonianNestsCompleted);
			IOStream.IO(ref m_bSavedChapterScrabaniaCompleted);
			IOStream.IO(ref m_bSavedChapterScrabanianTempleCompleted);
			IOStream.IO(ref m_bSavedChapterScrabanianNestsCompleted);
			IOStream.IO(ref m_bSavedChapterFreeFireZoneCompleted);
			IOStream.IO(ref m_bSavedChapterRescueZulag1Completed);
			IOStream.IO(ref m_bSavedChapterRescueZulag2Completed);
			IOStream.IO(ref m_bSavedChapterRescueZulag3Completed);
			IOStream.IO(ref m_bSavedChapterRescueZulag4Completed);
			IOStream.IO(ref m_bSavedChapterTheBoardroomCompleted);

			if( IOStream.GetCurrentVersion() >= 1 )
			{
				IOStream.IO(ref m_bSavedChapterAlfEscapeCompleted);
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				m_bSavedChapterAlfEscapeCompleted = false;
			}
			
			// The transition count and difficulty are not version-gated, so every stream handled
			// here carries them after the chapter flags.
			IOStream.IO( ref m_SavedLoadingTextTransitionCount );
			IOStream.IOEnum<DifficultyLevel>( ref m_eDifficultyLevel );

			// m_iSplitLevel exists only in version 3 streams; an older save reads it as 0, so its
			// level is never turned into p3b below.
			if( IOStream.GetCurrentVersion() >= 3 )
			{
				IOStream.IO( ref m_iSplitLevel );
			}
			else if( IOStream.m_eIOMethod == IOStream.IOMethod.Read )
			{
				m_iSplitLevel = 0;
			}

			// Runs on both paths. After a read, it turns Zulag3_p3 with a non-zero flag back into
			// Zulag3_p3b. After a write, it undoes the substitution made at the top: for example,
			// a live level of Zulag3_p3b was written as Zulag3_p3 with flag 1 and becomes
			// Zulag3_p3b again here, while a live Zulag3_p3 had its flag cleared and stays as it
			// is.
			if( IOStream.GetCurrentVersion() >= 3 &&
			    m_eSavedLevel == LevelList.ScriptedEventLevels.Zulag3_p3 &&
			    m_iSplitLevel != 0 )
			{
				m_eSavedLevel = LevelList.ScriptedEventLevels.Zulag3_p3b;
			}

			// base.IO() is called after every field of this class, so whatever the base class
			// serialises follows them in the stream.
			base.IO();
		}
		
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.AppObjectState;
		}
		
		/// <summary>
		/// Sums the best chapter times, skipping any still at float.MaxValue. For example,
		/// RuptureFarms at 300 and StockyardEscape at 450, with every other listed chapter at
		/// float.MaxValue, gives 750.
		/// </summary>
		public float TotalTime
		{
			get
			{
				float total_time = 0;
				
				// Without this check, a single unrecorded chapter would add float.MaxValue and
				// swamp the total.
				if (m_fSavedBestChapterTimeRuptureFarms < float.MaxValue)
					total_time += m_fSavedBestChapterTimeRuptureFarms;
				
				if (m_fSavedBestChapterTimeStockyardEscape < float.MaxValue)
					total_time += m_fSavedBestChapterTimeStockyardEscape;
				
				if (m_fSavedBestChapterTimeMonsaicLines < float.MaxValue)
					total_time += m_fSavedBestChapterTimeMonsaicLines;
				
				if (m_fSavedBestChapterTimeParamonia < float.MaxValue)
					total_time += m_fSavedBestChapterTimeParamonia;
				
				if (m_fSavedBestChapterTimeParamonianTemple < float.MaxValue)
					total_time += m_fSavedBestChapterTimeParamonianTemple;
				
				if (m_fSavedBestChapterTimeParamonianNests < float.MaxValue)
					total_time += m_fSavedBestChapterTimeParamonianNests;
				
				if (m_fSavedBestChapterTimeScrabania < float.MaxValue)
					total_time += m_fSavedBestChapterTimeScrabania;
				
				if (m_fSavedBestChapterTimeScrabanianTemple < float.MaxValue)
					total_time += m_fSavedBestChapterTimeScrabanianTemple;
				
				if (m_fSavedBestChapterTimeScabanianNests < float.MaxValue)
					total_time += m_fSavedBestChapterTimeScabanianNests;
				
				if (m_fSavedBestChapterTimeFreeFireZone < float.MaxValue)
					total_time += m_fSavedBestChapterTimeFreeFireZone;
				
				if (m_fSavedBestChapterTimeRescueZulag1 < float.MaxValue)
					total_time += m_fSavedBestChapterTimeRescueZulag1;
				
				if (m_fSavedBestChapterTimeRescueZulag2 < float.MaxValue)
					total_time += m_fSavedBestChapterTimeRescueZulag2;
				
				if (m_fSavedBestChapterTimeRescueZulag3 < float.MaxValue)
					total_time += m_fSavedBestChapterTimeRescueZulag3;
				
				if (m_fSavedBestChapterTimeRescueZulag4 < float.MaxValue)
					total_time += m_fSavedBestChapterTimeRescueZulag4;
				
				if (m_fSavedBestChapterTimeTheBoardroom < float.MaxValue)
					total_time += m_fSavedBestChapterTimeTheBoardroom;
				
				return total_time;
			}
		}
	}
}
