/*
 * Defines a throwable coin pickup built on PickUp. A static queue keeps at most ten thrown coins
 * alive and destroys the oldest when another is thrown. Throw starts the particle effect, trail
 * and toss sound. OnCollisionEnter stops the particles and picks an impact sound from the
 * collision speed. The coin runs a one-state machine whose enter and exit steps switch rigidbody
 * collision detection, and StoreState and RestoreState save which of its two colliders is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coin pickup that is thrown, limited in number and saved with its collider setup.
/// </summary>
public class Coin : PickUp
{
    //------------------------------------------- CoinObjectState -------------------------------------------
    public class CoinObjectState : PickUpObjectState
    {
        //--------------------******************** VERSION ********************--------------------
        //										*** VERSION ***
        private const int nVersion = 0;

        //*************************************** VARIABLES ***************************************
        public bool m_bSavedBoxColliderEnabled;
        /// <summary>
        /// Save flags for the box and sphere colliders, mirroring their enabled states.
        /// </summary>
        public bool m_bSavedSphereColliderEnabled;


        //--------------------------******************** CONSTRUCTORS ********************--------------------------
        //											*** CONSTRUCTORS ***
        #region 								*** CONSTRUCTORS ***

        //-------------------------------------------- CoinObjectState --------------------------------------------
        public CoinObjectState()
            : base()
        {
        }

        //-------------------------------------------- CoinObjectState --------------------------------------------
        public CoinObjectState( CoinObjectState state )
            : base( state )
        {
            m_bSavedBoxColliderEnabled = state.m_bSavedBoxColliderEnabled;
            m_bSavedSphereColliderEnabled = state.m_bSavedSphereColliderEnabled;
        }

        #endregion

        //----------------------************************ INTERFACE HANDLING ************************----------------------
        //							*** ScriptedObjectState Interface ***
        //-------------------------------------------------- Clone --------------------------------------------------
        public override ScriptedObjectState Clone()
        {
            // Clone uses the copy constructor, which copies both collider flags and the base
            // state.
            return new CoinObjectState( this );
        }

        //------------------------------------------------- IO -------------------------------------------------
        public override void IO()
        {
            //--- Write Version Number ---
            int nMyVersion = nVersion;
            // The version goes first, then the two flags, then the base data; reading uses the
            // same order.
            IOStream.IO( ref nMyVersion );

            IOStream.IO( ref m_bSavedBoxColliderEnabled );
            IOStream.IO( ref m_bSavedSphereColliderEnabled );

            base.IO();
        }

        //---------------------------------------------- GetClassID ----------------------------------------------
        public override SaveLoad.ClassID GetClassID()
        {
            // Identifies this state type to the save system.
            return SaveLoad.ClassID.CoinObjectState;
        }
    }

    public BoxCollider m_cCoinBoxCollider = null;
    public SphereCollider m_cCoinSphereCollider = null;

    /// <summary>
    /// Shared across all coins: records thrown coins in throw order so the oldest can be removed.
    /// </summary>
    public static Queue<Coin> m_queueCoins = new Queue<Coin>();

    /// <summary>
    /// Switches the coin from its sphere collider to its box collider. Both colliders must exist,
    /// since neither reference is checked for null.
    /// </summary>
    public void ChangeCollision()
    {
        m_cCoinBoxCollider.enabled = true;
        m_cCoinSphereCollider.enabled = false;
    }

    public override void Awake()
    {
        // The trail and colliders are fetched before base.Awake runs.
        m_cTrail = GetComponent<TrailRenderer>();

        m_cCoinBoxCollider = GetComponent<BoxCollider>();
        m_cCoinSphereCollider = GetComponent<SphereCollider>();

        base.Awake();
        //--- Initialize the StateMachine Dictionary ---
        Dictionary<JAWStateMachine.SMStates, JAWState> dStates = new Dictionary<JAWStateMachine.SMStates, JAWState>( MyStateMachineComparer.Instance ) {

            { JAWStateMachine.SMStates.CoinFlight,		new JAWState( FlightEnter,		FlightExecute,		FlightExit	) },
        };

        // The state machine starts in CoinFlight, its only state.
        Init( dStates, JAWStateMachine.SMStates.CoinFlight );

        // These are set after base.Awake and Init, so they override any values set there. The coin
        // starts kinematic and cannot be picked up.
        m_cRigidBody.isKinematic = true;
        m_bCanBePickedUp = false;
    }

    public override void Start()
    {
        // The trail is hidden until Throw enables it.
        DisableTrailRenderer();
        base.Start();
    }

    public override void Throw( Vector3 velocity )
    {
        // Example of the cap: when an eleventh coin is queued the count reaches 11, the oldest
        // coin is removed and destroyed, and ten remain. A coin thrown twice is queued twice, so
        // it takes two places.
        m_queueCoins.Enqueue( this );
        if( m_queueCoins.Count > 10 )
        {
            Coin cCoin = m_queueCoins.Dequeue();
            // Unity's null test is also true for a coin already destroyed elsewhere, so such an
            // entry is dequeued and skipped.
            if( cCoin != null )
                Destroy( cCoin.gameObject );
        }

        m_cThrowParticle.Play();

        // The pickup count is reset on every throw.
        PickupCount = 0;
        EnableTrailRenderer();

        AkSoundEngine.PostEvent( "Play_thrown_object_coin_toss", gameObject );
        
        // Base throw runs last, after the queue, effects and sound are set up.
        base.Throw( velocity );
    }

    public override void OnCollisionEnter( Collision cCollision )
    {
        // The throw particles stop at the first contact.
        m_cThrowParticle.Stop();

        // Below 2.0 relative speed the gentle final-impact sound plays, for example at 1.5. At 2.0
        // or more the harder impact sound plays.
        if( cCollision.relativeVelocity.magnitude < 2.0f )
        {
            //Play Coin Ting
            AkSoundEngine.PostEvent( "Play_thrown_object_coin_final_impact", gameObject );
        }
        else
        {
            //Play Slap Sound
            AkSoundEngine.PostEvent( "Play_thrown_object_impact_coin", gameObject );
        }

        base.OnCollisionEnter( cCollision );
    }

    //***********************************************************************************************************
    //																Savable Methods
    //***********************************************************************************************************

    //------------------------------------------------- StoreState -------------------------------------------------
    public override bool StoreState()
    {
        // While exiting a level the coin is not saved and the call returns false.
        if( App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eExitLevel )
            return false;

        ObjectState = new CoinObjectState();
        CoinObjectState state = ObjectState as CoinObjectState;

        // Both colliders must exist here.
        state.m_bSavedBoxColliderEnabled = m_cCoinBoxCollider.enabled;
        state.m_bSavedSphereColliderEnabled = m_cCoinSphereCollider.enabled;

        base.StoreState();

        return true;
    }

    //------------------------------------------------ RestoreState ------------------------------------------------
    public override void RestoreState( bool bForceRestore = false )
    {
        // Unless forced, a coin that resets on level load keeps its fresh state.
        if ( bForceRestore == false && WillResetOnLevelLoad() == true ) return;

        CoinObjectState state = ObjectState as CoinObjectState;

        // Base state is restored first, then the collider flags, so the saved flags are what
        // remain.
        base.RestoreState( false );

        // Requires ObjectState to be a CoinObjectState; otherwise the cast gives null and this
        // line fails.
        m_cCoinBoxCollider.enabled = state.m_bSavedBoxColliderEnabled;
        m_cCoinSphereCollider.enabled = state.m_bSavedSphereColliderEnabled;
    }

    //------------------------------------------------ UpdateState ------------------------------------------------
    public override bool UpdateState()
    {
        // Updating a state takes a new snapshot, so it also returns false while exiting a level.
        return StoreState();
    }


    //---------------------------------------- Coin STATE MACHINE ----------------------------------------
    //----------------------------------- FLIGHT -----------------------------------
    private void FlightEnter()
    {
        // Collision detection is on only while the coin is in the flight state.
        m_cRigidBody.detectCollisions = true;
    }
    /// <summary>
    /// Flight needs no per-update work.
    /// </summary>
    private void FlightExecute() { }
    private void FlightExit()
    {
        // Leaving flight turns rigidbody collision detection off.
        m_cRigidBody.detectCollisions = false;
    }
}
