/*
 * Moves a mine along a spline through its RepeatController, slowing into a timed pause just before
 * a pause marker and hopping to a second spline at a junction-box marker, and explodes when a live
 * character, a ragdoll part or a non-coin pickup enters its trigger. Start fixes the speed from
 * difficulty values, derives the stopping time and caches each spline's marker set. setupMarkers
 * then turns those markers into distances along the spline. Update detects a marker by comparing
 * this frame's distance with last frame's. The nested state class mirrors the movement fields so
 * StoreState, RestoreState and IO can carry them through a save.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(RepeatController), typeof(SphereCollider), typeof(Rigidbody))]
public class FlyingMine : Explosive {

    /// <summary>
    /// Flying Mine Object State
    /// </summary>
    public class FlyingMineObjectState : Explosive.ExplosiveObjectState
    {
        /// <summary>
        /// Read and written first by IO, before any field, but its value is not checked on load
        /// here.
        /// </summary>
        const int    nVersion   = 0;

        // RepeatController data
        public RepeatControllerState m_cSavedRepeatControlState;
        
        // base data
        public bool   m_bSavedActivated;

        // FlyingMine data
        public float        m_fSavedMinePosLastFrame;
        /// <summary>
        /// Splines are saved as integer references from Savable.GetBezierSplineGOReference and
        /// resolved back with Savable.GetBezierSplineGO in RestoreState.
        /// </summary>
        public int          m_nSavedFirstSplineReference;
        public int          m_nSavedSecondSplineReference;
        public bool         m_bSavedSwappingSpline;
        public int          m_nSavedCurrentSpline;
        public float        m_fSavedTransitionTime;
        public float        m_fSavedTransitionLength;
        public Vector3      m_vecSavedFirstTransitionPoint;
        public Vector3      m_vecSavedSecondTransitionPoint;
        public int          m_nSavedTargetSplineReference;
        public float        m_fSavedPauseDistance;
        public float        m_fSavedPauseDuration;
        public float        m_fSavedPauseTime;
        public float        m_fSavedTimeToPause;
        public float        m_fSavedMaxSpeed;
        public float        m_fSavedMinSpeed;
        public bool         m_bSavedIsStopping;
        public bool         m_bSavedIsAccelerating;
        public bool         m_bSavedIsPaused;
        public float        m_fSavedAcceleration;
        public bool         m_bSavedFirstUpdate;
        public bool         m_bSavedWillPause;
        public bool         m_bSavedWillChangeSpline;
        public float        m_fSavedMarkerP;
        public float        m_fSavedMarkerJB;
        public bool         m_bSavedLoopTriggered;

        /// <summary>
        /// Used by StoreState to create an empty state before filling it from the live mine.
        /// </summary>
        public FlyingMineObjectState() {}

        /// <summary>
        /// Used by Clone; copies each saved field and lets base(state) copy the inherited ones.
        /// </summary>
        public FlyingMineObjectState( FlyingMineObjectState state ) : base(state)
        {
            m_cSavedRepeatControlState          = state.m_cSavedRepeatControlState;
            m_bSavedActivated                   = state.m_bSavedActivated;
            m_fSavedMinePosLastFrame            = state.m_fSavedMinePosLastFrame;
            m_nSavedFirstSplineReference        = state.m_nSavedFirstSplineReference;
            m_nSavedSecondSplineReference       = state.m_nSavedSecondSplineReference;
            m_bSavedSwappingSpline              = state.m_bSavedSwappingSpline;
            m_nSavedCurrentSpline               = state.m_nSavedCurrentSpline;
            m_fSavedTransitionTime              = state.m_fSavedTransitionTime;
            m_fSavedTransitionLength            = state.m_fSavedTransitionLength;
            m_vecSavedFirstTransitionPoint      = state.m_vecSavedFirstTransitionPoint;
            m_vecSavedSecondTransitionPoint     = state.m_vecSavedSecondTransitionPoint;
            m_nSavedTargetSplineReference       = state.m_nSavedTargetSplineReference;
            m_fSavedPauseDistance               = state.m_fSavedPauseDistance;
            m_fSavedPauseDuration               = state.m_fSavedPauseDuration;
            m_fSavedPauseTime                   = state.m_fSavedPauseTime;
            m_fSavedTimeToPause                 = state.m_fSavedTimeToPause;
            m_fSavedMaxSpeed                    = state.m_fSavedMaxSpeed;
            m_fSavedMinSpeed                    = state.m_fSavedMinSpeed;
            m_bSavedIsStopping                  = state.m_bSavedIsStopping;
            m_bSavedIsAccelerating              = state.m_bSavedIsAccelerating;
            m_bSavedIsPaused                    = state.m_bSavedIsPaused;
            m_fSavedAcceleration                = state.m_fSavedAcceleration;
            m_bSavedFirstUpdate                 = state.m_bSavedFirstUpdate;
            m_bSavedWillPause                   = state.m_bSavedWillPause;
            m_bSavedWillChangeSpline            = state.m_bSavedWillChangeSpline;
            m_fSavedMarkerP                     = state.m_fSavedMarkerP;
            m_fSavedMarkerJB                    = state.m_fSavedMarkerJB;
            m_bSavedLoopTriggered               = state.m_bSavedLoopTriggered;
        }

        public override ScriptedObjectState Clone()
        {
            return new FlyingMineObjectState( this );
        }

        /// <summary>
        /// The same ref calls both read and write, so the call order is the file format: a new
        /// field must be added at the same position here, and derived fields always precede the
        /// base fields written by base.IO().
        /// </summary>
        public override void IO()
        {
            int version = nVersion;
            IOStream.IO(ref version);

            // RepeatController data
            App.SaveLoadSystem.IORepeatControllerState( ref m_cSavedRepeatControlState );
            
            // base data
            IOStream.IO(ref m_bSavedActivated);

            // FlyingMine data
            IOStream.IO(ref m_fSavedMinePosLastFrame);
            IOStream.IO(ref m_nSavedFirstSplineReference);
            IOStream.IO(ref m_nSavedSecondSplineReference);
            IOStream.IO(ref m_bSavedSwappingSpline);
            IOStream.IO(ref m_nSavedCurrentSpline);
            IOStream.IO(ref m_fSavedTransitionTime);
            IOStream.IO(ref m_fSavedTransitionLength);
            IOStream.IO(ref m_vecSavedFirstTransitionPoint);
            IOStream.IO(ref m_vecSavedSecondTransitionPoint);
            IOStream.IO(ref m_nSavedTargetSplineReference);
            IOStream.IO(ref m_fSavedPauseDistance);
            IOStream.IO(ref m_fSavedPauseDuration);
            IOStream.IO(ref m_fSavedPauseTime);
            IOStream.IO(ref m_fSavedTimeToPause);
            IOStream.IO(ref m_fSavedMaxSpeed);
            IOStream.IO(ref m_fSavedMinSpeed);
            IOStream.IO(ref m_bSavedIsStopping);
            IOStream.IO(ref m_bSavedIsAccelerating);
            IOStream.IO(ref m_bSavedIsPaused);
            IOStream.IO(ref m_fSavedAcceleration);
            IOStream.IO(ref m_bSavedFirstUpdate);
            IOStream.IO(ref m_bSavedWillPause);
            IOStream.IO(ref m_bSavedWillChangeSpline);
            IOStream.IO(ref m_fSavedMarkerP);
            IOStream.IO(ref m_fSavedMarkerJB);
            IOStream.IO(ref m_bSavedLoopTriggered);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.FlyingMineObjectState;
        }
    }


    /// <summary>
    /// Required component, fetched in Awake; its Spline being null is what switches Update into the
    /// junction transition.
    /// </summary>
    protected RepeatController repeatControl;
    public bool      m_activated = false;

    /// <summary>
    /// Difficulty-scaled speed, applied in Start and kept as m_maxSpeed.
    /// </summary>
    public      DifficultyValuesFloat   m_cSpeed;

    /// <summary>
    /// Distance along the spline at the end of the previous frame; a marker counts as crossed when
    /// this is below it and the current distance is above it.
    /// </summary>
    private     float               m_minePosLastFrame;
    private     BezierSplineGO      m_FirstSpline                = null;
    /// <summary>
    /// Optional; when null, calculateJunctionBoxMarker does nothing and the mine never changes
    /// spline.
    /// </summary>
    public      BezierSplineGO      m_SecondSpline               = null;
    /// <summary>
    /// Armed by MineSwapSpline and cleared as soon as a junction crossing starts the transition.
    /// </summary>
    private     bool                m_swappingSpline             = false;
    /// <summary>
    /// Seconds spent in the current transition; compared against m_transitionLength, which is in
    /// seconds too.
    /// </summary>
    private     float               m_transitionTime             = 0;
    private     float               m_transitionLength           = 0;
    private     Vector3             m_firstTransitionPoint;
    private     Vector3             m_secondTransitionPoint;
    /// <summary>
    /// Spline handed back to the RepeatController once the transition reaches its end point.
    /// </summary>
    private     BezierSplineGO      m_TargetSpline;

    [SerializeField]
    private     float           m_pauseDistance     = 0;
    [SerializeField]
    private     float           m_pauseDuration     = 0;

    /// <summary>
    /// 1 while on the first spline, 2 on the second; set when a swap starts and saved with the
    /// state.
    /// </summary>
    private     int             m_currentSpline     = 1;

    private     float           m_pauseTime         = 0;
    private     float           m_timeToPause       = 0;
    private     float           m_maxSpeed          = 0;
    /// <summary>
    /// Speed held for the whole pause, because the paused phase leaves the speed at what the last
    /// stopping frame set.
    /// </summary>
    private     float           m_minSpeed          = 0.05f;

    private     bool            m_isStopping        = false;
    private     bool            m_isAccelerating    = false;
    private     bool            m_isPaused          = false;
    /// <summary>
    /// Negative whenever m_maxSpeed exceeds m_minSpeed.
    /// </summary>
    private     float           m_acceleration      = 0f;

    /// <summary>
    /// The setter recomputes the stopping time, since it depends on this distance.
    /// </summary>
    public      float pauseDistance
    {
        get
        {
            return m_pauseDistance;
        }

        set
        {
            m_pauseDistance = value;
            calculateTimeToStop();
        }
    }

    public      float pauseDuration
    {
        get
        {
            return m_pauseDuration;
        }

        set
        {
            m_pauseDuration = value;
        }
    }

    /// <summary>
    /// True from Awake until the end of the first Update, so no pause crossing fires on the first
    /// frame, when m_minePosLastFrame still holds the value read in Awake.
    /// </summary>
    private     bool                m_firstUpdate        = false;
    private     SplineMarkerSet     m_markers1           = null;
    private     SplineMarkerSet     m_markers2           = null;
    /// <summary>
    /// Marker set of the spline currently followed, chosen by setupMarkers; the distances below
    /// come from it.
    /// </summary>
    private     SplineMarkerSet     m_currentMarkers     = null;
    /// <summary>
    /// True only when the current spline has at least one pause marker.
    /// </summary>
    private     bool                m_willPause          = false;
    private     bool                m_willChangeSpline   = false;
    /// <summary>
    /// Distance where deceleration begins: the pause marker moved back by m_pauseDistance, wrapped
    /// to the spline end if needed.
    /// </summary>
    private     float               m_markerP;
    private     float               m_markerJB;
    private     bool                m_loopTriggered      = false;

    public override void Awake()
    {
        base.Awake();
        repeatControl = GetComponent<RepeatController>();
        m_minePosLastFrame = repeatControl.m_position.DistanceFromStart;
        m_firstUpdate = true;
    }
    
    /// <summary>
    /// The order matters: Speed is set before m_maxSpeed copies it, both precede
    /// calculateTimeToStop, and the marker sets must be cached before setupMarkers, which divides
    /// by the speed for the transition length.
    /// </summary>
    public virtual void Start()
    {
        m_FirstSpline = repeatControl.BezierSplineGO;
        repeatControl.Speed = m_cSpeed.GetDifficultyValue();

        m_maxSpeed = repeatControl.Speed;

        calculateTimeToStop();

        if (m_FirstSpline)
        {
            m_markers1 = m_FirstSpline.GetComponent<SplineMarkerSet>();
        }
        if (m_SecondSpline)
        {
            m_markers2 = m_SecondSpline.GetComponent<SplineMarkerSet>();
        }

        setupMarkers();

        setAudioSwitch();

        Dictionary<JAWStateMachine.SMStates, JAWState> dStates = new Dictionary<JAWStateMachine.SMStates, JAWState>( MyStateMachineComparer.Instance );
        dStates.Add( JAWStateMachine.SMStates.FlyingMineIdle, new JAWState( IdleEnter, IdleExecute, IdleExit) );

        // Initialize state machine with states
        Animator.ForceStateNormalizedTime(Random.Range(0, 1.0f));
        // The state machine has only the idle state, and its handlers are empty.
        Init( dStates, JAWStateMachine.SMStates.FlyingMineIdle );
            
        base.Start();
    }

    /// <summary>
    /// Respawning Abe and dead characters are ignored. Any other character, any ragdoll joint or
    /// any pickup except a Coin sets off the explosion. The touching pickup is then destroyed,
    /// after a trophy check for rocks, and the touching ragdoll is gibbed.
    /// </summary>
    public override void OnTriggerEnter(Collider cCollider)
    {
        PickUp cPickup = cCollider.GetComponent<PickUp>();
        RagdollJoint cRagdollJoint = cCollider.GetComponent<RagdollJoint>();
        Character cCharacter = cCollider.GetComponent<Character>();

        // The is test is false when no Character component was found, so other colliders skip this
        // check.
        if (cCharacter is Abe)
        {
            Abe cAbe = cCharacter.GetComponent<Abe>();

            if (cAbe.m_bRespawning == true)
            {
                return;
            }
        }

        if (cCharacter)
        {
            if (cCharacter.Dead == true)
            {
                return;
            }
        }

        if (cCharacter || (cPickup != null && (cPickup is Coin) == false) || cRagdollJoint != null)
        {
            Explode(true, m_damage, Explosion.ExplosionSource.FlyingMine, cCollider.transform);
            if (cPickup != null)
            {
                if (cPickup is Rock)
                {
                    App.getInstance().CheckOddsAndRockersTrophy(cPickup as Rock);
                }
                Destroy(cPickup.gameObject);
            }
            if (cRagdollJoint != null)
            {
                cRagdollJoint.m_cCharacterRagdoll.GibRagdoll(null);
            }
        }
    }

    /// <summary>
    /// Runs in one of two modes: following a spline, with pause and junction handling, or gliding
    /// in a straight line between splines while the controller has none.
    /// </summary>
    public virtual void Update()
    {
        if (repeatControl.Spline)
        {
            float minePos = repeatControl.m_position.DistanceFromStart;

            // check for state changes
            if (m_willPause)
            {
                // Both comparisons are strict. With m_markerP 8, a move from 7.9 to 8.1 triggers
                // stopping, but a frame landing exactly on 8 is not counted.
                if (minePos > m_markerP && m_minePosLastFrame < m_markerP && !m_firstUpdate)
                {
                    m_isStopping = true;
                    m_pauseTime = 0;
                }

                // The stop, pause and speed-up phases are checked in sequence within one frame, so
                // a phase that ends here lets the next one start accumulating time in the same
                // frame. Worked example: max 4, min 0.05, pause distance 2 gives about 1 second to
                // stop, and after 0.5 s the speed is about 2.03.
                if (m_isStopping)
                {
                    m_pauseTime += Time.deltaTime;
                    float lerp = Mathf.Clamp01(m_pauseTime / m_timeToPause);
                    repeatControl.Speed = Mathf.Lerp(m_maxSpeed, m_minSpeed, lerp);

                    if (lerp >= 1)
                    {
                        m_isStopping = false;
                        m_isPaused = true;
                        m_pauseTime = 0f;
                    }
                }

                // The speed is left at m_minSpeed until m_pauseDuration seconds have passed.
                if (m_isPaused)
                {
                    m_pauseTime += Time.deltaTime;
                    if (m_pauseTime > m_pauseDuration)
                    {
                        m_isPaused = false;
                        m_isAccelerating = true;
                        m_pauseTime = 0;
                    }
                }

                // Speeds back up over the same m_timeToPause used for stopping.
                if (m_isAccelerating)
                {
                    m_pauseTime += Time.deltaTime;
                    float lerp = Mathf.Clamp01(m_pauseTime / m_timeToPause);
                    repeatControl.Speed = Mathf.Lerp(m_minSpeed, m_maxSpeed, lerp);

                    if (lerp >= 1)
                    {
                        m_isAccelerating = false;
                        m_pauseTime = 0;
                    }
                }
            }

            // A swap needs both MineSwapSpline to have armed it and the current spline to have a
            // junction-box marker.
            if (m_willChangeSpline && m_swappingSpline)
            {
                if (minePos > m_markerJB && m_minePosLastFrame < m_markerJB)
                {
                    // Chooses whichever spline the mine is not on now. Clearing the controller's
                    // spline sends the following frames into the transition branch below.
                    if (repeatControl.Spline == m_FirstSpline)
                    {
                        m_TargetSpline = m_SecondSpline;
                        m_currentSpline = 2;
                    }
                    else
                    {
                        m_TargetSpline = m_FirstSpline;
                        m_currentSpline = 1;
                    }
                    repeatControl.Spline = null;
                    m_transitionTime = 0;
                    m_swappingSpline = false;
                }
            }

            // Updated only while on a spline, so the crossing tests resume from the last on-spline
            // distance.
            m_minePosLastFrame = minePos;
        }
        else
        {
            // then move towards target (can't use spline)
            m_transitionTime += Time.deltaTime;
            // Fraction of the transition done. For example, junction points 6 units apart at speed
            // 3 give a 2 s transition, so after 0.5 s the mine sits a quarter of the way along.
            float lerp = Mathf.Clamp01(m_transitionTime / m_transitionLength);
            // The transform is moved only when the first spline has a marker set.
            if (m_markers1)
            {
                transform.position = Vector3.Lerp(m_firstTransitionPoint, m_secondTransitionPoint, lerp);
            }

            // On arrival the target spline is reattached, and its own markers are recomputed for
            // pauses and further swaps.
            if (lerp >= 1)
            {
                repeatControl.Spline = m_TargetSpline;
                setupMarkers();
            }
        }

        // Cleared in both branches, after the first frame of either kind.
        m_firstUpdate = false;
        base.Update();
    }

    /// <summary>
    /// Triggers the loop once; later calls do nothing until OnEnable clears LoopTriggered.
    /// </summary>
    public virtual void FlyingMineActivate()
    {
        if (!repeatControl.LoopTriggered)
        {
            repeatControl.LoopTriggered = true;
            setAudioSwitch();
        }
    }

    /// <summary>
    /// Also switches the controller to Loop mode, so setAudioSwitch will then always pick the
    /// active sound.
    /// </summary>
    public virtual void FlyingMineActivateContinuous()
    {
        if (!repeatControl.LoopTriggered)
        {
            repeatControl.LoopTriggered = true;
            repeatControl.Mode = RepeatController.RepeatMode.Loop;
            setAudioSwitch();
        }
    }

    /// <summary>
    /// Only arms the swap; it happens at the next crossing of the junction-box marker.
    /// </summary>
    public void MineSwapSpline()
    {
        m_swappingSpline = true;
    }

    /// <summary>
    /// A re-enabled mine must be activated again, except while gameplay is paused.
    /// </summary>
    void OnEnable()
    {
        if(App.getInstance().IsGameplayPaused()) {
            return;
        }

        repeatControl.LoopTriggered = false;
    }

    /// <summary>
    /// Uses v² = u² + 2ad to get the constant deceleration over m_pauseDistance. The stopping time
    /// is the time for m_maxSpeed to fall to zero at that rate. Example: max 4, min 0.05, distance
    /// 2 gives a ≈ -4.0 and a time of about 1.0 s.
    /// </summary>
    private void calculateTimeToStop()
    {
        m_acceleration = ((m_minSpeed * m_minSpeed) - (m_maxSpeed * m_maxSpeed)) / (2 * m_pauseDistance);
        m_timeToPause = Mathf.Abs(m_maxSpeed / m_acceleration);
    }

    /// <summary>
    /// Uses the first junction-box marker of the current spline for the trigger distance. The two
    /// transition points come from each spline's own first junction marker. The transition length
    /// is the gap between them divided by the speed at the time of the call.
    /// </summary>
    private void calculateJunctionBoxMarker()
    {
        if (m_SecondSpline)
        {
            m_markerJB = m_currentMarkers.GetMarkerPosition(SplineMarkerSet.Name.JunctionBox, 0).DistanceFromStart;
            m_willChangeSpline = true;
            m_firstTransitionPoint = m_FirstSpline.CalculatePoint(m_FirstSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.JunctionBox, 0).T);
            m_secondTransitionPoint = m_SecondSpline.CalculatePoint(m_SecondSpline.GetComponent<SplineMarkerSet>().GetMarkerPosition(SplineMarkerSet.Name.JunctionBox, 0).T);
            m_transitionLength = (m_firstTransitionPoint - m_secondTransitionPoint).magnitude / repeatControl.Speed;
        }
    }

    /// <summary>
    /// Uses only the first pause marker and moves it back by m_pauseDistance, so the deceleration
    /// finishes at the marker. Examples: marker 10 with distance 2 gives 8; marker 1.5 on a 50-long
    /// spline with distance 2 wraps to 49.5.
    /// </summary>
    private void calculatePauseMarker()
    {
        if (m_currentMarkers.GetMarkerCount(SplineMarkerSet.Name.PausePosition) > 0)
        {
            m_markerP = m_currentMarkers.GetMarkerPosition(SplineMarkerSet.Name.PausePosition, 0).DistanceFromStart;
            m_willPause = true;
            repeatControl.AttachToStart = false;
            if (m_markerP - m_pauseDistance <= 0)
            {
                m_markerP = repeatControl.Spline.Length - (m_pauseDistance - m_markerP);
            }
            else
            {
                m_markerP -= m_pauseDistance;
            }
        }
        else
        {
            m_willPause = false;
        }
    }

    /// <summary>
    /// Any spline other than the first uses the second marker set. When that set is missing,
    /// m_willPause and m_willChangeSpline keep their previous values.
    /// </summary>
    private void setupMarkers()
    {
        if (repeatControl.Spline == m_FirstSpline)
        {
            m_currentMarkers = m_markers1;
        }
        else
        {
            m_currentMarkers = m_markers2;
        }

        if (m_currentMarkers)
        {
            calculatePauseMarker();
            calculateJunctionBoxMarker();
        }
    }

    /// <summary>
    /// The inactive sound is used only for a loop-triggered mine that has not been triggered yet.
    /// </summary>
    private void setAudioSwitch()
    {
        if (repeatControl.Mode == RepeatController.RepeatMode.LoopTriggered && !repeatControl.LoopTriggered)
        {
            AkSoundEngine.SetSwitch("floating_mine", "inactive", gameObject);
        }
        else
        {
            AkSoundEngine.SetSwitch("floating_mine", "active", gameObject);
        }
    }

    /// <summary>
    /// The explosion is always reported with the FlyingMine source, whatever source is passed in.
    /// </summary>
    public override void Explode( bool bChainExplosion, int damage, Explosion.ExplosionSource eExplosionSource, Transform cTriggeredBy = null )
    {
        AkSoundEngine.PostEvent("Play_floating_mine_explode", gameObject);
        base.Explode( bChainExplosion, damage, Explosion.ExplosionSource.FlyingMine, cTriggeredBy );
    }

    /// <summary>
    /// Save the state of the Flying Mine.
    /// </summary>
    public override bool StoreState()
    {
        // The existing state object is reused across saves and created only on the first save.
        if (ObjectState == null)
        {
            ObjectState = new FlyingMineObjectState();
        }

        FlyingMineObjectState state = ( ObjectState as FlyingMineObjectState );

        state.m_cSavedRepeatControlState        = Savable.SaveRepeatControllerState( repeatControl );
        state.m_bSavedActivated                 = m_activated;
        state.m_fSavedMinePosLastFrame          = m_minePosLastFrame;
        state.m_nSavedFirstSplineReference      = Savable.GetBezierSplineGOReference( m_FirstSpline );
        state.m_nSavedSecondSplineReference     = Savable.GetBezierSplineGOReference( m_SecondSpline );
        state.m_bSavedSwappingSpline            = m_swappingSpline;
        state.m_nSavedCurrentSpline             = m_currentSpline;
        state.m_fSavedTransitionTime            = m_transitionTime;
        state.m_fSavedTransitionLength          = m_transitionLength;
        state.m_vecSavedFirstTransitionPoint    = m_firstTransitionPoint;
        state.m_vecSavedSecondTransitionPoint   = m_secondTransitionPoint;
        state.m_nSavedTargetSplineReference     = Savable.GetBezierSplineGOReference( m_TargetSpline );
        state.m_fSavedPauseDistance             = m_pauseDistance;
        state.m_fSavedPauseDuration             = m_pauseDuration;
        state.m_fSavedPauseTime                 = m_pauseTime;
        state.m_fSavedTimeToPause               = m_timeToPause;
        state.m_fSavedMaxSpeed                  = m_maxSpeed;
        state.m_fSavedMinSpeed                  = m_minSpeed;
        state.m_bSavedIsStopping                = m_isStopping;
        state.m_bSavedIsAccelerating            = m_isAccelerating;
        state.m_bSavedIsPaused                  = m_isPaused;
        state.m_fSavedAcceleration              = m_acceleration;
        state.m_bSavedFirstUpdate               = m_firstUpdate;
        state.m_bSavedWillPause                 = m_willPause;
        state.m_bSavedWillChangeSpline          = m_willChangeSpline;
        state.m_fSavedMarkerP                   = m_markerP;
        state.m_fSavedMarkerJB                  = m_markerJB;
        state.m_bSavedLoopTriggered             = m_loopTriggered;

        // Runs after the mine's own fields are filled, then the method always returns true.
        base.StoreState();

        return true;
    }

    /// <summary>
    /// Restore the state of the Flying Mine.
    /// </summary>
    /// <param name="bForceRestore"></param>
    public override void RestoreState(bool bForceRestore = false)
    {
        // Skipped when the level resets itself on load, unless the caller forces it.
        if(!bForceRestore && WillResetOnLevelLoad()) {
            return;
        }
        
        FlyingMineObjectState state = ( ObjectState as FlyingMineObjectState );

        // The base state is restored first, then the controller, then the mine's fields.
        base.RestoreState(false);

        Savable.RestoreRepeatControllerState( state.m_cSavedRepeatControlState, ref repeatControl );
        
        m_activated                 = state.m_bSavedActivated;
        m_minePosLastFrame          = state.m_fSavedMinePosLastFrame;
        m_FirstSpline               = Savable.GetBezierSplineGO( state.m_nSavedFirstSplineReference );
        m_SecondSpline              = Savable.GetBezierSplineGO( state.m_nSavedSecondSplineReference );
        m_swappingSpline            = state.m_bSavedSwappingSpline;
        m_currentSpline             = state.m_nSavedCurrentSpline;
        m_transitionTime            = state.m_fSavedTransitionTime;
        m_transitionLength          = state.m_fSavedTransitionLength;
        m_firstTransitionPoint      = state.m_vecSavedFirstTransitionPoint;
        m_secondTransitionPoint     = state.m_vecSavedSecondTransitionPoint;
        m_TargetSpline              = Savable.GetBezierSplineGO( state.m_nSavedTargetSplineReference );
        m_pauseDistance             = state.m_fSavedPauseDistance;
        m_pauseDuration             = state.m_fSavedPauseDuration;
        m_pauseTime                 = state.m_fSavedPauseTime;
        m_timeToPause               = state.m_fSavedTimeToPause;
        m_maxSpeed                  = state.m_fSavedMaxSpeed;
        m_minSpeed                  = state.m_fSavedMinSpeed;
        m_isStopping                = state.m_bSavedIsStopping;
        m_isAccelerating            = state.m_bSavedIsAccelerating;
        m_isPaused                  = state.m_bSavedIsPaused;
        m_acceleration              = state.m_fSavedAcceleration;
        m_firstUpdate               = state.m_bSavedFirstUpdate;
        m_willPause                 = state.m_bSavedWillPause;
        m_willChangeSpline          = state.m_bSavedWillChangeSpline;
        m_markerP                   = state.m_fSavedMarkerP;
        m_markerJB                  = state.m_fSavedMarkerJB;
        m_loopTriggered             = state.m_bSavedLoopTriggered;

        // Marker sets are not part of the saved state. The sets cached in Start are reselected
        // according to the spline the restored controller is on.
        if (repeatControl.Spline == m_FirstSpline)
        {
            m_currentMarkers = m_markers1;
        }
        else
        {
            m_currentMarkers = m_markers2;
        }
    }

    public override bool UpdateState()
    {
        // Refreshing the state is the same as a full store.
        return StoreState();
    }

    #region State Machine
    void IdleEnter()
    {
    }

    void IdleExecute()
    {
    }
    
    void IdleExit()
    {
    }
    #endregion

}
