/*
 * Saves and restores game state: a settings file, one binary save file per slot, and in-memory
 * snapshots made of per-object ScriptedObjectState records gathered from Savable.Savables. All
 * binary reading and writing goes through the static IOStream, opened in Read or Write mode, so
 * each state's IO() call both writes and reads the same field order. Every stream follows the same
 * steps in order: Open, IOFileHeader, IO calls, an optional IOChecksum, a buffer fetch, then
 * Close. Checkpoint and quick saves capture states at end of frame, clone them into m_checkPoint
 * or m_quickSave, and SaveFile then runs SaveFileSlotSaved, SerializeGameData and
 * OnSerializedGameData in one synchronous chain while slot summaries are loaded. Loading parses a
 * slot file through OnGameDataLoaded, which sets m_bSaveLoadError for its callback to check.
 * RestoreStates later reconciles scene objects with a snapshot and pushes cloned states into them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;


/// <summary>
/// Awake must run before any save or load, because it sets m_filePath, from which every file path
/// here is built, and it fills m_cSaveSlots.
/// </summary>
public class SaveLoad : MonoBehaviour
{
    #region helper serializable classes

    /// <summary>
    /// Staging object for one slot file. SerializeGameData writes its fields and OnGameDataLoaded
    /// reads them in the order enum, checkpoint, quickSave, quickSaveCheckpoint. Those methods fix
    /// that order; the declaration order here does not.
    /// </summary>
    [Serializable]
    public class saveGame
    {
        public SaveLoad.SaveStructureType				m_eSavedMostRecentSaveStructure;
        public SaveLoad.QuickSaveData					quickSaveData = new SaveLoad.QuickSaveData();
        public SaveLoad.gameSnapshot					checkpoint = new SaveLoad.gameSnapshot();
    }

    /// <summary>
    /// Ordered list of object states. IOGameSnapshot writes them in list order and appends them
    /// back in the same order on read, and the restore code matches entries to scene objects by ID.
    /// </summary>
    [Serializable]
    public class gameSnapshot
    {
        public List<ScriptedObjectState>				m_lstStates = new List<ScriptedObjectState>();
    }

    /// <summary>
    /// Pairs a quick save with a copy of the checkpoint that was current when the quick save was
    /// taken, so restartQuickSave can put that checkpoint back.
    /// </summary>
    [Serializable]
    public class QuickSaveData
    {
        public SaveLoad.gameSnapshot					quickSave = new SaveLoad.gameSnapshot();
        public SaveLoad.gameSnapshot					quickSaveCheckpoint = new SaveLoad.gameSnapshot();
    }

    #endregion

	/// <summary>
	/// Tags the operation in progress. Save and restore methods set m_saveGameType to one of these
	/// and set it back to eInvalid when done. RestoreAllObjects reads it to skip Slog spawning on
	/// eEnterLevel.
	/// </summary>
	public enum eSaveGameType
	{
		eInvalid = 0,
        eCheckPoint,
        eRestartLevel,
        eEnterLevel,
        eEnterLevelReset,
        eExitLevel,
        eQuick,
        eSaveSlot,
        eEndGame,
	};
	
	/// <summary>
	/// Selects which snapshot counts as the latest save. GetMostRecentSaveStructure returns
	/// m_quickSave for Quick, m_checkPoint for Checkpoint and null for Invalid.
	/// </summary>
	public enum SaveStructureType
	{
        Invalid = 0,
        Quick,
		Checkpoint
	};

    /// <summary>
    /// Tags written before each state record by IOGameSnapshot and mapped back to a concrete state
    /// type by GetIOClass. These numbers are stored in save files, so an existing value must not
    /// change. A new state type needs both an entry here and a case in GetIOClass.
    /// </summary>
    public enum ClassID : uint
    {
        ScriptedObjectState                     = 664026274u,
        AppObjectState                          = 4277783092u,
        DynamicCameraObjectState                = 1944286886u,
        StateMachineObjectState                 = 2255762831u,
        StateDrivenObjectState                  = 783664491u,
        CharacterObjectState                    = 593933863u,
        ControllableCharacterObjectState        = 3819084268u,
        AbeObjectState                          = 4233293800u,
        ShrykullObjectState                     = 1559812486u,
        AbeElumObjectState                      = 4153682763u,
        ElumObjectState                         = 1603781527u,
        MudokonSlaveObjectState                 = 2754886890u,
        MudokonNativeObjectState                = 2857642293u,
        ChantBirdObjectState                    = 1755993657u,
        SligObjectState                         = 3379165341u,
        ScrabObjectState                        = 4241478554u,
        SlogObjectState                         = 1580655490u,
        ParamiteObjectState                     = 3095115414u,
        BeeObjectState                          = 1604681334u,
        GlukkonObjectState                      = 3347867322u,
        DoorObjectState                         = 3114464051u,
        PortalObjectState                       = 2606666604u,
        ShrykullBirdObjectState                 = 602179899u,
        LeverObjectState                        = 2763405711u,
        StatusBoardObjectState                  = 1337275566u,
        LiftObjectState                         = 1291105499u,
        TrapDoorObjectState                     = 3022314617u,
        AlarmObjectState                        = 3895232106u,
        TutorialPopupObjectState                = 3895232107u,
        ElectricGateObjectState                 = 3213833634u,
        GrinderObjectState                      = 2782743981u,
        CargoElevatorObjectState                = 998778616u,
        ZulagLockObjectState                    = 3829808604u,
        DispenserObjectState                    = 1713545967u,
        ChimeBellObjectState                    = 4155404167u,
        ChimeBellSpiritObjectState              = 3269063612u,
        WellObjectState                         = 3526875534u,
        FlintLockObjectState                    = 3961832429u,
        HiveObjectState                         = 2106775978u,
        HoneyObjectState                        = 2773916452u,
        PressurePadObjectState                  = 3834996012u,
        ImpenderObjectState                     = 2603440102u,
        ImpenderSlopeObjectState                = 3728719064u,
        SlogKennelObjectState                   = 3686763259u,
        SligLockObjectState                     = 662650860u,
        GasTimerObjectState                     = 3116157387u,
        GeneratorObjectState                    = 1976343964u,
        DirectoryObjectState                    = 801039434u,
        RingPullObjectState                     = 3629043497u,
        ScannerLaserObjectState                 = 3896461453u,
        MagicDoorObjectState                    = 3699218279u,
        ExplosiveObjectState                    = 1381791476u,
        FlyingMineObjectState                   = 3263655007u,
        ToggleMineObjectState                   = 3875447368u,
        TimedMineObjectState                    = 2998679212u,
        ChantSuppressorObjectState              = 914657219u,
        ChantelleObjectState                    = 3033816207u,
        BoomBatObjectState                      = 4115326812u,
        PickUpObjectState                       = 2722855311u,
        GrenadeObjectState                      = 1973145080u,
        CoinObjectState                         = 3056130489u,
        RockObjectState                         = 693609326u,
        TrialEffectBaseObjectState              = 2262295887u,
        FlintLockTrialEffectObjectState         = 1320476451u,
        CheckpointBaseObjectState               = 1602387199u,
        RFCheckpointObjectState                 = 3945769339u,
        JumpPadObjectState                      = 4062473687u,
        FogPlaneObjectState                     = 2095830634u,
        AnimationEventObjectState               = 918421285u,
        SpawnerObjectState                      = 1556379796u,
		LightTriggerObjectState					= 2990373549u,
		SplitLevelObjectState					= 582398827u,
    };

    #region members

    /// <summary>
    /// Write capacity for the settings stream, 14 × 1024 = 14336 bytes. ReadSaveSlotData also uses
    /// it for the combined slot-summary buffer it builds in memory.
    /// </summary>
    private const int m_nSettingsIOStreamSize					= 14 * 1024;
    private const int m_nSaveSlotDataIOStreamSize				= 100 * 1024;
    /// <summary>
    /// 2 × 1024 × 1024 = 2097152 bytes, the write capacity for a full slot file, used by
    /// SerializeGameData and by the migration rewrite.
    /// </summary>
    private const int m_nSaveSlotIOStreamSize					= 2 * 1024 * 1024;
    /// <summary>
    /// 512 × 1024 = 524288 bytes, the write capacity of the cross-save stream.
    /// </summary>
    private const int m_nCrossSaveIOStreamSize					= 512 * 1024;

    /// <summary>
    /// Holds what the last slot-file write used or what the last slot-file read produced.
    /// OnGameDataLoaded replaces it with a new instance before reading.
    /// </summary>
    SaveLoad.saveGame m_saveGame			= new SaveLoad.saveGame();
    /// <summary>
    /// Kind of the current operation, exposed through SaveGameType. It is set at the start of a
    /// save or restore and reset to eInvalid at the end. For the frame-delayed saves it stays set
    /// until the coroutine resumes.
    /// </summary>
    private eSaveGameType m_saveGameType	= eSaveGameType.eInvalid;
    /// <summary>
    /// Kind of the last restore or scene save. Unlike m_saveGameType, it is not reset afterwards.
    /// </summary>
    public eSaveGameType m_eSavedRestoreType = eSaveGameType.eInvalid;
    /// <summary>
    /// Decides which snapshot ContinueGame, RestoreApp and IsCurrentSaveGameDLC read.
    /// copyToCheckpoint and copyToQuickSave set it, and a loaded slot file replaces it.
    /// </summary>
    private SaveStructureType m_eMostRecentSaveStructure = SaveStructureType.Invalid;
    /// <summary>
    /// Summary data for every slot, rebuilt by OnSaveSlotDataLoaded. While it is null,
    /// WriteSaveSlotData drops its callback, so SaveFile writes no slot file.
    /// </summary>
    public SaveSlotData m_cSaveSlots;
    /// <summary>
    /// Result of the last settings, slot or game-data read; the read callbacks check it.
    /// </summary>
    private bool m_bSaveLoadError			= false;
    /// <summary>
    /// Start slot for OnEraseAllNext. Its initial value of 0 covers the legacy slot file and then
    /// every slot file.
    /// </summary>
    private int m_eraseAllNext				= 0;
    private QuickSaveData m_cQuickSaveData	= new QuickSaveData();
    /// <summary>
    /// Scratch snapshot filled by SaveQuickSaveDelay and SaveEndGame before copyToQuickSave clones
    /// it.
    /// </summary>
    gameSnapshot m_snapShot					= new gameSnapshot();
    gameSnapshot m_quickSave				= new gameSnapshot();
    /// <summary>
    /// Copy of m_checkPoint taken at quick-save time; restartQuickSave copies it back.
    /// </summary>
    gameSnapshot m_quickSaveCheckpoint		= new gameSnapshot();
    gameSnapshot m_checkPoint				= new gameSnapshot();
    /// <summary>
    /// One-state snapshot holding only an App state, used to move progress between slots. It is
    /// null when nothing is available.
    /// </summary>
    gameSnapshot m_crossSave				= new gameSnapshot();
    /// <summary>
    /// Checkpoint captured by SaveCheckpointDelay but not yet committed. CommitCheckpoint clears it
    /// whether or not it commits it.
    /// </summary>
    gameSnapshot m_cTempCheckPoint			= new gameSnapshot();

    List<Type> extraTypes					= new List<Type>();

    /// <summary>
    /// Awake replaces this with Application.persistentDataPath plus a slash before any file is
    /// touched.
    /// </summary>
    string m_filePath						= "SaveGame/";
    /// <summary>
    /// Legacy combined slot-summary file. While it exists, MigrateSaveV3ToV4 runs and then deletes
    /// it.
    /// </summary>
    string m_strSaveSlotFileName			= "SaveSlotData.NnT";
    string m_strSettingstFileName           = "Settings.NnT";

    /// <summary>
    /// Static, so every SaveLoad instance shares it. LoadFile sets it and OnDeSerializedGameData
    /// consumes it once.
    /// </summary>
    static bool	m_bRestoreAppAfterLoad		= false;

    /// <summary>
    /// Header ID checked by IOFileHeader for the settings file. OnSettingsDataLoaded branches on
    /// the version read after it.
    /// </summary>
    uint nUniqueSettingsFileID              = 4248751866u;
    int  nSettingsFileVersion               = 5;                // Version 4 removed save data from settings file.
    /// <summary>
    /// Header ID and version for the combined slot-summary layout, used both by the legacy file and
    /// by the buffer ReadSaveSlotData builds in memory.
    /// </summary>
    uint nUniqueSaveSlotID					= 3132574242u;
    int nSaveSlotFileVersion				= 3;
    /// <summary>
    /// Header ID for each slot file. The version read after it decides whether a slot summary
    /// follows the header.
    /// </summary>
    uint nUniqueFileID						= 1584969175u;
    int nFileVersion						= 4;                // Version 4 removed save slot data from save file. Save slot is saved independently from save file.
    /// <summary>
    /// Marker written before each state record in IOGameSnapshot. Reading stops and returns false
    /// when a record does not start with it.
    /// </summary>
    uint nHeaderID							= 1719812939u;
    /// <summary>
    /// Header ID and version for cross-save streams.
    /// </summary>
    uint nCrossSaveUniqueFileID				= 1440569287u;
    int nCrossSaveFileVersion				= 2;

    #endregion

    #region Events
    public delegate void OnSerializedGameDataDelegate();
    /// <summary>
    /// Callback for the next slot-file write. SerializeGameData stores it and invokes it once the
    /// file is written and closed.
    /// </summary>
    private event OnSerializedGameDataDelegate m_serializedCallback;
    /// <summary>
    /// Callback that WriteSaveSlotData runs straight away through OnSaveSlotsSaved.
    /// </summary>
    private event OnSerializedGameDataDelegate m_serializedSlotsCallback;
    /// <summary>
    /// Callback stored by WriteSettingsData; OnSettingsSaved invokes it.
    /// </summary>
    private event OnSerializedGameDataDelegate m_serializedSettingsCallback;

    public delegate void OnDeSerializedGameDataDelegate();
    /// <summary>
    /// Callback stored by DeSerializeGameData. OnGameDataLoaded always invokes it at its end, on
    /// success or error.
    /// </summary>
    private event OnDeSerializedGameDataDelegate m_deSerializedCallback;
    #endregion

    #region Accessors

    public eSaveGameType SaveGameType
    {
        get { return m_saveGameType; }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// The order matters. Settings load first. MigrateSaveV3ToV4 then rewrites old slot files so
    /// that each has its slot summary right after its header. Only after that does InitSaveSlots
    /// read those summaries from the headers; reading first would take an old file's game data as
    /// summary data.
    /// </summary>
    void Awake()
    {
        m_filePath = Application.persistentDataPath + "/";

        // Reset here because the flag is static and could still hold a value from an earlier
        // instance.
        m_bRestoreAppAfterLoad = false;

        // Load in Settings and Save Slot Selection...
        DeserializeSettingsData();

        // Need to migrate save slot 3 data after everything is loaded
        MigrateSaveV3ToV4();

        // Init save slot selector...
        InitSaveSlots();

		// Set the initial native resolution
		GlobalSettings.SetNativeResolution(Screen.width, Screen.height);
		// Screen.width and Screen.height at Awake are taken as the native resolution. The global
		// setting and the graphics menu both receive the same pair.
		Vector2 nativeResolution = new Vector2(Screen.width, Screen.height);

		GraphicsSubSettingMenu.PropagateResolution(nativeResolution);
    }

	/// <summary>
	/// Set once the cloud merge has run, so Update does the merge at most once per component.
	/// </summary>
	private bool mHasMergedCloud = false;
    void Update() {
		// Runs on the first frame the social service reports a signed-in user; until then the
		// check repeats every frame.
		if(!mHasMergedCloud && MELNOVELSocial.getInstance().IsSignedIn()) {
			// Merges slots 1 to 3 one after another, then rebuilds the slot summaries from the
			// merged files.
			for(int i=1; i<=3; i++) {
				MergeWithCloud(i);
			}
			// load sync'd save slots now that we've merged everything
			LoadSaveSlotData();

			mHasMergedCloud = true;
		}
    }

	/// <summary>
	/// Calls a static method, looked up by name, on the Android activity class with two Java
	/// strings: the save folder and the file name of the given slot. The JNI signature requires the
	/// Java side to take two strings and return void.
	/// </summary>
	private void CallAndroidCloudMethod(string method, int slot)
	{
		IntPtr unityPlayerNativeActivityClass = AndroidJNI.FindClass ("com/qualezo/NNT/UnityPlayerNativeActivity");
		IntPtr mergeWithCloudMethod = AndroidJNI.GetStaticMethodID(unityPlayerNativeActivityClass, method, "(Ljava/lang/String;Ljava/lang/String;)V");
		
		IntPtr jniFilePath 				= AndroidJNI.NewStringUTF (m_filePath);
		IntPtr jniFile 					= AndroidJNI.NewStringUTF(App.getInstance().GetSaveSlotFilename(slot));
		
		jvalue[] jArgs              	= new jvalue[2];
		jArgs[0].l						= jniFilePath;
		jArgs[1].l						= jniFile;
		
		AndroidJNI.CallStaticVoidMethod(unityPlayerNativeActivityClass, mergeWithCloudMethod, jArgs);
		
		// Every local reference made above is deleted after the call, handing it back to the JNI.
		AndroidJNI.DeleteLocalRef(jniFile);
		AndroidJNI.DeleteLocalRef(jniFilePath);
		AndroidJNI.DeleteLocalRef(unityPlayerNativeActivityClass);
	}

	/// <summary>
	/// Asks the Java side to merge this slot's file with its cloud copy; Update calls it after
	/// sign-in.
	/// </summary>
	private void MergeWithCloud(int slot)
	{
		CallAndroidCloudMethod("mergeWithCloud", slot);
	}
	
	/// <summary>
	/// Asks the Java side to write this slot's file to the cloud. SerializeGameData and
	/// EraseCurrSaveFile call it after changing a slot file.
	/// </summary>
	private void WriteToCloud(int slot)
	{
		CallAndroidCloudMethod("writeToCloud", slot);
	}

	/// <summary>
	/// Same JNI pattern as CallAndroidCloudMethod, with a third string, the settings file name,
	/// passed to the static email method.
	/// </summary>
	public void EmailSaveSlot(int slot) {
		IntPtr unityPlayerNativeActivityClass = AndroidJNI.FindClass ("com/qualezo/NNT/UnityPlayerNativeActivity");
		IntPtr emailMethod = AndroidJNI.GetStaticMethodID(unityPlayerNativeActivityClass, "email", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
		
		IntPtr jniFilePath 				= AndroidJNI.NewStringUTF (m_filePath);
		IntPtr jniFile 					= AndroidJNI.NewStringUTF(App.getInstance().GetSaveSlotFilename(slot));
		IntPtr jniSettingsFile			= AndroidJNI.NewStringUTF(m_strSettingstFileName);
		
		jvalue[] jArgs              	= new jvalue[3];
		jArgs[0].l						= jniFilePath;
		jArgs[1].l						= jniFile;
		jArgs[2].l						= jniSettingsFile;

		AndroidJNI.CallStaticVoidMethod(unityPlayerNativeActivityClass, emailMethod, jArgs);

		AndroidJNI.DeleteLocalRef(jniSettingsFile);
		AndroidJNI.DeleteLocalRef(jniFile);
		AndroidJNI.DeleteLocalRef(jniFilePath);
		AndroidJNI.DeleteLocalRef(unityPlayerNativeActivityClass);
	}
    #endregion

    #region Public Methods


    /// <summary>
    /// Adds a type to extraTypes unless it is already there, so the list holds each type once.
    /// </summary>
    public void addTypeToSave(Type type)
    {
        if (!extraTypes.Contains(type))
            extraTypes.Add(type);
    }

    /// <summary>
    /// True when the quick save holds at least one state.
    /// </summary>
    public bool CanLoadQuickSave()
    {
        return (m_quickSave.m_lstStates.Count != 0);
    }

    /// <summary>
    /// Needs at least two states: a count of 0 or 1 returns false, and a count of 2 returns true.
    /// </summary>
    public bool CanLoadCheckpoint()
    {
        if (m_checkPoint.m_lstStates.Count == 1)
            return false;
        else
            return (m_checkPoint.m_lstStates.Count != 0);
    }

    /// <summary>
    /// Names are relative to m_filePath, so the answer is only right after Awake has set that path.
    /// </summary>
    public bool DoesFileExist (string strFile)
    {
        string filename = m_filePath + strFile;

        return (File.Exists(filename));
    }

    #region IO Routines
    /// <summary>
    /// Writes the GlobalSettings, LeaderBoardDataHandler, InputManager and ReviewPrompt blocks in
    /// that order. OnSettingsDataLoaded reads them back in the same order, so a new block must be
    /// added in both places and gated on version when read. The callback is only stored here.
    /// </summary>
    void WriteSettingsData(OnSerializedGameDataDelegate callback = null)
    {
        IOStream.Open(IOStream.IOMethod.Write, m_nSettingsIOStreamSize);
        m_serializedSettingsCallback = callback;

        if (IOStream.IOFileHeader(nUniqueSettingsFileID, nSettingsFileVersion))
        {
            GlobalSettings.IO();

            LeaderBoardDataHandler.IO();
			InputManager.IO();
            ReviewPrompt.IO();

            int length;
            // Uses the written length rather than the whole 14336-byte buffer, so the file holds
            // only the serialized bytes.
            byte[] buffer = IOStream.GetIOStreamBuffer(out length);
            // FileMode.Create replaces any existing settings file.
            FileStream file = new FileStream(m_filePath + m_strSettingstFileName, FileMode.Create);
            file.Write(buffer, 0, length);
            file.Close();
        }

        // Closed on both paths, including when the header write fails and no file is written.
        IOStream.Close();
    }

    void OnSettingsSaved()
    {
        if (m_serializedSettingsCallback != null)
            m_serializedSettingsCallback();
    }

    /// <summary>
    /// Reads the whole settings file into memory and parses it. DeserializeSettingsData calls this
    /// only when the file exists.
    /// </summary>
    void ReadSettingsData()
    {
        FileStream file = new FileStream(m_filePath + m_strSettingstFileName, FileMode.Open);
        byte[] buffer = new byte[file.Length];
        file.Read(buffer, 0, buffer.Length);
        file.Close();

        OnSettingsDataLoaded(ref buffer);
    }

    /// <summary>
    /// Public so that settings bytes from another source can be parsed the same way.
    /// </summary>
    public void OnSettingsDataLoaded(ref byte[] bytes)
    {
        IOStream.Open(IOStream.IOMethod.Read, 0, bytes);

        m_bSaveLoadError = false;
        if (IOStream.IOFileHeader(nUniqueSettingsFileID, nSettingsFileVersion))
        {
            GlobalSettings.IO();

            LeaderBoardDataHandler.IO();

			// Older files carry fewer blocks. Below version 4 there is no input data, so the
			// default touch layout is applied. Version 4 adds input data, and version 5 also has
			// ReviewPrompt data. For example, a version 4 file yields the global, leaderboard and
			// input blocks and stops there.
			if( IOStream.GetCurrentVersion() >= 4) {
				InputManager.IO();
				InputManager.InitButtons();

				if(IOStream.GetCurrentVersion() >= 5) {
					ReviewPrompt.IO();
				}
			}
			else {
				InputManager.SetDefaultTouchLayout();
			}
        }
        else
            m_bSaveLoadError = true;

        // The stream is closed before the fallback below, because InitSaveSlots may open its own
        // streams.
        IOStream.Close();

        // When receiving corrupted data, should just create and serialize a new save and clear the active save...
        if (m_bSaveLoadError)
        {
            // cSaveSlot is non existent, create a new one...
            InitSaveSlots();
            return;
        }
    }


	/// <summary>
	/// Writes nothing to disk. When slot summaries are held, it stores the callback and runs it at
	/// once through OnSaveSlotsSaved; when none are held, the callback is dropped.
	/// </summary>
	void WriteSaveSlotData(OnSerializedGameDataDelegate callback = null)
	{
        if (m_cSaveSlots != null)
        {
            m_serializedSlotsCallback = callback;

            OnSaveSlotsSaved();
        }
	}

	void OnSaveSlotsSaved()
	{
		if( m_serializedSlotsCallback != null )
			m_serializedSlotsCallback();
	}

	/// <summary>
	/// Rebuilds the slot summaries from the slot files themselves. Each file starts with its header
	/// followed by its own summary, so only the first 256 bytes are read. The summaries are then
	/// re-encoded into one buffer in the combined layout and parsed by OnSaveSlotDataLoaded, so
	/// both sources share one parse path.
	/// </summary>
	void ReadSaveSlotData()
	{
		// Index i-1 holds slot i. A slot with no file or a bad header stays null.
		SaveSlotData.IndividualSaveSlotData[] indivSlots = new SaveSlotData.IndividualSaveSlotData[App.NUM_SAVE_SLOTS];

		for (int i = 1; i <= App.NUM_SAVE_SLOTS; ++i)
		{
			string strSaveSlot = App.getInstance().GetSaveSlotFilename(i);

			if (!DoesFileExist(strSaveSlot))
				continue;

			FileStream file = new FileStream(m_filePath + strSaveSlot, FileMode.Open);
			byte[] buffer = new byte[256];		// One save slot data is max 40 bytes. 256 is more than sufficient though.
			// A file shorter than 256 bytes fills only part of the buffer, and the rest stays
			// zero.
			file.Read(buffer, 0, buffer.Length);
			file.Close();

			IOStream.Open(IOStream.IOMethod.Read, 0, buffer);
			if (IOStream.IOFileHeader(nUniqueFileID, nFileVersion))
			{
				indivSlots[i-1] = new SaveSlotData.IndividualSaveSlotData ();
				indivSlots[i-1].IO();
			}
			IOStream.Close();
		}

		
		// For each slot, a null flag comes first, and the summary follows only when the flag is
		// false. A null entry from the loop above is written as a flag alone.
		IOStream.Open(IOStream.IOMethod.Write, m_nSettingsIOStreamSize);
		if (IOStream.IOFileHeader(nUniqueSaveSlotID, nSaveSlotFileVersion))
		{
			for (int i = 1; i <= App.NUM_SAVE_SLOTS; ++i)
			{
				SaveSlotData.IndividualSaveSlotData indivSlot = indivSlots[i-1];

				bool bIsNull = (indivSlot == null);
				IOStream.IO(ref bIsNull);

				if (!bIsNull)
				{
					indivSlot.IO();
				}
			}
		}

		byte[] slotBuffer = IOStream.GetIOStreamBuffer();
		IOStream.Close();

		OnSaveSlotDataLoaded(ref slotBuffer);
	}

	/// <summary>
	/// Replaces m_cSaveSlots with a new SaveSlotData parsed from the combined layout and refreshes
	/// the menu's slot UI if a menu exists. A bad header erases everything.
	/// </summary>
	public void OnSaveSlotDataLoaded(ref byte[] bytes)
	{
		// Up until version 4 of save file, save slot data was shared data between save and settings..
		m_cSaveSlots = new SaveSlotData();

		IOStream.Open(IOStream.IOMethod.Read, 0, bytes);

		m_bSaveLoadError = false;
		if (IOStream.IOFileHeader(nUniqueSaveSlotID, nSaveSlotFileVersion))
		{
			m_cSaveSlots.IO();
		}
		else
			m_bSaveLoadError = true;

		IOStream.Close();

		// Update the save slot UI if in menu...
		if( App.getInstance().m_cMainMenuController != null )
			App.getInstance().m_cMainMenuController.InitSaveSlotUI();

		// When receiving corrupted data, should just create and serialize a new save and clear the active save...
		if( m_bSaveLoadError )
		{
			// Starting at 0 deletes the legacy slot file and then every slot file.
			EraseAllSlots(0);

            if (App.getInstance().m_cMainMenuController != null)
				App.getInstance().m_cMainMenuController.LoadCorruptError();
		}
	}

    /// <summary>
    /// Writes one slot file in this order: header, the current slot's summary (version 4 and
    /// later), most recent structure, checkpoint, quick save, quick-save checkpoint, checksum.
    /// OnGameDataLoaded reads the same order, and ReadSaveSlotData relies on the summary sitting
    /// right after the header.
    /// </summary>
    void SerializeGameData(string strFileName, OnSerializedGameDataDelegate callback = null)
    {
        IOStream.Open(IOStream.IOMethod.Write, m_nSaveSlotIOStreamSize);
        m_serializedCallback = callback;

        if (IOStream.IOFileHeader(nUniqueFileID, nFileVersion))
        {
			App.getInstance().OnSaveDataWriteStarted();

			if (IOStream.GetCurrentVersion() >= 4)
			{
				// The summary is refreshed before it is written, so the header area matches the
				// state being saved.
				int nCurrentSaveSlot = App.getInstance().CurrentSaveSlot;
				// Need to update the slot data first before serializing..
				m_cSaveSlots.UpdateSlotData(nCurrentSaveSlot);

				// Serialize away all slot data.
				SaveSlotData.IndividualSaveSlotData slotData = m_cSaveSlots.GetSaveSlotData(nCurrentSaveSlot);
				slotData.IO();
			}
			
			IOStream.IOEnum(ref m_saveGame.m_eSavedMostRecentSaveStructure);
			IOGameSnapshot(ref m_saveGame.checkpoint);
			IOGameSnapshot(ref m_saveGame.quickSaveData.quickSave);
			IOGameSnapshot(ref m_saveGame.quickSaveData.quickSaveCheckpoint);

            // Appended last. The migration treats the final 4 bytes of a file as this value.
            IOStream.IOChecksum();

            int length;
            byte[] buffer = IOStream.GetIOStreamBuffer(out length);
            // Written over the existing file with FileMode.Create. The cloud write and the
            // callback follow only after the file is closed.
            FileStream file = new FileStream(m_filePath + strFileName, FileMode.Create);
            file.Write(buffer, 0, length);
            file.Close();

			WriteToCloud(App.getInstance().CurrentSaveSlot);

			// We think this will only be used for quick saves to allow time to save the screenshot...
			// Checkpoint does the same thing but doesn't set the quick save header info
            if (m_serializedCallback != null)
                m_serializedCallback();
        }

        IOStream.Close();
    }

    /// <summary>
    /// Runs the stored write callback again. Public so other code can signal that a write has
    /// finished.
    /// </summary>
    public void OnGameDataSaved()
    {
        if (m_serializedCallback != null)
            m_serializedCallback();
    }

    /// <summary>
    /// Reads the whole slot file and parses it. The callback is stored first because
    /// OnGameDataLoaded invokes it at the end.
    /// </summary>
    void DeSerializeGameData(string strFileName, OnDeSerializedGameDataDelegate callback = null)
    {
        m_deSerializedCallback = callback;

        FileStream file = new FileStream(m_filePath + strFileName, FileMode.Open);
        byte[] buffer = new byte[file.Length];
        file.Read(buffer, 0, buffer.Length);
        file.Close();

        OnGameDataLoaded(ref buffer);
    }

	/// <summary>
	/// Starts with the error flag set and a fresh m_saveGame. The flag is cleared only when the
	/// header is accepted and the checksum matches, so any earlier failure leaves it set for the
	/// callback.
	/// </summary>
	public void OnGameDataLoaded(ref byte[] bytes)
	{
		m_bSaveLoadError = true;
		m_saveGame = new saveGame ();

		IOStream.Open(IOStream.IOMethod.Read, 0, bytes);

		if (IOStream.IOFileHeader(nUniqueFileID, nFileVersion))
		{
			// From version 4 on, the summary after the header is read straight into the current
			// slot's entry in m_cSaveSlots.
			if (IOStream.GetCurrentVersion() >= 4)
			{
				// Need to update current save slot with loaded one...
				SaveSlotData.IndividualSaveSlotData slotData = m_cSaveSlots.GetSaveSlotData(App.getInstance().CurrentSaveSlot);
				slotData.IO();
			}

			IOStream.IOEnum(ref m_saveGame.m_eSavedMostRecentSaveStructure);
			IOGameSnapshot(ref m_saveGame.checkpoint);
			IOGameSnapshot(ref m_saveGame.quickSaveData.quickSave);
			IOGameSnapshot(ref m_saveGame.quickSaveData.quickSaveCheckpoint);

			if (IOStream.IOChecksum())
			{
				m_bSaveLoadError = false;
			}
			else
				m_bSaveLoadError = true;
		}
		else
			m_bSaveLoadError = true;

		IOStream.Close();

		// Invoked on success and failure alike; the callbacks read m_bSaveLoadError to tell them
		// apart.
		if (m_deSerializedCallback != null)
			m_deSerializedCallback();
	}

    /// <summary>
    /// Reads one class ID, creates the matching state type and lets that object read its own
    /// fields. The stream must be positioned on a class ID written by IOClassWrite.
    /// </summary>
    ScriptedObjectState GetIOClass()
    {
        uint classID = IOStream.IOClassRead();

        ScriptedObjectState Class = null;

        switch ((SaveLoad.ClassID)classID)
        {
            case ClassID.ScriptedObjectState:
                Class = new ScriptedObjectState();
                break;
            case ClassID.AppObjectState:
                Class = new App.AppObjectState();
                break;
            case ClassID.DynamicCameraObjectState:
                Class = new DynamicCamera.DynamicCameraObjectState();
                break;
            case ClassID.StateMachineObjectState:
                Class = new JAWStateMachine.StateMachineObjectState();
                break;
            case ClassID.StateDrivenObjectState:
                Class = new JAWStateDriven.StateDrivenObjectState();
                break;
            case ClassID.CharacterObjectState:
                Class = new Character.CharacterObjectState();
                break;
            case ClassID.ControllableCharacterObjectState:
                Class = new ControllableCharacter.ControllableCharacterObjectState();
                break;
            case ClassID.AbeObjectState:
                Class = new Abe.AbeObjectState();
                break;
            case ClassID.ShrykullObjectState:
                Class = new ShyrkullController.ShrykullObjectState();
                break;
            case ClassID.AbeElumObjectState:
                Class = new AbeElum.AbeElumObjectState();
                break;
            case ClassID.ElumObjectState:
                Class = new Elum.ElumObjectState();
                break;
            case ClassID.MudokonSlaveObjectState:
                Class = new MudokonSlave.MudokonSlaveObjectState();
                break;
            case ClassID.MudokonNativeObjectState:
                Class = new MudokonNative.MudokonNativeObjectState();
                break;
            case ClassID.ChantBirdObjectState:
                Class = new ChantBird.ChantBirdObjectState();
                break;
            case ClassID.SligObjectState:
                Class = new Slig.SligObjectState();
                break;
            case ClassID.ScrabObjectState:
                Class = new Scrab.ScrabObjectState();
                break;
            case ClassID.SlogObjectState:
                Class = new Slog.SlogObjectState();
                break;
            case ClassID.ParamiteObjectState:
                Class = new Paramite.ParamiteObjectState();
                break;
            case ClassID.BeeObjectState:
                Class = new Bees.BeeObjectState();
                break;
            case ClassID.GlukkonObjectState:
                Class = new Glukkon.GlukkonObjectState();
                break;
            case ClassID.DoorObjectState:
                Class = new Door.DoorObjectState();
                break;
            case ClassID.PortalObjectState:
                Class = new Portal.PortalObjectState();
                break;
            case ClassID.ShrykullBirdObjectState:
                Class = new SpawnedPortalBird.ShrykullBirdObjectState();
                break;
            case ClassID.LeverObjectState:
                Class = new Lever.LeverObjectState();
                break;
            case ClassID.StatusBoardObjectState:
                Class = new StatusBoard.StatusBoardObjectState();
                break;
            case ClassID.LiftObjectState:
                Class = new Elevator.LiftObjectState();
                break;
            case ClassID.TrapDoorObjectState:
                Class = new Trapdoor.TrapDoorObjectState();
                break;
            case ClassID.AlarmObjectState:
                Class = new FlashingAlarm.AlarmObjectState();
                break;
            case ClassID.TutorialPopupObjectState:
                Class = new TutorialPopup.TutorialPopupObjectState();
                break;
            case ClassID.ElectricGateObjectState:
                Class = new ElectricGate.ElectricGateObjectState();
                break;
            case ClassID.GrinderObjectState:
                Class = new Grinder.GrinderObjectState();
                break;
            case ClassID.CargoElevatorObjectState:
                Class = new CargoElevator.CargoElevatorObjectState();
                break;
            case ClassID.ZulagLockObjectState:
                Class = new ZulagLock.ZulagLockObjectState();
                break;
            case ClassID.DispenserObjectState:
                Class = new Dispenser.DispenserObjectState();
                break;
            case ClassID.ChimeBellObjectState:
                Class = new ChimeBells.ChimeBellObjectState();
                break;
            case ClassID.ChimeBellSpiritObjectState:
                Class = new ChimeBellsSpirit.ChimeBellSpiritObjectState();
                break;
            case ClassID.WellObjectState:
                Class = new Well.WellObjectState();
                break;
            case ClassID.FlintLockObjectState:
                Class = new FlintLock.FlintLockObjectState();
                break;
            case ClassID.HiveObjectState:
                Class = new Hive.HiveObjectState();
                break;
            case ClassID.HoneyObjectState:
                Class = new Honey.HoneyObjectState();
                break;
            case ClassID.PressurePadObjectState:
                Class = new PressurePad.PressurePadObjectState();
                break;
            case ClassID.ImpenderObjectState:
                Class = new Impender.ImpenderObjectState();
                break;
            case ClassID.ImpenderSlopeObjectState:
                Class = new ImpenderSlope.ImpenderSlopeObjectState();
                break;
            case ClassID.SlogKennelObjectState:
                Class = new SlogKennel.SlogKennelObjectState();
                break;
            case ClassID.SligLockObjectState:
                Class = new SligLock.SligLockObjectState();
                break;
            case ClassID.GasTimerObjectState:
                Class = new BoardroomGasController.GasTimerObjectState();
                break;
            case ClassID.GeneratorObjectState:
                Class = new Generator.GeneratorObjectState();
                break;
            case ClassID.DirectoryObjectState:
                Class = new DirectoryStoryStone.DirectoryObjectState();
                break;
            case ClassID.RingPullObjectState:
                Class = new RingPull.RingPullObjectState();
                break;
            case ClassID.ScannerLaserObjectState:
                Class = new ScannerLaser.ScannerLaserObjectState();
                break;
            case ClassID.MagicDoorObjectState:
                Class = new MagicDoor.MagicDoorObjectState();
                break;
            case ClassID.ExplosiveObjectState:
                Class = new Explosive.ExplosiveObjectState();
                break;
            case ClassID.FlyingMineObjectState:
                Class = new FlyingMine.FlyingMineObjectState();
                break;
            case ClassID.ToggleMineObjectState:
                Class = new ToggleMine.ToggleMineObjectState();
                break;
            case ClassID.TimedMineObjectState:
                Class = new TimedMine.TimedMineObjectState();
                break;
            case ClassID.ChantSuppressorObjectState:
                Class = new ChantSuppressor.ChantSuppressorObjectState();
                break;
            case ClassID.ChantelleObjectState:
                Class = new Chantelle.ChantelleObjectState();
                break;
            case ClassID.BoomBatObjectState:
                Class = new Bat.BoomBatObjectState();
                break;
            case ClassID.PickUpObjectState:
                Class = new PickUp.PickUpObjectState();
                break;
            case ClassID.GrenadeObjectState:
                Class = new Grenade.GrenadeObjectState();
                break;
            case ClassID.CoinObjectState:
                Class = new Coin.CoinObjectState();
                break;
            case ClassID.RockObjectState:
                Class = new Rock.RockObjectState();
                break;
            case ClassID.TrialEffectBaseObjectState:
                Class = new TrialEffectBase.TrialEffectBaseObjectState();
                break;
            case ClassID.FlintLockTrialEffectObjectState:
                Class = new FlintLockTrialEffect.FlintLockTrialEffectObjectState();
                break;
            case ClassID.CheckpointBaseObjectState:
                Class = new CheckPointBase.CheckpointBaseObjectState();
                break;
            case ClassID.RFCheckpointObjectState:
                Class = new RFCheckPoint.RFCheckpointObjectState();
                break;

            case ClassID.JumpPadObjectState:
                Class = new JumpPad.JumpPadObjectState();
                break;
			case ClassID.FogPlaneObjectState:
				Class = new FogPlane.FogPlaneObjectState();
				break;
			case ClassID.AnimationEventObjectState:
				Class = new JAWAnimationEvent.AnimationEventObjectState();
				break;
			case ClassID.SpawnerObjectState:
				Class = new Spawner.SpawnerObjectState();
				break;
			case ClassID.LightTriggerObjectState:
				Class = new DirectionalLightPlaneTrigger.LightTriggerObjectState();
				break;
			case ClassID.SplitLevelObjectState:
				Class = new SplitLevel.SplitLevelObjectState();
				break;

		}

        // The new object reads from the current position, so its IO must consume fields in the
        // order its write side produced them.
        Class.IO();

        return Class;
    }

	/// <summary>
	/// Encodes a snapshot as a count followed by records of marker, size, class ID and state data.
	/// The size is patched in after the data is written, and the reader seeks by it, so the reader
	/// lands on the next record even when a state's read consumes fewer bytes than were written.
	/// </summary>
	public bool IOGameSnapshot(ref gameSnapshot cSnapshot)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = cSnapshot.m_lstStates.Count;
			IOStream.IO(ref count);

			// Need size locators for each struct...
			for (int i = 0; i < cSnapshot.m_lstStates.Count; ++i)
			{
				IOStream.IO(ref nHeaderID);

				// Write size locator, to be set afterwards..
				int		nSize			= 0;
				// Size is counted from the start of the size field. If the field sits at 100 and
				// the data ends at 160, 60 is stored; the reader also notes 100 before reading the
				// size, so it seeks to 160.
				int		nSizeLoc		= IOStream.GetPosition();
				IOStream.IO(ref nSize);

				// Write class ID.
				IOStream.IOClassWrite((uint) cSnapshot.m_lstStates[i].GetClassID());
				// Write state data itself..
				cSnapshot.m_lstStates[i].IO();

				int		nFinalLoc		= IOStream.GetPosition();
				// Seeks back, overwrites the placeholder with the real size, then seeks forward to
				// continue after the record.
				IOStream.SetPosition(nSizeLoc);
				nSize					= nFinalLoc - nSizeLoc;
				// Set distance of data to next struct...
				IOStream.IO(ref nSize);

				IOStream.SetPosition(nFinalLoc);
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			// Read state count
			int	nCount = 0;
			IOStream.IO(ref nCount);

			for (int i = 0; i < nCount; ++i)
			{
				// Read header ID and check if we're reading the header...
				uint nReadHeaderID = 0;
				IOStream.IO(ref nReadHeaderID);
				// A missing marker ends reading with false and keeps the states already added.
				if (nHeaderID != nReadHeaderID)
					return false;

				// Read distance to next struct.
				int nSizeLoc = IOStream.GetPosition();
				int nSize = 0;
				// States are appended to the list passed in, so a snapshot that already holds
				// states keeps them ahead of the new ones.
				IOStream.IO(ref nSize);

				// Read in class for scripted object.
				cSnapshot.m_lstStates.Add(GetIOClass());

				// Set stream position to next struct...
				IOStream.SetPosition(nSizeLoc + nSize);
			}
		}

		return true;
	}

	/// <summary>
	/// Encodes a list as a count followed by each element's own IO. Writing treats null as empty
	/// and writes 0. Reading always replaces the reference with a new list, so a null list written
	/// comes back empty, not null.
	/// </summary>
	public void IOSceneStateList(ref List<SceneSave> lstSceneStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;

			if (lstSceneStates != null)
				count = lstSceneStates.Count;

			IOStream.IO(ref count);

			for (int i=0; i<count; ++i)
			{
				lstSceneStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);

			lstSceneStates = new List<SceneSave>(count);

			for (int i=0; i<count; ++i)
			{
				SceneSave cState = new SceneSave();
				cState.IO();

				lstSceneStates.Add(cState);
			}
		}
	}

	/// <summary>
	/// Same count-then-elements scheme as IOSceneStateList, for particle states.
	/// </summary>
	public void IOParticleStateList(ref List<ParticleState> lstParticleStates)
    {
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
        {
            int count = 0;

			if (lstParticleStates != null)
				count = lstParticleStates.Count;

            IOStream.IO(ref count);

            for (int i = 0; i < count; ++i)
            {
				lstParticleStates[i].IO();
            }
        }
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
        {
            int count = 0;
            IOStream.IO(ref count);

			lstParticleStates = new List<ParticleState>(count);

            for (int i = 0; i < count; ++i)
            {
				ParticleState cState = new ParticleState();
                cState.IO();

				lstParticleStates.Add(cState);
            }
        }
    }
	
	/// <summary>
	/// Same count-then-elements scheme, for rigid-body states; reading replaces the caller's list.
	/// </summary>
	public void IORigidBodyStateList(ref List<RigidBodyState> lstRigidBodyStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstRigidBodyStates != null)
				count = lstRigidBodyStates.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstRigidBodyStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstRigidBodyStates = new List<RigidBodyState>(count);
			
			for (int i = 0; i < count; ++i)
			{
				RigidBodyState cState = new RigidBodyState();
				cState.IO();
				
				lstRigidBodyStates.Add(cState);
			}
		}
	}
	
	/// <summary>
	/// Same count-then-elements scheme, for timer states.
	/// </summary>
	public void IOTimerStateList(ref List<TimerState> lstTimerStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstTimerStates != null)
				count = lstTimerStates.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstTimerStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstTimerStates = new List<TimerState>(count);
			
			for (int i = 0; i < count; ++i)
			{
				TimerState cState = new TimerState();
				cState.IO();
				
				lstTimerStates.Add(cState);
			}
		}
	}
	
	/// <summary>
	/// Same count-then-elements scheme, for animator states.
	/// </summary>
	public void IOAnimatorStateList(ref List<AnimatorState> lstAnimatorStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstAnimatorStates != null)
				count = lstAnimatorStates.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstAnimatorStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstAnimatorStates = new List<AnimatorState>(count);
			
			for (int i = 0; i < count; ++i)
			{
				AnimatorState cState = new AnimatorState();
				cState.IO();
				
				lstAnimatorStates.Add(cState);
			}
		}
	}
	
	/// <summary>
	/// Same count-then-elements scheme, for gamespeak heard-event states.
	/// </summary>
	public void IOGamespeakEventHeardDataStateList(ref List<GamespeakEventHeardDataState> lstGamespeakEventHeardDataStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstGamespeakEventHeardDataStates != null)
				count = lstGamespeakEventHeardDataStates.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstGamespeakEventHeardDataStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstGamespeakEventHeardDataStates = new List<GamespeakEventHeardDataState>(count);
			
			for (int i = 0; i < count; ++i)
			{
				GamespeakEventHeardDataState cState = new GamespeakEventHeardDataState();
				cState.IO();
				
				lstGamespeakEventHeardDataStates.Add(cState);
			}
		}
	}
	
	/// <summary>
	/// Same count-then-elements scheme, for particle-system states.
	/// </summary>
	public void IOParticleSystemStateList(ref List<ParticleSystemState> lstParticleSystemStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstParticleSystemStates != null)
				count = lstParticleSystemStates.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstParticleSystemStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstParticleSystemStates = new List<ParticleSystemState>(count);
			
			for (int i = 0; i < count; ++i)
			{
				ParticleSystemState cState = new ParticleSystemState();
				cState.IO();
				
				lstParticleSystemStates.Add(cState);
			}
		}
	}
	
	/// <summary>
	/// Same count-then-elements scheme, for generator material settings.
	/// </summary>
	public void IOGeneratorMaterialSettingsStateList(ref List<GeneratorMaterialSettingsState> lstGeneratorMaterialSettingsStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstGeneratorMaterialSettingsStates != null)
				count = lstGeneratorMaterialSettingsStates.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstGeneratorMaterialSettingsStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstGeneratorMaterialSettingsStates = new List<GeneratorMaterialSettingsState>(count);
			
			for (int i = 0; i < count; ++i)
			{
				GeneratorMaterialSettingsState cState = new GeneratorMaterialSettingsState();
				cState.IO();
				
				lstGeneratorMaterialSettingsStates.Add(cState);
			}
		}
	}
	
	/// <summary>
	/// Same count-then-elements scheme, for swarm drones.
	/// </summary>
	public void IOSwarmDroneStateList(ref List<SwarmDroneState> lstSwarmDroneStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstSwarmDroneStates != null)
				count = lstSwarmDroneStates.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstSwarmDroneStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstSwarmDroneStates = new List<SwarmDroneState>(count);
			
			for (int i = 0; i < count; ++i)
			{
				SwarmDroneState cState = new SwarmDroneState();
				cState.IO();
				
				lstSwarmDroneStates.Add(cState);
			}
		}
	}

	/// <summary>
	/// Same count-then-elements scheme, for leaderboard scores; LeaderBoardDataHandler.IO takes
	/// part in the settings file.
	/// </summary>
	public void IOBoardToPostList(ref List<LeaderBoardDataHandler.LeaderboardScore> lstBoardToPosts)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (lstBoardToPosts != null)
				count = lstBoardToPosts.Count;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				lstBoardToPosts[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			lstBoardToPosts = new List<LeaderBoardDataHandler.LeaderboardScore>(count);
			
			for (int i = 0; i < count; ++i)
			{
				LeaderBoardDataHandler.LeaderboardScore cState = new LeaderBoardDataHandler.LeaderboardScore();
				cState.IO();
				
				lstBoardToPosts.Add(cState);
			}
		}
	}

	/// <summary>
	/// Array form of the same scheme. Null writes a count of 0 and reads back as a zero-length
	/// array, and reading fills entries by index instead of appending.
	/// </summary>
	public void IOLightStateArray(ref LightState[] aLightStates)
	{
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			int count = 0;
			
			if (aLightStates != null)
				count = aLightStates.Length;
			
			IOStream.IO(ref count);
			
			for (int i = 0; i < count; ++i)
			{
				aLightStates[i].IO();
			}
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			int count = 0;
			IOStream.IO(ref count);
			
			aLightStates = new LightState[count];
			
			for (int i = 0; i < count; ++i)
			{
				LightState cState = new LightState();
				cState.IO();
				
				aLightStates[i] = cState;
			}
		}
	}

	/// <summary>
	/// Writes a flag that is true for null, followed by the object's fields only when it is not
	/// null. Reading builds a new object only when the flag says one was written. Every
	/// single-object helper below uses this scheme for its own type.
	/// </summary>
	public void IOGameObjectState(ref GameObjectState cGameObjectState)
	{
		bool bIsNull = false;

		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cGameObjectState == null);
			IOStream.IO(ref bIsNull);
			
            if (!bIsNull)
			    cGameObjectState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cGameObjectState = null;
			}
			else
			{
                cGameObjectState = new GameObjectState();
				cGameObjectState.IO();
			}
		}
	}

	/// <summary>
	/// Null-flag scheme for one timer state; a null timer reads back as null, unlike the list
	/// helpers.
	/// </summary>
	public void IOTimerState(ref TimerState cTimerState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cTimerState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cTimerState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cTimerState = null;
			}
			else
			{
				cTimerState = new TimerState();
				cTimerState.IO();
			}
		}
	}

	/// <summary>
	/// Null-flag scheme for one animator state.
	/// </summary>
	public void IOAnimatorState(ref AnimatorState cAnimatorState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
            bIsNull = (cAnimatorState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
                cAnimatorState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
                cAnimatorState = null;
			}
			else
			{
                cAnimatorState = new AnimatorState();
                cAnimatorState.IO();
			}
		}
	}

	public void IOSplinePositionState(ref SplinePositionState cSplinePositionState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cSplinePositionState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cSplinePositionState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cSplinePositionState = null;
			}
			else
			{
				cSplinePositionState = new SplinePositionState();
				cSplinePositionState.IO();
			}
		}
	}

	public void IOSplineCurvePositionState(ref SplineCurvePositionState cSplineCurvePositionState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cSplineCurvePositionState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cSplineCurvePositionState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cSplineCurvePositionState = null;
			}
			else
			{
				cSplineCurvePositionState = new SplineCurvePositionState();
				cSplineCurvePositionState.IO();
			}
		}
	}
	
	public void IOCharacterPositionInfoState(ref CharacterPositionInfoState cCharacterPositionInfoState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cCharacterPositionInfoState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cCharacterPositionInfoState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cCharacterPositionInfoState = null;
			}
			else
			{
				cCharacterPositionInfoState = new CharacterPositionInfoState();
				cCharacterPositionInfoState.IO();
			}
		}
	}
	
	public void IOCharacterControllerState(ref CharacterControllerState cCharacterControllerState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cCharacterControllerState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cCharacterControllerState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cCharacterControllerState = null;
			}
			else
			{
				cCharacterControllerState = new CharacterControllerState();
				cCharacterControllerState.IO();
			}
		}
	}
	
	public void IODeathPlaneEventState(ref DeathPlaneEventState cDeathPlaneEventState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cDeathPlaneEventState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cDeathPlaneEventState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cDeathPlaneEventState = null;
			}
			else
			{
				cDeathPlaneEventState = new DeathPlaneEventState();
				cDeathPlaneEventState.IO();
			}
		}
	}
	
	public void IOPossessionEffectState(ref PossessionEffectState cPossessionEffectState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cPossessionEffectState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cPossessionEffectState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cPossessionEffectState = null;
			}
			else
			{
				cPossessionEffectState = new PossessionEffectState();
				cPossessionEffectState.IO();
			}
		}
	}
	
	/// <summary>
	/// Null-flag scheme for one particle-system state.
	/// </summary>
	public void IOParticleSystemState(ref ParticleSystemState cParticleSystemState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cParticleSystemState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cParticleSystemState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cParticleSystemState = null;
			}
			else
			{
				cParticleSystemState = new ParticleSystemState();
				cParticleSystemState.IO();
			}
		}
	}
	
	public void IOParticleState(ref ParticleState cParticleState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cParticleState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cParticleState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cParticleState = null;
			}
			else
			{
				cParticleState = new ParticleState();
				cParticleState.IO();
			}
		}
	}
	
	public void IOCharacterRagdollState(ref CharacterRagdollState cCharacterRagdollState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cCharacterRagdollState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cCharacterRagdollState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cCharacterRagdollState = null;
			}
			else
			{
				cCharacterRagdollState = new CharacterRagdollState();
				cCharacterRagdollState.IO();
			}
		}
	}
	
	public void IORigidBodyState(ref RigidBodyState cRigidBodyState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cRigidBodyState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cRigidBodyState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cRigidBodyState = null;
			}
			else
			{
				cRigidBodyState = new RigidBodyState();
				cRigidBodyState.IO();
			}
		}
	}
	
	public void IOBallisticState(ref BallisticState cBallisticState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cBallisticState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cBallisticState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cBallisticState = null;
			}
			else
			{
				cBallisticState = new BallisticState();
				cBallisticState.IO();
			}
		}
	}
	
	public void IOAbeChantBirdRingState(ref AbeChantBirdRingState cAbeChantBirdRingState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cAbeChantBirdRingState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cAbeChantBirdRingState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cAbeChantBirdRingState = null;
			}
			else
			{
				cAbeChantBirdRingState = new AbeChantBirdRingState();
				cAbeChantBirdRingState.IO();
			}
		}
	}
	
	/// <summary>
	/// Null-flag scheme for one light state; IOLightStateArray handles arrays of them without
	/// flags.
	/// </summary>
	public void IOLightState(ref LightState cLightState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cLightState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cLightState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cLightState = null;
			}
			else
			{
				cLightState = new LightState();
				cLightState.IO();
			}
		}
	}
	
	public void IODisturbedEventInfoState(ref DisturbedEventInfoState cDisturbedEventInfoState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cDisturbedEventInfoState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cDisturbedEventInfoState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cDisturbedEventInfoState = null;
			}
			else
			{
				cDisturbedEventInfoState = new DisturbedEventInfoState();
				cDisturbedEventInfoState.IO();
			}
		}
	}
	
	public void IOGamespeakEventHeardDataState(ref GamespeakEventHeardDataState cGamespeakEventHeardDataState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cGamespeakEventHeardDataState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cGamespeakEventHeardDataState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cGamespeakEventHeardDataState = null;
			}
			else
			{
				cGamespeakEventHeardDataState = new GamespeakEventHeardDataState();
				cGamespeakEventHeardDataState.IO();
			}
		}
	}
	
	public void IOPortalOrbState(ref PortalOrbState cPortalOrbState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cPortalOrbState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cPortalOrbState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cPortalOrbState = null;
			}
			else
			{
				cPortalOrbState = new PortalOrbState();
				cPortalOrbState.IO();
			}
		}
	}
	
	public void IOBoundsState(ref BoundsState cBoundsState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cBoundsState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cBoundsState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cBoundsState = null;
			}
			else
			{
				cBoundsState = new BoundsState();
				cBoundsState.IO();
			}
		}
	}
	
	public void IODisturbedEventState(ref DisturbedEventState cDisturbedEventState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cDisturbedEventState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cDisturbedEventState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cDisturbedEventState = null;
			}
			else
			{
				cDisturbedEventState = new DisturbedEventState();
				cDisturbedEventState.IO();
			}
		}
	}
	
	public void IORepeatControllerState(ref RepeatControllerState cRepeatControllerState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cRepeatControllerState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cRepeatControllerState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cRepeatControllerState = null;
			}
			else
			{
				cRepeatControllerState = new RepeatControllerState();
				cRepeatControllerState.IO();
			}
		}
	}
	
	public void IOLiftControllerState(ref LiftControllerState cLiftControllerState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cLiftControllerState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cLiftControllerState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cLiftControllerState = null;
			}
			else
			{
				cLiftControllerState = new LiftControllerState();
				cLiftControllerState.IO();
			}
		}
	}
	
	public void IORotatorState(ref RotatorState cRotatorState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cRotatorState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cRotatorState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cRotatorState = null;
			}
			else
			{
				cRotatorState = new RotatorState();
				cRotatorState.IO();
			}
		}
	}
	
	public void IOScrabDisturbedEventDataState(ref ScrabDisturbedEventDataState cScrabDisturbedEventDataState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cScrabDisturbedEventDataState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cScrabDisturbedEventDataState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cScrabDisturbedEventDataState = null;
			}
			else
			{
				cScrabDisturbedEventDataState = new ScrabDisturbedEventDataState();
				cScrabDisturbedEventDataState.IO();
			}
		}
	}
	
	public void IOSlogDisturbedEventDataState(ref SlogDisturbedEventDataState cSlogDisturbedEventDataState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cSlogDisturbedEventDataState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cSlogDisturbedEventDataState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cSlogDisturbedEventDataState = null;
			}
			else
			{
				cSlogDisturbedEventDataState = new SlogDisturbedEventDataState();
				cSlogDisturbedEventDataState.IO();
			}
		}
	}
	
	public void IOSlogAttackTargetDataState(ref SlogAttackTargetDataState cSlogAttackTargetDataState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cSlogAttackTargetDataState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cSlogAttackTargetDataState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cSlogAttackTargetDataState = null;
			}
			else
			{
				cSlogAttackTargetDataState = new SlogAttackTargetDataState();
				cSlogAttackTargetDataState.IO();
			}
		}
	}
	
	public void IOSwarmState(ref SwarmState cSwarmState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cSwarmState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cSwarmState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cSwarmState = null;
			}
			else
			{
				cSwarmState = new SwarmState();
				cSwarmState.IO();
			}
		}
	}
	
	/// <summary>
	/// Null-flag scheme for one swarm drone; IOSwarmDroneStateList handles lists without
	/// per-element flags.
	/// </summary>
	public void IOSwarmDroneState(ref SwarmDroneState cSwarmDroneState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cSwarmDroneState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cSwarmDroneState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cSwarmDroneState = null;
			}
			else
			{
				cSwarmDroneState = new SwarmDroneState();
				cSwarmDroneState.IO();
			}
		}
	}
	
	public void IOParamiteWebState(ref ParamiteWebState cParamiteWebState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cParamiteWebState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cParamiteWebState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cParamiteWebState = null;
			}
			else
			{
				cParamiteWebState = new ParamiteWebState();
				cParamiteWebState.IO();
			}
		}
	}
	
	public void IOParamiteDisturbedEventDataState(ref ParamiteDisturbedEventDataState cParamiteDisturbedEventDataState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cParamiteDisturbedEventDataState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cParamiteDisturbedEventDataState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cParamiteDisturbedEventDataState = null;
			}
			else
			{
				cParamiteDisturbedEventDataState = new ParamiteDisturbedEventDataState();
				cParamiteDisturbedEventDataState.IO();
			}
		}
	}
	
	public void IOElumDisturbedEventDataState(ref ElumDisturbedEventDataState cElumDisturbedEventDataState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cElumDisturbedEventDataState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cElumDisturbedEventDataState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cElumDisturbedEventDataState = null;
			}
			else
			{
				cElumDisturbedEventDataState = new ElumDisturbedEventDataState();
				cElumDisturbedEventDataState.IO();
			}
		}
	}
	
	public void IOElumHoneyInfoState(ref ElumHoneyInfoState cElumHoneyInfoState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cElumHoneyInfoState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cElumHoneyInfoState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cElumHoneyInfoState = null;
			}
			else
			{
				cElumHoneyInfoState = new ElumHoneyInfoState();
				cElumHoneyInfoState.IO();
			}
		}
	}
	
	public void IOElumBeesInfoState(ref ElumBeesInfoState cElumBeesInfoState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cElumBeesInfoState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cElumBeesInfoState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cElumBeesInfoState = null;
			}
			else
			{
				cElumBeesInfoState = new ElumBeesInfoState();
				cElumBeesInfoState.IO();
			}
		}
	}
	
	/// <summary>
	/// Null-flag scheme for a Shrykull state, the last of the single-object helpers.
	/// </summary>
	public void IOShrykullState(ref ShrykullState cShrykullState)
	{
		bool bIsNull = false;
		
		if (IOStream.m_eIOMethod == IOStream.IOMethod.Write)
		{
			bIsNull = (cShrykullState == null);
			IOStream.IO(ref bIsNull);
			
			if (!bIsNull)
				cShrykullState.IO();
		}
		else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
		{
			IOStream.IO(ref bIsNull);
			
			if (bIsNull)
			{
				cShrykullState = null;
			}
			else
			{
				cShrykullState = new ShrykullState();
				cShrykullState.IO();
			}
		}
	}

    #region Checkpoint Methods
    /// <summary>
    /// Starts a checkpoint capture. The capture runs at end of frame, and nothing reaches
    /// m_checkPoint until CommitCheckpoint is called after it.
    /// </summary>
    public void SaveCheckpoint(Vector3? respawnPos)
    {
        m_saveGameType = eSaveGameType.eCheckPoint;

        StartCoroutine(SaveCheckpointDelay(respawnPos));
    }

    // DELAY SAVE CHECKPOINT FOR A FRAME
    IEnumerator SaveCheckpointDelay(Vector3? respawnPos)
    {
        // Resumes after the current frame's updates and rendering, so the states reflect the
        // finished frame.
        yield return new WaitForEndOfFrame();

        // Starts a fresh pending snapshot; any earlier capture still uncommitted is dropped.
        m_cTempCheckPoint = new gameSnapshot();

        foreach (Savable save in Savable.Savables)
        {
            // Objects whose UpdateState returns false are left out. The list takes each object's
            // own ObjectState, not a copy; copies are made at commit.
            if (save.ObjectToSave.UpdateState())
                m_cTempCheckPoint.m_lstStates.Add(save.ObjectToSave.ObjectState);

            // DEATH: WORKAROUND: Check if characters associated with Abe and reset their positions to Respawn Node position.
            // This is to counter the problem of Elum falls to death and stop Abe from following Elum as Elum falls.
            if (save.ObjectToSave is Abe || (save.ObjectToSave is Elum && save.ObjectToSave.GetComponent<Elum>().m_bFollowingAbe))
            {
                // The list holds that same ObjectState, so moving it to the respawn position here
                // also changes the pending entry added above. This applies only to Abe and to an
                // Elum that is following Abe.
                save.ObjectToSave.ObjectState.position = respawnPos.Value;
            }
        }

        m_saveGameType = eSaveGameType.eInvalid;
    }

    /// <summary>
    /// Clones the pending states into a new m_checkPoint so later changes to live objects do not
    /// alter it. It then marks Checkpoint as most recent and writes the slot file.
    /// </summary>
    private void copyToCheckpoint()
    {
        m_checkPoint = new gameSnapshot();

        foreach (ScriptedObjectState state in m_cTempCheckPoint.m_lstStates)
        {
            m_checkPoint.m_lstStates.Add(state.Clone());
        }

        m_eMostRecentSaveStructure = SaveStructureType.Checkpoint;
        m_snapShot = new gameSnapshot();

        SaveFile();
    }

    /// <summary>
    /// Commits the pending capture only when allowed. It must be called after SaveCheckpointDelay
    /// has run, or it commits whatever the pending snapshot holds at that moment.
    /// </summary>
    public void CommitCheckpoint(bool bCanCommit)
    {
        if (bCanCommit)
        {
            copyToCheckpoint();
        }

        // Regardless if something still commits successfully or just does not commit, we should still clear temp checkpoint each time.
        ClearTempCheckpoint();
    }

    private void ClearTempCheckpoint()
    {
        m_cTempCheckPoint = new gameSnapshot();
    }

    /// <summary>
    /// Empties the in-memory checkpoint only; no file is changed.
    /// </summary>
    public void ClearCheckpoint()
    {
        m_checkPoint = new gameSnapshot();
    }
    #endregion

    #region Quicksave Methods
    /// <summary>
    /// Starts a quick save. Unlike a checkpoint, it commits and writes the file as soon as the
    /// end-of-frame capture finishes.
    /// </summary>
    public void SaveQuickSave(  )
    {
        m_saveGameType	= eSaveGameType.eQuick;
        
        StartCoroutine( SaveQuickSaveDelay() );
    }

    // DELAY QUICKSAVE FOR A FRAME
    IEnumerator SaveQuickSaveDelay(  )
    {
        yield return new WaitForEndOfFrame();
        
        m_snapShot = new gameSnapshot();

        // Skips null objects and any whose UpdateState returns false.
        foreach (Savable save in Savable.Savables)
        {
			// Unsure if the f'ing object could be null... but we're making sure it isn't...
			if( save.ObjectToSave != null && save.ObjectToSave.UpdateState() )
                m_snapShot.m_lstStates.Add(save.ObjectToSave.ObjectState);
        }
        
        copyToQuickSave();
        m_saveGameType = eSaveGameType.eInvalid;
    }
        
    /// <summary>
    /// Clones the scratch snapshot into m_quickSave and the current checkpoint into
    /// m_quickSaveCheckpoint. It then marks Quick as most recent, empties the scratch snapshot and
    /// writes the file.
    /// </summary>
    private void copyToQuickSave()
    {
        m_quickSave = new gameSnapshot();
        m_quickSaveCheckpoint = new gameSnapshot();

        foreach (ScriptedObjectState state in m_snapShot.m_lstStates)
        {
            m_quickSave.m_lstStates.Add(state.Clone());
        }

        foreach (ScriptedObjectState state in m_checkPoint.m_lstStates)
        {
            m_quickSaveCheckpoint.m_lstStates.Add(state.Clone());
        }

		m_eMostRecentSaveStructure = SaveStructureType.Quick;
        m_snapShot = new gameSnapshot();
		
		SaveFile();
    }
    #endregion

    /// <summary>
    /// Captures at once, with no frame delay. Only App goes through UpdateState; every other
    /// non-null object adds its ObjectState as it stands. The capture is then written as a quick
    /// save.
    /// </summary>
    public void SaveEndGame()
    {
        m_saveGameType = eSaveGameType.eEndGame;
        m_snapShot = new gameSnapshot();

        foreach (Savable save in Savable.Savables)
        {
            if (save.ObjectToSave != null)
            {
                // Need to check app as it might not update state if game is paused
                if (save.ObjectToSave is App)
                {
                    if (save.ObjectToSave.UpdateState())
                        m_snapShot.m_lstStates.Add(save.ObjectToSave.ObjectState);
                }
                else
                    m_snapShot.m_lstStates.Add(save.ObjectToSave.ObjectState);
            }
        }

        // Both cases take the quick-save path, so after this the most recent structure is Quick
        // even if it was Checkpoint. With Invalid, nothing is copied or written, and the scratch
        // snapshot keeps the capture.
        switch (m_eMostRecentSaveStructure)
        {
            case SaveStructureType.Checkpoint:
                copyToQuickSave();
                break;
            case SaveStructureType.Quick:
                copyToQuickSave();
                break;
        }

        m_saveGameType = eSaveGameType.eInvalid;
    }

    /// <summary>
    /// Clears the current slot's summary, then WriteSaveSlotData runs SaveFileSlotSaved straight
    /// away, provided slot summaries are held.
    /// </summary>
    public void SaveFile()
    {
        // Need to clear current save slot data since cleared all data?
        if (m_cSaveSlots != null)
            m_cSaveSlots.EraseData(App.getInstance().CurrentSaveSlot, false);

        WriteSaveSlotData(SaveFileSlotSaved);
    }
    
    /// <summary>
    /// Points m_saveGame at the live snapshots, not copies, and writes them to the current slot
    /// file; OnSerializedGameData follows.
    /// </summary>
    public void SaveFileSlotSaved()
    {
		m_saveGame.m_eSavedMostRecentSaveStructure = m_eMostRecentSaveStructure;
        m_saveGame.quickSaveData.quickSave = m_quickSave;
        m_saveGame.quickSaveData.quickSaveCheckpoint = m_quickSaveCheckpoint;
        m_saveGame.checkpoint = m_checkPoint;
        
        SerializeGameData(App.getInstance().m_strSaveFilePath, new OnSerializedGameDataDelegate(OnSerializedGameData));
    }

    /// <summary>
    /// Refreshes the current slot's summary after the file write. SaveSaveSlotData refreshes it
    /// again and calls WriteSaveSlotData with no callback.
    /// </summary>
    public void OnSerializedGameData()
    {
        m_cSaveSlots.UpdateSlotData(App.getInstance().CurrentSaveSlot);
        SaveSaveSlotData();
    }

    /// <summary>
    /// Clears every in-memory snapshot before loading, so a missing file leaves them empty; in that
    /// case App globals are reset instead.
    /// </summary>
    public void LoadFile(bool bRestoreApp = true)
    {
        m_bRestoreAppAfterLoad	= bRestoreApp;

        ClearSavedData();

        if (DoesFileExist(App.getInstance().m_strSaveFilePath))
            DeSerializeGameData(App.getInstance().m_strSaveFilePath, new OnDeSerializedGameDataDelegate(OnDeSerializedGameData));
		else
			App.getInstance().ResetGlobalVariables(); // there is no save file for this slot. reset globals
    }

    /// <summary>
    /// On success, the loaded snapshots replace the in-memory ones by reference, and the App state
    /// is restored once if LoadFile asked for it. On failure, the slot's summary and file are
    /// erased, and a menu, if present, shows the corrupt-load confirmation.
    /// </summary>
    public void OnDeSerializedGameData()
    {
        if (!m_bSaveLoadError)
        {
            m_eMostRecentSaveStructure			= m_saveGame.m_eSavedMostRecentSaveStructure;
            m_quickSave                         = m_saveGame.quickSaveData.quickSave;
            m_quickSaveCheckpoint               = m_saveGame.quickSaveData.quickSaveCheckpoint;
            m_checkPoint                        = m_saveGame.checkpoint;

            if (m_bRestoreAppAfterLoad) 
            { 
                // Cleared before RestoreApp, so a later load restores only if asked again.
                m_bRestoreAppAfterLoad		= false;
                RestoreApp(); 
            }
            
            if (App.getInstance().m_cMainMenuController != null)
                App.getInstance().m_cMainMenuController.SaveSlotToFrontEnd();
        }
        else
        {
            // Observe that the save slot contains corrupted data... attempt to clear data?
            m_cSaveSlots.EraseData(App.getInstance().CurrentSaveSlot, false);
            EraseCurrSaveFile();
            
            if (App.getInstance().m_cMainMenuController != null)
            {
                App.getInstance().m_cMainMenuController.InitSaveSlotUI();
                App.getInstance().m_cMainMenuController.SaveSlotToFrontEnd();
                App.getInstance().m_cMainMenuController.ActivateConfirmation(ConfirmationPanel.ConfirmationType.LoadCorruptError, null, null, null);
            }
        }
    }

    /// <summary>
    /// Restores only the App object: it finds the state with the App ID in the most recent snapshot
    /// and hands App a clone. Afterwards m_eSavedRestoreType stays eSaveSlot, while m_saveGameType
    /// returns to eInvalid.
    /// </summary>
    void RestoreApp()
    {
        m_saveGameType = m_eSavedRestoreType = eSaveGameType.eSaveSlot;

        gameSnapshot cWorkingSnapshot = GetMostRecentSaveStructure();
		if( cWorkingSnapshot != null )
		{
	        foreach (ScriptedObjectState data in cWorkingSnapshot.m_lstStates)
	            if (data.ID == 100001) // the ID that App.Start gives App
	            {
	                App.getInstance().ObjectState = data.Clone();
	                App.getInstance().RestoreState();
	                break;
	            }
		}

        m_saveGameType = eSaveGameType.eInvalid;
    }

    /// <summary>
    /// Returns the live snapshot, not a copy, or null when the most recent structure is Invalid.
    /// </summary>
    gameSnapshot GetMostRecentSaveStructure()
    {
        switch (m_eMostRecentSaveStructure)
        {
            case SaveStructureType.Quick:
                return m_quickSave;
            case SaveStructureType.Checkpoint:
                return m_checkPoint;
        }

        return null;
    }

    /// <summary>
    /// Finds the App state in the most recent snapshot and returns true when its saved level is one
    /// of the eight Alf_ levels listed. Returns false when there is no snapshot or no App state.
    /// </summary>
    public bool IsCurrentSaveGameDLC()
    {
        gameSnapshot cWorkingSnapshot = GetMostRecentSaveStructure();
        if (cWorkingSnapshot != null)
        {
            foreach (ScriptedObjectState data in cWorkingSnapshot.m_lstStates)
            {
                if (data.ID == 100001) // the ID that App.Start gives App
                {
                    if (((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Bar ||
                        ((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Hub ||
                        ((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Hub_p1 ||
                        ((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Hub_p2 ||
                        ((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Hub_p3 ||
                        ((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Pens ||
                        ((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Security ||
                        ((App.AppObjectState)data).m_eSavedLevel == LevelList.ScriptedEventLevels.Alf_Start
                    )
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// If the latest save is in another level, a level switch is queued with the Continue action.
    /// Otherwise App loads the quick save or checkpoint in the current level. With Invalid as most
    /// recent, neither happens.
    /// </summary>
    public void ContinueGame()
    {
        gameSnapshot cWorkingSnapshot = GetMostRecentSaveStructure();

        if (!loadLevelFromSaveFile(App.ActionsAfterSaveSystemLoadedLevel.Continue, cWorkingSnapshot))
		{
			switch (m_eMostRecentSaveStructure)
			{
                case SaveStructureType.Quick:
                    App.getInstance().LoadQuickSave();
                    break;
                case SaveStructureType.Checkpoint:
                    App.getInstance().LoadCheckpoint();
                    break;
			}
		}
    }

    /// <summary>
    /// Switches level when the quick save is in another level; otherwise it restores the quick save
    /// in place through restartQuickSave.
    /// </summary>
    public void LoadQuickSave()
    {
        if (!loadLevelFromSaveFile(App.ActionsAfterSaveSystemLoadedLevel.QuickLoad, m_quickSave))
        {
            restartQuickSave();
        }
    }

    /// <summary>
    /// Returns true only when the snapshot's App state names a level other than the loaded one. It
    /// then records the follow-up action, switches to that level at entry point A and starts a
    /// fade. A SplitLevel state, if present, sets the level override even when the method goes on
    /// to return false.
    /// </summary>
    bool loadLevelFromSaveFile(App.ActionsAfterSaveSystemLoadedLevel eActionAfterSaveSystemLoadedLevel, gameSnapshot cSnapshot)
    {
        if (cSnapshot != null)
        {
            foreach (ScriptedObjectState data in cSnapshot.m_lstStates)
            {
                if (100002 == data.ID) // the ID that SplitLevel.Start gives it
                {
                    Debug.Log("found SplitLevel.SplitLevelObjectState, setting " + ((SplitLevel.SplitLevelObjectState)data).mSavedThisLevel);
                    App.getInstance().SetOverrideLevelToLoad(((SplitLevel.SplitLevelObjectState)data).mSavedThisLevel);
                    break;
                }
            }

            foreach (ScriptedObjectState data in cSnapshot.m_lstStates)
            {
                if (100001 == data.ID) // the ID that App.Start gives App
                {
                    // Compares strings: the loaded level name after GetLevelNameWithoutReturn
                    // against the enum name of the saved level.
                    if (App.GetLevelNameWithoutReturn(Application.loadedLevelName) != ((App.AppObjectState)data).m_eSavedLevel.ToString())
                    {
                        App.getInstance().m_eActionAfterSaveSystemLoadedLevel	= eActionAfterSaveSystemLoadedLevel;
                        App.getInstance().SwitchLevel(((App.AppObjectState)data).m_eSavedLevel, EntryPoint.IdName.A, false, false);
                        App.getInstance().TransitionFade();
                        return true;
                    }
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Reconciles the scene with a snapshot by ID. Scene objects missing from the snapshot are
    /// destroyed unless they hold App or a StatusBoard, and snapshot IDs missing from the scene are
    /// spawned from prefabs for the type names listed below. Unlisted type names are ignored, and
    /// for a duplicate ID the first savable or state seen is kept.
    /// </summary>
    public void RestoreAllObjects(gameSnapshot savedData)
    {
        // Create a list of all the IDs in the scene currently
        Dictionary<int, GameObject> dicSceneObjectIDs = new Dictionary<int, GameObject>();

        // Create a list of all IDs saved
        Dictionary<int, string> dicSavedObjectIDs = new Dictionary<int, string>();


        // Populate the scene IDs
        foreach (Savable savable in Savable.Savables)
        {
            if (!dicSceneObjectIDs.ContainsKey(savable.ID))
            {
                dicSceneObjectIDs.Add(savable.ID, savable.gameObject);
            }
        }

        // Populate the Saved IDs
        foreach (ScriptedObjectState data in savedData.m_lstStates)
        {
            if (!dicSavedObjectIDs.ContainsKey(data.ID))
            {
                dicSavedObjectIDs.Add(data.ID, data.type);
            }
        }

        // Check if any objects in the scene are NOT saved, if not delete them from the scene
        foreach (int ID in dicSceneObjectIDs.Keys)
        {
            if (!dicSavedObjectIDs.ContainsKey(ID) && 
                // bool check is better in performance rather than null checking
                !dicSceneObjectIDs[ID].gameObject.GetComponent<App>() && 
                !dicSceneObjectIDs[ID].gameObject.GetComponentInChildren<StatusBoard>())
            {
                // Unity carries out the destruction at the end of the frame, not at this call.
                Destroy(dicSceneObjectIDs[ID].gameObject);
            }
        }

        // Check if any objects in the saved state that are not in the scene are required to be spawned into the scene...
        foreach (int ID in dicSavedObjectIDs.Keys)
        {
            // If ID does exist in scene state, something is wrong... OR it's a bullet right?
            // Object does not exist in scene but in states
            if (!dicSceneObjectIDs.ContainsKey(ID))
            {
                // Type names are matched as exact strings against each saved state's type field.
                if (dicSavedObjectIDs[ID] == "ShyrkullController")
                {
                    InstantiateSavedObject( 
                        GameSettings.getInstance().m_shrykullPrefab, 
                        ID 
                    );               
                }
                else if (dicSavedObjectIDs[ID] == "Grenade")
                {
                    // Thrown items spawn with delayed restore, so RestoreStates assigns their
                    // state but does not call RestoreState on them.
                    InstantiateSavedObject( 
                        GameSettings.getInstance().m_GrenadePrefab, 
                        ID, 
                        true 
                    );
                }
                else if (dicSavedObjectIDs[ID] == "Meat")
                {
                    InstantiateSavedObject( 
                        GameSettings.getInstance().m_MeatPrefab, 
                        ID, 
                        true 
                    );                
                }
                else if (dicSavedObjectIDs[ID] == "Rock")
                {
                    InstantiateSavedObject( 
                        GameSettings.getInstance().m_RockPrefab, 
                        ID, 
                        true 
                    );                
                }
                else if (dicSavedObjectIDs[ID] == "Coin")
                {
                    InstantiateSavedObject( 
                        GameSettings.getInstance().m_CoinPrefab, 
                        ID, 
                        true 
                    );                
                }
                else if (dicSavedObjectIDs[ID] == "AbeElum")
                {
					// Abe - Elum restore ordering should not be delayed...
					// otherwise Elum won't follow Abe immediately after restore.
                    InstantiateSavedObject(
                        GameSettings.getInstance().m_cAbeElumPrefab.transform,
                        ID,
						false);
                }
                else if (dicSavedObjectIDs[ID] == "ChantBird")
                {
                    InstantiateSavedObject(
                        GameSettings.getInstance().m_savableChantBirdPrefab.transform,
                        ID);
                }
                else if (dicSavedObjectIDs[ID] == "Slog")
                {
					// Slogs are not respawned when entering a level through RestoreScene, which
					// sets eEnterLevel; other restores do spawn them.
					if (m_saveGameType != eSaveGameType.eEnterLevel)
					{
                        InstantiateSavedObject(
                            GameSettings.getInstance().m_cSlogPrefab.transform,
                            ID);
					}
                }
                else if (dicSavedObjectIDs[ID] == "ChimeBellsSpirit")
                {
					InstantiateSavedObject(
						GameSettings.getInstance().m_cChimeBellSpiritPrefab.transform,
						ID);
                }
				else if (dicSavedObjectIDs[ID] == "SpawnedPortalBird" )
				{
					InstantiateSavedObject(
						GameSettings.getInstance().m_cShrykullPortalBirdPrefab.transform,
						ID);
				}
            }
        }
    }

    /// <summary>
    /// Spawns a prefab and gives its first child Savable the saved ID so RestoreStates can match
    /// it. With bDelayRestore, the ScriptedObject is flagged so that RestoreStates only assigns its
    /// state and skips RestoreState.
    /// </summary>
    void InstantiateSavedObject(Transform prefab, int ID, bool bDelayRestore = true)
    {
        Transform cClone = Instantiate(prefab) as Transform;
        Savable cSavable = cClone.GetComponentInChildren<Savable>();
        cSavable.ID = ID;

        // This is done because of this property "IgnoreStartInit" in ScriptedObject... 
        // Clone objects will overwrite stored states from Instantiate method and is undesirable...
        // Because spawning objects within scenes are set through the SaveLoad method's since the first  load
        if (bDelayRestore)
        {
            ScriptedObject cObject = cClone.GetComponentInChildren<ScriptedObject>();
            if (cObject)
            {
                cObject.DelayRestoreState = true;
            }
        }
    }

    /// <summary>
    /// Same as InstantiateSavedObject, but places the clone at the given position and rotation.
    /// </summary>
    void InstantiateSavedObjectAtPosition(Transform prefab, Vector3 pos, Quaternion rot, int ID, bool bDelayRestore = true)
    {
        Transform cClone = Instantiate(prefab, pos, rot) as Transform;
        Savable cSavable = cClone.GetComponentInChildren<Savable>();
        cSavable.ID = ID;
        
        // This is done because of this property "IgnoreStartInit" in ScriptedObject... 
        // Clone objects will overwrite stored states from Instantiate method and is undesirable...
        // Because spawning objects within scenes are set through the SaveLoad method's since the first  load
        if (bDelayRestore)
        {
            ScriptedObject cObject = cClone.GetComponentInChildren<ScriptedObject>();
            if (cObject)
            {
                cObject.DelayRestoreState = true;
            }
        }
    }
    
    /// <summary>
    /// Deactivates every savable's game object except App and DynamicCamera.
    /// </summary>
    void DeactivateSavables()
    {
        foreach (Savable incomingSavable in Savable.Savables)
            if (!(incomingSavable.ObjectToSave is App) &&
                !(incomingSavable.ObjectToSave is DynamicCamera))
            {
                incomingSavable.ObjectToSave.gameObject.SetActive(false);
            }
    }

    /// <summary>
    /// Reactivates the same set, each one to its own Active flag rather than to true.
    /// </summary>
    void ActivateSavables()
    {
        foreach (Savable incomingSavable in Savable.Savables)
            if (!(incomingSavable.ObjectToSave is App) &&
                !(incomingSavable.ObjectToSave is DynamicCamera))
            {
                incomingSavable.ObjectToSave.gameObject.SetActive(incomingSavable.ObjectToSave.Active);
            }
    }
    
    // This btw is the main restoration method...
    void RestoreStates(gameSnapshot snapshot)
    {
        // Destroy all in-progress particle effects in scene
        ParticleSystemDestroyer.DestroyParticles();

		// Restore all objects
		RestoreAllObjects(snapshot);

        // Restore all enabled savables' object state.
        // Collect all character controllers in currently loaded scene? So we can turn them all off during restoration...
        CharacterController[] characterControllerList = FindObjectsOfType(typeof(CharacterController)) as CharacterController[];
        // Records each CharacterController's enabled flag and turns every one off while states are
        // applied, so restored positions are set with no controller active. Afterwards, only
        // controllers still off are set back to their recorded flag.
        bool[] abControllerState = new bool[characterControllerList.Length];

        for (int i=0; i<characterControllerList.Length; ++i)
        {
            CharacterController cC  = characterControllerList[i];
            abControllerState[i]    = cC.enabled;
            cC.enabled              = false;
        }

        // Restore states...
        foreach (Savable savable in Savable.Savables)
        {
            // Each savable takes a clone of the first state with its ID. Those flagged
            // DelayRestoreState get the state without RestoreState, and savables with no matching
            // state are left as they are.
            foreach (ScriptedObjectState data in snapshot.m_lstStates)
                if (data.ID == savable.ID)
                {
                    savable.ObjectToSave.ObjectState = data.Clone();

                    if (savable.ObjectToSave.DelayRestoreState == false)
                        savable.ObjectToSave.RestoreState();
                    break;
                }
        }

        // When returning from directory, Abe should always be reset at next respawn position...
        if (App.abe.State == Character.States.Directory)
            App.abe.ResetAbeAfterDirectory();

        // Turn all character controllers back to their original state..
        for (int i=0; i<characterControllerList.Length; ++i)
        {
            CharacterController cC = characterControllerList[i];
            if (!cC.enabled)
                cC.enabled = abControllerState[i];
        }
    }

	/// <summary>
	/// Replaces m_checkPoint with clones of the checkpoint saved alongside the quick save.
	/// </summary>
	void CopyQuickSaveCheckpointBackToCheckpoint()
	{
		m_checkPoint = new gameSnapshot();

		foreach( ScriptedObjectState state in m_quickSaveCheckpoint.m_lstStates)
			m_checkPoint.m_lstStates.Add(state.Clone());
	}

    /// <summary>
    /// Restores the scene to the quick save, then puts back the checkpoint that was current when
    /// the quick save was taken.
    /// </summary>
    public void restartQuickSave()
    {
        m_eSavedRestoreType = m_saveGameType = eSaveGameType.eQuick;

        RestoreStates(m_quickSave);

		CopyQuickSaveCheckpointBackToCheckpoint();

        m_saveGameType = eSaveGameType.eInvalid;
    }

    /// <summary>
    /// Restores the scene to m_checkPoint, which is left unchanged.
    /// </summary>
    public void restartCheckpoint()
    {
        m_eSavedRestoreType = m_saveGameType = eSaveGameType.eCheckPoint;

        RestoreStates(m_checkPoint);

        m_saveGameType = eSaveGameType.eInvalid;
    }

    /// <summary>
    /// Records the state of the level being left into sceneSave at end of frame.
    /// </summary>
    public void SaveScene(SceneSave sceneSave)
    {
        m_eSavedRestoreType = m_saveGameType = eSaveGameType.eExitLevel;

		StartCoroutine(SaveSceneStateDelay(sceneSave));
    }

	IEnumerator SaveSceneStateDelay(SceneSave sceneSave)
	{
		yield return new WaitForEndOfFrame();

		// Appends clones, not live states, to the existing list without clearing it, so a reused
		// SceneSave builds up states. App is excluded and null objects are skipped.
		foreach( Savable save in Savable.Savables)
		{
            // should not save App state on scene load and should only save valid objets...
			if ( !(save.ObjectToSave is App) && save.ObjectToSave != null && save.ObjectToSave.UpdateState())
                sceneSave.m_savedata.m_lstStates.Add(save.ObjectToSave.ObjectState.Clone());
		}

        m_saveGameType = eSaveGameType.eInvalid;
	}

    /// <summary>
    /// The eEnterLevel tag makes RestoreAllObjects skip Slog spawning.
    /// </summary>
    public void RestoreScene(SceneSave save)
    {
        m_eSavedRestoreType = m_saveGameType = eSaveGameType.eEnterLevel;

        RestoreStates(save.m_savedata);
        m_saveGameType = eSaveGameType.eInvalid;
    }

    /// <summary>
    /// Same restore as RestoreScene but tagged eEnterLevelReset, so Slogs are respawned.
    /// </summary>
    public void ResetScene(SceneSave save)
    {
        m_eSavedRestoreType = m_saveGameType = eSaveGameType.eEnterLevelReset;

        RestoreStates(save.m_savedata);
        m_saveGameType = eSaveGameType.eInvalid;
    }

	/// <summary>
	/// True as soon as any of the slot files 1 to NUM_SAVE_SLOTS exists.
	/// </summary>
	public bool HasSavedData()
	{
        for (int i = 1; i <= App.NUM_SAVE_SLOTS; ++i)
        {
            if (DoesFileExist(App.getInstance().GetSaveSlotFilename(i)))
                return true;
        }

		return false;
	}
    #endregion

    #region Save slot selector methods...

    /// <summary>
    /// Loads slot summaries the first time; later calls only refresh the ones already held.
    /// </summary>
    public void InitSaveSlots()
    {
        if (m_cSaveSlots == null)
        {
            LoadSaveSlotData();
        }
        else
            m_cSaveSlots.RefreshSlots();
    }

    // Save Slots each contain a level name, save level (bit flag) and result score...
    void SaveSaveSlotData()
    {
        // Refreshes the current slot's summary before the write request. WriteSaveSlotData is
        // given no callback, so nothing runs after it.
        m_cSaveSlots.UpdateSlotData(App.getInstance().CurrentSaveSlot);
        SerializeSaveSlotData();
    }

    public void SerializeSaveSlotData()
    {
        WriteSaveSlotData();
    }

    void LoadSaveSlotData()
    {
        ReadSaveSlotData();
    }

    /// <summary>
    /// Need to auto migrate save slot 3 data into new... If save slot 3 file exists in current save system.
    /// </summary>
    void MigrateSaveV3ToV4()
    {
        // Runs only while the legacy combined slot file exists. The file is deleted at the end, so
        // the migration happens once.
        if (DoesFileExist(m_strSaveSlotFileName))
        {
            // Read in old save slot data file.
            FileStream slotOldDataFile = new FileStream(m_filePath + m_strSaveSlotFileName, FileMode.Open);
            byte[] slotOldDataBuffer = new byte[slotOldDataFile.Length];

            slotOldDataFile.Read(slotOldDataBuffer, 0, slotOldDataBuffer.Length);
            slotOldDataFile.Close();

            SaveSlotData slotData = new SaveSlotData();

            IOStream.Open(IOStream.IOMethod.Read, 0, slotOldDataBuffer);
            // The legacy summaries, one per slot, are inserted into each slot file below.
            if (IOStream.IOFileHeader(nUniqueSaveSlotID, nSaveSlotFileVersion))
            {
                slotData.IO();
            }

            IOStream.Close();

            for (int i = 1; i <= App.NUM_SAVE_SLOTS; ++i)
            {
                string strSaveSlot = App.getInstance().GetSaveSlotFilename(i);
                SaveSlotData.IndividualSaveSlotData indivSlotData = slotData.GetSaveSlotData(i);

                if (indivSlotData == null || !DoesFileExist(strSaveSlot))
                    continue;

                // Read save file one by one...
                FileStream saveSlotSaveDataFile = new FileStream(m_filePath + strSaveSlot, FileMode.Open);
                byte[] saveSlotSaveDataBuffer = new byte[saveSlotSaveDataFile.Length];

                saveSlotSaveDataFile.Read(saveSlotSaveDataBuffer, 0, saveSlotSaveDataBuffer.Length);
                saveSlotSaveDataFile.Close();

                // -1 means no rewrite. It becomes the position just after the header only for
                // files older than version 4, so current files are left alone.
                int nDataLen = -1;
                IOStream.Open(IOStream.IOMethod.Read, 0, saveSlotSaveDataBuffer);
                if (IOStream.IOFileHeader(nUniqueFileID, nFileVersion))
                {
                    if (IOStream.GetCurrentVersion() < 4)
                    {
                        nDataLen = IOStream.GetPosition();
                    }
                }
                IOStream.Close();

                // Save game is old version.
                if (nDataLen >= 0)
                {
                    IOStream.Open(IOStream.IOMethod.Write, m_nSaveSlotIOStreamSize);
                    if (IOStream.IOFileHeader(nUniqueFileID, nFileVersion))
                    {
                        indivSlotData.IO();
                        // Copies the old body from just after the header up to 4 bytes before the
                        // end, dropping the old checksum. For example, a 1000-byte file whose
                        // header ends at 12 contributes bytes 12 to 995, 984 bytes in all. A new
                        // header, the slot summary and a fresh checksum surround it.
                        IOStream.Write(ref saveSlotSaveDataBuffer, nDataLen, saveSlotSaveDataBuffer.Length - nDataLen - 4); // - 4 is to remove CRC32

                        IOStream.IOChecksum();

                        byte[] buffer = IOStream.GetIOStreamBuffer();
                        FileStream saveSlotFile = new FileStream(m_filePath + strSaveSlot, FileMode.Create);
                        saveSlotFile.Write(buffer, 0, buffer.Length);
                        saveSlotFile.Close();
                    }

                    IOStream.Close();
                }
            }

            // Since game is saving in new mode, we don't need to migrate anymore.
            EraseSaveSlotDataFile();
        }
    }


    /// <summary>
    /// Deletes the current slot file if present and tells the cloud about the change. It then
    /// deletes the legacy slot file when all slots are empty, or else requests a summary write; the
    /// in-memory snapshots are cleared either way.
    /// </summary>
    public void EraseCurrSaveFile()
    {
        App cApp = App.getInstance();

		string strFullName = cApp.m_strSaveFilePath;

		// Sometimes "SaveGame/SaveGame_{SLOT}.NnT"...
		if (DoesFileExist(strFullName))
        {
			File.Delete(m_filePath + strFullName);

			WriteToCloud(cApp.CurrentSaveSlot);

            if( m_cSaveSlots.AllSlotsEmpty() )
                EraseSaveSlotDataFile();
            else
            {
                // Always update save slot data?
                SerializeSaveSlotData();
            }
        }

        ClearSavedData();
    }

    /// <summary>
    /// Deletes the legacy combined slot file if it exists.
    /// </summary>
    public void EraseSaveSlotDataFile()
    {
        if (DoesFileExist(m_strSaveSlotFileName))
        {
            File.Delete(m_filePath + m_strSaveSlotFileName);
        }
    }
    #endregion

    #region Generic settings data - Unused play data
    /// <summary>
    /// Serializes and saves generic settings data.
    /// Generic settings are only enabled/disabled animations, music, etc.
    /// </summary>
    public void SerializeSettingsData()
    {
        WriteSettingsData();
    }
    #endregion

    /// <summary>
    /// Leaves settings at their defaults when no file exists.
    /// </summary>
    public void DeserializeSettingsData()
    {
        if (DoesFileExist(m_strSettingstFileName))
        {
            ReadSettingsData();
        }
    }

    /// <summary>
    /// Always reports not busy, including while a frame-delayed save is still pending.
    /// </summary>
    public bool IsBusy()
    {
        return false;
    }

	/// <summary>
	/// Empties the checkpoint and both quick-save snapshots in memory; no file is changed.
	/// </summary>
	void ClearSavedData()
	{
		ClearQuickSaveData();

		m_checkPoint = new gameSnapshot();
	}
	
	public void ClearQuickSaveData()
	{
		m_quickSave = new gameSnapshot();
		m_quickSaveCheckpoint = new gameSnapshot();
	}

    /// <summary>
    /// Creates the settings file when it is missing, storing OnInitSettings as its callback; when
    /// the file exists, OnInitSettings runs at once.
    /// </summary>
    public void CreateInitialSaveData()
    {
        if (DoesFileExist(m_strSettingstFileName) == false)
        {
            // Create an empty settings save data and then album
            WriteSettingsData(OnInitSettings);
        }
        else
        {
            OnInitSettings();
        }
    }

    /// <summary>
    /// Starting at 1 deletes every slot file but keeps the legacy combined file.
    /// </summary>
    void OnInitSettings()
    {
        EraseAllSlots(1);
    }

    /// <summary>
    /// Deletes one file per call and recurses. Slot 0 handles the legacy combined file, 1 to
    /// NUM_SAVE_SLOTS handle the slot files, and NUM_SAVE_SLOTS + 1 stops. With three slots, 0
    /// leads to 1, 2 and 3 and stops at 4. A negative start does nothing, and a missing file does
    /// not stop the chain.
    /// </summary>
    public void EraseAllSlots(int startSlot = 0)
    {
		if( startSlot == 0 )
		{
			if( DoesFileExist(m_strSaveSlotFileName))
			{
				File.Delete(m_filePath + m_strSaveSlotFileName);
				EraseAllSlots(startSlot+1);
			}
			else
			{
				EraseAllSlots(startSlot+1);
			}
				
		}
		else if( startSlot > 0 && startSlot < App.NUM_SAVE_SLOTS + 1)
		{
            if (DoesFileExist(App.getInstance().GetSaveSlotFilename(startSlot)))
            {
                File.Delete(m_filePath + App.getInstance().GetSaveSlotFilename(startSlot));
                EraseAllSlots(startSlot + 1);
            }
            else
            {
                EraseAllSlots(startSlot + 1);
            }
		}
    }

    /// <summary>
    /// Runs EraseAllSlots from m_eraseAllNext.
    /// </summary>
    public void OnEraseAllNext()
    {
        EraseAllSlots(m_eraseAllNext);
    }

    /// <summary>
    /// Clears the cross save. CopyCrossSaveToSlot reports an error until OnCrossSaveDataDownloaded
    /// or OnDeSerializedGameDataForCrossSave sets a new one.
    /// </summary>
    public void DownloadCrossSaveData()
    {
		m_crossSave = null;
    }

    /// <summary>
    /// Parses downloaded bytes into a new cross-save snapshot and passes its first state, taken as
    /// the App state, to the menu's cross-save slot. A bad header leaves m_crossSave null.
    /// </summary>
    public void OnCrossSaveDataDownloaded(ref byte[] bytes)
    {
        m_crossSave = new gameSnapshot();

        IOStream.Open(IOStream.IOMethod.Read, 0, bytes, true);
        if (IOStream.IOFileHeader(nCrossSaveUniqueFileID, nCrossSaveFileVersion))
        {            
            IOGameSnapshot(ref m_crossSave);

            if (App.getInstance().m_cMainMenuController != null)
                App.getInstance().m_cMainMenuController.m_cSaveSlotSelection.UpdateCrossSaveSlot(m_crossSave.m_lstStates[0] as App.AppObjectState);
        }
        else
        {
            m_crossSave = null;
            Debug.Log("DownloadCrossSaveData ERROR header failed");
        }

        IOStream.Close();
    }

    /// <summary>
    /// Loads a slot file with the cross-save callback, which extracts its App state; nothing
    /// happens when the file is missing.
    /// </summary>
    public void CopySlotToCrossSave(int slotId)
    {
        if (DoesFileExist(App. getInstance().GetSaveSlotFilename(slotId)))
        {
            DeSerializeGameData(App.getInstance().GetSaveSlotFilename(slotId), OnDeSerializedGameDataForCrossSave);
        }
    }

    /// <summary>
    /// After a successful load, picks the snapshot named by the file's most recent structure and
    /// keeps a clone of the first state with the App ID as a one-state cross save. It then
    /// serializes that cross save under the cross-save header. With Invalid as most recent, or with
    /// no App state, m_crossSave keeps its old value.
    /// </summary>
    public void OnDeSerializedGameDataForCrossSave()
    {
        if (!m_bSaveLoadError)
        {
            gameSnapshot sceneState = null;

            switch (m_saveGame.m_eSavedMostRecentSaveStructure)
            {
                case SaveStructureType.Quick:
                    sceneState = m_saveGame.quickSaveData.quickSave;
                    break;
                case SaveStructureType.Checkpoint:
                    sceneState = m_saveGame.checkpoint;
                    break;
            }

            if (sceneState != null)
            {
                // Need to retrieve the App state...
                foreach (ScriptedObjectState data in sceneState.m_lstStates)
                {
                    if (data.ID == 100001) // the ID that App.Start gives App
                    {
						m_crossSave = new gameSnapshot();
						m_crossSave.m_lstStates.Add(data.Clone());
						
						IOStream.Open(IOStream.IOMethod.Write, m_nCrossSaveIOStreamSize, null, true);
						if( IOStream.IOFileHeader( nCrossSaveUniqueFileID, nCrossSaveFileVersion))
						{
							IOGameSnapshot(ref m_crossSave);
						}
						IOStream.Close();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes slotId the current slot, clears its summary and writes the cross save into it through
    /// the same synchronous chain that SaveFile uses. Nothing happens when there is no cross save.
    /// </summary>
    public void CopyCrossSaveToSlot( int slotId )
	{
        if (m_crossSave != null)
        {
            App.getInstance().CurrentSaveSlot = slotId;

            // Need to store the data into the correct save slot...
            m_cSaveSlots.EraseData(slotId, false);
            WriteSaveSlotData(SaveFileSlotSavedForCrossSave);
		}
        else
        {
            Debug.Log("CopyCrossSaveToSlot ERROR no cross save data found");
        }
	}

	/// <summary>
	/// Writes a slot file whose checkpoint is the one-state cross save, marked most recent, with
	/// the in-memory quick-save snapshots alongside.
	/// </summary>
	public void SaveFileSlotSavedForCrossSave()
	{
		m_saveGame.m_eSavedMostRecentSaveStructure = SaveStructureType.Checkpoint;
		m_saveGame.quickSaveData.quickSave = m_quickSave;
		m_saveGame.quickSaveData.quickSaveCheckpoint = m_quickSaveCheckpoint;
		m_saveGame.checkpoint = m_crossSave;
		
		SerializeGameData(App.getInstance().m_strSaveFilePath, new OnSerializedGameDataDelegate(OnSerializedGameDataForCrossSave));
	}

    /// <summary>
    /// Fills the slot summary from the cross save's App state rather than from the live game,
    /// refreshes the menu if present, then requests a summary write.
    /// </summary>
    public void OnSerializedGameDataForCrossSave()
    {
        m_cSaveSlots.UpdateSlotDataFromAppObjectState(App.getInstance().CurrentSaveSlot, m_crossSave.m_lstStates[0] as App.AppObjectState);
        if (App.getInstance().m_cMainMenuController != null)
        {
            App.getInstance().m_cMainMenuController.InitSaveSlotUI();
        }

        SerializeSaveSlotData();
    }
    #endregion
}
