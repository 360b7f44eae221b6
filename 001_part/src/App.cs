/*
 * Keeps one App object alive across scene loads and holds game-wide state: the queued game-state
 * machine, on-screen notifications, save slot file naming, player and camera references, trial and
 * mudokon state arrays, trophy and chapter timing fields, and lists of registered gamepad and
 * touchscreen objects. Awake sets up the singleton, destroying any later duplicate, then picks a
 * language from the system setting, finds the camera and Abe, and makes sure a SaveLoad component
 * exists. Start calls PlayMovie for the legal and logo movies and then queues the FrontEnd state.
 * Other code reaches the instance through getInstance and the static properties. State changes are
 * queued with QueueState and taken one at a time into mState by NextState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class App : ScriptedObject
{
	/// <summary>
	/// Notification size in units for a 480-line screen; GetNotificationWidth and
	/// GetNotificationHeight scale it to the real screen height.
	/// </summary>
	private const int m_notificationDefaultWidth = 48;
	private const int m_notificationDefaultHeight = 48;
	/// <summary>
	/// Default loading-notification offsets, copied in by the parameterless
	/// ShowLoadingNotification.
	/// </summary>
	private const int m_notificationDefaultOffsetX = 20;
	private const int m_notificationDefaultOffsetY = 20;
	/// <summary>
	/// Parts of the save file name: slot 2 gives "SaveSlot2.NnT" through CurrentSaveSlot or
	/// GetSaveSlotFilename.
	/// </summary>
	private const string m_strConstSaveFileName = "SaveSlot";
	private const string m_strConstFileExtension = ".NnT";
	/// <summary>
	/// Lengths of the paramonia, scrabania and zulag trial flag arrays declared further down.
	/// </summary>
	private const int m_nNumParaTrialsConst = 6;
	private const int m_nNumScrabTrialsConst = 8;
	private const int m_nNumZulagTrialsConst = 3;
	public const int m_nNumAlfDLCTrials = 3;
	public const int NUM_SAVE_SLOTS = 3;
	/// <summary>
	/// Length of both mudokon state arrays; Awake sets every entry of the global one to Present.
	/// </summary>
	private const int m_nNumMudokonsConst = 299;
	public float m_fPreviewBuildImageXOffset = 5.0f;
	public float m_fPreviewBuildImageYOffset = 5.0f;
	private bool m_SystemMenuOpen;
	private const int finialiseLoadingCount = 5;
	private bool m_wantPauseMenu;
	private ConfirmationPanel.ConfirmationType m_ConfirmationMessage;
	private int m_finialiseLoadingCounter;
	public Timer m_cResetToFrontEndTimer = TimerManager.GetTimer(true);
	public float m_fResetToFrontEndTimeout = 210f; // 3 minutes 30 seconds
	/// <summary>
	/// Current, pending and loading levels all start as Unknown.
	/// </summary>
	private LevelList.ScriptedEventLevels curLevel = LevelList.ScriptedEventLevels.Unknown;
	private LevelList.ScriptedEventLevels newLevel = LevelList.ScriptedEventLevels.Unknown;
	private LevelList.ScriptedEventLevels loadingLevel = LevelList.ScriptedEventLevels.Unknown;
	private bool m_bMotionUpdate = true;
	public bool m_bDisplayDebuggingInformation;
	public bool m_bDisplayPreviewBuildImage;
	public Texture m_cPreviewBuildImage;
	public Texture loadingTexture1;
	public Texture loadingTexture2;
	public Texture loadingTexture3;
	public Texture loadingTexture4;
	public bool m_b99Muds;
	public Font m_cRussianFont;
	public Font m_cJapaneseFont;
	[HideInInspector]
	public bool m_bE3Build;
	private bool loadMenu;
	private float displayTimeScale;
	private string LevelName;
	private EntryPoint.IdName curEntryPoint;
	private EntryPoint.IdName newEntryPoint;
	public Movie cMovie;
	private LoadingScreen cLoadingScreen;
	private LoadingText cLoadingText;
	private LevelSelect cLevelSelect;
	private Text2Texture cText2Texture;
	public DynamicCamera m_AbeCam;
	public Abe m_Abe;
	private Character m_player;
	public MudokonSlave m_cAlf;
	public DeviceVibration m_cDeviceVibration;
	public LevelSettings m_LevelSettings;

	public float HintTextFadeInTime = 0.3f;
	public float TransitionTextFadeInTime = 0.3f;
	public float LoadingTextFadeOutTime = 0.3f;
	public float LoadingTextFadeOutDelay = 1.0f;
	public float LoadingTextCentreY = 0.5f;
	public float TransitionTextLineSpacing = 1.25f;
	public float CoopTextDuration = 2.0f;

	public List<LoadingTextHintGroup> LoadingTextHints = new List<LoadingTextHintGroup>();
	public List<LoadingTextTransition> LoadingTextTransitions = new List<LoadingTextTransition>();
	[HideInInspector]
	public List<int> LoadingTextTransitionCount = new List<int>();

	/// <summary>
	/// Stays Invalid until NextState takes the first queued state.
	/// </summary>
	private State mState = new State(eState.Invalid, false);
	private State mLastState = new State(eState.Invalid, false);
	/// <summary>
	/// Non-generic queue, so entries are stored as object and NextState casts them back to State.
	/// </summary>
	private Queue stateQueue = new Queue();
	/// <summary>
	/// Set by QueueState; no code in this class clears it.
	/// </summary>
	private bool stateQueueChange;
	public Texture2D m_saveActiveNotificationTexture;
	public float m_saveActiveNotificationTimeout = 3.0f;
	/// <summary>
	/// HideAllNotifications resets this to zero.
	/// </summary>
	private float m_saveActiveNotificationTime;
	public Texture2D m_actionBlockedNotificationTexture;
	public float m_actionBlockedNotificationTimeout = 3.0f;
	private float m_actionBlockedNotificationTime;
	public Texture2D m_loadingNotificationTexture;
	public float m_loadingNotificationAnimTime = 2.0f;
	/// <summary>
	/// Taken from Time.realtimeSinceStartup, which keeps counting while Time.timeScale is zero.
	/// </summary>
	private float m_loadingNotificationAnimStart;
	private bool m_loadingNotificationEnabled = false;
	private int m_loadingNotificationOffsetX = 20;
	private int m_loadingNotificationOffsetY = 20;
	private Movie.eMovies mMovie = Movie.eMovies.None;
	private Timer m_cTimer = TimerManager.GetTimer(false);
	private bool m_bClearCameraState;
	public DynamicCamera.CameraState camerastate;
	private eLevelTransition LevelTransition;
	public GameObject m_pauseMenuPrefab;
	private int mPrePlayingTick;
	public GameObject m_pauseMenu;
	private pauseMenuController m_pauseMenuManager;
	[HideInInspector]
	public int m_nMudsRescuedPercentage;
	public DifficultyLevel m_eDifficultyLevel;
	public GameMode.Mode m_gameMode;
	public ActionsAfterSaveSystemLoadedLevel m_eActionAfterSaveSystemLoadedLevel;
	public SaveLoad m_saveload;
	public bool m_bHasPlayedGameThisSession;
	public bool m_bBoardroomGlukkonsActive;
	[NonSerialized]
	public bool m_bLoadFrontEndAtLeaderBoard;
	public bool m_bSetToAlfDLCLeaderboard;
	private bool m_endOfGame;
	private MainMenuChapterSelectList m_cLevelList;
	private StatusBoard[] m_statusBoards;
	private int m_pauseAudioFrameCount;
	[HideInInspector]
	public MudokonList.RescueStatus m_eRescueStatus = MudokonList.RescueStatus.Traitor;
	//Trophy Related
	public int m_nMudokonsNeededForGoodEnding = 150;
	public int m_nMudokonsNeededForActOfOddTrophy = 99;
	public int m_nMudokonsNeededForMudokonga = 10;
	public int m_nAbeDeathTypesNeededForWhyDoBirdsSuddenlyAppear = 15;
	public int m_nSligDeathTypesNeededForRuptureFarmsNowHiring = 15;
	public int m_nSligsNeededForUnderNewManagementTrophy = 2;
	public int m_nSligsKilledNeededForNineTenthsOfTheLawTrophy = 3;
	public int m_nSlogsNeededForALongHardSlogTrophy = 15;
	public int m_nParamitesNeededInGroupForSpeedOfTheMudomoTrophy = 5;
	public float m_fGasCountdownDurationRemainingNeededForValveTimeTrophy = 30.0f;
	public float m_fDistanceNeededForDontGetMadGetElumTrophy = 100.0f;
	public float m_fDistanceNeededForSpeedOfTheMudancheeTrophy = 25.0f;
	public float m_fDurationOfALongHardSlog = 30.0f;
	public float m_fNewNHastyTrophyTargetTime = 36000.0f;
	//Cheats
	public bool m_bAllowCheats = true;
	public bool m_bMoviePlayerCheatActive = true;
	public bool m_bLevelSelectCheatActive = true;

	//Save-Load
	public String m_strSaveFilePath							= "SaveSlot";
    /// <summary>
    /// Slot 1 is used until CurrentSaveSlot is set; Start builds the path from this value.
    /// </summary>
    int m_nCurrentSaveSlot = 1;
	//Chapter Stuff
	private String[] m_ChapterLoadRegionText = new String[1];
	//Quick Load
	Timer m_cQuickLoadTimer = TimerManager.GetTimer(false);
	public float m_fQuickLoadTime = 1.0f;

    protected MusicSystem m_MusicSystem;
	protected StreamManager m_StreamManager;
	private List<GameObject> m_optionalLights = new List<GameObject>();
	private List<GameObject> m_gamepadObjects = new List<GameObject>();
	private List<GameObject> m_touchscreenObjects = new List<GameObject>();
	//Management
	private bool m_bQuickSaveEnabled = true;
	private bool m_bQuickSaveEnabledBoardroom = true;
	Timer m_cCommitCheckpointTimer = TimerManager.GetTimer(false);
	public float m_fComittCheckpointTime = 1.0f;
	private string m_strLevelToLoad = string.Empty;
	private string m_strOverrideLevelToLoad = string.Empty;
    /// <summary>
    /// Start fills this with ComingSoonStrings names, leaving out NumItems.
    /// </summary>
    private String[] m_acComingSoonStrings = new String[3];
    private List<ScriptedObject> m_lstPausedSciptedObjectsToRestore = new List<ScriptedObject>();
    private List<BezierSplineGOController> m_lstBezierSplineGOControllersToRestore = new List<BezierSplineGOController>();
    private bool m_bPlayer1Controlling = true;
	public float CoopPauseDuration;
	private bool m_bCheckpointSavePending;
	private bool m_bCheckpointLoadPending;
	/// <summary>
	/// Nullable, so it can hold "no position" as well as a position.
	/// </summary>
	private Vector3? m_vecAbeCheckpointPosition;
	private bool m_bQuickSavePending;
	private bool m_bQuickLoadPending;
	private bool m_bSceneSavePending;
	private bool m_bSceneLoadPending;
	private bool m_bSceneResetPending;
	private bool m_bInitialEditorCheckpoint;
	private SceneSave m_cSceneSaveData;
	private bool m_bReactivateMotion;
	private bool m_bComingSoonAwarded;
	public bool m_bContinuingGame;
	private bool m_bSaveCheckPointInFinaliseLoad;
	private bool m_bNewGame;
	private float m_fPausedTimeScale;
	private PauseType m_ePauseType;
	private PauseType m_eAutoPauseType;
	private GameObject m_cFrontEndRoot;
	public MainMenuController m_cMainMenuController;
	private int m_nFinialiseLoadPhase;
    //Paramonia Hub Trials
    [NonSerialized]

	public bool[] m_lstParaHubTrials = new bool[m_nNumParaTrialsConst];
    [NonSerialized]

	public bool[] m_lstScrabHubTrials = new bool[m_nNumScrabTrialsConst];
	public bool m_bZulag1Lock;
    [NonSerialized]

	public bool[] m_lstZulag2Lock = new bool[m_nNumZulagTrialsConst];
    [NonSerialized]

	public bool[] m_lstZulag3Lock = new bool[m_nNumZulagTrialsConst];
	public bool m_bZulag4Lock;
    [NonSerialized]

	public bool[] m_abAlfDLCLock = new bool[m_nNumAlfDLCTrials];
	public int m_nTrialSuccess;
	public bool m_bReturnToZulag;
	public bool m_bAlfDLCReturn;
	public bool m_bAlfDead;
	public bool m_bAlfDLCCompleted;
	public bool m_bParaTempleComplete;
	public bool m_bScrabTempleComplete;
	private ScarObtainedFirst m_eScarObtainedFirst;
	//Persistant Mudoken States
	//Generic- used in first area to place in scene
	[NonSerialized] //Don't serialize m_lstGlobalMudokonStates
	public MudokonState[] m_lstGlobalMudokonStates = new MudokonState[m_nNumMudokonsConst];
    [NonSerialized]

	public MudokonState[] m_lstMudokonStates = new MudokonState[m_nNumMudokonsConst];
	//Fmv
	[NonSerialized]
	private bool[] m_lstWatchedMovieThisGame = new bool[22];
    private List<SceneSave> m_lstChapterSceneStates = new List<SceneSave>();
    private int m_nAbeHealthAcrossScenes = 100;
	private int m_nAbeNumPickUpsAcrossScenes;
	private int m_nAbeNumShrykullAcrossScenes;

    //Trophy System
    private bool[] m_abTrophiesAchieved = new bool[Enum.GetNames(typeof(Trophies)).Length];	//Prevent multiple trophies being unlock for single action
    private bool[] m_abLevelLoadedAtLeastOnce = new bool[Enum.GetNames(typeof(LevelList.ScriptedEventLevels)).Length];
    private bool[] m_abAbeDeathsWhichHaveOccurred = new bool[Enum.GetNames(typeof(AbeDeathTypes)).Length];
    private bool[] m_abSligDeathsWhichHaveOccurred = new bool[Enum.GetNames(typeof(SligDeathTypes)).Length];
    /// <summary>
    /// The 3 is an initial capacity; the list starts empty.
    /// </summary>
    private List<ToggleMine> m_lstMineGamesMinesDeactivate = new List<ToggleMine>(3);
    private List<Timer> m_lstALongHardSlogDeathTimers = new List<Timer>();
	private bool m_bStillLifeTrophyFailed;
	private bool m_bEscapeFartistTrophyFailed;
	private int m_nMudokonsKilledForActOfOddTrophy;
    //Chapter Stuff
    [HideInInspector]
	public LevelList.Chapters m_eCurrentChapter = LevelList.Chapters.None;
	/// <summary>
	/// Null until a chapter timer is assigned to it.
	/// </summary>
	private Timer m_cCurrentChapterTimer = null;

	//---------END TROPHY SYSTEM--------//

	private Timer m_cChapterTimerRuptureFarms = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerStockyardEscape = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerMonsaicLines = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerParamonia = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerParamonianTemple = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerParamonianNests = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerScrabania = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerScrabanianTemple = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerScrabanianNests = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerFreeFireZone = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerRescueZulag1 = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerRescueZulag2 = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerRescueZulag3 = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerRescueZulag4 = TimerManager.GetTimer(false);
	private Timer m_cChapterTimerTheBoardroom = TimerManager.GetTimer(false);
	private Timer m_CChapterTimerAlfEscape = TimerManager.GetTimer(false);
	/// <summary>
	/// Each starts at float.MaxValue, so any finite time compared against it is smaller.
	/// </summary>
	private Single m_fBestChapterTimeRuptureFarms = float.MaxValue;
	private Single m_fBestChapterTimeStockyardEscape = float.MaxValue;
	private Single m_fBestChapterTimeMonsaicLines = float.MaxValue;
	private Single m_fBestChapterTimeParamonia = float.MaxValue;
	private Single m_fBestChapterTimeParamonianTemple = float.MaxValue;
	private Single m_fBestChapterTimeParamonianNests = float.MaxValue;
	private Single m_fBestChapterTimeScrabania = float.MaxValue;
	private Single m_fBestChapterTimeScrabanianTemple = float.MaxValue;
	private Single m_fBestChapterTimeScabanianNests = float.MaxValue;
	private Single m_fBestChapterTimeFreeFireZone = float.MaxValue;
	private Single m_fBestChapterTimeRescueZulag1 = float.MaxValue;
	private Single m_fBestChapterTimeRescueZulag2 = float.MaxValue;
	private Single m_fBestChapterTimeRescueZulag3 = float.MaxValue;
	private Single m_fBestChapterTimeRescueZulag4 = float.MaxValue;
	private Single m_fBestChapterTimeTheBoardroom = float.MaxValue;
	private Single m_fBestChapterTimeAlfEscape = float.MaxValue;
	private int m_fBestChapterMudRescuedRuptureFarms = 0;
	private int m_fBestChapterMudRescuedStockyardEscape = 0;
	private int m_fBestChapterMudRescuedParamonianTemple = 0;
	private int m_fBestChapterMudRescuedScrabanianTemple = 0;
	private int m_fBestChapterMudRescuedRescueZulag1 = 0;
	private int m_fBestChapterMudRescuedRescueZulag2 = 0;
	private int m_fBestChapterMudRescuedRescueZulag3 = 0;
	private int m_fBestChapterMudRescuedRescueZulag4 = 0;
	private int m_fBestChapterMudRescuedTheBoardroom = 0;
	private int m_fBestChapterMudRescuedAlfEscape = 0;
	//fastest times for steam stuff
	private Single m_fFastestChapterTimeRuptureFarms = float.MaxValue;
	private Single m_fFastestChapterTimeStockyardEscape = float.MaxValue;
	private Single m_fFastestChapterTimeMonsaicLines = float.MaxValue;
	private Single m_fFastestChapterTimeParamonia = float.MaxValue;
	private Single m_fFastestChapterTimeParamonianTemple = float.MaxValue;
	private Single m_fFastestChapterTimeParamonianNests = float.MaxValue;
	private Single m_fFastestChapterTimeScrabania = float.MaxValue;
	private Single m_fFastestChapterTimeScrabanianTemple = float.MaxValue;
	private Single m_fFastestChapterTimeScabanianNests = float.MaxValue;
	private Single m_fFastestChapterTimeFreeFireZone = float.MaxValue;
	private Single m_fFastestChapterTimeRescueZulag1 = float.MaxValue;
	private Single m_fFastestChapterTimeRescueZulag2 = float.MaxValue;
	private Single m_fFastestChapterTimeRescueZulag3 = float.MaxValue;
	private Single m_fFastestChapterTimeRescueZulag4 = float.MaxValue;
	private Single m_fFastestChapterTimeTheBoardroom = float.MaxValue;
	private Single m_fFastestChapterTimeAlfEscape = float.MaxValue;
	private int m_fFastestChapterMudRescuedRuptureFarms = 0;
	private int m_fFastestChapterMudRescuedStockyardEscape = 0;
	private int m_fFastestChapterMudRescuedParamonianTemple = 0;
	private int m_fFastestChapterMudRescuedScrabanianTemple = 0;
	private int m_fFastestChapterMudRescuedRescueZulag1 = 0;
	private int m_fFastestChapterMudRescuedRescueZulag2 = 0;
	private int m_fFastestChapterMudRescuedRescueZulag3 = 0;
	private int m_fFastestChapterMudRescuedRescueZulag4 = 0;
	private int m_fFastestChapterMudRescuedTheBoardroom = 0;
	private int m_fFastestChapterMudRescuedAlfEscape = 0;
	private bool m_bChapterRuptureFarmsStarted = false;
	private bool m_bChapterStockyardEscapeStarted = false;
	private bool m_bChapterMonsaicLinesStarted = false;
	private bool m_bChapterParamoniaStarted = false;
	private bool m_bChapterParamonianTempleStarted = false;
	private bool m_bChapterParamonianNestsStarted = false;
	private bool m_bChapterScrabaniaStarted = false;
	private bool m_bChapterScrabanianTempleStarted = false;
	private bool m_bChapterScrabanianNestsStarted = false;
	private bool m_bChapterFreeFireZoneStarted = false;
	private bool m_bChapterRescueZulag1Started = false;
	private bool m_bChapterRescueZulag2Started = false;
	private bool m_bChapterRescueZulag3Started = false;
	private bool m_bChapterRescueZulag4Started = false;
	private bool m_bChapterTheBoardroomStarted = false;
	private bool m_bChapterAlfEscapeStarted = false;
	private bool m_bChapterRuptureFarmsCompleted = false;
	private bool m_bChapterStockyardEscapeCompleted = false;
	private bool m_bChapterMonsaicLinesCompleted = false;
	private bool m_bChapterParamoniaCompleted = false;
	private bool m_bChapterParamonianTempleCompleted = false;
	private bool m_bChapterParamonianNestsCompleted = false;
	private Boolean m_bChapterScrabaniaCompleted = false;
	private bool m_bChapterScrabanianTempleCompleted = false;
	private bool m_bChapterScrabanianNestsCompleted = false;
	private bool m_bChapterFreeFireZoneCompleted = false;
	private bool m_bChapterRescueZulag1Completed = false;
	private bool m_bChapterRescueZulag2Completed = false;
	private bool m_bChapterRescueZulag3Completed = false;
	private bool m_bChapterRescueZulag4Completed = false;
	private bool m_bChapterTheBoardroomCompleted = false;
	private bool m_bChapterAlfEscapeCompleted = false;

	//QuickSave
	private bool m_bDoQuickLoadWarning = false;
	Timer m_cQuickLoadWarningTimer = TimerManager.GetTimer(false);
	public float m_fQuickLoadWarningTime = 600f;
	private int lastCollect = 0;
	private int lastTimeCollect = 0;
	private static int thisTime = 0;

	/// <summary>
	/// Set by the first Awake and read by getInstance.
	/// </summary>
	private static App m_instance = null;

	/// <summary>
	/// Returns null before any App has run Awake.
	/// </summary>
	public static App getInstance()
	{
		return m_instance;
	}

	/// <summary>
	/// These static properties call getInstance() and dereference it, so using them before Awake
	/// throws NullReferenceException.
	/// </summary>
	public static bool ShouldUpdateMotion { get { return getInstance().m_bMotionUpdate; } }
	public static Text2Texture text2texture { get { return getInstance().cText2Texture; } }
	/// <summary>
	/// Created once for the type, not once per App.
	/// </summary>
	public static ActiveBehavioursArea activeBehavioursArea = new ActiveBehavioursArea();
	public static DynamicCamera camera { get { return getInstance().m_AbeCam; } }
	public static Abe abe { get { return getInstance().m_Abe; } }
	public static Character Player { get { return getInstance().m_player; } }
	public static Transform GetPlayerTransform()
	{
		// Throws if Player is null.
		return App.Player.GetTransform();
	}
	/// <summary>
	/// A null player clears m_player and leaves the camera target as it is; passing cameraFocus
	/// false also leaves the camera alone.
	/// </summary>
	public void SetPlayer(Character player, bool cameraFocus = true)
	{
		m_player = player;

		if (player != null && cameraFocus)
			m_AbeCam.Target = m_player.transform;
	}
	public static DeviceVibration DeviceVibration { get { return getInstance().m_cDeviceVibration; } }
    public static LevelSettings levelsettings { get { return getInstance().m_LevelSettings; } }
    public static MusicSystem musicsystem { get { return getInstance().m_MusicSystem; } }

	/// <summary>
	/// Linear search that returns the first matching index, or -1 when no transition has both ends
	/// equal. The index also selects the matching entry in LoadingTextTransitionCount, which Start
	/// builds in the same order.
	/// </summary>
	public int FindLoadingTextTransition(LevelList.ScriptedEventLevels from, LevelList.ScriptedEventLevels to)
	{
		for (int i = 0; i < LoadingTextTransitions.Count; ++i)
		{
			var transition = LoadingTextTransitions[i];
			if (transition.from == from && transition.to == to)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// States run in the order they were queued, and the flag tells other code that the queue has
	/// changed.
	/// </summary>
	private void QueueState(State state)
	{
		stateQueue.Enqueue(state);
		stateQueueChange = true;
	}

	/// <summary>
	/// Returns false and leaves mState unchanged when the queue is empty; neither mLastState nor
	/// stateQueueChange is updated here.
	/// </summary>
	private bool NextState()
	{
		if (stateQueue.Count > 0)
		{
			mState = (State)stateQueue.Dequeue();
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool IsInGameplay()
	{
		return mState.mState == eState.Playing;
	}

   
	/// <summary>
	/// True only for the listed states; any other state, such as Playing or Reset, keeps the HUD.
	/// </summary>
	public bool IsHudDisabled()
	{
		return (mState.mState == eState.Paused ||
					mState.mState == eState.FrontEnd ||
					mState.mState == eState.FadeIn ||
					mState.mState == eState.Close ||
					mState.mState == eState.Movie ||
					mState.mState == eState.LoadingFadeOut ||
					mState.mState == eState.Loading ||
					mState.mState == eState.FinaliseLoading);
	}

	/// <summary>
	/// Scales the 48-unit default by screen height over 480; at 1080 lines it gives 48 * 1080 / 480
	/// = 108.
	/// </summary>
	float GetNotificationWidth()
	{
		return (float)m_notificationDefaultWidth * InputManager.mScreenResolution.y / 480.0f;
	}

	float GetNotificationHeight()
	{
		return (float)m_notificationDefaultHeight * InputManager.mScreenResolution.y / 480.0f;
	}

	public void ShowSaveActiveNotification()
	{
	}

	public void ShowActionBlockedNotification()
	{
	}

	/// <summary>
	/// Uses the default 20, 20 offsets and restarts the animation clock.
	/// </summary>
	public void ShowLoadingNotification()
	{
		m_loadingNotificationEnabled = true;
		m_loadingNotificationOffsetX = m_notificationDefaultOffsetX;
		m_loadingNotificationOffsetY = m_notificationDefaultOffsetY;
		m_loadingNotificationAnimStart = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Same as the parameterless form, but with offsets given by the caller.
	/// </summary>
	public void ShowLoadingNotification(int offsetX, int offsetY)
	{
		m_loadingNotificationEnabled = true;
		m_loadingNotificationOffsetX = offsetX;
		m_loadingNotificationOffsetY = offsetY;
		m_loadingNotificationAnimStart = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Clears only the loading flag; the save and action-blocked timers are left as they are.
	/// </summary>
	public void HideLoadingNotification()
	{
		m_loadingNotificationEnabled = false;
	}

	/// <summary>
	/// Zeroes both notification timers and clears the loading flag.
	/// </summary>
	public void HideAllNotifications()
	{
		m_saveActiveNotificationTime = 0;
		m_actionBlockedNotificationTime = 0;
		m_loadingNotificationEnabled = false;
	}

	/// <summary>
	/// Needs both the Movie state and cMovie reporting playback; cMovie comes from the component
	/// lookup in Awake.
	/// </summary>
	public bool IsMoviePlaying()
	{
		if (mState.mState == eState.Movie && cMovie.isPlaying())
		{
			return true;
		}

		return false;
	}

	public bool IsMoviePaused()
	{
		if (mState.mState == eState.Movie && cMovie.isPaused())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// True in Paused as well as in Reset.
	/// </summary>
	public bool IsResetting
	{
		get
		{
			if(mState.mState == eState.Reset || mState.mState == eState.Paused)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Returns a localisation key, not display text; a value other than Easy, Normal or Hard gives
	/// an empty string.
	/// </summary>
	public string GetLocalisedDifficulty(DifficultyLevel eDifficulty)
	{
		switch (eDifficulty)
		{
			case DifficultyLevel.Easy:
				{
					return "fend_easy";
				}
			case DifficultyLevel.Normal:
				{
					return "fend_normal";
				}
			case DifficultyLevel.Hard:
				{
					return "fend_hard";
				}
			default:
			{
				return string.Empty;
			}
		}
	}

	public void ActivateLevelSelectCheat()
	{
		m_bLevelSelectCheatActive = true;
	}

	public static SaveLoad SaveLoadSystem { get { return getInstance().m_saveload; } }

    /// <summary>
    /// The setter rebuilds m_strSaveFilePath with no range check, so 0 gives "SaveSlot0.NnT".
    /// </summary>
    public int CurrentSaveSlot
    {
	    get { return m_nCurrentSaveSlot; }
	    set
	    {
		    m_nCurrentSaveSlot = value;
		    m_strSaveFilePath = m_strConstSaveFileName +
				m_nCurrentSaveSlot.ToString() + m_strConstFileExtension;
	    }
    }

    /// <summary>
    /// Builds the file name for any slot without changing the current slot or m_strSaveFilePath.
    /// </summary>
    public string GetSaveSlotFilename(int index)
    {
	    return m_strConstSaveFileName +
			index.ToString() + m_strConstFileExtension;
    }

    public bool IsEndOfGame()
    {
        return m_endOfGame;
    }

	/// <summary>
	/// Compares the loaded scene name with "Front_End" exactly, including case.
	/// </summary>
	public bool isInFrontEnd()
	{
		return (Application.loadedLevelName == "Front_End");
	}

	//Test and Debug Management
	public bool m_bSerializeSettings;
	private bool m_OnLevelWasLoaded;
	private bool m_bChapterLoad;
	private Texture2D m_letterboxRectTexture;
	private bool m_bLoaded = false;

	/// <summary>
	/// The duplicate check must come first, so that an App in a newly loaded scene destroys itself
	/// before it could overwrite m_instance; the early return also skips base.Awake for it.
	/// </summary>
	public override void Awake()
	{
		if (m_instance != null && m_instance != this)
		{
			Destroy(gameObject);
			return;
		}

		MudokonList.ValidateMudIds();
		m_instance = this;
		// Keeps this object, and with it all the game-wide state, when Unity loads another scene.
		DontDestroyOnLoad(gameObject);

		// Components on this same GameObject; each is null if it is not attached.
		cMovie = GetComponent<Movie>();
		cLoadingScreen = GetComponent<LoadingScreen>();
		cLoadingText = GetComponent<LoadingText>();
		cLevelSelect = GetComponent<LevelSelect>();
		cText2Texture = GetComponentInChildren<Text2Texture>();
		m_cDeviceVibration = GetComponent<DeviceVibration>();

		// Falls back to English for any system language not listed below.
		Language language = Language.English;
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Spanish:
				language = Language.Spanish;
				break;
			case SystemLanguage.French:
				language = Language.French;
				break;
			case SystemLanguage.Italian:
				language = Language.Italian;
				break;
			case SystemLanguage.German:
				language = Language.German;
				break;
			case SystemLanguage.Russian:
				language = Language.Russian;
				break;
			case SystemLanguage.Polish:
				language = Language.Polish;
				break;
			case SystemLanguage.Turkish:
				language = Language.Turkish;
				break;
			case SystemLanguage.Portuguese:
				language = Language.BrazilianPortuguese;
				break;
			case SystemLanguage.Japanese:
				language = Language.Japanese;
				break;
			default:
				break;
		}

		// Any language other than English turns subtitles on in the global settings.
		if (language != Language.English)
		{
			GlobalSettings.getSettingsData().m_bSubtitles = true;
		}

		LanguageManager.LoadLanguageFile(language);

		// FindObjectOfType returns null when no matching object exists; with no Abe, SetPlayer
		// leaves the camera target unset.
		m_AbeCam = FindObjectOfType(typeof(DynamicCamera)) as DynamicCamera;
		m_Abe = FindObjectOfType(typeof(Abe)) as Abe;
		SetPlayer(m_Abe, true);

		// Reuses an attached SaveLoad or adds one, so m_saveload is not null after this.
		m_saveload = gameObject.GetComponent<SaveLoad>();
		if (m_saveload == null)
		{
			m_saveload = gameObject.AddComponent<SaveLoad>();
		}

		NewGameResetSave(true);
		UpdatePercentageAndRescueStatus();

		// Every global mudokon starts as Present.
		for (int i = 0; i < m_lstGlobalMudokonStates.Length; ++i)
		{
			m_lstGlobalMudokonStates[i] = MudokonState.Present;
		}

		m_cLevelList = GetComponent<MainMenuChapterSelectList>();
		// Forced false at runtime, whatever value the scene holds.
		m_bE3Build = false;

		// A 1x1 black texture; Apply uploads the pixel set by SetPixel so it can be drawn.
		m_letterboxRectTexture = new Texture2D(1, 1);
		m_letterboxRectTexture.SetPixel(0, 0, Color.black);
		m_letterboxRectTexture.Apply();

		// Runs after all fields above are set up.
		base.Awake();
	}

	public override void Start()
	{
		Screen.showCursor = false;
		GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin = false;
		// Gives the inherited m_savable a fixed ID of 100001.
		m_savable.ID = 100001;
		// With the default slot of 1 this gives "SaveSlot1.NnT".
		m_strSaveFilePath = m_strConstSaveFileName +
			m_nCurrentSaveSlot.ToString() + m_strConstFileExtension;

		base.Start();

		// The two movie calls come before the FrontEnd state is queued.
		PlayMovie(Movie.eMovies.Legal, true, false);
		PlayMovie(Movie.eMovies.Logo, true, false);
		QueueState(new State(eState.FrontEnd, false));

		// The capacity constructor leaves the list empty, so the loop adds one zero counter per
		// transition, in the same order as LoadingTextTransitions.
		LoadingTextTransitionCount = new List<int>(LoadingTextTransitions.Count);
		for (int i = 0; i < LoadingTextTransitions.Count; ++i)
		{
			LoadingTextTransitionCount.Add(0);
		}

		// Copies every ComingSoonStrings name except NumItems into a three-entry array. More than three
		// other names would index past the end and throw.
		int index = 0;
		foreach (string name in Enum.GetNames(typeof(ComingSoonStrings)))
		{
			if ((ComingSoonStrings)Enum.Parse(typeof(ComingSoonStrings), name) != ComingSoonStrings.NumItems)
			{
				m_acComingSoonStrings[index] = name;
				index++;
			}
		}

		// Asks Unity for 30 frames per second.
		Application.targetFrameRate = 30;

		// Debug builds get an FPSCounter on the main camera; this throws if Camera.main is null.
		if (JAW.isDebugBuild)
		{
			Camera.main.gameObject.AddComponent(typeof(FPSCounter));
		}
	}

	/// <summary>
	/// Sets enabled on the camera's T component if it has one and does nothing otherwise.
	/// </summary>
	private void UpdateEffect<T>(Camera cam, bool enable) where T : Behaviour
	{
		T effect = cam.GetComponent<T>();
		if (effect != null)
		{
			effect.enabled = enable;
		}
	}

	/// <summary>
	/// Add allows duplicates, and Remove takes away only the first match, so an object registered
	/// twice needs two unregister calls.
	/// </summary>
	public void RegisterOptionalLight(GameObject light)
	{
		m_optionalLights.Add(light);
	}

	public void UnregisterOptionalLight(GameObject light)
	{
		m_optionalLights.Remove(light);
	}

	public void RegisterGamepadObject(GameObject gamepadObject)
	{
		m_gamepadObjects.Add(gamepadObject);
	}

	public void UnregisterGamepadObject(GameObject gamepadObject)
	{
		m_gamepadObjects.Remove(gamepadObject);
	}

	/// <summary>
	/// Calls SetActive on each registered object; the list is not pruned here, so objects should be
	/// unregistered before they are destroyed.
	/// </summary>
	public void EnableAllGamepadObjects()
	{
		foreach (GameObject gamepadObject in m_gamepadObjects)
		{
			gamepadObject.SetActive(true);
		}
	}

	public void DisableAllGamepadObjects()
	{
		foreach (GameObject gamepadObject in m_gamepadObjects)
		{
			gamepadObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same registration rules as the gamepad list: duplicates are kept and each Remove takes away
	/// one entry.
	/// </summary>
	public void RegisterTouchscreenObject(GameObject touchscreenObject)
	{
		m_touchscreenObjects.Add(touchscreenObject);
	}

	public void UnregisterTouchscreenObject(GameObject touchscreenObject)
	{
		m_touchscreenObjects.Remove(touchscreenObject);
	}

	/// <summary>
	/// Calls SetActive on each registered touchscreen object in turn.
	/// </summary>
	public void EnableAllTouchscreenObjects()
	{
		foreach (GameObject touchscreenObject in m_touchscreenObjects)
		{
			touchscreenObject.SetActive(true);
		}
	}

	public void DisableAllTouchscreenObjects()
	{
		foreach (GameObject touchscreenObject in m_touchscreenObjects)
		{
			touchscreenObject.SetActive(false);
		}
	}

}
