/*
 * Drives a Mudokon native NPC as a JAW state machine. Start registers an Enter/Execute/Exit trio
 * for each state, and m_state mirrors which one is active. Each frame, Update measures the
 * player's distance and approach and reacts to heard follow-me and fart words. checkAbeMovement
 * can then force idle or slingshot states before base.Update runs. Gamespeak states fire an
 * animator trigger and wait for the animator to settle back in idle, chaining a greeting, whistle
 * challenges checked through Ear2, and finally an outcome: a spirit-ring transfer, meditation or a
 * lever pull. MudokonNativeObjectState snapshots fields, timers and live effects so RestoreState
 * can rebuild sounds and effect objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent( typeof( Animator ) )]
[AddComponentMenu( "Scripts/Characters/Mudokon Native" )]
[System.Serializable]
public class MudokonNative : Character
{
    /// <summary>
    /// Registry of every live native, shared across instances. Awake adds each instance and
    /// OnDestroy removes it, so the list only holds objects that have not been destroyed.
    /// </summary>
    public static List<MudokonNative> m_lstMudokonNatives = new List<MudokonNative>();

    /// <summary>
    /// Animator state hashes in "Layer.State" form. They are compared against
    /// m_cCurrentStateInfo.nameHash, so each string must match the animator controller's layer and
    /// state names exactly or the comparisons never succeed.
    /// </summary>
    static int m_idleState = Animator.StringToHash( "Base Layer.Idle" );
    static int m_SlingShotIdleState = Animator.StringToHash( "Sling Shot.Sling Shot Idle" );
    static int m_SlingShotAimState = Animator.StringToHash( "Sling Shot.Sling Shot Aim" );
    static int m_SlingShotFireState = Animator.StringToHash( "Sling Shot.Sling Shot Fire" );
    static int m_nLeverRightState = Animator.StringToHash( "Lever.Lever Right" );
    static int m_nLeverLeftState = Animator.StringToHash( "Lever.Lever Left" );
    /// <summary>
    /// The four meditate hashes (two per layer) are only used by MeditateExecute to detect that a
    /// meditate pose has actually been reached before its looping sound starts.
    /// </summary>
    static int m_nMeditateLeftState = Animator.StringToHash( "Meditating.Meditate Left" );
    static int m_nMeditateRightState = Animator.StringToHash( "Meditating.Meditate Right" );
    static int m_nSlingshotMeditateLeftState = Animator.StringToHash( "SlingShot Meditate.Meditate Left" );
    static int m_nSlingshotMeditateRightState = Animator.StringToHash( "SlingShot Meditate.Meditate Right" );

    /// <summary>
    /// Chosen in the inspector; Start uses it to pick the first state and the idle hash, and the
    /// recovery states use it to decide where to return.
    /// </summary>
    public enum InitialStateType
    {
        Idle,
        Slingshot,
        Meditating
    }

    /// <summary>
    /// What the native does once PerformOutcomeExecute runs, either after a solved challenge or
    /// directly for the Automatic trigger.
    /// </summary>
    public enum OutcomeType
    {
        SpiritRing,
        LowerSlingshot,
        PullLever
    }

    [SerializeField] private InitialStateType m_initialState;
    public InitialStateType initialState
    {
        get { return m_initialState; }
        set { m_initialState = value; }
    }

    /// <summary>
    /// Radius in world units within which the slingshot native shoots; Update compares squared
    /// distances against shootRange * shootRange. It also sets the landing point computed in Start.
    /// </summary>
    [SerializeField] private float m_shootRange = 1.0f;
    public float shootRange
    {
        get { return m_shootRange; }
        set { m_shootRange = value; }
    }

    /// <summary>
    /// How the native is engaged. Automatic skips the challenge and goes straight to the outcome
    /// from Idle. The other two values first greet the player and then run the whistle challenge.
    /// </summary>
    public enum TriggerType
    {
        SimonSays,
        SecretPassword,
        Automatic
    }
    [SerializeField] private TriggerType m_trigger = TriggerType.Automatic;

    public TriggerType trigger
    {
        get { return m_trigger; }
        set { m_trigger = value; }
    }

    /// <summary>
    /// Sequence read one character at a time by DoPasswordExecute and SimonSaysExecute. A '1' means
    /// whistle 1 and any other character means whistle 2; a fart is always expected after the last
    /// character. An empty string therefore asks for just a fart.
    /// </summary>
    [SerializeField] private string m_password = String.Empty;

    public string password
    {
        get { return m_password; }
        // Null is stored as an empty string so password.Length can be read without a null check.
        set { m_password = ( value != null ) ? value : String.Empty; }
    }

    [SerializeField] private MudokonNative.OutcomeType m_outcome;

    public MudokonNative.OutcomeType outcome
    {
        get { return m_outcome; }
        set { m_outcome = value; }
    }

    /// <summary>
    /// Logical state labels, one per registered JAW state. Each Enter method writes its own value
    /// into m_state, and Update, checkAbeMovement and the save data read it.
    /// </summary>
    public enum k
    {
        GamespeakHello = 0,
        GamespeakPassword,
        GamespeakWhistle1,
        GamespeakWhistle2,
        GamespeakFart,
        GamespeakOk,
        GamespeakUh,

        Idle,
        Confused,
        NoFollow,
        FartResponse,
        Interrupted,

        SlingShotIdle,
        SlingShotAim,
        SlingShotShoot,

        Meditate,
        Bees,

        StartPassword,
        DoPassword,
        WaitForResponse,
        SimonSays,

        PerformOutcome,
        PullLeverLeft,
        PullLeverRight,
        TransferSpiritRings,
    }

    /// <summary>
    /// Mirrors the active state, but only the Enter methods write it. RestoreState copies the saved
    /// value straight back without re-entering a state.
    /// </summary>
    public k m_state = k.Idle;
    /// <summary>
    /// Seconds SimonSaysExecute waits in each SimonSays visit before the native voices the next
    /// whistle or the fart.
    /// </summary>
    public float m_whistleDelay = 2.0f;
    /// <summary>
    /// Seconds the Confused, FartResponse, Interrupted and NoFollow states hold before returning,
    /// measured with m_confusedTimer.
    /// </summary>
    public float m_confusedTime = 2.0f;

    /// <summary>
    /// Lever notified by the PullLever states; it must be assigned when outcome is PullLever.
    /// </summary>
    public Lever m_lever;

    /// <summary>
    /// True once GamespeakOkEnter runs. From then on Update ignores follow-me and fart words, and
    /// checkAbeMovement stops forcing states.
    /// </summary>
    public bool PasswordComplete
    {
        get { return m_passwordCompleted; }
    }

    /// <summary>
    /// Holds the AnimatorFlag names except None and NumItems, filled in Awake. Its length of 21
    /// must equal that count, or Awake overruns the array when a flag is added.
    /// </summary>
    private string[] m_astrAnimatorFlags = new string[21];

    public enum AnimatorFlag
    {
        None,
        tIdle,
        tSlingShotIdle,
        tSlingShotAim,
        tSlingShotShoot,
        tMeditateRight,
        tMeditateLeft,
        tBees,
        tHello,
        tPassword,
        tUhuh,
        tOK,
        tWhistle1,
        tWhistle2,
        tFart,
        tChant,
        tLeverRight,
        tLeverLeft,
        tConfused,
        tFartResponse,
        tNoFollow,
        tInterrupted,

        NumItems	
    }

    /// <summary>
    /// Resets every named animator parameter to false so that a stale request cannot fire alongside
    /// the next one.
    /// </summary>
    private void ClearAnimatorFlags()
    {
        for( int iFlag = 0; iFlag < m_astrAnimatorFlags.Length; iFlag++ )
        {
            m_cAnimator.SetBool( m_astrAnimatorFlags[ iFlag ], false );
        }
    }

    /// <summary>
    /// The enum member's name is used as the animator parameter name, so AnimatorFlag names must
    /// match the controller's parameters exactly. Clearing first keeps a single request active.
    /// </summary>
    private void SetAnimatorFlag( AnimatorFlag eAnimatorFlag )
    {
        // Set the appropriate flag
        ClearAnimatorFlags();

        // Currently only one animator flag set at a time!
        m_cAnimator.SetTrigger( eAnimatorFlag.ToString() );
    }

    /// <summary>
    /// Adds a second request on top of one just set. The PullLever states use this to queue the
    /// return-to-idle trigger behind the lever trigger.
    /// </summary>
    private void SetAnimatorFlagNoClear( AnimatorFlag eAnimatorFlag )
    {
        // Set the appropriate flag only
        m_cAnimator.SetTrigger( eAnimatorFlag.ToString() );
    }

    /// <summary>
    /// Two-stage spirit-ring timing. m_cStartTransferTimer delays the ring effect by
    /// m_fStartTransferTime after the chant starts. m_cTransferTimer then runs for
    /// m_fTransferDuration, which TransferSpiritRing replaces with the effect's own duration.
    /// </summary>
    private Timer m_cTransferTimer = TimerManager.GetTimer(false);
    private float m_fTransferDuration = 1.0f;
    private Timer m_cStartTransferTimer = TimerManager.GetTimer(false);
    public float m_fStartTransferTime = 1.0f;

    public Transform m_cSlingShot;
    /// <summary>
    /// Offset added to the native's position when spawning chant particles, both in
    /// TransferSpiritRingsEnter and when restoring a save.
    /// </summary>
    public Vector3 chantEffectPosition = Vector3.zero;

    public override void Awake()
    {
        m_lstMudokonNatives.Add( this );

        int iFlag = 0;
        // Enum.GetNames returns the names in declaration order, so array slot i holds the i-th
        // real flag after None is skipped.
        foreach( string strModeName in Enum.GetNames( typeof( AnimatorFlag ) ) )
        {
            if ( strModeName != AnimatorFlag.None.ToString() && strModeName != AnimatorFlag.NumItems.ToString() )
            {
                m_astrAnimatorFlags[ iFlag ] = strModeName;
                iFlag++;
            }
        }
        base.Awake();
    }

    public override void OnDestroy()
    {
        m_lstMudokonNatives.Remove( this );
        base.OnDestroy();
    }        

    public override void Start()
    {
        // Sets the "mudokon_native" sound switch to the enum member's name, so voiceOverSwitches
        // names must match the sound bank's switch values.
        AkSoundEngine.SetSwitch( "mudokon_native", m_voiceOver.ToString(), gameObject );
        // Each state maps to its Enter/Execute/Exit callbacks. A state missing from this table
        // cannot be reached by SetState or ReInitStateMachine.
        Dictionary<JAWStateMachine.SMStates, JAWState> difDict = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
        difDict.Add(JAWStateMachine.SMStates.MudokonNativeIdle, new JAWState(IdleEnter, IdleExecute, IdleExit));
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeConfused, new JAWState( ConfusedEnter, ConfusedExecute, ConfusedExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeNoFollow, new JAWState( NoFollowEnter, NoFollowExecute, NoFollowExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeFartResponse, new JAWState( FartResponseEnter, FartResponseExecute, FartResponseExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeInterrupted, new JAWState( InterruptedEnter, InterruptedExecute, InterruptedExit ) );
        difDict.Add(JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, new JAWState(SlingShotIdleEnter, SlingShotIdleExecute, SlingShotIdleExit));
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeSlingShotAim, new JAWState( SlingShotAimEnter, SlingShotAimExecute, SlingShotAimExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeSlingShotShoot, new JAWState( SlingShotShootEnter, SlingShotShootExecute, SlingShotShootExit ) );
        difDict.Add(JAWStateMachine.SMStates.MudokonNativeGamespeakFart, new JAWState(GamespeakFartEnter, GamespeakFartExecute, GamespeakFartExit));
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeGamespeakHello, new JAWState( GamespeakHelloEnter, GamespeakHelloExecute, GamespeakHelloExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeGamespeakOK, new JAWState( GamespeakOkEnter, GamespeakOkExecute, GamespeakOkExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeGamespeakPassword, new JAWState( GamespeakPasswordEnter, GamespeakPasswordExecute, GamespeakPasswordExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeGamespeakUh, new JAWState( GamespeakUhEnter, GamespeakUhExecute, GamespeakUhExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeGamespeakWhistle1, new JAWState( GamespeakWhistle1Enter, GamespeakWhistle1Execute, GamespeakWhistle1Exit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeGamespeakWhistle2, new JAWState( GamespeakWhistle2Enter, GamespeakWhistle2Execute, GamespeakWhistle2Exit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeMeditate, new JAWState( MeditateEnter, MeditateExecute, MeditateExit ) );
        difDict.Add(JAWStateMachine.SMStates.MudokonNativeBees, new JAWState(BeesEnter, BeesExecute, BeesExit));
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeDoPassword, new JAWState( DoPasswordEnter, DoPasswordExecute, DoPasswordExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativePerformOutcome, new JAWState( PerformOutcomeEnter, PerformOutcomeExecute, PerformOutcomeExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativePullLeverLeft, new JAWState( PullLeverLeftEnter, PullLeverLeftExecute, PullLeverLeftExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativePullLeverRight, new JAWState( PullLeverRightEnter, PullLeverRightExecute, PullLeverRightExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeSimonSays, new JAWState( SimonSaysEnter, SimonSaysExecute, SimonSaysExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeStartPassword, new JAWState( StartPasswordEnter, StartPasswordExecute, StartPasswordExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeTransferSpiritRings, new JAWState( TransferSpiritRingsEnter, TransferSpiritRingsExecute, TransferSpiritRingsExit ) );
        difDict.Add( JAWStateMachine.SMStates.MudokonNativeWaitForResponse, new JAWState( WaitForResponseEnter, WaitForResponseExecute, WaitForResponseExit ) );

        // Chooses the first state. m_thisIdleState is the animator idle hash that the gamespeak
        // and lever states wait for before moving on: the base-layer idle for Idle natives and the
        // slingshot-layer idle for Slingshot natives.
        switch( initialState )
        {
            case InitialStateType.Idle:
                {
                    Init(difDict, JAWStateMachine.SMStates.MudokonNativeIdle, Types.MudokonNative, 0.08f);
                    m_thisIdleState = m_idleState;
                    break;  
                }
            case InitialStateType.Slingshot:
                {
                    Init( difDict, JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, Types.MudokonNative, 0.08f );
                    m_thisIdleState = m_SlingShotIdleState;
                    break;
                }
            case InitialStateType.Meditating:
                {
                    Init( difDict, JAWStateMachine.SMStates.MudokonNativeMeditate, Types.MudokonNative, 0.08f );
                    break;
                }
        }

        Ground();
        base.Start();

        // Root motion from the animator is not applied to this character.
        ApplyAnimatorDelta = false;

        // Built once here and reused by FirePellet for every shot, with the per-hit damage taken
        // from the current difficulty value.
        m_cSlingShotDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.SlingShot, m_cDamagePerHit.GetDifficultyValue(), 0f, transform);

        // Both challenge cursors start at the first password character.
        m_abeSequencePosition = 0;
        m_saySequencePosition = 0;

        // The native's distance along its spline, taken once. Update measures the player's spline
        // distance against this value.
        m_positionOnSpline = SmartSplineController.m_position.DistanceFromStart;
        // Starting at 0 means the first Update cannot report the player as moving closer, because
        // 0 > distance is never true.
        m_lastDistance = 0.0f;

        if (initialState != InitialStateType.Slingshot)
        {
            m_cSlingShot.gameObject.SetActive(false);
        }

        // Landing point for the player after being shot: shootRange + 0.5 along the spline in the
        // facing direction. With the default range of 1.0 this is +1.5 when facing right and -1.5
        // when facing left.
        if (FacingRight)
        {
            m_vecAbeLandAfterShotPosition = SmartSplineController.CalculatePointAlongSpline(shootRange + 0.5f);
        }
        else
        {
            m_vecAbeLandAfterShotPosition = SmartSplineController.CalculatePointAlongSpline(-(shootRange + 0.5f));
        }
    }

    public override void Update()
    {
        // Squared comparison avoids a square root. With shootRange 1.0 the player must be within 1
        // unit, measured in 3D and not along the spline.
        m_shootAbe = (App.abe.transform.position - transform.position).sqrMagnitude <= shootRange * shootRange;
        float fAbsDistance = Mathf.Abs( App.abe.SmartSplineController.m_position.DistanceFromStart - m_positionOnSpline );
        // Approaching means the spline gap shrank since last frame and the player faces toward the
        // native. A native facing right needs the player facing left, and the reverse. For
        // example, a gap of 3.0 followed by 2.8 with the player facing the native sets the flag.
        if( FacingRight )
        {
            m_abeMovingCloser = m_lastDistance > fAbsDistance && !App.abe.FacingRight;
        }
        else
        {
            m_abeMovingCloser = m_lastDistance > fAbsDistance && App.abe.FacingRight;
        }        
        m_lastDistance = fAbsDistance;

        // These reactions are skipped for meditating natives and after the challenge is solved.
        // The fart reaction is also suppressed when a fart is the answer currently being waited
        // for, so the password's final fart is not treated as rude.
        if( m_abeNearby && initialState != InitialStateType.Meditating && !m_passwordCompleted )
        {
            if( Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeFollowMe, App.Player.transform ) && m_state != k.NoFollow )
            {
                ReInitStateMachine( JAWStateMachine.SMStates.MudokonNativeNoFollow );
            }

            if( Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeFart, App.Player.transform ) && m_state != k.FartResponse && m_expectedResponse != Ear2.Word.AbeFart )
            {
                ReInitStateMachine( JAWStateMachine.SMStates.MudokonNativeFartResponse );
            }
        }
        // Runs before base.Update so any state forced here is in place for this frame's remaining
        // work.
        checkAbeMovement();

        base.Update();
    }
    
    /// <summary>
    /// Only Abe or AbeElum players without a ring get the effect. It is parented to the native at
    /// the controller's centre, and m_fTransferDuration is taken from the effect's duration so the
    /// transfer timer matches it. If neither condition holds, m_cSpiritRingTransfer is left
    /// untouched.
    /// </summary>
    private void TransferSpiritRing()
    {
        if (App.Player is Abe || App.Player is AbeElum)
        {
            ControllableCharacter cControllableCharacter = App.Player.GetComponent <ControllableCharacter>();
            if ( !cControllableCharacter.hasSpiritRing )
            {
                Transform cNewObject = (Transform)Instantiate( GameSettings.sendSpiritRingPrefab );
                m_cSpiritRingTransfer = cNewObject.GetComponent<SpiritRingTransfer>();
                if ( m_cSpiritRingTransfer != null )
                {
                    m_cSpiritRingTransfer.transform.parent = transform;
                    m_cSpiritRingTransfer.transform.localPosition = CharacterController.center;

                    m_fTransferDuration = m_cSpiritRingTransfer.duration;    
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the transfer effect after a load at the native's origin and applies the saved
    /// bubble radius so it resumes at its saved size.
    /// </summary>
    private void RestoreSpiritRing( float fRadius )
    {
        Transform cNewObject = (Transform)Instantiate( GameSettings.sendSpiritRingPrefab );
        m_cSpiritRingTransfer = cNewObject.GetComponent<SpiritRingTransfer>();
        if ( m_cSpiritRingTransfer != null )
        {
            m_cSpiritRingTransfer.transform.parent = transform;
            m_cSpiritRingTransfer.transform.localPosition = Vector3.zero;

            if ( m_cSpiritRingTransfer.m_bubble != null )
            {
                m_cSpiritRingTransfer.m_bubble.radius = fRadius;
            }
        }
    }

    /// <summary>
    /// Runs every frame until the challenge is solved. An Idle native is held in Idle while the
    /// player is away. A slingshot native shoots when in range, aims when approached (unless
    /// already mid-shot), and drops back to its slingshot idle when the player leaves.
    /// </summary>
    private void checkAbeMovement()
    {
        if( !m_passwordCompleted )
        {
            switch( initialState )
            {
                case InitialStateType.Idle:
                {
                    if( !m_abeNearby )
                    {
                        SetState( JAWStateMachine.SMStates.MudokonNativeIdle, false, false );
                    }
                    break;
                }

                case InitialStateType.Slingshot:
                {
                    if( m_abeNearby )
                    {
                        if( m_shootAbe )
                        {
                            SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotShoot, false, false );
                        }
                        else if( m_abeMovingCloser && m_state != k.SlingShotShoot )
                        {
                            SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotAim, false, false );
                        }
                    }
                    else
                    {
                        SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, false, false );
                    }
                    break;
                }
                
                default:
                {
                    break;
                }
            }            
        }
    }

    /// <summary>
    /// Used while the native whistles. Silence never interrupts; any word other than fart,
    /// follow-me, the expected answer or a chant does.
    /// </summary>
    private void CheckForInterruption()
    {
        if( !Ear2.GetInstance().CheckTargetIsVocal( App.Player.transform ) )
        {
            return;   
        }

        if( !Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeFart, App.Player.transform ) 
            && !Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeFollowMe, App.Player.transform ) 
            && !Ear2.GetInstance().CheckWordFromTarget( m_expectedResponse, App.Player.transform )
            && !Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeChant, App.Player.transform )
          )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeInterrupted, false, false );
        }
    }

    /// <summary>
    /// Save snapshot of the native. IO reads and writes the fields in a fixed order after a version
    /// number, so adding a field means adding it to IO in the same place for both directions, plus
    /// the copy constructor, StoreState and RestoreState.
    /// </summary>
    public class MudokonNativeObjectState : CharacterObjectState
    {
        private const int nVersion = 0;
        public k m_eSavedState;
        public TriggerType m_savedTrigger;
        public bool m_savedAbeNearby;
        public bool m_savedShootAbe;
        public bool m_savedAbeMovingCloser;
        public float m_savedPositionOnSpline;
        public float m_savedLastDistance;
        public Ear2.Word m_savedExpectedResponse;
        public Ear2.Word m_savedPreviousResponse;
        public float m_savedTimeOfResponse;
        public float m_savedAimTimer;
        public float m_savedSlingshotPasswordStartTimer;
        public float m_savedWhistleTimer;
        public float m_savedConfusedTimer;
        public int m_savedSaySequencePosition;
        public int m_savedAbeSequencePosition;
        public bool m_savedPasswordStarted;
        public bool m_savedPasswordCompleted;
        public int m_savedFailedAttempts;
        public bool m_savedCheckedSpiritRings;
        public TimerState m_cSavedTransferTimerState;
        public float m_fSavedTransferDuration;
        public TimerState m_cSavedStartTransferTimerState;
        public bool m_savedHasChantParticles;
        public bool m_savedIsTransferingSpiritRings;
        public float m_fSavedSpiritRingTransferRadius;
        public bool m_bSavedMeditateSFXTriggered;

        public MudokonNativeObjectState()
        {
        }

        /// <summary>
        /// Used by Clone; copies every field so a clone holds the same values as the source.
        /// </summary>
        private MudokonNativeObjectState( MudokonNativeObjectState state )
            : base( state )
        {
            m_eSavedState = state.m_eSavedState;
            m_savedTrigger = state.m_savedTrigger;
            m_savedAbeNearby = state.m_savedAbeNearby;
            m_savedShootAbe = state.m_savedShootAbe;
            m_savedAbeMovingCloser = state.m_savedAbeMovingCloser;
            m_savedPositionOnSpline = state.m_savedPositionOnSpline;
            m_savedLastDistance = state.m_savedLastDistance;
            m_savedExpectedResponse = state.m_savedExpectedResponse;
            m_savedPreviousResponse = state.m_savedPreviousResponse;
            m_savedTimeOfResponse = state.m_savedTimeOfResponse;
            m_savedAimTimer = state.m_savedAimTimer;
            m_savedSlingshotPasswordStartTimer = state.m_savedSlingshotPasswordStartTimer;
            m_savedWhistleTimer = state.m_savedWhistleTimer;
            m_savedConfusedTimer = state.m_savedConfusedTimer;
            m_savedSaySequencePosition = state.m_savedSaySequencePosition;
            m_savedAbeSequencePosition = state.m_savedAbeSequencePosition;
            m_savedPasswordStarted = state.m_savedPasswordStarted;
            m_savedPasswordCompleted = state.m_savedPasswordCompleted;
            m_savedFailedAttempts = state.m_savedFailedAttempts;
            m_savedCheckedSpiritRings = state.m_savedCheckedSpiritRings;
            m_cSavedTransferTimerState = state.m_cSavedTransferTimerState;
            m_fSavedTransferDuration = state.m_fSavedTransferDuration;
            m_cSavedStartTransferTimerState = state.m_cSavedStartTransferTimerState;
            m_savedHasChantParticles = state.m_savedHasChantParticles;
            m_savedIsTransferingSpiritRings = state.m_savedIsTransferingSpiritRings;
            m_fSavedSpiritRingTransferRadius = state.m_fSavedSpiritRingTransferRadius;
            m_bSavedMeditateSFXTriggered = state.m_bSavedMeditateSFXTriggered;
        }

        public override ScriptedObjectState Clone()
        {
            return new MudokonNativeObjectState( this );
        }

        public override void IO()
        {
            // The version is written first; nVersion stays 0 and nothing in IO branches on the
            // loaded value.
            int nSavedVersion = nVersion;
            IOStream.IO( ref nSavedVersion );

            IOStream.IOEnum<k>( ref m_eSavedState );
            IOStream.IOEnum<TriggerType>( ref m_savedTrigger );
            IOStream.IO( ref m_savedAbeNearby );
            IOStream.IO( ref m_savedShootAbe );
            IOStream.IO( ref m_savedAbeMovingCloser );
            IOStream.IO( ref m_savedPositionOnSpline );
            IOStream.IO( ref m_savedLastDistance );
            IOStream.IOEnum<Ear2.Word>( ref m_savedExpectedResponse );
            IOStream.IOEnum<Ear2.Word>( ref m_savedPreviousResponse );
            IOStream.IO( ref m_savedTimeOfResponse );
            IOStream.IO( ref m_savedAimTimer );
            IOStream.IO( ref m_savedSlingshotPasswordStartTimer );
            IOStream.IO( ref m_savedWhistleTimer );
            IOStream.IO( ref m_savedConfusedTimer );
            IOStream.IO( ref m_savedSaySequencePosition );
            IOStream.IO( ref m_savedAbeSequencePosition );
            IOStream.IO( ref m_savedPasswordStarted );
            IOStream.IO( ref m_savedPasswordCompleted );
            IOStream.IO( ref m_savedFailedAttempts );
            IOStream.IO( ref m_savedCheckedSpiritRings );
            App.SaveLoadSystem.IOTimerState( ref m_cSavedTransferTimerState );
            IOStream.IO( ref m_fSavedTransferDuration );
            App.SaveLoadSystem.IOTimerState( ref m_cSavedStartTransferTimerState );
            IOStream.IO( ref m_savedHasChantParticles );
            IOStream.IO( ref m_savedIsTransferingSpiritRings );
            IOStream.IO( ref m_fSavedSpiritRingTransferRadius );
            IOStream.IO( ref m_bSavedMeditateSFXTriggered );

            // The base class data follows this class's fields in the stream, so both directions
            // must call base.IO last.
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.MudokonNativeObjectState;
        }
    }

    /// <summary>
    /// Replaces ObjectState with a fresh snapshot each call; UpdateState uses this too.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new MudokonNativeObjectState();

        MudokonNativeObjectState ns = ObjectState as MudokonNativeObjectState;

        ns.m_eSavedState = m_state;

        ns.m_savedTrigger = m_trigger;
        ns.m_savedAbeNearby = m_abeNearby;
        ns.m_savedShootAbe = m_shootAbe;
        ns.m_savedAbeMovingCloser = m_abeMovingCloser;
        ns.m_savedPositionOnSpline = m_positionOnSpline;
        ns.m_savedLastDistance = m_lastDistance;
        ns.m_savedExpectedResponse = m_expectedResponse;
        ns.m_savedPreviousResponse = m_previousResponse;
        ns.m_savedTimeOfResponse = m_timeOfResponse;
        ns.m_savedAimTimer = m_aimTimer;
        ns.m_savedSlingshotPasswordStartTimer = m_slingshotPasswordStartTimer;
        ns.m_savedWhistleTimer = m_whistleTimer;
        ns.m_savedConfusedTimer = m_confusedTimer;
        ns.m_savedSaySequencePosition = m_saySequencePosition;
        ns.m_savedAbeSequencePosition = m_abeSequencePosition;
        ns.m_savedPasswordStarted = m_passwordStarted;
        ns.m_savedPasswordCompleted = m_passwordCompleted;
        ns.m_savedFailedAttempts = m_failedAttempts;

        ns.m_cSavedTransferTimerState = Savable.SaveTimerState( m_cTransferTimer );
        ns.m_fSavedTransferDuration = m_fTransferDuration;

        ns.m_cSavedStartTransferTimerState = Savable.SaveTimerState( m_cStartTransferTimer );

        // Only the existence of the chant particles is stored; RestoreState recreates them at the
        // current position plus chantEffectPosition.
        ns.m_savedHasChantParticles = m_cChantParticles != null;

        // A transfer counts as in progress only while the effect and its bubble both exist, so the
        // bubble radius can be saved and reapplied.
        if ( m_cSpiritRingTransfer != null && m_cSpiritRingTransfer.m_bubble != null ) 
        {
            ns.m_savedIsTransferingSpiritRings = true;
            ns.m_fSavedSpiritRingTransferRadius = m_cSpiritRingTransfer.m_bubble.radius;
        }
        else
        {
            ns.m_savedIsTransferingSpiritRings = false;
            ns.m_fSavedSpiritRingTransferRadius = 0.0f;
        }

        ns.m_bSavedMeditateSFXTriggered = m_bMeditateSFXTriggered;
        
        base.StoreState();

        return true;
    }

    public override void RestoreState( bool bForceRestore = false )
    {
        MudokonNativeObjectState ns = ObjectState as MudokonNativeObjectState;

        // Without force, a native that resets on level load and was saved with health above zero
        // keeps its current runtime state.
        if ( !bForceRestore && WillResetOnLevelLoad() && ns.m_savedHealth > 0 )
        {
            return;
        }
        base.RestoreState(true);
        

        // All looping voices are stopped first so the restored state starts silent. The ones that
        // should be playing are restarted below or by their Execute methods.
        AkSoundEngine.PostEvent( "Stop_vox_mudnative_chant", this.gameObject );
        AkSoundEngine.PostEvent( "Stop_vox_mudnative_bee_sting", this.gameObject );
        AkSoundEngine.PostEvent("Stop_vox_mudnative_meditate", this.gameObject);

        m_state = ns.m_eSavedState;

        m_trigger = ns.m_savedTrigger;
        m_abeNearby = ns.m_savedAbeNearby;
        m_shootAbe = ns.m_savedShootAbe;
        m_abeMovingCloser = ns.m_savedAbeMovingCloser;
        m_positionOnSpline = ns.m_savedPositionOnSpline;
        m_lastDistance = ns.m_savedLastDistance;
        m_expectedResponse = ns.m_savedExpectedResponse;
        m_previousResponse = ns.m_savedPreviousResponse;
        m_timeOfResponse = ns.m_savedTimeOfResponse;
        m_aimTimer = ns.m_savedAimTimer;
        m_slingshotPasswordStartTimer = ns.m_savedSlingshotPasswordStartTimer;
        m_whistleTimer = ns.m_savedWhistleTimer;
        m_confusedTimer = ns.m_savedConfusedTimer;
        m_saySequencePosition = ns.m_savedSaySequencePosition;
        m_abeSequencePosition = ns.m_savedAbeSequencePosition;
        m_passwordStarted = ns.m_savedPasswordStarted;
        m_passwordCompleted = ns.m_savedPasswordCompleted;
        m_failedAttempts = ns.m_savedFailedAttempts;

        Savable.RestoreTimerState( ns.m_cSavedTransferTimerState, ref m_cTransferTimer );
        m_fTransferDuration = ns.m_fSavedTransferDuration;

        Savable.RestoreTimerState( ns.m_cSavedStartTransferTimerState, ref m_cStartTransferTimer );

        m_bMeditateSFXTriggered = ns.m_bSavedMeditateSFXTriggered;
        // The meditate loop is restarted here because MeditateExecute skips it while
        // m_bMeditateSFXTriggered is true.
        if (m_bMeditateSFXTriggered)
        {
            AkSoundEngine.PostEvent("Play_vox_mudnative_meditate", this.gameObject);
        }

        // Clearing these makes BeesExecute and TransferSpiritRingsExecute post their loops again
        // on their next tick, after all sounds were stopped above.
        m_bBeeAudioPlaying = false;
        m_bChantAudioPlaying = false;

        // Matches the live spirit-ring effect to the save: it is created if missing, resized if
        // present, or destroyed if the save had none.
        if ( ns.m_savedIsTransferingSpiritRings )
        {
            if ( m_cSpiritRingTransfer == null )
            {
                RestoreSpiritRing( ns.m_fSavedSpiritRingTransferRadius );
            }
            else if ( m_cSpiritRingTransfer.m_bubble != null )
            {
                m_cSpiritRingTransfer.m_bubble.radius = ns.m_fSavedSpiritRingTransferRadius;
            }
        }
        else if ( m_cSpiritRingTransfer != null )
        {
            Destroy( m_cSpiritRingTransfer.gameObject );
        }

        // Matches the chant particles to the save the same way: they are spawned if needed or
        // destroyed if the save had none.
        if( ns.m_savedHasChantParticles )
        {
            if( m_cChantParticles == null )
            {
                m_cChantParticles = (GameObject)Instantiate( m_cChantParticlePrefab, transform.position + chantEffectPosition, Quaternion.identity );
            }
        }
        else
        {
            if( m_cChantParticles != null )
            {
                Destroy( m_cChantParticles.gameObject );
            }
        }
    }

    public override bool UpdateState()
    {
        return StoreState();
    }

    /// <summary>
    /// Fart step of Simon Says, reached after the native has whistled the whole password. It plays
    /// the fart sound and particles, then hands over to the player's turn.
    /// </summary>
    void GamespeakFartEnter()
    {
        m_state = k.GamespeakFart;
        SetAnimatorFlag( AnimatorFlag.tFart );
        AkSoundEngine.PostEvent( "Play_Abe_Farts", gameObject );
        CreateMudokonFarticles( string.Empty );
    }

    /// <summary>
    /// Waits until the animator is back in this native's idle state and no longer blending, so the
    /// gesture finishes before the player's turn starts.
    /// </summary>
    void GamespeakFartExecute()
    {
        if( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeDoPassword, false, false );
        }
    }

    void GamespeakFartExit()
    {
    }

    void GamespeakHelloEnter()
    {
        m_state = k.GamespeakHello;
        SetAnimatorFlag( AnimatorFlag.tHello );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_greet", this.gameObject );
    }

    /// <summary>
    /// Compares against the base-layer idle hash rather than m_thisIdleState, then waits for the
    /// player to answer the greeting.
    /// </summary>
    void GamespeakHelloExecute()
    {
        if( m_cCurrentStateInfo.nameHash == m_idleState && !m_cAnimator.IsInTransition(0) )
        {
            m_expectedResponse = Ear2.Word.AbeHello;
            SetState( JAWStateMachine.SMStates.MudokonNativeWaitForResponse, false, false );
        }
    }

    void GamespeakHelloExit()
    {
    }

    /// <summary>
    /// Marks the challenge solved before the outcome runs, which stops Update's word reactions and
    /// checkAbeMovement. The success line depends on the trigger type.
    /// </summary>
    void GamespeakOkEnter()
    {
        m_state = k.GamespeakOk;
        SetAnimatorFlag( AnimatorFlag.tOK );
        m_passwordCompleted = true;

        if (trigger == TriggerType.SecretPassword)
        {
            AkSoundEngine.PostEvent("Play_vox_mudnative_password_correct", this.gameObject);
        }
        else if (trigger == TriggerType.SimonSays)
        {
            AkSoundEngine.PostEvent("Play_vox_mudnative_simonsays_correct", this.gameObject);
        }
    }

    void GamespeakOkExecute()
    {
        if( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativePerformOutcome, false, false );
        }
    }

    void GamespeakOkExit()
    {
    }

    void GamespeakPasswordEnter()
    {
        m_state = k.GamespeakPassword;
        SetAnimatorFlag( AnimatorFlag.tPassword );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_password_ask", this.gameObject );
    }

    void GamespeakPasswordExecute()
    {
        if ( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) ) 
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeDoPassword, false, false );
        }
    }

    void GamespeakPasswordExit()
    {
    }   

    /// <summary>
    /// Counts failures. Attempts 1 to 3 play the incorrect line; from 4 on, the line alternates:
    /// even counts (4, 6, …) play the hint and odd counts (5, 7, …) play the incorrect line.
    /// &amp;&amp; binds tighter than ||, so the test reads as attempts &lt; 4 or (attempts &gt;= 4
    /// and attempts is odd).
    /// </summary>
    void GamespeakUhEnter()
    {
        m_state = k.GamespeakUh;
        SetAnimatorFlag( AnimatorFlag.tUhuh );

        ++m_failedAttempts;

        if( m_failedAttempts < 4 || 
            m_failedAttempts >= 4 && m_failedAttempts % 2 == 1 )
        {
            if (trigger == TriggerType.SecretPassword)
            {
                AkSoundEngine.PostEvent("Play_vox_mudnative_password_incorrect", this.gameObject);
            }
            else if (trigger == TriggerType.SimonSays)
            {
                AkSoundEngine.PostEvent("Play_vox_mudnative_simonsays_incorrect", this.gameObject);
            }
        }
        else
        {
            if (trigger == TriggerType.SecretPassword)
            {
                AkSoundEngine.PostEvent("Play_vox_mudnative_password_hint", this.gameObject);
            }
            else if (trigger == TriggerType.SimonSays)
            {
                AkSoundEngine.PostEvent("Play_vox_mudnative_simonsays_hint", this.gameObject);
            }
        }
    }

    /// <summary>
    /// After the refusal gesture settles, the challenge restarts from the beginning through
    /// StartPassword.
    /// </summary>
    void GamespeakUhExecute()
    {
        if( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeStartPassword, false, false );
        }
    }

    void GamespeakUhExit()
    {
    }

    void GamespeakWhistle1Enter()
    {
        m_state = k.GamespeakWhistle1;
        SetAnimatorFlag( AnimatorFlag.tWhistle1 );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_whistle_01", this.gameObject );
    }

    /// <summary>
    /// Returns to SimonSays once the whistle gesture settles. A stray word from the player cuts the
    /// sequence short.
    /// </summary>
    void GamespeakWhistle1Execute()
    {
        if( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeSimonSays, false, false );
        }
        CheckForInterruption();
    }

    void GamespeakWhistle1Exit()
    {
    }

    void GamespeakWhistle2Enter()
    {
        m_state = k.GamespeakWhistle2;
        SetAnimatorFlag( AnimatorFlag.tWhistle2 );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_whistle_02", this.gameObject );
    }

    void GamespeakWhistle2Execute()
    {
        if( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeSimonSays, false, false );
        }
        CheckForInterruption();
    }

    void GamespeakWhistle2Exit()
    {
    }

    /// <summary>
    /// Rest state for natives that start in Idle, and the state several others return to.
    /// </summary>
    void IdleEnter()
    {
        m_state = k.Idle;
        SetAnimatorFlag( AnimatorFlag.tIdle );
    }

    /// <summary>
    /// Nothing happens until the player is nearby. Automatic natives give the outcome only to an
    /// Abe or AbeElum player with no ring, and only when that player's post-ring timer has expired
    /// or is disabled. Every other trigger starts by greeting the player.
    /// </summary>
    void IdleExecute()
    {
        if( m_abeNearby )
        {
            if ( trigger == TriggerType.Automatic )
            {
                ControllableCharacter cControllableCharacter = App.Player.GetComponent<ControllableCharacter>();
                if ( App.Player is Abe || App.Player is AbeElum )
                {
                    if (!cControllableCharacter.hasSpiritRing)
                    {
                        if ( cControllableCharacter.m_cPostSpiritRingTimer.State == Timer.TimerState.Expired ||
                             cControllableCharacter.m_cPostSpiritRingTimer.State == Timer.TimerState.Disabled )
                        {
                            SetState( JAWStateMachine.SMStates.MudokonNativePerformOutcome, false, false );
                        }
                    }                    
                }
            }
            else
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakHello, false, false );
            }
        }
    }

    void IdleExit()
    {
    }

    /// <summary>
    /// Confused, FartResponse, Interrupted and NoFollow all follow the same pattern. Each plays its
    /// gesture, waits m_confusedTime seconds, and then restarts the challenge if one was under way
    /// or returns to the idle for its initial state type.
    /// </summary>
    void ConfusedEnter()
    {
        m_state = k.Confused;
        SetAnimatorFlag( AnimatorFlag.tConfused );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_confused", this.gameObject );
        m_confusedTimer = 0.0f;
    }

    /// <summary>
    /// With the default 2.0 seconds, the state is left on the first frame after the accumulated
    /// time passes 2.0.
    /// </summary>
    void ConfusedExecute()
    {
        m_confusedTimer += Time.deltaTime;
        if( m_confusedTimer > m_confusedTime )
        {
            if( m_passwordStarted )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeStartPassword, false, false );
            }
            else
            {
                switch( initialState )
                {
                    case InitialStateType.Idle:
                    {
                        SetState(JAWStateMachine.SMStates.MudokonNativeIdle, false, false);
                        break;
                    }
                    case InitialStateType.Slingshot:
                    {
                        SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, false, false );
                        break;
                    }
                }               
            }
        }
    }

    void ConfusedExit()
    {
    }

    /// <summary>
    /// Each visit decides which answer to wait for next. DoPasswordExit then advances
    /// m_abeSequencePosition, so it moves one step per visit.
    /// </summary>
    void DoPasswordEnter()
    {
        m_state = k.DoPassword;
    }

    /// <summary>
    /// For password "12": position 0 waits for whistle 1 and position 1 waits for whistle 2.
    /// Position 2 equals the length, so it waits for a fart. Position 3 is past the end, so the
    /// challenge succeeds. Each step is reached only after the previous answer is accepted.
    /// </summary>
    void DoPasswordExecute()
    {
        if( m_abeSequencePosition < password.Length )
        {
            if( password[ m_abeSequencePosition ] == '1' )
            {
                m_expectedResponse = Ear2.Word.AbeWhistle1;
                SetState( JAWStateMachine.SMStates.MudokonNativeWaitForResponse, false, false );
            }
            else
            {
                m_expectedResponse = Ear2.Word.AbeWhistle2;
                SetState( JAWStateMachine.SMStates.MudokonNativeWaitForResponse, false, false );
            }
        }
        else if( m_abeSequencePosition == password.Length )
        {
            m_expectedResponse = Ear2.Word.AbeFart;
            SetState( JAWStateMachine.SMStates.MudokonNativeWaitForResponse, false, false );
        }
        else
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakOK, false, false );
        }
    }

    void DoPasswordExit()
    {
        ++m_abeSequencePosition;
    }

    /// <summary>
    /// Played when the player farts outside the challenge's expected answer; it reuses
    /// m_confusedTimer for its duration.
    /// </summary>
    void FartResponseEnter()
    {
        m_state = k.FartResponse;
        SetAnimatorFlag( AnimatorFlag.tFartResponse );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_fart_response", this.gameObject );
        m_confusedTimer = 0.0f;
    }

    void FartResponseExecute()
    {
        m_confusedTimer += Time.deltaTime;
        if( m_confusedTimer > m_confusedTime )
        {
            if( m_passwordStarted )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeStartPassword, false, false );
            }
            else
            {
                switch( initialState )
                {
                    case InitialStateType.Idle:
                    {
                        SetState(JAWStateMachine.SMStates.MudokonNativeIdle, false, false);
                        break;
                    }
                    case InitialStateType.Slingshot:
                    {
                        SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, false, false );
                        break;
                    }
                }
            }
        }
    }

    void FartResponseExit()
    {
    }

    /// <summary>
    /// Entered through CheckForInterruption while the native is whistling; it reuses the
    /// incorrect-answer voice line.
    /// </summary>
    void InterruptedEnter()
    {
        m_state = k.Interrupted;
        SetAnimatorFlag( AnimatorFlag.tInterrupted );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_password_incorrect", this.gameObject );
        m_confusedTimer = 0.0f;
    }

    void InterruptedExecute()
    {
        m_confusedTimer += Time.deltaTime;
        if( m_confusedTimer > m_confusedTime )
        {
            if( m_passwordStarted )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeStartPassword, false, false );
            }
            else
            {
                switch( initialState )
                {
                    case InitialStateType.Idle:
                    {
                        SetState (JAWStateMachine.SMStates.MudokonNativeIdle, false, false);
                        break;
                    }
                    case InitialStateType.Slingshot:
                    {
                        SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, false, false );
                        break;
                    }
                }
            }
        }
    }

    void InterruptedExit()
    {
    }

    /// <summary>
    /// Entered from Update when the player asks the native to follow.
    /// </summary>
    void NoFollowEnter()
    {
        m_state = k.NoFollow;
        SetAnimatorFlag( AnimatorFlag.tNoFollow );
        AkSoundEngine.PostEvent( "Play_vox_mudnative_no_follow", this.gameObject );
        m_confusedTimer = 0.0f;
    }

    void NoFollowExecute()
    {
        m_confusedTimer += Time.deltaTime;
        if( m_confusedTimer > m_confusedTime )
        {
            if( m_passwordStarted )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeStartPassword, false, false );
            }
            else
            {
                switch( initialState )
                {
                    case InitialStateType.Idle:
                    {
                        SetState(JAWStateMachine.SMStates.MudokonNativeIdle, false, false);
                        break;
                    }
                    case InitialStateType.Slingshot:
                    {
                        SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, false, false );
                        break;
                    }
                }
            }
        }
    }

    void NoFollowExit()
    {
    }

    /// <summary>
    /// Chooses the outcome on the next Execute tick.
    /// </summary>
    void PerformOutcomeEnter()
    {
        m_state = k.PerformOutcome;
    }

    /// <summary>
    /// A SpiritRing outcome waits here, checking again each tick, while Abe is respawning.
    /// LowerSlingshot goes straight to meditation.
    /// </summary>
    void PerformOutcomeExecute()
    {
        switch( outcome )
        {
            case OutcomeType.LowerSlingshot:
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeMeditate, false, false );
                break;
            }
            case OutcomeType.PullLever:
            {
                if( FacingRight )
                {
                    SetState( JAWStateMachine.SMStates.MudokonNativePullLeverRight, false, false );
                }
                else
                {
                    SetState( JAWStateMachine.SMStates.MudokonNativePullLeverLeft, false, false );
                }
                break;
            }
            case OutcomeType.SpiritRing:
            {
                if ( !App.abe.m_bRespawning ) // Don't give spirit rings if Abe is respawning
                {
                    SetState( JAWStateMachine.SMStates.MudokonNativeTransferSpiritRings, false, false );
                }
                break;
            }
        }
    }

    void PerformOutcomeExit()
    {
    }

    /// <summary>
    /// Sets the lever trigger and queues the idle trigger for this native's type so the animator
    /// returns to idle after the pull. The lever is notified immediately on entry rather than at
    /// the end of the animation.
    /// </summary>
    void PullLeverLeftEnter()
    {
        m_state = k.PullLeverLeft;
        SetAnimatorFlag( AnimatorFlag.tLeverLeft );
        switch( initialState )
        {
            case InitialStateType.Idle:
            {
                SetAnimatorFlagNoClear( AnimatorFlag.tIdle );
                break;
            }
            case InitialStateType.Slingshot:
            {
                SetAnimatorFlagNoClear( AnimatorFlag.tSlingShotIdle );
                break;
            }
        }

        m_lever.PulledRightAbe();
    }

    /// <summary>
    /// Once the animator is back in this native's idle state, the native settles into meditation.
    /// </summary>
    void PullLeverLeftExecute()
    {
        if( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeMeditate, false, false );
        }
    }

    void PullLeverLeftExit()
    {
    }

    /// <summary>
    /// Mirror of PullLeverLeftEnter for a native facing right, with its own lever trigger and lever
    /// call.
    /// </summary>
    void PullLeverRightEnter()
    {
        m_state = k.PullLeverRight;
        SetAnimatorFlag( AnimatorFlag.tLeverRight );
        switch( initialState )
        {
            case InitialStateType.Idle:
            {
                SetAnimatorFlagNoClear( AnimatorFlag.tIdle );
                break;
            }
            case InitialStateType.Slingshot:
            {
                SetAnimatorFlagNoClear( AnimatorFlag.tSlingShotIdle );
                break;
            }
        }

        m_lever.PulledLeftAbe();
    }

    void PullLeverRightExecute()
    {
        if( m_cCurrentStateInfo.nameHash == m_thisIdleState && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeMeditate, false, false );
        }
    }

    void PullLeverRightExit()
    {
    }

    /// <summary>
    /// Each visit voices at most one whistle or the fart. The timer restarts on every entry, so
    /// m_whistleDelay separates consecutive whistles.
    /// </summary>
    void SimonSaysEnter()
    {
        m_state = k.SimonSays;
        m_whistleTimer = 0.0f;
    }

    /// <summary>
    /// For password "12": visits at positions 0 and 1 whistle 1 then 2, and position 2 farts.
    /// SimonSaysExit advances the position after each visit. The fart state then moves on to
    /// DoPassword for the player's turn.
    /// </summary>
    void SimonSaysExecute()
    {
        m_whistleTimer += Time.deltaTime;
        if( m_whistleTimer > m_whistleDelay )
        {
            if( m_saySequencePosition < password.Length )
            {
                if( password[ m_saySequencePosition ] == '1' )
                {
                    SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakWhistle1, false, false );
                }
                else
                {
                    SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakWhistle2, false, false );
                }
            }
            else if( m_saySequencePosition == password.Length )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakFart, false, false );
            }
            else
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakOK, false, false );
            }
        }
        CheckForInterruption();
    }

    void SimonSaysExit()
    {
        ++m_saySequencePosition;
    }

    /// <summary>
    /// Resets both challenge cursors. m_passwordStarted makes the recovery states return here
    /// instead of to idle.
    /// </summary>
    void StartPasswordEnter()
    {
        m_state = k.StartPassword;
        m_abeSequencePosition = 0;
        m_saySequencePosition = 0;
        m_passwordStarted = true;
    }

    /// <summary>
    /// Dispatches on the trigger type: Simon Says has the native whistle first, SecretPassword asks
    /// for the password, and Automatic goes straight to the outcome.
    /// </summary>
    void StartPasswordExecute()
    {
        switch( trigger )
        {
            case TriggerType.SimonSays:
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeSimonSays, false, false );
                break;
            }   
            
            case TriggerType.SecretPassword:
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakPassword, false, false );
                break;
            }            

            case TriggerType.Automatic:
            {
                SetState( JAWStateMachine.SMStates.MudokonNativePerformOutcome, false, false );
                break;
            }            
        }

    }

    void StartPasswordExit()
    {

    }

    /// <summary>
    /// Starts the chant and the delay before the ring effect appears.
    /// </summary>
    void TransferSpiritRingsEnter()
    {
        m_state = k.TransferSpiritRings;
        SetAnimatorFlag( AnimatorFlag.tChant );

        m_cStartTransferTimer.Reset();
        m_cTransferTimer.Reset();

        m_cStartTransferTimer.Start( m_fStartTransferTime );

        // Ensures the native will re-trigger this sequence if they haven't triggered 
        trigger = TriggerType.Automatic;

        // A player who already holds a ring gets only a spoken line, and the native is sent back
        // to Idle.
        if ( App.Player.GetComponent<ControllableCharacter>().hasSpiritRing )
        {
            AkSoundEngine.PostEvent( "Play_vox_mudnative_spirit_talk", this.gameObject );
            SetState( JAWStateMachine.SMStates.MudokonNativeIdle, false, false );
        }

        Vector3 vecChantEffectsPosition = transform.position;
        vecChantEffectsPosition += chantEffectPosition;

        // Reuses existing particles, such as ones recreated by a load, rather than spawning a
        // second set.
        if ( m_cChantParticles == null ) 
        {
            m_cChantParticles = (GameObject)Instantiate( m_cChantParticlePrefab, vecChantEffectsPosition, Quaternion.identity );
        }
    }

    /// <summary>
    /// The chant voice is posted once per entry; the flag is cleared on exit and on restore.
    /// </summary>
    void TransferSpiritRingsExecute()
    {
        if( !m_bChantAudioPlaying )
        {
            m_bChantAudioPlaying = true;
            AkSoundEngine.PostEvent( "Play_vox_mudnative_chant", this.gameObject );
        }

        if( m_cTransferTimer.State == Timer.TimerState.Expired )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeIdle, false, false );
        }
        else
        {
            // When the start delay ends, the ring effect is spawned once. Resetting the timer
            // stops it from reporting Expired again on later ticks.
            if ( m_cStartTransferTimer.State == Timer.TimerState.Expired )
            {
                TransferSpiritRing();
                m_cStartTransferTimer.Reset();
            }   

            // Unity reports a destroyed object as null, so this branch runs when no effect was
            // spawned or the spawned one is gone, and neither timer is counting down. It then
            // starts the player's transfer and the matching timer; when that timer expires, the
            // native returns to Idle.
            if (m_cSpiritRingTransfer == null && 
                m_cTransferTimer.State != Timer.TimerState.CountingDown &&
                m_cStartTransferTimer.State != Timer.TimerState.CountingDown)
            {
                AkSoundEngine.PostEvent("Play_spiritring_transfer", this.gameObject);
                App.Player.GetComponent<ControllableCharacter>().TransferSpiritRing( m_fTransferDuration );
                m_cTransferTimer.Start( m_fTransferDuration );
            }
        }
    }

    /// <summary>
    /// Fades the particles out rather than destroying them at once. The reference is cleared so the
    /// next entry spawns a new set.
    /// </summary>
    void TransferSpiritRingsExit()
    {
        m_bChantAudioPlaying = false;
        AkSoundEngine.PostEvent( "Stop_vox_mudnative_chant", this.gameObject );
        m_cChantParticles.GetComponent<ParticleSystemFadeAndDestroy>().FadeOut();
        m_cChantParticles = null;
    }

    /// <summary>
    /// The static flag is shared by every native: it is set on entering and cleared on exiting this
    /// state.
    /// </summary>
    void WaitForResponseEnter()
    {
        m_state = k.WaitForResponse;
        s_NativeWaitingForResponse = true;
    }

    /// <summary>
    /// Silent frames keep waiting, and chant words are ignored.
    /// </summary>
    void WaitForResponseExecute()
    { 
        if( !Ear2.GetInstance().CheckTargetIsVocal( App.Player.transform ) )
        {
            return;   
        }

        if( Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeChant, App.Player.transform ) )
        {
            return;   
        }

        // An answer counts only if it was spoken after the last accepted one. This stops a single
        // whistle still held by the listener from satisfying two consecutive waits.
        if( Ear2.GetInstance().CheckWordFromTarget( m_expectedResponse, App.Player.transform ) )
        {
            Ear2.WordSpokenData data = Ear2.GetInstance().CheckWord( m_expectedResponse );
            float time = data.fWordSpokenTime;
            if( time > m_timeOfResponse )
            {
                m_timeOfResponse = time;
                m_previousResponse = m_expectedResponse;
                m_responseData = data;
                if( m_expectedResponse == Ear2.Word.AbeChant )
                {
                    SetState( JAWStateMachine.SMStates.MudokonNativeStartPassword, false, false );
                }
                else
                {
                    SetState( JAWStateMachine.SMStates.MudokonNativeDoPassword, false, false );
                }
            }
        }
        else if( m_expectedResponse != Ear2.Word.AbeChant )
        {
            // Speech that is not the expected word counts as a failure only when the listener's
            // record for the previous accepted answer no longer carries the expiry timer saved
            // when it was accepted, or when no answer has been accepted yet.
            Ear2.WordSpokenData data2 = Ear2.GetInstance().CheckWord( m_previousResponse );
            if( data2.cExpiryTimer != m_responseData.cExpiryTimer || m_responseData.cExpiryTimer == null )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeGamespeakUh, false, false );
            }
        }
        else
        {
            if( !Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeFollowMe, App.Player.transform ) 
                && !Ear2.GetInstance().CheckWordFromTarget( Ear2.Word.AbeFart, App.Player.transform ))
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeConfused, false, false );
            }
        }
    }

    void WaitForResponseExit()
    {
        s_NativeWaitingForResponse = false;
    }

    /// <summary>
    /// Bees and Meditate both rotate the native off its spline while active, and their exits turn
    /// that off again.
    /// </summary>
    void BeesEnter()
    {
        m_state = k.Bees;
        SetAnimatorFlag( AnimatorFlag.tBees );
        SmartSplineController.RotatingOffSpline = true;
    }

    /// <summary>
    /// Waits out animator blends, starts the bee-sting loop once, and goes back to meditating when
    /// the attack stops.
    /// </summary>
    void BeesExecute()
    {
        if (Animator.IsInTransition(0))
        {
            return;
        }

        if( !m_bBeeAudioPlaying )
        {
            m_bBeeAudioPlaying = true;
            AkSoundEngine.PostEvent( "Play_vox_mudnative_bee_sting", this.gameObject );
        }
        
        if( !m_beesAttacking )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeMeditate, false, false );
        }
    }

    void BeesExit()
    {
        SmartSplineController.RotatingOffSpline = false;
        m_bBeeAudioPlaying = false;
        AkSoundEngine.PostEvent( "Stop_vox_mudnative_bee_sting", this.gameObject );
    }

    /// <summary>
    /// The meditate pose depends on facing direction. This is the resting state after every outcome
    /// and for natives that start meditating.
    /// </summary>
    void MeditateEnter()
    {
        m_state = k.Meditate;
        if( FacingRight )
        {
            SetAnimatorFlag( AnimatorFlag.tMeditateRight );
        }
        else
        {
            SetAnimatorFlag( AnimatorFlag.tMeditateLeft );
        }
        SmartSplineController.RotatingOffSpline = true;
    }

    /// <summary>
    /// The meditate loop starts only once the animator has actually reached one of the four
    /// meditate poses, and only once per entry.
    /// </summary>
    void MeditateExecute()
    {
        if (Animator.IsInTransition(0))
        {
            return;
        }

        if (!m_bMeditateSFXTriggered)
        {
            if (m_cCurrentStateInfo.nameHash == m_nMeditateLeftState ||
                m_cCurrentStateInfo.nameHash == m_nMeditateRightState ||
                m_cCurrentStateInfo.nameHash == m_nSlingshotMeditateLeftState ||
                m_cCurrentStateInfo.nameHash == m_nSlingshotMeditateRightState)
            {
                AkSoundEngine.PostEvent("Play_vox_mudnative_meditate", this.gameObject);
                m_bMeditateSFXTriggered = true;
            }
        }

        if (m_beesAttacking)
        {
            SetState(JAWStateMachine.SMStates.MudokonNativeBees, false, false);
        }
    }

    /// <summary>
    /// The interrupt line plays unless bees caused the exit. The loop always stops, and clearing
    /// the flag lets the next entry play it again.
    /// </summary>
    void MeditateExit()
    {
        SmartSplineController.RotatingOffSpline = false;
        m_bMeditateSFXTriggered = false;
        if (!m_beesAttacking)
        {
            AkSoundEngine.PostEvent("Play_vox_mudnative_meditate_interrupt", this.gameObject);
        }
        AkSoundEngine.PostEvent("Stop_vox_mudnative_meditate", this.gameObject);
    }

    /// <summary>
    /// m_aimTimer measures how long the player has stopped approaching.
    /// </summary>
    void SlingShotAimEnter()
    {
        m_state = k.SlingShotAim;
        SetAnimatorFlag( AnimatorFlag.tSlingShotAim );
        m_aimTimer = 0.0f;

        AkSoundEngine.PostEvent("Play_vox_mudnative_simonsays_stop", this.gameObject);
    }

    /// <summary>
    /// While the player keeps approaching, the timer is held at zero. Once they stop for longer
    /// than m_aimTime seconds, the native lowers the slingshot; it shoots if they come within
    /// range.
    /// </summary>
    void SlingShotAimExecute()
    {
        m_aimTimer += Time.deltaTime;
        if( m_abeNearby )
        {
            if( m_shootAbe )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotShoot, false, false );
            }
            else if( m_abeMovingCloser )
            {
                m_aimTimer = 0.0f;
            }
            else if( m_aimTimer > m_aimTime )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, false, false );
            }
        }
        else
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotIdle, false, false );
        }
    }

    void SlingShotAimExit()
    {
    }

    /// <summary>
    /// m_slingshotPasswordStartTimer counts only while the player is nearby.
    /// </summary>
    void SlingShotIdleEnter()
    {
        m_state = k.SlingShotIdle;
        SetAnimatorFlag( AnimatorFlag.tSlingShotIdle );

        m_slingshotPasswordStartTimer = 0.0f;
    }

    /// <summary>
    /// A player who lingers nearby without approaching for longer than
    /// m_slingshotPasswordStartDelay seconds starts the challenge. Approaching at any point raises
    /// the slingshot instead.
    /// </summary>
    void SlingShotIdleExecute()
    {
        if( m_abeNearby )
        {
            m_slingshotPasswordStartTimer += Time.deltaTime;
            if( m_abeMovingCloser )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotAim, false, false );
            }
            else if( m_slingshotPasswordStartTimer > m_slingshotPasswordStartDelay )
            {
                SetState( JAWStateMachine.SMStates.MudokonNativeStartPassword, false, false );
            }
        }
    }

    void SlingShotIdleExit()
    {
    }

    void SlingShotShootEnter()
    {
        m_state = k.SlingShotShoot;
        SetAnimatorFlag( AnimatorFlag.tSlingShotShoot );
    }

    /// <summary>
    /// normalizedTime above 1.0 means the shoot animation has completed at least one full cycle
    /// before the native returns to aiming.
    /// </summary>
    void SlingShotShootExecute()
    {
        if( m_cCurrentStateInfo.normalizedTime > 1.0f && !m_cAnimator.IsInTransition(0) )
        {
            SetState( JAWStateMachine.SMStates.MudokonNativeSlingShotAim, false, false );
        }
    }

    void SlingShotShootExit()
    {
        if( App.abe.Dead )
        {
            AkSoundEngine.PostEvent( "Play_vox_mudnative_simonsays_killed", this.gameObject );
        }
    }
    
    /// <summary>
    /// Does nothing while Abe is already in the shot reaction. Otherwise it spawns the launch
    /// effect at the slingshot aimed at Abe's chest and attaches the impact effect to the chest. It
    /// also records this native on Abe before sending the damage message built in Start.
    /// </summary>
    private void FirePellet()
    {
        if( App.abe.State != States.SlingShotHit )
        {
            GameObject shotObject = Instantiate( m_cPelletLaunchPrefab, m_cSlingShot.position, Quaternion.identity ) as GameObject;
            shotObject.transform.LookAt( App.abe.m_Chest.position );

            GameObject impact = Instantiate( m_cPelletImpactPrefab, App.abe.m_Chest.position, Quaternion.identity ) as GameObject;
            impact.transform.parent = App.abe.m_Chest;

            App.abe.m_cNative = this;
            Messenger.SendMessage( m_cSlingShotDamageMessage, App.abe.transform );
        }
    }

    /// <summary>
    /// Computed in Start from shootRange and facing.
    /// </summary>
    public Vector3 m_vecAbeLandAfterShotPosition;

    public GameObject m_cPelletLaunchPrefab;
    public GameObject m_cPelletImpactPrefab;

    private bool m_shootAbe;
    private bool m_abeMovingCloser;
    private float m_positionOnSpline;
    private float m_lastDistance;
    /// <summary>
    /// The word WaitForResponseExecute is listening for, set by the greeting and by each DoPassword
    /// step.
    /// </summary>
    private Ear2.Word m_expectedResponse;
    private Ear2.Word m_previousResponse;
    /// <summary>
    /// Listener record of the last accepted answer; its expiry timer tells a lingering utterance
    /// apart from a new wrong word.
    /// </summary>
    private Ear2.WordSpokenData m_responseData;
    /// <summary>
    /// Spoken time of the last accepted answer; later answers must be newer than this.
    /// </summary>
    private float m_timeOfResponse;
    private float m_aimTimer;
    public float m_aimTime;
    private float m_slingshotPasswordStartTimer;
    public float m_slingshotPasswordStartDelay;
    private float m_whistleTimer;
    private float m_confusedTimer;
    /// <summary>
    /// Cursor for the native's own whistles (Simon Says).
    /// </summary>
    private int m_saySequencePosition;
    /// <summary>
    /// Cursor for the player's answers. Both cursors run one past the password's end to cover the
    /// closing fart.
    /// </summary>
    private int m_abeSequencePosition;
    private TakeDamageMessage m_cSlingShotDamageMessage;
    private SpiritRingTransfer m_cSpiritRingTransfer;
    private bool m_passwordStarted;
    private bool m_passwordCompleted;
    private bool m_bBeeAudioPlaying;
    private bool m_bChantAudioPlaying;
    public static bool s_NativeWaitingForResponse;
    public GameObject m_cChantParticlePrefab;
    private GameObject m_cChantParticles;

    /// <summary>
    /// This class only reads this flag, apart from restoring it from a save.
    /// </summary>
    public bool m_abeNearby;
    /// <summary>
    /// Animator idle hash chosen in Start for this native's initial type.
    /// </summary>
    private int m_thisIdleState;
    /// <summary>
    /// The member name itself is sent as the voice switch value in Start.
    /// </summary>
    public enum voiceOverSwitches
    {
        native_01_voice_a,
        native_02_voice_b,
        native_03_voice_c,
        native_04_voice_d,
        native_05_voice_e,
        native_06_voice_f,
        native_07_voice_g
    };
    public voiceOverSwitches m_voiceOver;

    /// <summary>
    /// Cumulative count of wrong answers. StartPassword does not reset it, so the hint alternation
    /// continues across retries.
    /// </summary>
    private int m_failedAttempts;
    private bool m_bMeditateSFXTriggered;
}
