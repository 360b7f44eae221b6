/*
 * A Unity component that runs a portal through a state machine with idle, opening, open, closing,
 * closed, bird-fly-back and reset states; Start registers these states and the base class Update
 * advances them. A normalized opening amount, m_position, runs from 0 to 1. UpdateComponents
 * splits it into three stages each frame to drive the orb, the light, the disc shader and the
 * circling birds. While a slave portal is open, it gathers nearby slaves into a waiting list
 * counted by m_waitCount. A slave whose position falls inside the bounding box is rescued, which
 * can queue shrykull zaps and chant birds, and the portal closes when the last waiter has entered.
 * Gunshots, explosions or characters scatter the birds and close an idle portal, and a countdown
 * in the closed state brings them back. StoreState and RestoreState copy the runtime fields into a
 * PortalObjectState, which serializes them in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Portal/Portal")]
public class Portal : JAWStateDriven
{
    /// <summary>
    /// Pairs a child light with the intensity it had in Awake, so EnablePortal can put that value
    /// back after DisablePortal has set it to zero.
    /// </summary>
    public struct LightInfo
    {
        public Light m_cLight;
        public float m_fIntensity;

        public LightInfo(Light cLight, float fIntensity)
        {
            m_cLight = cLight;
            m_fIntensity = fIntensity;
        }
    }

    public Type type
    {
        get { return m_type; }
        set { m_type = value; }
    }
    
    public float openSize
    {
        get { return m_openSize; }
        set { m_openSize = value; }
    }
    
    public float openingSpeed
    {
        get { return m_openingSpeed; }
        set { m_openingSpeed = value; }
    }
    
    public float closingSpeed
    {
        get { return m_closingSpeed; }
        set { m_closingSpeed = value; }
    }
    
    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }
    
    public float arcSpeed
    {
        get { return m_arcSpeed; }
        set { m_arcSpeed = value; }
    }
    
    public float arcScale
    {
        get { return m_arcScale; }
        set { m_arcScale = value; }
    }
    
    public float lightIntensity
    {
        get { return m_lightIntensity; }
        set { m_lightIntensity = value; }
    }
    
    public float birdSpeed
    {
        get { return m_birdSpeed; }
        set { m_birdSpeed = value; }
    }

    public float birdFlyAwaySpeed
    {
        get { return m_birdFlyAwaySpeed; }
        set { m_birdFlyAwaySpeed = value; }
    }

    public float birdFlyAwayTime
    {
        get { return m_birdFlyAwayTime; }
        set { m_birdFlyAwayTime = value; }
    }

    public float resetTime
    {
        get { return m_resetTime; }
        set { m_resetTime = value; }
    }
    
    /// <summary>
    /// Exact float comparison works at the two ends because ClosingExit assigns 0 and OpeningExit
    /// assigns 1, and Mathf.MoveTowards lands exactly on its target when it arrives.
    /// </summary>
    public bool IsClosed
    {
        get { return m_position == 0.0f; }
    }

    /// <summary>
    /// True only when fully open. Values restored from a save count too, because RestoreState
    /// copies m_position straight in.
    /// </summary>
    public bool IsOpen
    {
        get { return m_position == 1.0f; }
    }

    /// <summary>
    /// Radius in world units used by AddPortalUsers to pull in active slaves that are off screen;
    /// it is compared squared against squared distances.
    /// </summary>
    public float slaveRange
    {
        get { return m_slaveRange; }
        set { m_slaveRange = value; }
    }

    #region Settings

    bool m_wasVisible = true;
    [SerializeField]
    private Type m_type;
    [SerializeField]
    private float m_openSize = 1.0f;
    [SerializeField]
    private float m_openingSpeed = 1.0f;
    [SerializeField]
    private float m_closingSpeed = 1.0f;
    [SerializeField]
    private Color m_color = new Color(0.67f, 0.82f, 0.94f);
    [SerializeField]
    private float m_arcSpeed = 0.7f;
    [SerializeField]
    private float m_arcScale = 0.3f;
    [SerializeField]
    private float m_lightIntensity = 0.5f;
    [SerializeField]
    private float m_birdSpeed = 1.0f;
    [SerializeField]
    private float m_birdFlyAwaySpeed;
    [SerializeField]
    private float m_birdFlyAwayTime = 0.0f;
    /// <summary>
    /// Rescue totals at which a shrykull charge is granted. CharacterEnteredPortal tests whether
    /// m_rescueCount is in the list, and the counter reads the entry at index
    /// m_nNumShrykullChargesGiven as the next target. Start clears the list when m_bAllowShrykull
    /// is false.
    /// </summary>
    public List<int> m_lstMudokonsForShrykull = new List<int>();
    /// <summary>
    /// How many different lightning arcs DoShrykullZap fires at Abe for each zap.
    /// </summary>
    public int m_nNumberOfRandomZaps = 3;
    /// <summary>
    /// Paces the zap sequence. StartShrykullZaps arms it for half an interval, then Update re-arms
    /// it for a full m_fTimeBetweenShrykullZaps on each expiry.
    /// </summary>
    private Timer m_cShrykullZapTimer = TimerManager.GetTimer();
    public float m_fTimeBetweenShrykullZaps = 0.2f;
    
    /// <summary>
    /// Seconds that ClosedExecute counts, while m_countingDown is set, before the birds come back.
    /// </summary>
    [SerializeField]
    float m_resetTime;
    /// <summary>
    /// Accumulated only by ClosedExecute. startResetTimer and stopResetTimer both set it back to
    /// zero.
    /// </summary>
    float m_timer;
    bool m_countingDown;
    
    [SerializeField]
    float m_slaveRange = 5.0f;

    /// <summary>
    /// Converts the overall opening amount into progress within one stage. Example: position 0.5
    /// times 3 stages is 1.5, so stage 0 clamps to 1, stage 1 gives 0.5 and stage 2 clamps from
    /// -0.5 to 0.
    /// </summary>
    private float GetStagePosition(int stage, float position)
    {
        return Mathf.Clamp01(position * m_stageCount - stage);
    }

    /// <summary>
    /// Truncates position times stage count and caps the result at the last index. Example: 0.5
    /// gives stage 1, and a fully open 1.0 gives 3, which the cap holds at stage 2.
    /// </summary>
    private int GetStage()
    {
        return Mathf.Min((int)(m_position * m_stageCount), m_stageCount - 1);
    }

    /// <summary>
    /// Pushes the serialized appearance settings to the child orb, light, disc and birds. Start
    /// calls it once, and Update calls it only when running in the editor, so those settings reach
    /// the components every frame only there.
    /// </summary>
    private void UpdateSettings()
    {
        if(m_portalDisc != null)
        {
            m_portalDisc.renderer.material.SetColor("portalColor", m_color);
            m_portalDisc.renderer.material.SetFloat("portalArcSpeed", m_arcSpeed);
            m_portalDisc.renderer.material.SetFloat("portalArcScale", m_arcScale);

            // Derives the disc diameter from the open size. The default of 1.0 gives 1.6, and any
            // open size below 0.2 clamps to 0. The Y scale of 0 flattens the disc.
            float size = Mathf.Max(0.0f, m_openSize * 2.0f - 0.4f);
            m_portalDisc.transform.localScale = new Vector3(size, 0.0f, size);

            // Keeps the shader from dividing by zero. For a diameter of 1.6 the radius is 0.8, so
            // invPortalSize becomes 1.25; a zero-sized disc gets 0 instead.
            if(size > float.Epsilon)
            {
                m_portalDisc.renderer.material.SetFloat("invPortalSize", 1.0f / (size * 0.5f));
            }
            else
            {
                m_portalDisc.renderer.material.SetFloat("invPortalSize", 0.0f);
            }
        }

        if(m_portalOrb != null)
        {
            m_portalOrb.particleSystem.startColor = m_color;
        }

        if(m_portalLight)
        {
            m_portalLight.color = m_color;
        }

        if(m_portalBirds != null)
        {
            m_portalBirds.SpinSpeed = m_birdSpeed;
            m_portalBirds.setFlyAwaySpeed( m_birdFlyAwaySpeed );
            m_portalBirds.m_flightTime = m_birdFlyAwayTime;
        }
    }

    /// <summary>
    /// Runs every frame after the state machine, so that the effects follow this frame's
    /// m_position. The orb and light switch on when stage 1 is reached and off below it. The open
    /// sound is posted only on the orb's off-to-on change.
    /// </summary>
    private void UpdateComponents()
    {
        int stage = GetStage();

        if(m_portalOrb != null)
        {
            if(stage >= 1 && !m_portalOrb.IsOn)
            {
                AkSoundEngine.PostEvent("Play_Rescue_Portal_Open", gameObject);
                m_portalOrb.On();
            }
            else if(stage < 1 && m_portalOrb.IsOn)
            {
                m_portalOrb.Off();
            }

            // The orb radius grows only across stage 1, from 0 at position 1/3 to the full open
            // size at position 2/3.
            m_portalOrb.SetRadius(GetStagePosition(1, m_position) * m_openSize );
        }

        if(m_portalLight != null)
        {
            if(stage >= 1 && !m_portalLight.enabled)
            {
                m_portalLight.enabled = true;
            }
            else if(stage < 1 && m_portalLight.enabled)
            {
                m_portalLight.enabled = false;
            }

            // Light intensity runs from 1x to 8x the base intensity across stage 1. Example: half
            // way through stage 1 with the default 0.5 gives (1 + 0.5 × 7) × 0.5 = 2.25.
            m_portalLight.intensity = (1.0f + GetStagePosition(1, m_position) * 7.0f) * m_lightIntensity;
        }

        if(m_portalDisc != null)
        {
            // The disc's fade radius moves only in the last third of the opening, from position
            // 2/3 to 1.
            m_portalDisc.renderer.material.SetFloat("portalFadeRadius", GetStagePosition(2, m_position));
        }

        if(m_portalBirds != null)
        {
            // The bird circle shrinks from 0.85 × open size to nothing during stage 0. With open
            // size 1 it is 0.85 when closed and 0 from position 1/3 onward.
            m_portalBirds.Radius = m_openSize * 0.85f * (1.0f - GetStagePosition(0, m_position));
        }

    }

    #endregion

    /// <summary>
    /// Splits the 0 to 1 opening amount into three equal stages, used by GetStage and
    /// GetStagePosition.
    /// </summary>
    const int m_stageCount = 3;

    /// <summary>
    /// Prefab spawned at the portal, facing against the entering character's forward direction,
    /// each time a character enters.
    /// </summary>
    public GameObject m_cEntranceFlash;
    public Transform m_cPortalGeo;
    public ParticleSystem m_cShockwaveParticleSystem;
    public Transform m_cPortalOpenParticleSpawnPoint;
    public GameObject m_cPortalOpenParticlePrefab;
    /// <summary>
    /// Opening particle effect. OpeningEnter creates it and ClosingEnter fades it out. Whether it
    /// exists is saved as m_savedOpenEffectActive so RestoreState can rebuild or remove it.
    /// </summary>
    GameObject m_cSpawnedPortalOpen = null;
    MeshRenderer[] m_acMeshRenderers;
    /// <summary>
    /// Volume whose Contains test decides when Abe or a waiting slave actually enters the portal.
    /// </summary>
    public OOBB m_cOOBB;
    /// <summary>
    /// Filled in Awake from every Light under this object; EnablePortal and DisablePortal walk it.
    /// </summary>
    List<LightInfo> m_lstLightInfo = new List<LightInfo>();
    
    #region Components

    Camera m_mainCamera;

    PortalOrb m_portalOrb;
    Light m_portalLight;
    PortalDisc m_portalDisc;
    PortalBirds m_portalBirds;

    PortalMessage m_closedMessage;
    PortalMessage m_waitingMessage;

    #endregion

    #region State

    public bool IsOpening = false;

    /// <summary>
    /// The portal's own record of its phase, kept apart from the state machine. Enter handlers and
    /// Close set it, and ResetExecute reads it to return to the matching machine state.
    /// </summary>
    State m_state;
    
    /// <summary>
    /// Opening amount from 0 (closed) to 1 (open). OpeningExecute raises it, OpeningExit pins it to
    /// 1 and ClosingExit drops it to 0.
    /// </summary>
    float m_position;

    Abe m_abe;
    /// <summary>
    /// Number of slaves heading for this portal. AddPortalUsers raises it; an entry or a death
    /// while waiting lowers it. When an entry brings it to zero, the queued zaps start and the
    /// portal closes.
    /// </summary>
    int m_waitCount;
    /// <summary>
    /// Rescues over the portal's whole life, compared against the shrykull thresholds.
    /// m_rescueCountThisTime counts only the current opening and is reported and cleared in
    /// ClosedExit.
    /// </summary>
    int m_rescueCount;
    int m_rescueCountThisTime;
    int m_nNumShrykullChargesGiven = 0;

    LightningArc[] m_cLightningArcs = null;

    public bool m_bAllowShrykull = false;
    int m_nNumShrykullZapsToDo = 0;
    bool m_bDoingShrykullZaps = false;

    ParticleSystem m_leftBurst;
    ParticleSystem m_rightBurst;

    /// <summary>
    /// Set by EnablePortal and cleared by DisablePortal. ClosingExit plays the shockwave only if
    /// the portal visuals were enabled.
    /// </summary>
    bool m_bPortalOpen;
    /// <summary>
    /// Chooses how the birds return in ClosedExecute: FlyBack when set, otherwise Unhide.
    /// </summary>
    bool m_bDispersedByCharacter;
    /// <summary>
    /// Set when a character enters. Update turns the flag into a scripted event once the shockwave
    /// has finished, then clears it.
    /// </summary>
    bool m_bAbeEnteredPortal;
    bool m_bAlfEnteredPortal;
    /// <summary>
    /// Set by ResetEnter so the next Enter handler skips its state change, sounds and
    /// notifications. Every Enter handler clears it afterward, so it affects only one entry.
    /// </summary>
    bool m_justReset;

    /// <summary>
    /// Transforms of slaves waiting to enter while the portal is open; OpenExit clears it.
    /// </summary>
    List<Transform> m_lstEnteringCharacters = new List<Transform>();
    /// <summary>
    /// Characters that scattered the birds. While the list is not empty Update will not start the
    /// reset countdown, and dead entries are pruned each frame.
    /// </summary>
    List<Character> m_colliderTransforms = new List<Character>();
    /// <summary>
    /// Started for 0.4 s in OpenEnter on an exit portal; when it expires, Update calls OpenShowAbe.
    /// </summary>
    Timer m_showAbeTimer = TimerManager.GetTimer(false);

    #endregion
	
    /// <summary>
    /// Set by ExitPortal. Update waits until the camera ripple stops playing before it moves Abe
    /// into the from-portal state and opens.
    /// </summary>
    bool m_btriggerExit = false;

    #region Spawn Stuff

    public GameObject m_SpawnedBird;
    /// <summary>
    /// Shared spawn clock m_birdSpawnTime paces both the shrykull and chant bird sequences at one
    /// bird per m_birdSpawnDelay seconds.
    /// </summary>
    bool m_spawningShrykullBirds = false;
    int m_numShrykullBirdsToSpawn = 0;
    public float m_birdSpawnDelay;
    float m_birdSpawnTime = 0.0f;
    public float m_spawnedBirdSpeed;
    /// <summary>
    /// The final shrykull bird of the latest sequence; it is saved and restored by transform
    /// reference.
    /// </summary>
    Transform m_cLastShrykullBird = null;

    /// <summary>
    /// Read through GetDifficultyValue to set how many chant birds each rescue adds.
    /// </summary>
    public DifficultyValuesInt m_cChantBirdsPerMudokonRescued;
    public GameObject m_SpawnedChantBird;
    bool m_spawningChantBirds = false;
    int m_numChantBirdsToSpawn = 0;

    #endregion

    public Collider m_deactivatorCollider;
    
    /// <summary>
    /// Records a scatter that came in during BirdFlyBack. IdleExecute acts on it once idle,
    /// provided characters are still holding the birds away.
    /// </summary>
    bool m_toDeactivate;

    public bool m_canReset = false;

    public BezierSplineGOController m_cBezierSplineGOController;
    /// <summary>
    /// Copied onto Abe in OpenShowAbe to decide whether a checkpoint is saved when he leaves the
    /// portal.
    /// </summary>
    public bool m_bSavedOnAbeExit = false;

    public FloatingNumber m_cMudsForNextShrykullChargeCounter = null;

    /// <summary>
    /// Light intensities must be captured before DisablePortal sets them to zero; otherwise
    /// EnablePortal would later restore zero.
    /// </summary>
    public override void Awake()
    {
        m_cAnimator = m_cPortalGeo.GetComponent<Animator>();
        m_acMeshRenderers = m_cAnimator.gameObject.GetComponentsInChildren<MeshRenderer>();
        Light[] cLights = GetComponentsInChildren<Light>();
        for(int i = 0; i < cLights.Length; ++i)
        {
            m_lstLightInfo.Add(new LightInfo(cLights[i], cLights[i].intensity));
        }
        DisablePortal();

        m_mainCamera = Camera.main;
        
        GameObject abe = GameObject.Find("Abe");

        if(abe != null)
        {
            m_abe = abe.GetComponent<Abe>();
        }
        
        m_portalOrb = GetComponentInChildren<PortalOrb>();
        // Takes a single Light, which is also one of the lights stored in m_lstLightInfo above.
        m_portalLight = GetComponentInChildren<Light>();
        m_portalDisc = GetComponentInChildren<PortalDisc>();
        m_portalBirds = GetComponentInChildren<PortalBirds>();

        m_cLightningArcs = GetComponentsInChildren<LightningArc>();

        // Base Awake runs last, after every cached reference is in place.
        base.Awake();
    }

    public override void Start()
    {
        m_leftBurst = transform.FindChild("Portal Burst Left").GetComponent<ParticleSystem>();
        m_rightBurst = transform.FindChild("Portal Burst Right").GetComponent<ParticleSystem>();

        m_waitCount = 0;
        m_rescueCount = 0;
        m_rescueCountThisTime = 0;

        m_position = 0;

        // Maps each machine state to its enter, execute and exit handlers; Init then starts in
        // PortalIdle.
        Dictionary<JAWStateMachine.SMStates, JAWState> states = new Dictionary<JAWStateMachine.SMStates, JAWState>();
        states.Add(JAWStateMachine.SMStates.PortalIdle, new JAWState(IdleEnter, IdleExecute, IdleExit));
        states.Add(JAWStateMachine.SMStates.PortalOpening, new JAWState(OpeningEnter, OpeningExecute, OpeningExit));
        states.Add(JAWStateMachine.SMStates.PortalOpen, new JAWState(OpenEnter, OpenExecute, OpenExit));
        states.Add(JAWStateMachine.SMStates.PortalClosing, new JAWState(ClosingEnter, ClosingExecute, ClosingExit));
        states.Add(JAWStateMachine.SMStates.PortalClosed, new JAWState(ClosedEnter, ClosedExecute, ClosedExit));
        states.Add(JAWStateMachine.SMStates.PortalBirdFlyBack, new JAWState(BirdFlyBackEnter, BirdFlyBackExecute, BirdFlyBackExit));
        states.Add(JAWStateMachine.SMStates.PortalReset, new JAWState(ResetEnter, ResetExecute, ResetExit));

        Init(states, JAWStateMachine.SMStates.PortalIdle);

        base.Start();
        
        switch (type)
        {
            // A slave portal gets a spline controller and searches for character splines. Its
            // position is saved first and written back after the search, so the portal stays where
            // it was placed even if Search moves it.
            case Type.Slave:
                m_cBezierSplineGOController = gameObject.AddComponent<BezierSplineGOController>();
                m_cBezierSplineGOController.Type = BezierSplineGO.BezierSplineGOTypes.NPC;
                Vector3 position = transform.position;
                m_cBezierSplineGOController.Search(true, BezierSplineGO.BezierSplineGOTypes.character);
                transform.position = position;
                break;
                
            // An exit portal has no circling birds, so its bird ring is switched off.
            case Type.AbeExit:
                if(m_portalBirds != null)
                {
                    m_portalBirds.gameObject.SetActive( false );
                }
                break;

            default:
                break;
        }

        m_closedMessage = new PortalMessage(PortalMessage.Types.PortalWaiting, transform, true, new List<System.Type>() { typeof(MudokonSlave), typeof(Abe) });
        m_waitingMessage = new PortalMessage(PortalMessage.Types.Escaping, transform, true, new List<System.Type>() { typeof(Abe) });

        // Settings are applied before components, so the starting closed look uses the current
        // colours and sizes with m_position at 0.
        UpdateSettings();
        UpdateComponents();

        AkSoundEngine.PostEvent("Play_Birds_Fly_In", gameObject);

        m_nNumShrykullChargesGiven = 0;
        UpdateMudsForNextShrykullChargeCount();

        if(m_cMudsForNextShrykullChargeCounter != null)
        {
            m_cMudsForNextShrykullChargeCounter.StartOrbitAnimation();
        }

        // Without shrykull enabled the threshold list is emptied, so no rescue can queue a zap.
        if(!m_bAllowShrykull)
        {
            m_lstMudokonsForShrykull.Clear();
        }
    }

    public override void Update()
    {
        // The exit sequence started by ExitPortal completes only after the camera ripple has
        // stopped.
        if (m_btriggerExit && !App.camera.ripple.isPlaying)
        {
            m_btriggerExit = false;
            if (m_abe != null)
            {
                m_abe.SetState(JAWStateMachine.SMStates.AbeFromPortal);
            }

            Open();
        }
        
        // Entry events wait until the shockwave is gone and the portal is not closing. If both
        // flags are set, Abe's event fires first and Alf's on a later frame.
        if(m_state != State.Closing && !m_cShockwaveParticleSystem.IsAlive())
        {
            if(m_bAbeEnteredPortal)
            {
                ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.EnterPortal, ScriptedEvent.ScriptedEventMask.Abe);
                m_bAbeEnteredPortal = false;
            }
            else if(m_bAlfEnteredPortal)
            {
                ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.AlfEnteredPortal, ScriptedEvent.ScriptedEventMask.Abe);
                m_bAlfEnteredPortal = false;
            }
        }
        
        // The base update runs the state machine, so any change to m_position is made before
        // UpdateComponents reads it.
        base.Update();

        UpdateComponents();

        if(Application.isEditor)
        {
            UpdateSettings();
        }
        
        // One timer serves both bird sequences; each sequence resets it when it spawns.
        if (m_spawningShrykullBirds || m_spawningChantBirds)
        {
            m_birdSpawnTime += Time.deltaTime;
        }

        // Counts down before each spawn and spawns the closing bird on the call after the count
        // reaches zero. A request for 6 therefore produces 6 regular birds plus one last bird, one
        // per interval.
        if (m_spawningShrykullBirds && m_birdSpawnTime > m_birdSpawnDelay)
        {
            m_birdSpawnTime = 0.0f;
            if (m_numShrykullBirdsToSpawn == 0)
            {
                m_spawningShrykullBirds = false;
                SpawnShrykullBird(true);
            }
            else
            {
                m_numShrykullBirdsToSpawn--;
                SpawnShrykullBird(false);
            }
        }

        // Each expiry re-arms the timer and either fires a queued zap or, once none are left, ends
        // the sequence and refreshes the counter. That leaves one extra interval after the final
        // zap.
        if (m_bDoingShrykullZaps && m_cShrykullZapTimer.State == Timer.TimerState.Expired)
        {
            m_cShrykullZapTimer.Start(m_fTimeBetweenShrykullZaps);

            if (m_nNumShrykullZapsToDo == 0)
            {
                m_bDoingShrykullZaps = false;
                UpdateMudsForNextShrykullChargeCount();
            }
            else
            {
                DoShrykullZap();
            }
        }
            
        // Spawns while birds remain. Once the count is zero, one more interval passes before the
        // flag clears.
        if (m_spawningChantBirds && m_birdSpawnTime > m_birdSpawnDelay)
        {
            m_birdSpawnTime = 0.0f;
            if (m_numChantBirdsToSpawn > 0)
            {
                SpawnChantBird();
            }
            else
            {
                m_spawningChantBirds = false;
                m_numChantBirdsToSpawn = 0;
            }
        }

        if (m_showAbeTimer != null && m_showAbeTimer.State == Timer.TimerState.Expired)
        {
            m_showAbeTimer.Reset();
            OpenShowAbe();
        }

        // Loud events scatter the birds with bFlyBack set, so they later fly back instead of
        // simply reappearing.
        if (EventEar.GetInstance().CheckEvent(EventEar.Event.Gunshot) || EventEar.GetInstance().CheckEvent(EventEar.Event.Explosion))
        {
            DisperseBirds(null, true);
        }

        // Starts the return countdown only when no character holds the birds away, no gunshot
        // happened this frame, the birds are not flying and no countdown is already running.
        if (!m_countingDown && m_colliderTransforms.Count == 0 && !EventEar.GetInstance().CheckEvent(EventEar.Event.Gunshot) && m_portalBirds != null && !m_portalBirds.isFlying)
        {
            startResetTimer();
        }

        // Walks backward so that removing an entry does not skip the next one.
        for (int i = m_colliderTransforms.Count - 1; i >= 0; --i)
        {
            if(m_colliderTransforms[i].Dead)
            {
                m_colliderTransforms.Remove(m_colliderTransforms[i]);
            }
        }
    }

    /// <summary>
    /// True when the portal's centre projects strictly inside the viewport's 0 to 1 range on both
    /// axes.
    /// </summary>
    bool IsPortalOnScreen()
    {
        Camera camera = App.camera.cCamera;
        Vector3 screenPos = camera.WorldToViewportPoint(transform.position);
        return (screenPos.x < 1 && screenPos.x > 0 && screenPos.y > 0 && screenPos.y < 1);
    }

    #region Methods

    /// <summary>
    /// Only an idle portal can start opening; calls in any other state are ignored.
    /// </summary>
    public void Open()
    {
        if (m_state == State.Idle)
        {
            SetState(JAWStateMachine.SMStates.PortalOpening);
        }
    }

    /// <summary>
    /// The shrykull counter is hidden first, in every state. From Idle or Open the birds fly away
    /// and closing starts at once. Open returns early while zaps are running. Opening only queues
    /// the closing state. Other states do nothing.
    /// </summary>
    public void Close()
    {
        SetMudsForNextShrykullChargeActive(false);

        switch (m_state)
        {
            case State.Idle:
                if (m_portalBirds != null)
                {
                    m_portalBirds.FlyAway();
                }
                SetState(JAWStateMachine.SMStates.PortalClosing);
                m_state = State.Closing;
                break;
            case State.Open:
                if (m_bDoingShrykullZaps)
                {
                    return;
                }
                if (m_portalBirds != null)
                {   
                    m_portalBirds.FlyAway();
                }
                SetState(JAWStateMachine.SMStates.PortalClosing);
                m_state = State.Closing;

                break;
            case State.Opening:
                EnqueueState(JAWStateMachine.SMStates.PortalClosing);
                m_state = State.Closing;
                break;
        }
    }

    /// <summary>
    /// Plays both side bursts, but only while the portal is fully open.
    /// </summary>
    public void Burst()
    {
        if(m_state == State.Open)
        {
            if(m_leftBurst != null)
            {
                m_leftBurst.Play();
            }
            if(m_rightBurst != null)
            {
                m_rightBurst.Play();
            }
        }
    }

    /// <summary>
    /// Spawns near the portal only in the NnTOnly game mode and only while Abe's health is below
    /// 100. At full health the whole chant sequence is cancelled.
    /// </summary>
    private void SpawnChantBird()
    {
        if (App.getInstance().m_gameMode == GameMode.Mode.NnTOnly)
        {
            if (m_abe.m_nHealth < 100)
            {
                Vector3 birdPosition = transform.position;
                birdPosition += UnityEngine.Random.insideUnitSphere;
                GameObject ob = Instantiate(m_SpawnedChantBird, birdPosition, Quaternion.identity) as GameObject;
                ChantBird chant = ob.GetComponentInChildren<ChantBird>();
                chant.m_savable.ID = Savable.generateNewSaveID();
                chant.GoToState(JAWStateMachine.SMStates.ChantBirdFly);

                AkSoundEngine.PostEvent("Play_abe_health_whoosh", gameObject);

                m_numChantBirdsToSpawn--;
            }
            else
            {
                m_spawningChantBirds = false;
                m_numChantBirdsToSpawn = 0;
            }
        }
    }

    /// <summary>
    /// Restarts the shrykull bird sequence with a fresh clock, replacing any count still pending.
    /// </summary>
    private void StartSpawningShrykullBirds(int numToSpawn)
    {
        m_spawningShrykullBirds = true;
        m_numShrykullBirdsToSpawn = numToSpawn;
        m_birdSpawnTime = 0;
    }

    /// <summary>
    /// Spawns at a random point within one unit of the opening particle spawn point. The last
    /// bird's transform is kept so it can be saved.
    /// </summary>
    private void SpawnShrykullBird(bool lastBird)
    {
        Vector3 birdPosition = m_cPortalOpenParticleSpawnPoint.transform.position;
        birdPosition += UnityEngine.Random.insideUnitSphere;
        GameObject ob = Instantiate(m_SpawnedBird, birdPosition, Quaternion.identity) as GameObject;
        SpawnedPortalBird bird = ob.GetComponent<SpawnedPortalBird>();
        bird.m_savable.ID = Savable.generateNewSaveID();
        bird.flyAwaySpeed = m_spawnedBirdSpeed;
        bird.m_lastBird = lastBird;
        if(lastBird)
        {
            m_cLastShrykullBird = bird.transform;
        }
    }

    private void QueueShrykullZap()
    {
        ++m_nNumShrykullZapsToDo;
    }

    /// <summary>
    /// Does nothing when no zap was queued. Otherwise the first zap comes after half an interval.
    /// </summary>
    private void StartShrykullZaps()
    {
        if (m_nNumShrykullZapsToDo > 0)
        {
            m_cShrykullZapTimer.Start(m_fTimeBetweenShrykullZaps / 2.0f);
            m_bDoingShrykullZaps = true;
        }
    }

    /// <summary>
    /// One zap picks distinct random arcs, aims them at Abe's chest, grants exactly one charge and
    /// starts six shrykull birds. It then consumes one queued zap and advances the charges-given
    /// index used by the counter.
    /// </summary>
    private void DoShrykullZap()
    {
        TurnOnLighteningArcs();

        List<int> randInts = new List<int>();

        for (int i = 0; i < m_nNumberOfRandomZaps; ++i)
        {
            int randInt;
            // Draws until it finds an index not used yet in this zap. The loop can only end if
            // m_nNumberOfRandomZaps is no greater than the number of arcs.
            do
            {
                randInt = UnityEngine.Random.Range(0, m_cLightningArcs.Length);
            } while (randInts.Contains(randInt));

            randInts.Add(randInt);

            m_cLightningArcs[randInt].target = m_abe.m_Chest;
            m_cLightningArcs[randInt].Reset();
        }

        AkSoundEngine.PostEvent("Play_shrykrull_obtain_confirm", gameObject);

        --m_nNumShrykullZapsToDo;

        StartSpawningShrykullBirds(6);

        m_abe.AddShrykullCharges(1);
        DoShrykullChargeGivenVibration();

        ++m_nNumShrykullChargesGiven;
    }

    private void TurnOnLighteningArcs()
    {
        for (int i = 0; i < m_cLightningArcs.Length; ++i)
        {
            m_cLightningArcs[i].rendering = true;
        }
    }

    private void TurnOffLighteningArcs()
    {
        for (int i = 0; i < m_cLightningArcs.Length; ++i)
        {
            m_cLightningArcs[i].rendering = false;
        }
    }

    /// <summary>
    /// Adds to any chant birds still pending instead of replacing them, so rescues in quick
    /// succession accumulate.
    /// </summary>
    private void StartSpawningChantBirds(int numToSpawn)
    {
        m_spawningChantBirds = true;
        m_numChantBirdsToSpawn += numToSpawn;
    }

    /// <summary>
    /// Shows how many more rescues the next charge needs. Example: thresholds {5, 12}, one charge
    /// given and 9 rescued gives a target of 12 and shows 3. With all charges given, or the target
    /// already met, the counter is hidden.
    /// </summary>
    private void UpdateMudsForNextShrykullChargeCount()
    {
        if(m_cMudsForNextShrykullChargeCounter != null)
        {
            if (m_nNumShrykullChargesGiven >= m_lstMudokonsForShrykull.Count)
            {
                SetMudsForNextShrykullChargeActive(false);
                return;
            }

            int chargeTarget = m_lstMudokonsForShrykull[m_nNumShrykullChargesGiven];
            int mudsToRescue = chargeTarget - m_rescueCount;
            if (mudsToRescue > 0)
            {
                m_cMudsForNextShrykullChargeCounter.SetCount(mudsToRescue);
            }
            else
            {
                SetMudsForNextShrykullChargeActive(false);
            }
        }
    }

    /// <summary>
    /// Turning the counter on also restarts its orbit animation.
    /// </summary>
    private void SetMudsForNextShrykullChargeActive(bool bActive)
    {
        if (m_cMudsForNextShrykullChargeCounter != null)
        {
            m_cMudsForNextShrykullChargeCounter.gameObject.SetActive(bActive);
            if (bActive)
            {
                m_cMudsForNextShrykullChargeCounter.StartOrbitAnimation();
            }
        }
    }

    /// <summary>
    /// On a slave portal it updates the rescue totals and the counter, queues a zap when a
    /// threshold is hit exactly, and adds chant birds. Once the last waiting slave is in, it starts
    /// the zaps and closes. An entrance portal closes as soon as Abe enters.
    /// </summary>
    public void CharacterEnteredPortal()
    {
        if(type == Type.Slave)
        {
            DoMudRescuedVibration();
            ++m_rescueCount;
            ++m_rescueCountThisTime;

            UpdateMudsForNextShrykullChargeCount();
            
            // Zaps are only queued here; they run when m_waitCount reaches zero below.
            if (m_lstMudokonsForShrykull.Count > 0 && m_lstMudokonsForShrykull.Contains(m_rescueCount))
            {
                    QueueShrykullZap();
                    m_portalBirds.SnapAway();

                AkSoundEngine.PostEvent("Play_shrykrull_obtain_whoosh", gameObject);
            }
			
            // Chant birds and the decrement apply only while slaves are still counted as waiting.
            if(m_waitCount > 0)
            {
                StartSpawningChantBirds(m_cChantBirdsPerMudokonRescued.GetDifficultyValue());
                --m_waitCount;

                if(m_waitCount <= 0)
                {
                    StartShrykullZaps();
                    Close();
                }
            }
        }
        else if(type == Type.AbeEntrance)    // Abe Entered
        {
            Close();
        }
    }

    /// <summary>
    /// Has an effect only when the portal is on screen. It marks the scatter as character-caused
    /// when a character or fly-back is given, closes via Deactivate, stops the return countdown and
    /// records the character so the countdown stays off while it remains.
    /// </summary>
    public void DisperseBirds(Character cCharacter, bool bFlyBack = false)
    {
        if(IsPortalOnScreen())
        {
            if(cCharacter != null || bFlyBack)
            {
                m_bDispersedByCharacter = true;
            }
            Deactivate();
            m_canReset = false;
            stopResetTimer();
            SetMudsForNextShrykullChargeActive(false);

            if (cCharacter != null && !m_colliderTransforms.Contains(cCharacter))
            {
                m_colliderTransforms.Add(cCharacter);
            }
        }
    }

    /// <summary>
    /// Called when a character no longer holds the birds away; once the list empties, Update can
    /// start the countdown again.
    /// </summary>
    public void RemoveDisperedBirdColliderReference(Character cCharacter)
    {
        if (m_colliderTransforms.Contains(cCharacter))
        {
            m_colliderTransforms.Remove(cCharacter);
        }
    }

    /// <summary>
    /// Exit portals ignore scatters. An idle portal closes and saves the bird circle positions. A
    /// portal whose birds are flying back defers the scatter through m_toDeactivate.
    /// </summary>
    private void Deactivate()
    {
        if(type != Type.AbeExit)
        {
            if(m_state == State.Idle)
            {
                Close();
                if(m_portalBirds != null)
                {
                    m_portalBirds.saveCirclePosition();
                }
            }
            else if(m_state == State.BirdFlyBack)
            {
                m_toDeactivate = true;
            }
        }
    }

    /// <summary>
    /// The countdown itself runs only in ClosedExecute, so starting it in another state just arms
    /// it.
    /// </summary>
    public void startResetTimer()
    {
        m_countingDown = true;
        m_timer = 0.0f;
    }

    public void stopResetTimer()
    {
        m_countingDown = false;
        m_timer = 0.0f;
    }

    /// <summary>
    /// Picks a jingle part by rescued percentage in 20 % bands. Example: 3 of 10 slaves rescued is
    /// 30 %, which plays part 2. With nothing rescued no jingle plays.
    /// </summary>
    private void PlayPortalJingle()
    {
        int numRescued = 0;

        for (int i = 0; i < MudokonSlave.m_lstMudokonSlaves.Count; ++i)
        {
            if (MudokonSlave.m_lstMudokonSlaves[i].m_bRescued)
            {
                ++numRescued;
            }
        }

        // Counts every rescued slave in the global list, not only those rescued through this
        // portal.
        float rescuePercent = (float)numRescued / (float)MudokonSlave.m_lstMudokonSlaves.Count * 100f;

        int param = (int)rescuePercent;

        if (param == 0)
        {
            return;
        }
        else if (param <= 20)
        {
            AkSoundEngine.PostEvent("Play_positive_jingle_pt1", gameObject);
        }
        else if (param <= 40)
        {
            AkSoundEngine.PostEvent("Play_positive_jingle_pt2", gameObject);
        }
        else if (param <= 60)
        {
            AkSoundEngine.PostEvent("Play_positive_jingle_pt3", gameObject);
        }
        else if (param <= 80)
        {
            AkSoundEngine.PostEvent("Play_positive_jingle_pt4", gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Play_positive_jingle_pt5", gameObject);
        }
    }

    /// <summary>
    /// Moves Abe onto the portal facing the portal's right and marks the portal as his. The state
    /// change and opening wait for Update, after the camera ripple.
    /// </summary>
    public void ExitPortal()
    {
        m_btriggerExit = true;

        if(m_abe != null)
        {
            m_abe.m_cPortal = this;
            m_abe.transform.forward = transform.right;
            m_abe.Teleport(this.transform.position, m_abe.transform.rotation);            
        }
    }

    protected void DoMudRescuedVibration()
    {
        App.DeviceVibration.StartVibrationEvent( DeviceVibration.VibrationEvents.MudokonRescued );
    }

    protected void DoShrykullChargeGivenVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeGainsShrykullPower);
    }

    protected void DoAbeEnteredVibration()
    {
        App.DeviceVibration.StartVibrationEvent( DeviceVibration.VibrationEvents.AbeUsesPortal );
    }
    
    #endregion
    
    #region States

    /// <summary>
    /// Slave portals take rescued slaves, AbeEntrance portals take Abe, and AbeExit portals release
    /// Abe.
    /// </summary>
    public enum Type
    {
        Slave,
        AbeEntrance,
        AbeExit,
    }

    /// <summary>
    /// Mirrors the machine states other than Reset, so that ResetExecute can map back to the
    /// matching machine state.
    /// </summary>
    public enum State
    {
        Idle,
        Opening,
        Open,
        Closing,
        Closed,
        BirdFlyBack
    }

    /// <summary>
    /// All the work happens in the constructor: a slave is marked rescued, deactivated and dropped
    /// from Abe's followers, then Enter runs straight away. Callers do not keep the instance.
    /// </summary>
    private class CharacterEntersPortalEvent
    {
        Character m_character;
        Portal m_portal;
        Timer m_timer;
        
        public CharacterEntersPortalEvent(Character character, Portal portal, float delay)
        {
            m_character = character;

            if(m_character is MudokonSlave)
            {
                ((m_character as MudokonSlave)).m_bRescued = true;
                m_character.Active = false;
                if(App.abe.HasFollower(character.transform))
                {
                    App.abe.RemoveFollower(character.transform);
                }
            }

            m_portal = portal;

            Enter();
        }

        void Enter()
        {
            if(m_portal.m_cEntranceFlash != null)
            {
                // The flash faces against the entering character's forward direction.
                Instantiate(m_portal.m_cEntranceFlash, m_portal.transform.position, Quaternion.LookRotation(-m_character.transform.forward, Vector3.up));
            }
            
            if(m_character is Abe)
            {
                // Abe is hidden and frozen, and his offset from the portal is recorded. Update
                // turns the flag into the scripted enter event.
                m_character.portalEnterPosition = m_character.transform.position - m_portal.transform.position;
                m_character.hidden = true;
                m_character.PauseAnimator = true;
                m_portal.m_bAbeEnteredPortal = true;
            }
            else if(m_character is MudokonSlave)
            {
                MudokonSlave slave = (m_character as MudokonSlave);
                if(slave.m_bAlf)
                {
                    m_portal.m_bAlfEnteredPortal = true;
                }
                
                // Registers the rescue with the app by slave ID before the portal's own
                // bookkeeping runs.
                App.getInstance().rescueMudokon(slave.ID);
                m_character.Active = false;
            }

            m_portal.CharacterEnteredPortal();        
        }
    }
    
    #region Bird Fly Back Events
    
    /// <summary>
    /// After a reset the stored phase is already BirdFlyBack, so only the flag is cleared.
    /// </summary>
    private void BirdFlyBackEnter()
    {
        if ( !m_justReset ) 
        {
            m_state = State.BirdFlyBack;
        }

        m_justReset = false;
    }

    /// <summary>
    /// Returns to idle and shows the counter again once the birds are no longer flown away.
    /// </summary>
    private void BirdFlyBackExecute()
    {
        if(!m_portalBirds.flownAway)
        {
            SetState(JAWStateMachine.SMStates.PortalIdle);
            SetMudsForNextShrykullChargeActive(true);
        }
    }

    private void BirdFlyBackExit()
    {
        
    }
    #endregion

    #region Closed Events

    /// <summary>
    /// Tells Abe the portal has closed, unless this entry is only a restore through the reset
    /// state.
    /// </summary>
    private void ClosedEnter()
    {
        if ( !m_justReset ) 
        {
            m_state = State.Closed;
            App.abe.PortalClosed(this);
        }

        m_justReset = false;
    }

    /// <summary>
    /// Runs the return countdown. When m_timer passes m_resetTime, the birds fly back or reappear
    /// depending on how they were scattered, and the portal moves to BirdFlyBack.
    /// </summary>
    private void ClosedExecute()
    {
        if(m_portalBirds != null)
        {
            if (m_countingDown)
            {
                m_timer += Time.deltaTime;
                if (m_timer > m_resetTime)
                {
                    m_timer = 0;
                    m_countingDown = false;
                    if(m_bDispersedByCharacter)
                    {
                        m_portalBirds.FlyBack();
                    }
                    else
                    {
                        m_portalBirds.Unhide();
                    }
                    m_bDispersedByCharacter = false;
                    SetState(JAWStateMachine.SMStates.PortalBirdFlyBack);
                }
            }
        }
    }

    /// <summary>
    /// Runs only if this opening rescued anyone. It passes the count to the trophy check and plays
    /// a jingle for the rescued quarter.
    /// </summary>
    private void ClosedExit()
    {
        if(m_rescueCountThisTime > 0)
        {
            App.getInstance().CheckMudokongaTrophy(m_rescueCountThisTime);

            int numRescued = 0;

            for (int i = 0; i < MudokonSlave.m_lstMudokonSlaves.Count; ++i)
            {
                if (MudokonSlave.m_lstMudokonSlaves[i].m_bRescued)
                {
                    ++numRescued;
                }
            }
            if (numRescued > 0)
            {
                // Integer quarter band plus one. Example: 5 of 10 rescued gives 20 / 10 + 1 = 3,
                // so part 3. All rescued gives 5, and fewer than a quarter gives 1.
                int param = numRescued * 4 / MudokonSlave.m_lstMudokonSlaves.Count + 1;

                switch (param)
                {
                    case 1:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt1", gameObject);
                        break;
                    case 2:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt2", gameObject);
                        break;
                    case 3:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt3", gameObject);
                        break;
                    case 4:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt4", gameObject);
                        break;
                    case 5:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt5", gameObject);
                        break;
                }
            }
        }

        // Resets the per-opening count whether or not anything was reported.
        m_rescueCountThisTime = 0;
    }

    #endregion

    #region Closing Events

    /// <summary>
    /// Animator triggers and the particle fade run even after a reset, so the visuals match. The
    /// close sound and jingle depend on m_state still reading Open, so it is checked before being
    /// overwritten.
    /// </summary>
    private void ClosingEnter()
    {
        m_cAnimator.SetTrigger("tClose");
        m_cAnimator.SetBool("tOpen", false);
        

        if(m_cSpawnedPortalOpen != null)
        {
            m_cSpawnedPortalOpen.GetComponent<ParticleSystemFadeAndDestroy>().FadeOut();
        }      

        if ( !m_justReset ) 
        {
            if(m_state == State.Open)
            {
                AkSoundEngine.PostEvent("Play_Rescue_Portal_Close", gameObject);

                if(type == Type.Slave)
                {
                    PlayPortalJingle();
                }
            }

            m_state = State.Closing;
        }

        m_justReset = false;
    }

    /// <summary>
    /// Waits until the animator's base layer has settled in its Hidden state with no transition. An
    /// exit portal goes straight back to idle; other portals go to closed.
    /// </summary>
    private void ClosingExecute()
    {
        if(m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.Hidden") &&
           !m_cAnimator.IsInTransition(0))
        {
            if(type == Type.AbeExit)
            {
                SetState(JAWStateMachine.SMStates.PortalIdle);
            }
            else
            {
                SetState(JAWStateMachine.SMStates.PortalClosed);
            }
        }
    }

    /// <summary>
    /// Drops the opening amount to zero and plays the shockwave only if the visuals were enabled,
    /// then hides them.
    /// </summary>
    private void ClosingExit()
    {
        m_position = 0;
        if(m_bPortalOpen)
        {
            m_cShockwaveParticleSystem.Play(true);
        }
        DisablePortal();
    }
    #endregion

    #region Idle Events

    /// <summary>
    /// Idle leaves no state-specific resources to release, so IdleExit below is empty.
    /// </summary>
    void IdleEnter()
    {
        if ( !m_justReset ) 
        {
            m_state = State.Idle;
        }
        m_justReset = false;
    }

    /// <summary>
    /// Abe chanting while the portal is on screen opens slave and entrance portals. If he is
    /// possessing or trying to, the chant scatters the birds instead.
    /// </summary>
    void IdleExecute()
    {
        if(EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting) && IsPortalOnScreen())
        {
            if(!App.getInstance().m_Abe.TryingToPossess && !App.getInstance().m_Abe.IsPossessing)
            {
                switch(type)
                {
                    case Type.Slave:
                    case Type.AbeEntrance:
                        Open();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                DisperseBirds(null);
            }
        }

        // Carries out a scatter that was deferred during BirdFlyBack, but only while a character
        // still holds the birds.
        if(m_toDeactivate && m_colliderTransforms.Count > 0)
        {
            m_toDeactivate = false;
            DisperseBirds(null);
        }
    }

    void IdleExit()
    {
    }

    #endregion

    /// <summary>
    /// Brings Abe back into view in his from-portal state, hands over the checkpoint setting, then
    /// closes the exit portal.
    /// </summary>
    private void OpenShowAbe()
    {
        if(m_abe != null)
        {
            m_abe.PauseAnimator = false;
            m_abe.hidden = false;
            m_abe.ReInitStateMachine(JAWStateMachine.SMStates.AbeFromPortal);
            m_abe.m_bSaveCheckpointWhenExitingPortal = m_bSavedOnAbeExit;
        }

        Close();
    }

    #region Open Events

    /// <summary>
    /// Only an exit portal plays the enter sound here and starts the 0.4 s timer that reveals Abe.
    /// </summary>
    private void OpenEnter()
    {
        if ( !m_justReset ) 
        {
            m_state = State.Open;

            if(type == Type.AbeExit)
            {
                AkSoundEngine.PostEvent("Play_Rescue_Portal_Enter", gameObject);
                
                m_showAbeTimer.Start(0.4f);
            }
        }
        
        m_justReset = false;		
    }

    /// <summary>
    /// An entrance portal admits Abe once when he is alive and inside the box, guarded by his
    /// m_bEnteringPortal flag. A slave portal keeps gathering slaves and admits any waiting slave
    /// inside the box. It closes when nobody waits and Abe is not chanting, or when Abe is dead.
    /// </summary>
    private void OpenExecute()
    {
        Abe abe = App.getInstance().m_Abe;
        
        switch(type)
        {
            case Type.AbeEntrance:
                if(!abe.Dead && abe.m_bEnteringPortal==false && m_cOOBB.Contains(abe.transform.position))
                {
                    DoAbeEnteredVibration();
                    AkSoundEngine.PostEvent("Play_Rescue_Portal_Enter", gameObject);
                    abe.m_bEnteringPortal = true;
                    new CharacterEntersPortalEvent(abe, this, 0.1f);
                }
                break;
            case Type.Slave:
                if(!App.abe.Dead)
                {
                    AddPortalUsers();
                    
                    if(m_waitCount > 0)
                    {
                        App.abe.PortalOpened(this);
                    
                        // Walks backward because entries are removed while iterating. A dead
                        // waiter is dropped and no longer counted as waiting.
                        for(int i = m_lstEnteringCharacters.Count - 1; i >= 0; --i)
                        {
                            Character character = m_lstEnteringCharacters[i].GetComponent<Character>();
                            if(character.Dead)
                            {
                                m_lstEnteringCharacters.RemoveAt(i);
                                m_waitCount--;
                                continue;
                            }                     
                            if(m_cOOBB.Contains(character.transform.position))
                            {
                                AkSoundEngine.PostEvent("Play_Rescue_Portal_Enter", gameObject);
                                new CharacterEntersPortalEvent(character, this, 0.1f);
                                m_lstEnteringCharacters.RemoveAt(i);
                            }
                    
                        }
                    }
                    else 
                    {
                        if(!Ear2.GetInstance().AbeChanting())
                        {
                            Close();
                        }
                    }
                }
                else
                {
                    // Abe is dead, so every waiting slave is told the portal closed, the wait
                    // count is cleared and the portal shuts.
                    for(int i = 0; i < m_lstEnteringCharacters.Count; ++i)
                    {
                        MudokonSlave follower = m_lstEnteringCharacters[i].GetComponent<MudokonSlave>();
                        if(follower != null)
                        {
                            follower.PortalClosed();
                        }
                    }
                    m_waitCount = 0;
                    Close();
                }
                break;
        }
    }

    /// <summary>
    /// Waiting slaves are forgotten on leaving Open; m_waitCount is not touched here.
    /// </summary>
    private void OpenExit()
    {
        m_lstEnteringCharacters.Clear();
        AkSoundEngine.PostEvent("Stop_Rescue_Portal_Open_Loop", gameObject);
    }

    /// <summary>
    /// Skips the whole gathering while Abe is about to be zapped. Candidates are slaves on screen,
    /// active slaves within slaveRange, and Abe's followers. A candidate joins only if not already
    /// waiting, active, alive and its PortalOpen call returns true; each one joined adds to
    /// m_waitCount.
    /// </summary>
    void AddPortalUsers()
    {
        if(App.getInstance().m_Abe.WillBeZapped())
        {
            return;
        }
        
        List<Transform> lstTransforms = TransformUtilities.TransformsOfTypeOnScreen(typeof(MudokonSlave), App.getInstance().m_AbeCam.cCamera);

        Abe abe = App.getInstance().m_Abe;

        for (int i = 0; i < MudokonSlave.m_lstMudokonSlaves.Count; ++i)
        {
            if(!lstTransforms.Contains(MudokonSlave.m_lstMudokonSlaves[i].transform) && MudokonSlave.m_lstMudokonSlaves[i].Active)
            {
                if((MudokonSlave.m_lstMudokonSlaves[i].transform.position - transform.position).sqrMagnitude <= m_slaveRange * m_slaveRange)
                {
                    lstTransforms.Add(MudokonSlave.m_lstMudokonSlaves[i].transform);
                }
            }
        }

        for(int i = 0; i < abe.Followers.Count; ++i)
        {
            if(!lstTransforms.Contains(abe.Followers[i].transform))
            {
                lstTransforms.Add(abe.Followers[i].transform);
            }
        }

        for (int i = 0; i < lstTransforms.Count; ++i)
        {
            if (!m_lstEnteringCharacters.Contains(lstTransforms[i].transform) && 
                lstTransforms[i].GetComponent<MudokonSlave>().Active && !lstTransforms[i].GetComponent<MudokonSlave>().Dead && lstTransforms[i].GetComponent<MudokonSlave>().PortalOpen(this))
            {
                m_lstEnteringCharacters.Add(lstTransforms[i].transform);
                m_waitCount++;
            }
        }        
    }

    #endregion

    #region Opening Events

    /// <summary>
    /// Visuals, shockwave, opening particles and animator triggers always run, even after a reset.
    /// The phase change, bird circle save and looping sound are skipped after a reset. Lightning
    /// arcs are switched off.
    /// </summary>
    private void OpeningEnter()
    {
        EnablePortal();
        m_cShockwaveParticleSystem.Play(true);
        m_cSpawnedPortalOpen = Instantiate(m_cPortalOpenParticlePrefab, m_cPortalOpenParticleSpawnPoint.position, Quaternion.LookRotation(m_cPortalOpenParticleSpawnPoint.forward, Vector3.up)) as GameObject;
        m_cAnimator.SetTrigger("tOpen");
        m_cAnimator.SetBool("tClose", false);

        if ( !m_justReset ) 
        {
            m_state = State.Opening;

            if(m_portalBirds != null)
            {
                m_portalBirds.saveCirclePosition();
            }

            AkSoundEngine.PostEvent("Play_Rescue_Portal_Open_Loop", gameObject);
        }

        m_justReset = false;
        TurnOffLighteningArcs();
    }

    /// <summary>
    /// Slave portals gather waiters every frame while opening. The opening amount rises at
    /// m_openingSpeed per second, so the default 1.0 takes one second. The birds are sent off once
    /// stage 1 is reached. At exactly 1 the Open state is queued and NextState moves on.
    /// </summary>
    private void OpeningExecute()
    {
        if(type == Type.Slave) // Abe doesn't get forced in like the Slaves do
        {
            AddPortalUsers();
            
            if(m_waitCount > 0)
            {
                App.abe.PortalOpened(this);
            }
        }

        m_position = Mathf.MoveTowards(m_position, 1.0f, m_openingSpeed * Time.deltaTime);

        if(GetStage() >= 1 && m_portalBirds != null && !m_portalBirds.flownAway)
        {
            m_portalBirds.Begone();
        }

        if(m_position == 1.0f)
        {
            EnqueueState(JAWStateMachine.SMStates.PortalOpen);
        }

        NextState();
    }

    /// <summary>
    /// Pins the opening amount to fully open on leaving, whatever point it had reached.
    /// </summary>
    private void OpeningExit()
    {
        m_position = 1.0f;
    }

    #endregion

    /// <summary>
    /// Reset is a pass-through state: the flag makes the next Enter handler skip its side effects,
    /// and ResetExecute sends the machine back to the state that m_state names.
    /// </summary>
    private void ResetEnter()
    {
        m_justReset = true;
    }

    private void ResetExecute()
    {
        switch ( m_state )
        {
            case State.BirdFlyBack:
                SetState( JAWStateMachine.SMStates.PortalBirdFlyBack );
                break;
            case State.Closed:
                SetState( JAWStateMachine.SMStates.PortalClosed );
                break;
            case State.Closing:
                SetState( JAWStateMachine.SMStates.PortalClosing );
                break;
            case State.Idle:
                SetState( JAWStateMachine.SMStates.PortalIdle );
                break;
            case State.Open:
                SetState( JAWStateMachine.SMStates.PortalOpen );
                break;
            case State.Opening:
                SetState( JAWStateMachine.SMStates.PortalOpening );
                break;
        }
    }

    private void ResetExit()
    {
    }

    #endregion

    #region Savable

    /// <summary>
    /// Builds a fresh snapshot each call, filling bird data only when the portal has birds, then
    /// lets the base class add its own part.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new PortalObjectState();

        PortalObjectState poState = ObjectState as PortalObjectState;

        if(m_portalBirds != null)
        {
            poState.m_savedFlownAway = m_portalBirds.flownAway;
            poState.m_savedIsFlying = m_portalBirds.isFlying;
            poState.m_savedBirdPositions = m_portalBirds.saveBirdPositions();
            poState.m_savedBirdCirclePositions = m_portalBirds.saveBirdCirclePositions();
            poState.m_savedBirdAwayPositions = m_portalBirds.saveBirdAwayPositions();
            poState.m_savedBirdFlownAway = m_portalBirds.saveBirdFlownAway();
            poState.m_savedBirdFlyingBack = m_portalBirds.saveBirdFlyingBack();
            poState.m_savedBirdActive = m_portalBirds.saveBirdActive();
        }

        poState.m_savedState = m_state;
        poState.m_savedCountingDown = m_countingDown;
        poState.m_savedTimer = m_timer;
        poState.m_savedCanReset = m_canReset;
        poState.m_savedLightEnabled = m_portalLight.enabled;
        poState.m_savedPosition = m_position;
        poState.m_savedWasVisible = m_wasVisible;
        poState.m_savedWaitCount = m_waitCount;
        poState.m_savedRescueCount = m_rescueCount;
        poState.m_nSavedNumShrykullChargesGiven = m_nNumShrykullChargesGiven;

        poState.m_savedSpawningShrykullBirds = m_spawningShrykullBirds;
        poState.m_savedNumShrykullBirdsToSpawn = m_numShrykullBirdsToSpawn;
        poState.m_savedBirdSpawnTime = m_birdSpawnTime;
        poState.m_savedLastShrykullBirdReference = Savable.GetTransformReference(m_cLastShrykullBird);
        poState.m_savedNumShrykullZapsToDo = m_nNumShrykullZapsToDo;
        poState.m_savedDoingShrykullZaps = m_bDoingShrykullZaps;
        poState.m_savedShrykullZapTimerState = Savable.SaveTimerState(m_cShrykullZapTimer);

        poState.m_savedSpawningChantBirds = m_spawningChantBirds;
        poState.m_savedNumChantBirdsToSpawn = m_numChantBirdsToSpawn;

        poState.m_savedColliderTransformsReference = Savable.GetCharacterListReference(m_colliderTransforms);

        poState.m_savedToDeactivate = m_toDeactivate;
        poState.m_savedShowAbeTimerState = Savable.SaveTimerState(m_showAbeTimer);
        poState.m_savedLeftBurstState = Savable.SaveParticleSystemState(m_leftBurst);
        poState.m_savedRightBurstState = Savable.SaveParticleSystemState(m_rightBurst);

        poState.m_savedEnteringCharactersReference = Savable.GetTransformListReference(m_lstEnteringCharacters);
        poState.m_savedShockwaveParticleSystemState = Savable.SaveParticleSystemState(m_cShockwaveParticleSystem);
        // Only whether the opening effect exists is saved; RestoreState recreates it from this
        // flag.
        poState.m_savedOpenEffectActive = m_cSpawnedPortalOpen != null;

        poState.m_bSavedAbeEnteredPortal = m_bAbeEnteredPortal;
        poState.m_bSavedAlfEnteredPortal = m_bAlfEnteredPortal;
        poState.m_bSavedTriggerExit = m_btriggerExit;
        poState.m_bSavedDispersedByCharacter = m_bDispersedByCharacter;
        
        base.StoreState();

        return true;
    }

    /// <summary>
    /// When the level will reset on load and the restore is not forced, only the rescue total and
    /// charges given are restored, and only if shrykull thresholds exist. Enter-level saves leave
    /// non-slave portals untouched.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        PortalObjectState state = ObjectState as PortalObjectState;

        if (!bForceRestore && WillResetOnLevelLoad() == true )
        {
            if (m_lstMudokonsForShrykull.Count > 0)
            {
                m_rescueCount = state.m_savedRescueCount;
                m_nNumShrykullChargesGiven = state.m_nSavedNumShrykullChargesGiven;
                UpdateMudsForNextShrykullChargeCount();
            }

            return;
        }
        
        if ((App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel) && (type != Type.Slave))
        {
            return;
        }
 
        base.RestoreState(false);

        if(m_portalBirds != null)
        {
            m_portalBirds.flownAway = state.m_savedFlownAway;
            m_portalBirds.isFlying = state.m_savedIsFlying;
            m_portalBirds.restoreBirds(state.m_savedBirdPositions, state.m_savedBirdCirclePositions, state.m_savedBirdAwayPositions, state.m_savedBirdFlownAway, state.m_savedBirdFlyingBack, state.m_savedBirdActive);
        }

        m_state = state.m_savedState;
        m_countingDown = state.m_savedCountingDown;
        m_timer = state.m_savedTimer;
        m_canReset = state.m_savedCanReset;
        m_portalLight.enabled = state.m_savedLightEnabled;
        m_position = state.m_savedPosition;
        m_wasVisible = state.m_savedWasVisible;
        m_waitCount = state.m_savedWaitCount;
        m_rescueCount = state.m_savedRescueCount;
        m_nNumShrykullChargesGiven = state.m_nSavedNumShrykullChargesGiven;

        m_spawningShrykullBirds = state.m_savedSpawningShrykullBirds;
        m_numShrykullBirdsToSpawn = state.m_savedNumShrykullBirdsToSpawn;
        m_birdSpawnTime = state.m_savedBirdSpawnTime;
        m_cLastShrykullBird = Savable.GetTransform(state.m_savedLastShrykullBirdReference);
        m_nNumShrykullZapsToDo = state.m_savedNumShrykullZapsToDo;
        m_bDoingShrykullZaps = state.m_savedDoingShrykullZaps;
        Savable.RestoreTimerState(state.m_savedShrykullZapTimerState, ref m_cShrykullZapTimer);

        m_spawningChantBirds = state.m_savedSpawningChantBirds;
        m_numChantBirdsToSpawn = state.m_savedNumChantBirdsToSpawn;

        // Character lists are saved as references and resolved back to live objects here.
        m_colliderTransforms = Savable.GetCharacterList(state.m_savedColliderTransformsReference);

        m_toDeactivate = state.m_savedToDeactivate;
		
        m_btriggerExit = state.m_bSavedTriggerExit;

        Savable.RestoreTimerState(state.m_savedShowAbeTimerState,ref m_showAbeTimer);
        Savable.RestoreParticleSystemState(state.m_savedLeftBurstState, ref m_leftBurst);
        Savable.RestoreParticleSystemState(state.m_savedRightBurstState, ref m_rightBurst);

        m_lstEnteringCharacters = Savable.GetTransformList(state.m_savedEnteringCharactersReference);
        Savable.RestoreParticleSystemState(state.m_savedShockwaveParticleSystemState, ref m_cShockwaveParticleSystem);

        m_bAbeEnteredPortal = state.m_bSavedAbeEnteredPortal;
        m_bAlfEnteredPortal = state.m_bSavedAlfEnteredPortal;
        m_bDispersedByCharacter = state.m_bSavedDispersedByCharacter;

        // Recreates the opening effect if it existed and is now missing, fading it at once when
        // the restored phase is Closing. If it should not exist but does, it is destroyed and the
        // visuals are hidden.
        if(state.m_savedOpenEffectActive)
        {
            if(m_cSpawnedPortalOpen == null)
            {
                m_cSpawnedPortalOpen = Instantiate(m_cPortalOpenParticlePrefab, m_cPortalOpenParticleSpawnPoint.position, Quaternion.LookRotation(m_cPortalOpenParticleSpawnPoint.forward, Vector3.up)) as GameObject;
                EnablePortal();

                if(m_state == State.Closing)
                {
                    m_cSpawnedPortalOpen.GetComponent<ParticleSystemFadeAndDestroy>().FadeOut();
                }
            }
        }
        else if(m_cSpawnedPortalOpen != null)
        {
            Destroy(m_cSpawnedPortalOpen.gameObject);          
            DisablePortal();
        }

        // Refreshes the counter from the restored totals.
        UpdateMudsForNextShrykullChargeCount();

    }

    /// <summary>
    /// Refreshing the saved state simply takes a new snapshot.
    /// </summary>
    public override bool UpdateState()
    {
        return StoreState();
    }

    /// <summary>
    /// Hides every portal mesh and sets each collected light to zero.
    /// </summary>
    private void DisablePortal()
    {
        for(int i = 0; i < m_acMeshRenderers.Length; ++i)
        {
            m_acMeshRenderers[i].enabled = false;
        }

        for(int i = 0; i < m_lstLightInfo.Count; ++i)
        {
            m_lstLightInfo[i].m_cLight.intensity = 0;
        }
        
        m_bPortalOpen = false;
    }

    /// <summary>
    /// Shows the meshes again and restores each light to the intensity captured in Awake.
    /// </summary>
    private void EnablePortal()
    {
        for(int i = 0; i < m_acMeshRenderers.Length; ++i)
        {
            m_acMeshRenderers[i].enabled = true;
        }

        for(int i = 0; i < m_lstLightInfo.Count; ++i)
        {
            m_lstLightInfo[i].m_cLight.intensity = m_lstLightInfo[i].m_fIntensity;
        }
        
        m_bPortalOpen = true;
    }
    
    /// <summary>
    /// Snapshot of a portal's runtime state. IO serializes every field in one fixed order for both
    /// reading and writing, so any new field must be added at the same point in both directions.
    /// </summary>
    public class PortalObjectState : JAWStateDriven.StateDrivenObjectState
    {
        const int nVersion = 0;
        public List<Vector3> m_savedBirdPositions = new List<Vector3>();
        public List<Vector3> m_savedBirdCirclePositions = new List<Vector3>();
        public List<Vector3> m_savedBirdAwayPositions = new List<Vector3>();
        public List<bool> m_savedBirdFlownAway = new List<bool>();
        public List<bool> m_savedBirdFlyingBack = new List<bool>();
        public List<bool> m_savedBirdActive = new List<bool>();
        public bool m_savedFlownAway;
        public bool m_savedIsFlying;
        public Portal.State m_savedState;
        public bool m_savedCountingDown;
        public float m_savedTimer;
        public bool m_savedCanReset;
        public bool m_savedLightEnabled;
        public float m_savedPosition;
        public bool m_savedWasVisible;
        public int m_savedWaitCount;
        public int m_savedRescueCount;
        public int m_nSavedNumShrykullChargesGiven;
        public bool m_savedSpawningShrykullBirds;
        public int m_savedNumShrykullBirdsToSpawn;
        public float m_savedBirdSpawnTime;
        public int m_savedLastShrykullBirdReference;
        public int m_savedNumShrykullZapsToDo;
        public bool m_savedDoingShrykullZaps;
        public TimerState m_savedShrykullZapTimerState;
        public bool m_savedSpawningChantBirds;
        public int m_savedNumChantBirdsToSpawn;
        public List<int> m_savedColliderTransformsReference = null;
        public bool m_savedToDeactivate;
        public TimerState m_savedShowAbeTimerState;
        public ParticleSystemState m_savedLeftBurstState;
        public ParticleSystemState m_savedRightBurstState;
        public float m_savedDiscRadius;
        public PortalOrbState m_savedPortalOrbState;
        public List<int> m_savedEnteringCharactersReference = null;
        public ParticleSystemState m_savedShockwaveParticleSystemState;
        public bool m_savedOpenEffectActive;
        public bool m_bSavedAbeEnteredPortal = false;
        public bool m_bSavedAlfEnteredPortal = false;
        public bool m_bSavedTriggerExit;
        public bool m_bSavedDispersedByCharacter;

        public PortalObjectState()
            : base()
        {
        }
        
        /// <summary>
        /// Copy used by Clone. The list fields share the source's List instances, because only the
        /// references are assigned.
        /// </summary>
        private PortalObjectState(PortalObjectState state) : base(state)
        {
            m_savedFlownAway = state.m_savedFlownAway;
            m_savedIsFlying = state.m_savedIsFlying;
            m_savedBirdPositions = state.m_savedBirdPositions;
            m_savedBirdCirclePositions = state.m_savedBirdCirclePositions;
            m_savedBirdAwayPositions = state.m_savedBirdAwayPositions;
            m_savedBirdFlownAway = state.m_savedBirdFlownAway;
            m_savedBirdFlyingBack = state.m_savedBirdFlyingBack;
            m_savedBirdActive = state.m_savedBirdActive;
            m_savedState = state.m_savedState;
            m_savedCountingDown = state.m_savedCountingDown;
            m_savedTimer = state.m_savedTimer;
            m_savedCanReset = state.m_savedCanReset;
            m_savedLightEnabled = state.m_savedLightEnabled;
            m_savedPosition = state.m_savedPosition;
            m_savedWasVisible = state.m_savedWasVisible;
            m_savedWaitCount = state.m_savedWaitCount;
            m_savedRescueCount = state.m_savedRescueCount;
            m_nSavedNumShrykullChargesGiven = state.m_nSavedNumShrykullChargesGiven;
            m_savedSpawningShrykullBirds = state.m_savedSpawningShrykullBirds;
            m_savedNumShrykullBirdsToSpawn = state.m_savedNumShrykullBirdsToSpawn;
            m_savedBirdSpawnTime = state.m_savedBirdSpawnTime;
            m_savedLastShrykullBirdReference = state.m_savedLastShrykullBirdReference;
            m_savedNumShrykullZapsToDo = state.m_savedNumShrykullZapsToDo;
            m_savedDoingShrykullZaps = state.m_savedDoingShrykullZaps;
            m_savedShrykullZapTimerState = state.m_savedShrykullZapTimerState;
            m_savedSpawningChantBirds = state.m_savedSpawningChantBirds;
            m_savedNumChantBirdsToSpawn = state.m_savedNumChantBirdsToSpawn;
            m_savedColliderTransformsReference = state.m_savedColliderTransformsReference;
            m_savedToDeactivate = state.m_savedToDeactivate;
            m_savedShowAbeTimerState = state.m_savedShowAbeTimerState;
            m_savedLeftBurstState = state.m_savedLeftBurstState;
            m_savedRightBurstState = state.m_savedRightBurstState;
            m_savedDiscRadius = state.m_savedDiscRadius;
            m_savedPortalOrbState = state.m_savedPortalOrbState;
            m_savedEnteringCharactersReference = state.m_savedEnteringCharactersReference;
            m_savedShockwaveParticleSystemState = state.m_savedShockwaveParticleSystemState;
            m_savedOpenEffectActive = state.m_savedOpenEffectActive;
            m_bSavedAbeEnteredPortal = state.m_bSavedAbeEnteredPortal;
            m_bSavedAlfEnteredPortal = state.m_bSavedAlfEnteredPortal;
            m_bSavedTriggerExit = state.m_bSavedTriggerExit;
            m_bSavedDispersedByCharacter = state.m_bSavedDispersedByCharacter;
        }
        
        public override ScriptedObjectState Clone()
        {
            return new PortalObjectState(this);
        }

        /// <summary>
        /// Writes or reads a leading version value, then each field in a fixed order. The Alf flag
        /// is read or written only at stream version 1 or above; older streams set it to false on
        /// read.
        /// </summary>
        public override void IO()
        {
            int nVersion = 0;
            IOStream.IO(ref nVersion);

            IOStream.IO( ref m_savedFlownAway);
            IOStream.IO(ref m_savedIsFlying);
            IOStream.IO(ref m_savedBirdPositions);
            IOStream.IO(ref m_savedBirdCirclePositions);
            IOStream.IO(ref m_savedBirdAwayPositions);
            IOStream.IO(ref m_savedBirdFlownAway);
            IOStream.IO(ref m_savedBirdFlyingBack);
            IOStream.IO(ref m_savedBirdActive);
            IOStream.IOEnum<State>(ref m_savedState);
            IOStream.IO(ref m_savedCountingDown);
            IOStream.IO(ref m_savedTimer);
            IOStream.IO(ref m_savedCanReset);
            IOStream.IO(ref m_savedLightEnabled);
            IOStream.IO(ref m_savedPosition);
            IOStream.IO(ref m_savedWasVisible);
            IOStream.IO(ref m_savedWaitCount);
            IOStream.IO(ref m_savedRescueCount);
            IOStream.IO(ref m_nSavedNumShrykullChargesGiven);
            IOStream.IO(ref m_savedSpawningShrykullBirds);
            IOStream.IO(ref m_savedNumShrykullBirdsToSpawn);
            IOStream.IO(ref m_savedBirdSpawnTime);
            IOStream.IO(ref m_savedLastShrykullBirdReference);
            IOStream.IO(ref m_savedNumShrykullZapsToDo);
            IOStream.IO(ref m_savedDoingShrykullZaps);
            App.SaveLoadSystem.IOTimerState(ref m_savedShrykullZapTimerState);
            IOStream.IO(ref m_savedSpawningChantBirds);
            IOStream.IO(ref m_savedNumChantBirdsToSpawn);
            IOStream.IO(ref m_savedColliderTransformsReference);
            IOStream.IO(ref m_savedToDeactivate);
            App.SaveLoadSystem.IOTimerState(ref m_savedShowAbeTimerState);
            App.SaveLoadSystem.IOParticleSystemState(ref m_savedLeftBurstState);
            App.SaveLoadSystem.IOParticleSystemState(ref m_savedRightBurstState);
            IOStream.IO(ref m_savedDiscRadius);
            App.SaveLoadSystem.IOPortalOrbState(ref m_savedPortalOrbState);
            IOStream.IO(ref m_savedEnteringCharactersReference);
            App.SaveLoadSystem.IOParticleSystemState(ref m_savedShockwaveParticleSystemState);
            IOStream.IO(ref m_savedOpenEffectActive);
            IOStream.IO(ref m_bSavedAbeEnteredPortal);
            if (IOStream.GetCurrentVersion() >= 1)
            {
                IOStream.IO(ref m_bSavedAlfEnteredPortal);
            }
            else
            {
                if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
                {
                    m_bSavedAlfEnteredPortal = false;
                }
            }
            IOStream.IO(ref m_bSavedTriggerExit);
            IOStream.IO(ref m_bSavedDispersedByCharacter);

            base.IO();
        }

        /// <summary>
        /// Identifies this snapshot type to the save system.
        /// </summary>
        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.PortalObjectState;
        }
    }

    
    #endregion
}
