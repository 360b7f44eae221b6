/*
 * Routes gameplay events between scene objects through a static queue: Input records an event
 * against the calling game object, and ProcessEvents later hands each queued event to that
 * object's ScriptedEvent, whose ProcessInput fires the outputs of every configured input that
 * matches. An output fires by sending or broadcasting a Unity message named after its
 * ScriptedEventMethod member to a target transform, passing the first non-empty parameter list.
 * When no target is set, the message goes to the App object's transform. Physics trigger contacts
 * become TriggerEnter and TriggerExit events carrying a one-bit mask for the kind of creature
 * involved, and inputs can filter on that mask. Because events wait in the queue, nothing fires
 * until ProcessEvents runs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Scripted Event/Scripted Event")]
public class ScriptedEvent : MonoBehaviour
{
    #region External ScriptedEvent Interface

    #region Scripted Event Enums

    /// <summary>
    /// One bit per kind of object that can touch a trigger. CreateTriggerMask yields at most one
    /// bit, while an input's mask may combine several so that it reacts to any of them. All sets
    /// every bit, including the sign bit; the int.MaxValue used as a default elsewhere leaves only
    /// the sign bit clear, and both cover every defined member.
    /// </summary>
    public enum ScriptedEventMask
    {
        Abe             = (1 << 0),
        Elum            = (1 << 1),
        Sligs           = (1 << 2),
        Slogs           = (1 << 3),
        Scrabs          = (1 << 4),
        Paramite        = (1 << 5),
        MudokonSlave    = (1 << 6),
        MudokonNative   = (1 << 7),
        Impender        = (1 << 8),
        AbeElum         = (1 << 9),
        AkSoundEvent    = (1 << 10),
        All             = ~0,
    }

    /// <summary>
    /// Members double as Unity message names, because ProcessInput sends OutputEvent.ToString(), so
    /// renaming one changes which method receives it. Unity stores serialized enum fields by their
    /// integer value, so inserting or reordering members would remap events already set up in
    /// scenes; new members go at the end.
    /// </summary>
    public enum ScriptedEventMethod
    {
        DoorEnter,
        DoorExit,

        DoorOpen,
        DoorClose,

        DoorLock,
        DoorUnlock,
        DoorToggleLock,

        LeverPulled,
        LeverEnable,
        LeverDisable,
        LeverToggleEnableDisable,

        TrapdoorOpen,
        TrapdoorClose,
        TrapdoorActivate,

        ElectricGateEnable,
        ElectricGateDisable,
        ElectricGateToggle,

        CameraSetLookAtTarget,
        CameraSetFollowTarget,

        ElevatorEnterStation,
        ElevatorExitStation,

        ElevatorPassengerEnter,
        ElevatorPassengerExit,
        ElevatorMoveToStation,

        TriggerEnter,
        TriggerExit,
        TriggerStay,

        SpawnerEnable,
        SpawnerDisable,
        SpawnerActivate,

        FlyingMineActivate,
        GrinderToggleSpeed,

        CargoElevatorOpen,
        CargoElevatorClose,

        GrinderActivate,
        ElevatorToggleStation,

        SwitchLevel,
        StreamLevel,

        WellToggleOn,

        ChimeBellsTunePlayed,

        EnterPortal,
        ExitPortal,

        EnterWell,
        ExitWell,

        ChimeBellsUnlock,

        PasswordDirectoryActivated,
        PowerDownDirectoryActivated,
        Activate,
        Deactivate,
        RingBell,
        Summon,
        ScannerDetection,
        StartEvent,
        StopEvent,

        SligLockUnlocked,
        FlintLockActivated,

        CreateShockwave,
        ZulagLockActivated,
        AlarmActivate,

        MineSwapSpline,
        SlogKennelActivate,

        startGasTimer,
        FlyingMineActivateContinuous,

        TransitionRipple,
        TransitionFade,
        TransitionLoadingScreen,
        PlayMovie,

        LevelLoaded,
        PlayAnimation,
        ScrabSentryGiveChase,

        SetZulagReturnFlag,

        HatchEntered,
        CargoElevatorStartMovingIn,
        CargoElevatorStartMovingOut,
        CargoElevatorReachedTarget,

        ElumBellActivate,
        ElumBellStruck,

        CompletedChapter,

        ParaTempleComplete,
        ScrabTempleComplete,

        ShakeCamera,

        ScrabFightMudokonActivate,

        AbeFallImmune,

        CheckPoint,
        CargoElevatorReachedInitialPosition,
        AnimationFinished,

        StartLevelMusic,
        StopLevelMusic,

        TriggerSoundEvent,
        MovieFinished,

        KillRemainingRFMuds,

        ChangeLevelMusic,

        StopGasTimer,

        AlarmDeActivate,

        WellOn,
        WellOff,

        ChangeListener,
        ResetListener,

        EntryPointEnter,
        PlayMusicEventTrigger,

        BoardroomGlukkonsActive,

        TriggerSoundEventOneShot,
        PauseSligSounds,
        ResumeSligSounds,
        TimedMovieSoundEvent,
        MoEntranceClose,
        MoEntranceLock,
        SligSoundEvent,

        ActivateTrialEffect,

        TriggerObjectSoundEvent,
        TriggerDisable,

        PauseCharacterSounds,
        ResumeCharacterSounds,

        ClearAbePickups,

        GeneratorDisable,
        GeneratorStopped,

        DisableQuickSave,
        EnableQuickSave,
        TriggerGlukkonChatterVO,

        DisableQuickSaveBoardroom,
        EnableQuickSaveBoardroom,

        AlfEnteredPortal,
        SetAlfDLCReturnFlag,
        ClearSceneStateData,
        AlfDLCCompleted,

        SwitchSplitLevel,

        StartLevelMusicNextUpdate,

        TriggerTutorialPopup,
    }

    #endregion

    /// <summary>
    /// When false, physics contacts queue nothing, but events can still arrive through Input.
    /// </summary>
    public bool m_bUsePhysicsTriggers = true;

    /// <summary>
    /// Field initializers run before this body, so the list exists here. An empty list gets one
    /// default input, which in turn starts with one default output.
    /// </summary>
    public ScriptedEvent()
    {
        if(m_lstScriptedInputs.Count == 0)
        {
            m_lstScriptedInputs.Add(new ScriptedInput());
        }
    }

    /// <summary>
    /// Holds the game object rather than the component, so delivery looks the component up again at
    /// that time.
    /// </summary>
    private struct sScriptedEventMessage
    {
        public GameObject gameObject;
        public ScriptedEventMethod inputMethod;
        public ScriptedEventMask inputMask;
    }

    /// <summary>
    /// Shared by every ScriptedEvent instance. Input appends to it, ProcessEvents drains it in
    /// arrival order, and ClearEvents drops everything without delivery.
    /// </summary>
    private static List<sScriptedEventMessage> scriptedEventMessages = new List<sScriptedEventMessage>();

    /// <summary>
    /// Queues the event instead of handling it at once, so outputs fire only when ProcessEvents
    /// next runs, in queue order across all objects.
    /// </summary>
    public void Input(ScriptedEventMethod eInputMethod, ScriptedEventMask eInputMask)
    {
        sScriptedEventMessage msg = new sScriptedEventMessage();
        msg.gameObject = gameObject;
        msg.inputMethod = eInputMethod;
        msg.inputMask = eInputMask;

        scriptedEventMessages.Add(msg);
    }

    public static void ProcessEvents()
    {
        // Count is re-read on every pass, so events queued by outputs during this loop are
        // delivered in the same call before the list is cleared.
        for(int i = 0; i < scriptedEventMessages.Count; i++)
        {
            // Unity's bool conversion is false for destroyed objects, so messages from objects
            // destroyed after queuing are skipped.
            if(scriptedEventMessages[i].gameObject)
            {
                ScriptedEvent scriptEvent = scriptedEventMessages[i].gameObject.GetComponent<ScriptedEvent>();

                // Events for objects that are inactive at delivery time are discarded rather than
                // kept for later.
                if(scriptEvent && scriptEvent.gameObject.activeInHierarchy)
                {
                    scriptEvent.ProcessInput(scriptedEventMessages[i].inputMethod, scriptedEventMessages[i].inputMask);
                }
            }
        }

        scriptedEventMessages.Clear();
    }

    /// <summary>
    /// Every event queued so far is lost without firing any output.
    /// </summary>
    public static void ClearEvents()
    {
        scriptedEventMessages.Clear();
    }

    #endregion

    #region Scripted Input

    /// <summary>
    /// One rule of the component: when an event equal to InputEvent arrives, each of its outputs
    /// fires in list order.
    /// </summary>
    [System.Serializable]
    public class ScriptedInput
    {
        #region Scripted Output

        /// <summary>
        /// One action of an input: the message to send, where to send it, and its parameter lists.
        /// ProcessInput passes at most one list, preferring strings, then objects, then bytes, then
        /// floats.
        /// </summary>
        [System.Serializable]
        public class ScriptedOutput
        {
            public ScriptedOutput()
            {

            }

            [SerializeField]
            private ScriptedEventMethod     m_eOutputEvent;

            [SerializeField]
            private Transform               m_cOutputTransform;

            public ScriptedEventMethod OutputEvent
            {
                set { m_eOutputEvent = value; }
                get { return m_eOutputEvent; }
            }

            public Transform OutputTransform
            {
                set { m_cOutputTransform = value; }
                get { return m_cOutputTransform; }
            }

            [SerializeField] 
            private List<UnityEngine.Object> m_lstObjects = new List<UnityEngine.Object>();
            public List<UnityEngine.Object> Objects
            {
                get { return m_lstObjects; }
            }

            public void AddObject()
            {
                m_lstObjects.Add(new UnityEngine.Object());
            }

            public void RemoveObject(int nIndex)
            {
                m_lstObjects.RemoveAt(nIndex);
            }

            [SerializeField] 
            private List<byte> m_lstBytes = new List<byte>();
            public List<byte> Bytes
            {
                get { return m_lstBytes; }
            }

            public void AddByte()
            {
                m_lstBytes.Add(0);
            }

            public void RemoveByte(int nByte)
            {
                m_lstBytes.RemoveAt(nByte);
            }

            [SerializeField] 
            private List<float> m_lstFloats = new List<float>();
            public List<float> Floats
            {
                get { return m_lstFloats; }
            }

            public void AddFloat()
            {
                m_lstFloats.Add(0);
            }

            public void RemoveFloat(int nFloat)
            {
                m_lstFloats.RemoveAt(nFloat);
            }

            [SerializeField] 
            private List<string> m_lstStrings = new List<string>();
            public List<string> Strings
            {
                get { return m_lstStrings; }
            }

            public void AddString()
            {
                string sStringToAdd = string.Empty;
                m_lstStrings.Add(sStringToAdd);
            }

            public void RemoveString(int nIndex)
            {
                m_lstStrings.RemoveAt(nIndex);
            }

            public void ClearOutputParameters()
            {
                m_lstObjects.Clear(); 
                m_lstBytes.Clear();
            }
        }
        #endregion

        [SerializeField] 
        private ScriptedEventMethod     m_eInputEvent;

        /// <summary>
        /// Defaults to every bit but the sign bit, so a new input reacts to any recognized kind.
        /// The mask only matters for the three trigger events.
        /// </summary>
        [SerializeField] 
        private ScriptedEventMask       m_eInputMask = (ScriptedEventMask)int.MaxValue;

        [SerializeField] 
        private List<ScriptedOutput> m_lstScriptedOutputs = new List<ScriptedOutput>();

        public ScriptedEventMask InputMask
        {
            get { return m_eInputMask; }
            set { m_eInputMask = value; }
        }

        public ScriptedEventMethod InputEvent
        {
            set { m_eInputEvent = value; }
            get { return m_eInputEvent; }
        }

        public ScriptedInput()
        {
            if (m_lstScriptedOutputs.Count == 0)
            {
                m_lstScriptedOutputs.Add(new ScriptedOutput());
            }
        }

        public List<ScriptedOutput> ScriptedOutputs
        {
            get { return m_lstScriptedOutputs; }
        }
    }

    #endregion

    #region Public Properties

    public List<ScriptedEvent.ScriptedInput> ScriptedInputs
    {
        get { return m_lstScriptedInputs; }
    }

    #endregion

    #region Private Members

    [SerializeField]
    private List<ScriptedInput> m_lstScriptedInputs = new List<ScriptedInput>();

    #endregion

    #region Private Methods
    /// <summary>
    /// Walks the inputs in list order and fires every input whose event matches, so two inputs on
    /// the same event both run. For trigger events, an input is skipped unless its mask shares a
    /// bit with the incoming one. For example, a Slig gives mask 4, which fails an input set to
    /// Abe|Elum (3) but passes the default mask. All other events ignore the mask.
    /// </summary>
    public void ProcessInput(ScriptedEventMethod eInputMethod, ScriptedEventMask eInputMask)
    {
        for(int nScriptedInput = 0; nScriptedInput < ScriptedInputs.Count; nScriptedInput++)
        {
            ScriptedInput scriptedInput = ScriptedInputs[nScriptedInput];

            if (scriptedInput.InputEvent == eInputMethod)
            {
                if ((eInputMethod == ScriptedEventMethod.TriggerEnter || eInputMethod == ScriptedEventMethod.TriggerExit || eInputMethod == ScriptedEventMethod.TriggerStay) && (eInputMask & scriptedInput.InputMask) == 0)
                {
                    continue;
                }

                for (int nScriptedOutput = 0; nScriptedOutput < scriptedInput.ScriptedOutputs.Count; nScriptedOutput++)
                {
                    ScriptedInput.ScriptedOutput scriptedOutput = scriptedInput.ScriptedOutputs[nScriptedOutput];

                    Transform t = scriptedOutput.OutputTransform;
                    // Outputs with no target go to the App object's transform, so the message
                    // reaches whatever handlers live in that hierarchy.
                    if(t == null)
                    {
                        t = App.getInstance().transform;
                    }

                    if (t != null)
                    {
                        // BroadcastMessage also reaches every child of the target. Only the first
                        // non-empty list is sent, so an output holding both strings and floats
                        // passes only its strings.
                        if (t.gameObject.activeInHierarchy && scriptedOutput.Strings.Count > 0)
                        {
                            t.BroadcastMessage(scriptedOutput.OutputEvent.ToString(), scriptedOutput.Strings);
                        }
                        else if (t.gameObject.activeInHierarchy && scriptedOutput.Objects.Count > 0)
                        {
                            t.BroadcastMessage(scriptedOutput.OutputEvent.ToString(), scriptedOutput.Objects);
                        }
                        else if (t.gameObject.activeInHierarchy && scriptedOutput.Bytes.Count > 0)
                        {
                            t.BroadcastMessage(scriptedOutput.OutputEvent.ToString(), scriptedOutput.Bytes);
                        }
                        else if (t.gameObject.activeInHierarchy && scriptedOutput.Floats.Count > 0)
                        {
                            t.BroadcastMessage(scriptedOutput.OutputEvent.ToString(),scriptedOutput.Floats);
                        }
                        else if (scriptedOutput.OutputEvent == ScriptedEventMethod.Activate)
                        {
                            if (scriptedOutput.OutputTransform != null)
                            {
                                ScriptedObject scriptObj = scriptedOutput.OutputTransform.GetComponent<ScriptedObject>();

                                if (scriptObj != null)
                                {
                                    scriptObj.Activate();
                                }
                            }
                        }
                        else if (t.gameObject.activeInHierarchy)
                        {
                            // Seems like doing a Send causes an error when target doesn't have matching method 
                            t.SendMessage(scriptedOutput.OutputEvent.ToString());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks components in a fixed order and returns the bit of the first kind found, so an object
    /// carrying two kinds reports only the earlier one. Abe counts only while active in gameplay,
    /// otherwise the checks go on. Impender is also searched for in children. An unrecognized
    /// object yields 0, which fails the mask test of every trigger input in ProcessInput.
    /// </summary>
    public ScriptedEventMask CreateTriggerMask(GameObject obj)
    {
        Abe abe = obj.GetComponent<Abe>();
        if(abe != null && abe.IsActiveInGameplay())
        {
            return ScriptedEventMask.Abe;
        }

        Elum elum = obj.GetComponent<Elum>();
        if(elum != null)
        {
            return ScriptedEventMask.Elum;
        }

        Slig slig = obj.GetComponent<Slig>();
        if(slig != null)
        {
            return ScriptedEventMask.Sligs;
        }

        Scrab scrab = obj.GetComponent<Scrab>();
        if(scrab != null)
        {
            return ScriptedEventMask.Scrabs;
        }

        Slog slog = obj.GetComponent<Slog>();
        if(slog != null)
        {
            return ScriptedEventMask.Slogs;
        }

        MudokonSlave mod = obj.GetComponent<MudokonSlave>();
        if(mod != null)
        {
            return ScriptedEventMask.MudokonSlave;
        }

        MudokonNative mud = obj.GetComponent<MudokonNative>();
        if(mud != null)
        {
            return ScriptedEventMask.MudokonNative;
        }

        Impender imp = obj.GetComponentInChildren<Impender>();
        if(imp != null)
        {
            return ScriptedEventMask.Impender;
        }

        AbeElum abeElum = obj.GetComponent<AbeElum>();
        if(abeElum != null)
        {
            return ScriptedEventMask.AbeElum;
        }

        Paramite para = obj.GetComponent<Paramite>();
        if(para != null)
        {
            return ScriptedEventMask.Paramite;
        }

        AkSoundEvent akSoundEvent = obj.GetComponent<AkSoundEvent>();
        if(akSoundEvent != null)
        {
            return ScriptedEventMask.AkSoundEvent;
        }

        return (ScriptedEventMask)0;
    }

    /// <summary>
    /// Queues TriggerEnter with the mask of the entering collider's object; outputs fire later, in
    /// ProcessEvents.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        if(m_bUsePhysicsTriggers)
        {
            ScriptedEventMask triggerMask = CreateTriggerMask(collider.gameObject);
            Input(ScriptedEventMethod.TriggerEnter, triggerMask);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if(m_bUsePhysicsTriggers)
        {
            ScriptedEventMask triggerMask = CreateTriggerMask(collider.gameObject);
            Input(ScriptedEventMethod.TriggerExit, triggerMask);
        }
    }

    /// <summary>
    /// Its name matches the TriggerDisable event, so an output with that event sent here by
    /// SendMessage deactivates this object. After that, ProcessEvents drops any events still queued
    /// for it.
    /// </summary>
    public void TriggerDisable()
    {
        this.gameObject.SetActive( false );
    }

    /// <summary>
    /// Queues an event on this object's ScriptedEvent with mask int.MaxValue, which passes the
    /// trigger check of any input whose mask is non-zero.
    /// </summary>
    private void TriggerScriptedEvent(ScriptedEventMethod method)
    {
        ScriptedEvent scriptedEvent = GetComponent<ScriptedEvent>();
        if (scriptedEvent != null)
        {
            scriptedEvent.Input(method, (ScriptedEventMask)int.MaxValue);
        }
    }
    #endregion
}
