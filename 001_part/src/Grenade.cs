/*
 * A pickup grenade driven by a three-state machine: Dormant with collisions off, Inert, and Live,
 * where a fuse counts up and the attached Explosive finally goes off. Init runs once, guarded by
 * mInit. Called with Dispense true, it moves the grenade to Inert, sets its velocity and starts
 * counting down the landing bounces. Start makes that call unless Init or RestoreState already
 * ran. StartCook and StopCook switch between Live and Dormant. The saved state holds the fuse
 * timer, the bounce count and the cooking flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable()]
[RequireComponent(typeof(Explosive))]
public class Grenade : PickUp {
    public enum State
    {
        Dormant = 0,
        Live,
        Inert
    };

    public class GrenadeObjectState : PickUp.PickUpObjectState
    {
        /// <summary>
        /// Read and written first by IO; its value is not checked here.
        /// </summary>
        const int    nVersion                          = 0;
        public float m_savedFuseTimer                  = 0.0f;
        public int   m_savedNumBouncesWhenDispensed    = 0;
        public bool  m_savedIsCooking                  = false;

        public GrenadeObjectState() {}

        public GrenadeObjectState(GrenadeObjectState state) : base(state)
        {
            m_savedFuseTimer                  = state.m_savedFuseTimer;
            m_savedNumBouncesWhenDispensed    = state.m_savedNumBouncesWhenDispensed;
            m_savedIsCooking                  = state.m_savedIsCooking;
        }

        public override ScriptedObjectState Clone()
        {
            return new GrenadeObjectState(this);
        }

        /// <summary>
        /// The call order defines the saved layout, with the grenade fields ahead of the base
        /// pickup fields.
        /// </summary>
        public override void IO()
        {
            int version = nVersion;
            IOStream.IO(ref version);

            IOStream.IO(ref m_savedFuseTimer);
            IOStream.IO(ref m_savedNumBouncesWhenDispensed);
            IOStream.IO(ref m_savedIsCooking);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.GrenadeObjectState;
        }
    }

    public override void Awake()
    {
        m_cTrail = GetComponent<TrailRenderer>();
        
        base.Awake();

        m_cExplosive = GetComponent<Explosive>();

        // have to set the m_cRigidBody.sleepVelocity to a tiny bit higher than default level
        //  otherwise it jitters a bit when constantly on a slope
        m_cRigidBody.sleepVelocity = 0.2f;
        
        Dictionary<JAWStateMachine.SMStates, JAWState>  dStates    = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
        dStates.Add(JAWStateMachine.SMStates.GrenadeDormant,        new JAWState(DormantEnter,    DormantExecute,     DormantExit));
        dStates.Add(JAWStateMachine.SMStates.GrenadeInert,          new JAWState(InertEnter,      InertExecute,       InertExit));
        dStates.Add(JAWStateMachine.SMStates.GrenadeLive,           new JAWState(LiveEnter,       LiveExecute,        LiveExit));
        
        // Initialize state machine with states
        Init(dStates, JAWStateMachine.SMStates.GrenadeDormant);     // initial state should always be Dormant
    }

    public override void OnCollisionStay(Collision cCollision) {
        //If we're bouncing on a flying mine we don't want to explode
    }

    public override void Start() 
    {
        DisableTrailRenderer();
        m_cExplosive.InitState();
        // Has no effect if a dispenser already called Init before Start.
        Init(true, 1, Vector3.zero);

        base.Start();
    }

    public override void Init(bool Dispense, int nPickupCount, Vector3 velocity) 
    {
        // The guard also stops a restored grenade from being forced Inert by Start.
        if (mInit)
            return;

        PickupCount = nPickupCount;
        
        if (Dispense) // destroy self  and dispense
        {
            ReInitStateMachine(JAWStateMachine.SMStates.GrenadeInert);
            m_cRigidBody.velocity = velocity;
            // just used in OnCollisionEnter
			// always start as true. may have been set incorrectly to false in the past
            m_spawnedFromBag = true;            
        }

        // don't destroy self or dispense, i.e. it is a pre-placed grenade
        // in this case is default is, as it always started as dormant, and this is handled by DormantEnter
        mInit = true;
    }

    public override void Grab() {
    }

    /// <summary>
    /// Records how far the fuse had run at the moment of the throw.
    /// </summary>
    public override void Throw(Vector3 velocity) {
        EnableTrailRenderer();
        
        m_fFuseTimerWhenThrown  = m_fFuseTimer;
        
        base.Throw(velocity);
    }
    
    public void StartCook() {
        // Entering Live resets the fuse, so each cook starts from zero.
        SetState(JAWStateMachine.SMStates.GrenadeLive, false, false);
        m_bIsCooking            = true;
    }
    
    public void StopCook() {
        // Going back to Dormant turns collisions off again through DormantEnter.
        SetState(JAWStateMachine.SMStates.GrenadeDormant, false, false);
        m_bIsCooking            = false;
    }

    /// <summary>
    /// Losing the component for any reason except a gameplay pause destroys the grenade.
    /// </summary>
    void OnDisable() {
        if(App.getInstance().IsGameplayPaused()) {
            return;
        }

        Destroy(this.gameObject);
    }

    public override void OnCollisionEnter(Collision cCollision) 
    {
        // A dispensed grenade counts down its bounces from 3. On the third collision the rigidbody
        // is put to sleep and the counting stops.
        if ( m_spawnedFromBag )
        {
            m_nNumBouncesWhenDispensed--;
            if ( m_nNumBouncesWhenDispensed == 0 )
            {
                m_cRigidBody.Sleep();
                m_spawnedFromBag = false;
            }
        }

        AkSoundEngine.SetRTPCValue("thrown_object_velocity", cCollision.relativeVelocity.magnitude);
        AkSoundEngine.PostEvent("Play_thrown_object_grenade", gameObject);
        base.OnCollisionEnter( cCollision );
    }

    public override bool StoreState()
    {
        // A fresh state object is made on every store, unlike reusing an existing one.
        ObjectState = new GrenadeObjectState();

        GrenadeObjectState state = ObjectState as GrenadeObjectState;
        state.m_savedFuseTimer                 = m_fFuseTimer;
        state.m_savedNumBouncesWhenDispensed   = m_nNumBouncesWhenDispensed;
        state.m_savedIsCooking                 = m_bIsCooking;             

        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        if(!bForceRestore && WillResetOnLevelLoad()) {
            return;
        }

        GrenadeObjectState state = ObjectState as GrenadeObjectState;

        base.RestoreState(false);

        SaveLoad.eSaveGameType type = App.getInstance().m_saveload.m_eSavedRestoreType;
        // After a checkpoint or level-entry restore, a grenade that had been thrown is removed
        // instead of restored.
        if(type == SaveLoad.eSaveGameType.eCheckPoint || type == SaveLoad.eSaveGameType.eEnterLevel) {
            if(m_bThrown) {
                Destroy(this.gameObject);
                return;
            }
        }

        this.m_fFuseTimer                 = state.m_savedFuseTimer;
        this.m_nNumBouncesWhenDispensed   = state.m_savedNumBouncesWhenDispensed;
        this.m_bIsCooking                 = state.m_savedIsCooking;

        mInit = true;
    }

    public override bool UpdateState()
    {
        return StoreState();
    }

    #region State Machine
    /// <summary>
    /// Collisions stay off for as long as the grenade is Dormant.
    /// </summary>
    void DormantEnter()
    {
        m_cRigidBody.detectCollisions = false;
    }

    void DormantExecute()
    {
    }

    void DormantExit()
    {
        // and set detect collision back to true - it is on for the states after
        m_cRigidBody.detectCollisions = true;
    }

    void InertEnter()
    {
    }

    void InertExecute()
    {
    }

    void InertExit()
    {
    }

    /// <summary>
    /// Resets the fuse and the beep bookkeeping, then plays the first beep right away.
    /// </summary>
    void LiveEnter()
    { 
        m_fFuseTimer      = 0f;
        m_fLastCookBeep = 0f;
        m_bPlayedFinalBeep = false;

        AkSoundEngine.PostEvent("Play_grenade_cook_beep", gameObject);
        m_cThrowParticle.particleSystem.Play();
    }
    
    /// <summary>
    /// Worked example with a 3 s fuse: beeps at 0, 0.5, 1.0 and 1.5 s while under 2 s, the
    /// final-second cue once at 2 s, and the explosion once the timer passes 3 s.
    /// </summary>
    void LiveExecute()
    {
        m_fFuseTimer += Time.deltaTime;

        if (m_fFuseTimer < m_cFuseTime.GetDifficultyValue() - 1.0f)
        {
            if (m_fFuseTimer >= m_fLastCookBeep + 0.5f)
            {
                m_fLastCookBeep = m_fFuseTimer;
                AkSoundEngine.PostEvent("Play_grenade_cook_beep", gameObject);
            }
        }
        else if (m_bPlayedFinalBeep == false)
        {
            m_bPlayedFinalBeep = true;
            AkSoundEngine.PostEvent("Play_grenade_cook_final_second", gameObject);
        }

        if (m_fFuseTimer > m_cFuseTime.GetDifficultyValue())
        {
            AkSoundEngine.PostEvent("Play_Grenade_Explode", gameObject);

            m_cExplosive.Explode(true, m_cExplosive.m_damage, Explosion.ExplosionSource.Grenade, null);
            App.getInstance().CheckCookedToPerfectionTrophy(this);
        }
    }
    
    void LiveExit()
    {
        m_cThrowParticle.particleSystem.Stop();
    }
    #endregion

    /// <summary>
    /// The fuse length in seconds, scaled by difficulty.
    /// </summary>
    public DifficultyValuesFloat m_cFuseTime;
    private bool    mInit;
    public  Explosive m_cExplosive;
    private float   m_fFuseTimer                = 0.0f;
    public  float   m_fFuseTimerWhenThrown      = Mathf.Infinity; //Set to infinity, so we always save it
    public  bool    m_bIsCooking                = false;
    /// <summary>
    /// Collisions counted before a dispensed grenade is put to sleep.
    /// </summary>
    private int     m_nNumBouncesWhenDispensed  = 3;
    private float   m_fLastCookBeep             = 0.0f;
    private bool    m_bPlayedFinalBeep          = false;
}
