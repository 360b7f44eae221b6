/*
 * A throwable pickup that travels along gameplay splines and does its own collision checks to
 * avoid passing through thin geometry. Throw zeroes drag, makes the body dynamic, attaches it to
 * the nearest spline and may lock one position axis. FixedUpdate then advances the spline position
 * and casts a ray over each step's movement, both to pull the body back in front of walls or
 * floors and to bounce it once off characters. OnCollisionEnter and the sweep share
 * m_bFirstImpact; OnCollisionEnter uses it to restore drag and post a noise event only once.
 * StoreState and RestoreState mirror the runtime fields into PickUpObjectState, whose IO call
 * order defines the saved layout.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PickUp : JAWStateMachine
{
    /// <summary>
    /// Registry of all live pickups, shared across instances. Awake adds each pickup and OnDestroy
    /// removes it.
    /// </summary>
    public static List<PickUp> m_lstPickups = new List<PickUp>();

    protected bool m_bThrown = false;
    public bool m_bHitWall = false;
    public bool m_spawnedFromBag = false;
    public Sphere m_cPickupRange = null;
    public Sphere m_cAutomaticPickupRange = null;
    /// <summary>
    /// Drag values saved by Throw before it zeroes them for flight. OnCollisionEnter writes them
    /// back on the first impact.
    /// </summary>
    private float m_fRigidBodyDrag = 0.0f;
    private float m_fRigidBodyAngularDrag = 0.0f;
    public audioSwitch m_switch = audioSwitch.grenade;
    [SerializeField]
    private int m_nPickupCount = 0;
    private bool m_bPickedUp = false;
    protected SmartSplineController m_cSmartSplineController = null;
    private bool m_bOnGround = false;
    /// <summary>
    /// Cleared by whichever comes first: the character bounce in FixedUpdate or OnCollisionEnter.
    /// After that, neither of their first-impact blocks runs again.
    /// </summary>
    private bool m_bFirstImpact = true;
    /// <summary>
    /// A value of 0.1 makes m_fPartialExtent 90% of the smallest half-extent. The corrected
    /// position therefore leaves the collider overlapping a hit surface by 10% of that extent.
    /// </summary>
    private float m_fSkinWidth = 0.1f; //how much to be inside the object

    protected Rigidbody m_cRigidBody = null;
    public ParticleSystem m_cThrowParticle = null; // For throw effect.
    public ParticleSystem m_cSparkleParticle = null;

    /// <summary>
    /// Extents of the collider's rigidBody AABB.
    /// </summary>
    private float m_fMinimumExtent = 0.0f;

    /// <summary>
    /// Extents using skinWidth factored in.
    /// </summary>
    private float m_fPartialExtent = 0.0f;

    /// <summary>
    /// Extents squared.
    /// </summary>
    private float m_fSqrMinimumExtent = 0.0f;

    /// <summary>
    /// Object position in the previous frame.
    /// </summary>
    private Vector3 m_vecPreviousPosition;

    /// <summary>
    /// Set once the rigid body has come to rest.
    /// </summary>
    public bool m_bStatic = false;

    /// <summary>
    /// Throw clears this, and it is saved and restored with the object state.
    /// </summary>
    public bool m_bCanBePickedUp = true;

    public int PickupCount 
    { 
        get 
        { 
            return m_nPickupCount; 
        } 

        set 
        { 
            m_nPickupCount = value; 
        } 
    }

    public bool PickedUp 
    { 
        get 
        { 
            return m_bPickedUp; 
        } 
        
        set 
        { 
            m_bPickedUp = value; 
        } 
    }

    public SmartSplineController SmartSplineController { get { return m_cSmartSplineController; } }

    /// <summary>
    /// True only when both the controller and its current spline exist. A controller whose search
    /// found no spline does not count.
    /// </summary>
    public override bool HasValidSplineController
    {
        get { return ((m_cSmartSplineController != null) && (m_cSmartSplineController.BezierSplineGO != null)); }
    }

    public bool OnGround { get { return m_bOnGround; } }

    public enum audioSwitch
    {
        grenade,
        rock,
        meat,
    };


    protected TrailRenderer m_cTrail = null;

    protected float m_fTrailRendererTime = 0.0f;


    public MeshRenderer[] m_acMeshRenderers = null;

    /// <summary>
    /// The renderers are gathered before the AABB is initialised. UpdateSmartSplineControllerAABB
    /// then feeds it the current position and bounds.
    /// </summary>
    void InitSmartSplineControllerAABB()
    {
        m_acMeshRenderers = GetComponentsInChildren<MeshRenderer>();
        m_cSmartSplineController.InitAABB();
        UpdateSmartSplineControllerAABB();
    }

    /// <summary>
    /// Called from Start, Throw and every Update, so the controller's AABB follows the object's
    /// current position and collider bounds.
    /// </summary>
    void UpdateSmartSplineControllerAABB()
    {
        m_cSmartSplineController.ReInitAABB(transform.position);
        m_cSmartSplineController.UpdateAABB(collider.bounds);
    }

    /// <summary>
    /// IgnoreLayerCollision changes the global layer collision matrix, so it affects every object
    /// on the player and pickup layers, not just this one. A zero velocity leaves the rigidbody's
    /// current velocity unchanged.
    /// </summary>
    public virtual void Init(bool Dispense, int nPickupCount, Vector3 velocity)
    {
        Physics.IgnoreLayerCollision(PhysicsMasks.PlayerLayer, PhysicsMasks.PickUpLayer);
        PickupCount = nPickupCount;
        if (velocity != Vector3.zero)
        {
            m_cRigidBody.velocity = velocity;
        }

    }
    public virtual void Grab()
    {
    }
    public virtual void Throw(Vector3 velocity)
    {
        // The original drag is kept so OnCollisionEnter can restore it. With drag at zero, the
        // flight follows the launch velocity and gravity only.
        m_fRigidBodyDrag = m_cRigidBody.drag;
        m_cRigidBody.drag = 0;
        m_fRigidBodyAngularDrag = m_cRigidBody.angularDrag;
        m_cRigidBody.angularDrag = 0;
        m_cRigidBody.detectCollisions = true;
        m_cRigidBody.isKinematic = false;
        m_cRigidBody.velocity = velocity;
        // Resetting the previous position means the first FixedUpdate sweep measures only movement
        // since the throw, not a jump from wherever the object was before.
        m_vecPreviousPosition = m_cRigidBody.position;

        UpdateSmartSplineControllerAABB();

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        // Flags the controller to move and rotate off the spline, then searches for a spline near
        // the thrown object.
        m_cSmartSplineController.Search(true);
        if (SmartSplineController.BezierSplineGO != null)
        {
            Vector3 vCurveNormal = SmartSplineController.BezierSplineGO.CalculateTangent(SmartSplineController.m_position.T).normalized;

            // If the spline tangent runs along X (|dot| ≈ 1, e.g. (1,0,0)), Z is frozen; if it
            // runs along Z, X is frozen. This keeps the pickup in the spline's plane. A diagonal
            // tangent such as (0.7,0,0.7) matches neither, and the constraints are left as they
            // were. Either branch replaces the whole constraints value.
            if (Mathf.Approximately(Mathf.Abs(Vector3.Dot(vCurveNormal, Vector3.right)), 1.0f))
            {
                m_cRigidBody.constraints = RigidbodyConstraints.FreezePositionZ;
            }
            else if (Mathf.Approximately(Mathf.Abs(Vector3.Dot(vCurveNormal, Vector3.forward)), 1.0f))
            {
                m_cRigidBody.constraints = RigidbodyConstraints.FreezePositionX;
            }
        }

        m_bThrown = true;
        m_bCanBePickedUp = false;
    }
    public virtual void RollOver()
    {
    }

    /// <summary>
    /// Each call adds a new Ballistic component and launches it between the two points with the
    /// given speed and peak height.
    /// </summary>
    public virtual void SpawnWithBallistics(Vector3 startPosition, Vector3 finishPosition, float horizontalSpeed, float peakHeight)
    {
        Ballistic b = gameObject.AddComponent<Ballistic>();
        b.Launch_SpeedAndHeight(startPosition, finishPosition, horizontalSpeed, peakHeight);
        m_spawnedFromBag = true;
    }

    public override void Awake()
    {
        m_lstPickups.Add(this);
        m_cSmartSplineController = GetComponent<SmartSplineController>();
        m_cRigidBody = rigidbody;

        // Sets the sound switch from the level's pickup type rather than from m_switch. Any other
        // type leaves the switch unset.
        switch (LevelSettings.getInstance().PickUpType)
        {
        case ePickUpType.Grenade:
                AkSoundEngine.SetSwitch("item", "grenade", this.gameObject);
                break;
        case ePickUpType.Meat:
                AkSoundEngine.SetSwitch("item", "meat", this.gameObject);
                break;
        case ePickUpType.Rock:
                AkSoundEngine.SetSwitch("item", "rock", this.gameObject);
                break;
        }

        if(m_cThrowParticle != null)
            m_cThrowParticle.Stop();

        if(m_cSparkleParticle != null)
            m_cSparkleParticle.Stop();

        // Automatic Pickup data.
        m_vecPreviousPosition = m_cRigidBody.position;
        // Smallest of the collider's three half-extents. For extents (0.2, 0.3, 0.5), the minimum
        // is 0.2, the partial extent is 0.18 and the squared value is 0.04.
        m_fMinimumExtent = Mathf.Min(Mathf.Min(collider.bounds.extents.x, collider.bounds.extents.y), collider.bounds.extents.z);
        m_fPartialExtent = m_fMinimumExtent * (1.0f - m_fSkinWidth);
        m_fSqrMinimumExtent = m_fMinimumExtent * m_fMinimumExtent;

        // The base Awake runs after the pickup fields are cached.
        base.Awake();
    }

    public override void Start()
    {
        // The controller moves and rotates off the spline from the start, before any throw.
        m_cSmartSplineController.PositioningOffSpline = true;
        m_cSmartSplineController.RotatingOffSpline = true;

        // Automatically activate smart spline controller.
        InitSmartSplineControllerAABB();

        base.Start();
    }

    public override void Update()
    {
        // Once a thrown pickup leaves its current spline's AABB, it searches again so it can
        // attach to a neighbouring spline.
        if (m_bThrown && SmartSplineController.BezierSplineGO != null)
        {
            if (!SmartSplineController.BezierSplineGO.AABB.Contains(transform.position))
                m_cSmartSplineController.Search(true);
        }

        // The sparkle starts once the rigidbody sleeps and keeps playing. The isPlaying check
        // stops it from restarting every frame.
        if (m_cSparkleParticle != null && m_cRigidBody.IsSleeping() && !m_cSparkleParticle.isPlaying)
        {
            m_cSparkleParticle.Play();
        }

        // Latched on the first sleep. Only RestoreState sets it back from saved data.
        if (m_cRigidBody.IsSleeping() && !m_bStatic)
        {
            m_bStatic = true;
        }

        UpdateSmartSplineControllerAABB();
		base.Update();
    }


    void FixedUpdate()
	{
        if (m_bThrown)
        {
            // Update position along spline only when spline is valid.
            if (m_cSmartSplineController.BezierSplineGO != null)
            {
                // The spline position advances by this physics step's displacement, so spline
                // tracking keeps pace with the rigidbody.
                m_cSmartSplineController.Move(m_cRigidBody.velocity * Time.fixedDeltaTime, false);
            }

            //continuous collision detection (CCD)

            /// Need to find how much has been moved by velocity * fixedDeltaTime.
            Vector3 vecMovementVector = m_cRigidBody.position - m_vecPreviousPosition;

            // Movement is measured from the position saved at the end of the previous FixedUpdate,
            // or by Throw.
            float fMovementMagnitudeSqr = vecMovementVector.sqrMagnitude;

            //have we moved more than our minimum extent?
            if (fMovementMagnitudeSqr > m_fSqrMinimumExtent)
            {
                // The sweep runs only when a step is longer than the smallest half-extent, which
                // is where tunnelling could occur. Squared values avoid a square root. With a
                // threshold of 0.04 (extent 0.2), a step of 0.3 (0.09) triggers it.
                float fMovementMagnitude = vecMovementVector.magnitude;
                RaycastHit cHit;

                if (Physics.Raycast(m_vecPreviousPosition, vecMovementVector, out cHit, fMovementMagnitude, PhysicsMasks.CombinePhysicsMasks(new int[] { PhysicsMasks.WallLayerMask, PhysicsMasks.FloorLayerMask, PhysicsMasks.ProjectileCollisionLayerMask })))
                {
                    // Places the centre m_fPartialExtent before the hit point along the movement
                    // direction. With extent 0.2, the centre sits 0.18 from the surface and
                    // overlaps it by 0.02, so normal contact handling still fires.
                    m_cRigidBody.position = (cHit.point - (vecMovementVector / fMovementMagnitude) * m_fPartialExtent);
                }

                RaycastHit cCharacterHit;

                // Grenade Bounce off of Slogs and Scrabs
                if (m_bFirstImpact && Physics.Raycast(m_vecPreviousPosition, vecMovementVector, out cCharacterHit, fMovementMagnitude, PhysicsMasks.CharacterLayerMask))
                {
                    // The ray starts from the previous position, not from any wall-corrected one.
                    // Velocity is mirrored about the hit normal and halved, so 10 units/s head-on
                    // comes back at 5.
                    m_cRigidBody.velocity = Vector3.Reflect(m_cRigidBody.velocity, cCharacterHit.normal) * 0.5f;
                    m_bFirstImpact = false;
                    // Updated before the early returns below, so the next step measures from the
                    // bounced position.
                    m_vecPreviousPosition = m_cRigidBody.position;
                    Slog slog = cCharacterHit.transform.gameObject.GetComponent<Slog>();
                    if (slog)
                    {
                        // A sleeping Slog is flagged to wake at once before being told it was hit.
                        if (slog.State == Character.States.Sleep)
                        {
                            slog.m_bWakeImmediate = true;
                        }
                        slog.HitByPickUp();
                        // m_vecPreviousPosition and m_bFirstImpact are already updated above, so
                        // this return does not make the next step sweep again.
                        return;
                    }
                    Scrab scrab = cCharacterHit.transform.gameObject.GetComponent<Scrab>();
                    if (scrab)
                    {
                        // This return also skips the final position update, which is covered by
                        // the assignment above.
                        scrab.HitByPickUp();
                        return;
                    }
                    m_bFirstImpact = false; // You should bounce off of just one thing
                }
            }

            // Saved for the next step's movement vector.
            m_vecPreviousPosition = m_cRigidBody.position;
        }
    }


    public override void OnCollisionEnter(Collision cCollision)
    {
        GameObject cCollided = cCollision.collider.gameObject;

        // The floor and wall flags latch true and are only reset through RestoreState.
        if (cCollided.layer == PhysicsMasks.FloorLayer)
        {
            m_bOnGround = true;
        }
        else if (cCollided.layer == PhysicsMasks.WallLayer || cCollision.gameObject.layer == PhysicsMasks.ProjectileCollisionLayer)
        {
            m_bHitWall = true;
        }

        // Only update the noise on first impact.
        if (m_bFirstImpact)
        {
            // Restores the drag that Throw zeroed. If the character bounce in FixedUpdate already
            // cleared m_bFirstImpact, this block is skipped.
            m_cRigidBody.drag = m_fRigidBodyDrag;
            m_cRigidBody.angularDrag = m_fRigidBodyAngularDrag;
            EventEar.GetInstance().PostEvent(EventEar.Event.Noise, transform);
            // Coins also change their collision setup on first impact.
            if (this is Coin)
            {
                GetComponent<Coin>().ChangeCollision();
            }

            m_bFirstImpact = false;
        }
    }

    /// <summary>
    /// Remove from the pickups list.
    /// </summary>
    public override void OnDestroy()
    {
        m_lstPickups.Remove(this);
        base.OnDestroy();
    }

    /// <summary>
    /// m_cTrail must be non-null; this class never assigns it. The time saved by
    /// DisableTrailRenderer is restored.
    /// </summary>
    protected void EnableTrailRenderer()
    {
        m_cTrail.enabled = true;
        m_cTrail.time = m_fTrailRendererTime;
    }

    /// <summary>
    /// The trail time is saved before zeroing, so EnableTrailRenderer can bring back the same
    /// length.
    /// </summary>
    protected void DisableTrailRenderer()
    {
        m_fTrailRendererTime = m_cTrail.time;
        m_cTrail.enabled = false;
        m_cTrail.time = 0.0f;
    }

    /// <summary>
    /// The state object is created lazily on the first store and reused after that. Pickup fields
    /// are written before the base state.
    /// </summary>
    public override bool StoreState()
    {
        if (ObjectState == null)
        {
            ObjectState = new PickUpObjectState();
        }

        PickUpObjectState cPickUpObjectState = ObjectState as PickUpObjectState;

        // Store PickUp state.
        cPickUpObjectState.m_savedThrown = m_bThrown;
        cPickUpObjectState.m_savedSpawnedFromBag = m_spawnedFromBag;
        cPickUpObjectState.m_savedSwitch = m_switch;
        cPickUpObjectState.m_savedPickupCount = m_nPickupCount;
        cPickUpObjectState.m_savedPickedUp = m_bPickedUp;
        cPickUpObjectState.m_savedOnGround = m_bOnGround;

        cPickUpObjectState.m_savedStatic = m_bStatic;
        cPickUpObjectState.m_savedThrowParticleState = Savable.SaveParticleSystemState(m_cThrowParticle);

        // The sparkle state is stored only when a sparkle system exists, and RestoreState applies
        // the same check.
        if (m_cSparkleParticle != null)
        {
            cPickUpObjectState.m_savedSparkleParticleState = Savable.SaveParticleSystemState(m_cSparkleParticle);
        }

        cPickUpObjectState.m_savedRigidBodyState = Savable.SaveRigidBodyState(m_cRigidBody);
        cPickUpObjectState.m_fSavedRigidBodyDrag = m_fRigidBodyDrag;
        cPickUpObjectState.m_fSavedRigidBodyAngularDrag = m_fRigidBodyAngularDrag;
        cPickUpObjectState.m_bSavedCanBePickedUp = m_bCanBePickedUp;
        cPickUpObjectState.m_cSavedSplinePositionState = Savable.SaveSplinePositionState(SmartSplineController.m_position);
        cPickUpObjectState.m_vecSavedPreviousPosition = m_vecPreviousPosition;


        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Without a forced restore, objects that reset on level load keep their fresh state.
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        PickUpObjectState cPickUpObjectState = ObjectState as PickUpObjectState;


        // On an enter-level save, a grenade that was already thrown is destroyed instead of
        // restored.
        if (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel && this is Grenade && cPickUpObjectState.m_savedThrown)
        {
            Destroy(gameObject);
            return;
        }

        // The base state is restored first, then the pickup fields overwrite their own values.
        base.RestoreState(false);

        // Restore PickUp state.
        m_bThrown = cPickUpObjectState.m_savedThrown;
        m_spawnedFromBag = cPickUpObjectState.m_savedSpawnedFromBag;
        m_switch = cPickUpObjectState.m_savedSwitch;
        m_nPickupCount = cPickUpObjectState.m_savedPickupCount;
        m_bPickedUp = cPickUpObjectState.m_savedPickedUp;
        m_bOnGround = cPickUpObjectState.m_savedOnGround;
        m_bStatic = cPickUpObjectState.m_savedStatic;

        Savable.RestoreParticleSystemState(cPickUpObjectState.m_savedThrowParticleState, ref m_cThrowParticle);

        if (m_cSparkleParticle != null)
        {
            Savable.RestoreParticleSystemState(cPickUpObjectState.m_savedSparkleParticleState, ref m_cSparkleParticle);
        }

        // The rigidbody is restored before the drag fields, which hold the values to bring back
        // after the next first impact.
        Savable.RestoreRigidBodyState(cPickUpObjectState.m_savedRigidBodyState, ref m_cRigidBody);
        m_fRigidBodyDrag = cPickUpObjectState.m_fSavedRigidBodyDrag;
        m_fRigidBodyAngularDrag = cPickUpObjectState.m_fSavedRigidBodyAngularDrag;
        m_bCanBePickedUp = cPickUpObjectState.m_bSavedCanBePickedUp;
        m_vecPreviousPosition = cPickUpObjectState.m_vecSavedPreviousPosition;
        Savable.RestoreSplinePositionState(cPickUpObjectState.m_cSavedSplinePositionState, ref SmartSplineController.m_position);
    }

    /// <summary>
    /// Refreshes the saved state by storing the current values again.
    /// </summary>
    public override bool UpdateState()
    {
        return StoreState();
    }

    public class PickUpObjectState : StateMachineObjectState
    {
        private const int nVersion = 0;

        public bool m_savedThrown = false;
        public bool m_savedSpawnedFromBag = false;
        public audioSwitch m_savedSwitch = audioSwitch.grenade;
        public int m_savedPickupCount = 0;
        public bool m_savedPickedUp = false;
        public bool m_savedOnGround = false;
        public bool m_savedStatic = false;
        public ParticleSystemState m_savedThrowParticleState;
        public ParticleSystemState m_savedSparkleParticleState;
        public RigidBodyState m_savedRigidBodyState;
        public float m_fSavedRigidBodyDrag = 0.0f;
        public float m_fSavedRigidBodyAngularDrag = 0.0f;
        public bool m_bSavedCanBePickedUp = false;
        public SplinePositionState m_cSavedSplinePositionState;
        public Vector3 m_vecSavedPreviousPosition;


        public PickUpObjectState() {}
        /// <summary>
        /// Copies every field for Clone; the base constructor copies the inherited state.
        /// </summary>
        public PickUpObjectState(PickUpObjectState state)
            : base(state)
        {
            // Copy over the data to self
            m_savedThrown = state.m_savedThrown;
            m_savedSpawnedFromBag = state.m_savedSpawnedFromBag;
            m_savedSwitch = state.m_savedSwitch;
            m_savedPickupCount = state.m_savedPickupCount;
            m_savedPickedUp = state.m_savedPickedUp;
            m_savedOnGround = state.m_savedOnGround;
            m_savedStatic = state.m_savedStatic;
            m_savedThrowParticleState = state.m_savedThrowParticleState;
            m_savedSparkleParticleState = state.m_savedSparkleParticleState;
            m_savedRigidBodyState = state.m_savedRigidBodyState;
            m_fSavedRigidBodyDrag = state.m_fSavedRigidBodyDrag;
            m_fSavedRigidBodyAngularDrag = state.m_fSavedRigidBodyAngularDrag;
            m_bSavedCanBePickedUp = state.m_bSavedCanBePickedUp;
            m_cSavedSplinePositionState = state.m_cSavedSplinePositionState;
            m_vecSavedPreviousPosition = state.m_vecSavedPreviousPosition;
        }

        public override ScriptedObjectState Clone()
        {
            PickUpObjectState newChar = new PickUpObjectState(this);
            return newChar;
        }
        /// <summary>
        /// The order of these calls is the stream layout. The version goes first, the pickup fields
        /// follow in a fixed order, and the base data comes last. Any new field must be added at a
        /// consistent position.
        /// </summary>
        public override void IO()
        {
            // Save version number.
            int nVersion = 0;
            IOStream.IO(ref nVersion);

            // Save PickUp state.
            IOStream.IO(ref m_savedThrown);
            IOStream.IO(ref m_savedSpawnedFromBag);
            IOStream.IOEnum<audioSwitch>(ref m_savedSwitch);
            IOStream.IO(ref m_savedPickupCount);
            IOStream.IO(ref m_savedPickedUp);
            IOStream.IO(ref m_savedOnGround);
            IOStream.IO(ref m_savedStatic);
            App.SaveLoadSystem.IOParticleSystemState(ref m_savedThrowParticleState);
            App.SaveLoadSystem.IOParticleSystemState(ref m_savedSparkleParticleState);
            App.SaveLoadSystem.IORigidBodyState(ref m_savedRigidBodyState);
            IOStream.IO(ref m_fSavedRigidBodyDrag);
            IOStream.IO(ref m_fSavedRigidBodyAngularDrag);
            IOStream.IO(ref m_bSavedCanBePickedUp);
            App.SaveLoadSystem.IOSplinePositionState(ref m_cSavedSplinePositionState);
            IOStream.IO(ref m_vecSavedPreviousPosition);

            base.IO();
        }
        /// <summary>
        /// Identifies this state type to the save system.
        /// </summary>
        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.PickUpObjectState;
        }
    }
}
