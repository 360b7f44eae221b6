/*
 * Runs a well: on/off state, optional leaf particle effects, landing points, entry and camera
 * transitions, plus saving and restoring that state. The On and HasLeaves setters both call
 * TestForLeaves, so leaf emission follows the two flags. Awake finds the particle children and
 * attaches spline controllers to landing points. Start captures the authored emission rate before
 * it can be zeroed. StoreState and RestoreState carry the flags, the particle states and the
 * emission rate through WellObjectState.
 */
using UnityEngine;

public class Well : ScriptedObject
{
	#region Save/Restore
	/// <summary>
	/// Each call replaces ObjectState with a fresh WellObjectState. A particle state is filled in
	/// only when that system was found in Awake, so a missing system leaves its field at its
	/// default. base.StoreState runs last to record the shared fields, and the method always
	/// returns true.
	/// </summary>
	public override bool StoreState()
	{
		ObjectState = new WellObjectState();
		WellObjectState state = ObjectState as WellObjectState;
		state.m_savedOn = m_on;
		state.m_savedHasLeaves = m_hasLeaves;
		
		if (m_leavesParticleSystem)
		{
			state.m_savedLeavesParticleSystemState = Savable.SaveParticleSystemState(m_leavesParticleSystem);
		}
		
		if (m_blowParticleSystem)
		{
			state.m_savedBlowParticleSystemState = Savable.SaveParticleSystemState(m_blowParticleSystem);
		}

		state.m_savedLeavesEmissionRate = m_leavesEmissionRate;

		base.StoreState();
		return (true);
	}
	/// <summary>
	/// Serializable snapshot of a well's on state, leaf flag, both particle system states and the
	/// leaf emission rate.
	/// </summary>
	public class WellObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;
		
		public bool							m_savedOn;
		public bool							m_savedHasLeaves;
		
		public ParticleSystemState			m_savedLeavesParticleSystemState;
		public ParticleSystemState			m_savedBlowParticleSystemState;
		public float						m_savedLeavesEmissionRate;

		public WellObjectState()
		{
		}
		
		/// <summary>
		/// This copy constructor is used only by Clone. It copies each saved field after the base
		/// constructor has copied the shared ones.
		/// </summary>
		private WellObjectState(WellObjectState state) : base(state)
		{
			m_savedOn = state.m_savedOn;
			m_savedHasLeaves = state.m_savedHasLeaves;
			m_savedLeavesParticleSystemState = state.m_savedLeavesParticleSystemState;
			m_savedBlowParticleSystemState = state.m_savedBlowParticleSystemState;
			m_savedLeavesEmissionRate = state.m_savedLeavesEmissionRate;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new WellObjectState(this);
		}
		
		public override void IO()
		{
			// The version constant is copied to a local because a const cannot be passed by ref.
			// It is written first, ahead of the fields, and base.IO comes last.
			int nTmpVersion = nVersion;
			IOStream.IO(ref nTmpVersion);
			IOStream.IO(ref m_savedOn);
			IOStream.IO(ref m_savedHasLeaves);
			App.SaveLoadSystem.IOParticleSystemState(ref m_savedLeavesParticleSystemState);
			App.SaveLoadSystem.IOParticleSystemState(ref m_savedBlowParticleSystemState);
			IOStream.IO(ref m_savedLeavesEmissionRate);
			base.IO();
		}
		
		public override SaveLoad.ClassID GetClassID()
		{
			return (SaveLoad.ClassID.WellObjectState);
		}
	}
	
	/// <summary>
	/// Updating just takes a new snapshot, which replaces the previous ObjectState.
	/// </summary>
	public override bool UpdateState()
	{
		return (StoreState());
	}
	
	public override void RestoreState(bool bForceRestore = false)
	{
		// Unless the restore is forced, a well that resets on level load keeps its fresh state and
		// ignores the save.
		if (bForceRestore == false && WillResetOnLevelLoad())
		{
			return;
		}
		WellObjectState state = ObjectState as WellObjectState;
		base.RestoreState(false);
		// The fields are assigned directly rather than through On and HasLeaves, so TestForLeaves
		// does not run here. Leaf emission comes from the restored particle state instead.
		m_on = state.m_savedOn;
		m_hasLeaves = state.m_savedHasLeaves;
		
		// A null entry means the system was absent when the state was stored, and it is skipped.
		if (state.m_savedLeavesParticleSystemState != null)
		{
			Savable.RestoreParticleSystemState(state.m_savedLeavesParticleSystemState, ref m_leavesParticleSystem);
		}
		
		if (state.m_savedBlowParticleSystemState != null)
		{
			Savable.RestoreParticleSystemState(state.m_savedBlowParticleSystemState, ref m_blowParticleSystem);
		}
		
		m_leavesEmissionRate = state.m_savedLeavesEmissionRate;
	}
	#endregion
	
	#region Properties
    [SerializeField]
    private Well m_exitWell;
    public Well exitWell { get { return m_exitWell; } set { m_exitWell = value; } }

    [SerializeField]
    private Transform m_offLandingLocation;
    public Transform OffLandingLocation { get { return m_offLandingLocation; } set { m_offLandingLocation = value; } }
    [SerializeField]
    private Transform m_onLandingLocation;
    public Transform OnLandingLocation { get { return m_onLandingLocation; } set { m_onLandingLocation = value; } }
    /// <summary>
    /// The landing point follows the current state: OnLandingLocation while the well is on,
    /// OffLandingLocation otherwise.
    /// </summary>
    public Transform LandingLocation { get { return On ? OnLandingLocation : OffLandingLocation; } }
    
    [SerializeField]
    float m_jumpHeight = 3f;
    public float JumpHeight { get { return m_jumpHeight; } set { m_jumpHeight = value; } }

    [SerializeField]
    float m_enterSpeed = 1.5f;
    public float EnterSpeed { get { return m_enterSpeed; } set { m_enterSpeed = value; } }
    [SerializeField]
    float m_exitSpeed = 1.5f;
    public float ExitSpeed { get { return m_exitSpeed; } set { m_exitSpeed = value; } }

    [SerializeField]
    private bool m_hasLeaves;
    /// <summary>
    /// Setting either flag immediately recomputes leaf emission through TestForLeaves.
    /// </summary>
    public bool HasLeaves
    {
        get { return m_hasLeaves; }
        set
        {
            m_hasLeaves = value;
            TestForLeaves();
        }
    }
    
    [SerializeField]
    private bool m_on;
    public bool On
    {
        get { return m_on; }
        set
        {
            m_on = value;
            TestForLeaves();
        }
    }
    
    [SerializeField]
    private bool m_useOnPositionWhenFalling;
    public bool UseOnPositionWhenFalling { get { return m_useOnPositionWhenFalling; } set { m_useOnPositionWhenFalling = value; } }
    
    [SerializeField]
    private bool m_rotateLeft;
    public bool RotateLeft { get { return m_rotateLeft; } set { m_rotateLeft = value; } }
    
    [SerializeField]
    private DynamicCamera.eWellTransitions m_transition;
    public DynamicCamera.eWellTransitions Transition { get { return m_transition; } set { m_transition = value; } }
    
    [SerializeField]
    private float m_teleportDuration;
    public float TeleportDuration { get { return m_teleportDuration; } set { m_teleportDuration = value; } }
    
    private ParticleSystem m_leavesParticleSystem;
    private ParticleSystem m_blowParticleSystem;
    /// <summary>
    /// The leaves system's authored emission rate, captured in Start and reapplied whenever leaves
    /// should show.
    /// </summary>
    private float m_leavesEmissionRate;
    #endregion

    public BezierSplineGOController m_cOnController;
    public BezierSplineGOController m_cOffController;
    
    public Transform m_cWellEnterExitPosition;

    /// <summary>
    /// Leaves emit only when the well has leaves and is on. For example, with a captured rate of
    /// 20, HasLeaves true and On false give 0, and switching On to true restores 20. The method
    /// does nothing if no "Leaves" child was found.
    /// </summary>
    void TestForLeaves()
    {
        if(m_leavesParticleSystem != null)
        {
            if(m_hasLeaves && m_on == true)
            {
                m_leavesParticleSystem.emissionRate = m_leavesEmissionRate;
            }
            else
            {
                m_leavesParticleSystem.emissionRate = 0.0f;
            }
        }
    }

    /// <summary>
    /// Particle systems are looked up by child name, and a missing child just leaves the field
    /// null.
    /// </summary>
    public override void Awake()
    {
        Transform tParticleSystem = transform.FindChild("Leaves");
        if(tParticleSystem != null)
        {
            m_leavesParticleSystem = tParticleSystem.particleSystem;
        }

        tParticleSystem = transform.FindChild("Leaves Blow");
        if (tParticleSystem != null)
        {
            m_blowParticleSystem = tParticleSystem.particleSystem;
        }


        // A landing point that is itself a Well gets no controller. Any other point gets a
        // character-type spline controller that searches for its spline, and the point is snapped
        // onto it. base.Awake runs after this setup.
        if (m_onLandingLocation != null && m_onLandingLocation.GetComponent<Well>() == null)
        {
            m_cOnController = m_onLandingLocation.gameObject.AddComponent<BezierSplineGOController>();
            m_cOnController.Type = BezierSplineGO.BezierSplineGOTypes.character;
            m_cOnController.Search(true);

            // Snap height
            SnapPointToSpline(m_onLandingLocation);
        }
        if (m_offLandingLocation != null && m_offLandingLocation.GetComponent<Well>() == null)
        {
            m_cOffController = m_offLandingLocation.gameObject.AddComponent<BezierSplineGOController>();
            m_cOffController.Type = BezierSplineGO.BezierSplineGOTypes.character;
            m_cOffController.Search(true);

            // Snap height
            SnapPointToSpline(m_offLandingLocation);
        }

		base.Awake();
    }

    public override void Start()
    {
        // The rate must be read before TestForLeaves, because TestForLeaves may set emission to 0
        // and that 0 would then be captured.
        if (m_leavesParticleSystem != null)
        {
            m_leavesEmissionRate = m_leavesParticleSystem.emissionRate;
        }

        TestForLeaves();

        // A well that starts on begins its ambient loop here. Later changes go through
        // WellToggleOn, WellOn and WellOff, which stop or start it.
        if (On)
        {
            AkSoundEngine.PostEvent("Play_wells_ambient_close_loop", gameObject);
        }

		base.Start();
    }

    /// <summary>
    /// The blow burst plays only when there is a "Leaves Blow" child, the well has leaves and it is
    /// on.
    /// </summary>
    public void Blow()
    {
        if(m_blowParticleSystem != null && HasLeaves && On == true)
        {
            m_blowParticleSystem.Play();
        }
    }
    
    // these functions are needed for the levers to connect to
    public void WellToggleOn()
    {
        if (On)
        {
            On = false;
            AkSoundEngine.PostEvent("Stop_wells_ambient_close_loop", gameObject);
            AkSoundEngine.PostEvent("Play_lever_well_deactivate", gameObject);
        }
        else
        {
            On = true;
            AkSoundEngine.PostEvent("Play_wells_ambient_close_loop", gameObject);
            AkSoundEngine.PostEvent("Play_lever_well_activate", gameObject);
        }
    }
    /// <summary>
    /// WellOn and WellOff do nothing when the well is already in the requested state, so the
    /// ambient loop and lever sounds are not posted twice.
    /// </summary>
    public void WellOn()
    {
        if (!On)
        {
            On = true;
            AkSoundEngine.PostEvent("Play_wells_ambient_close_loop", gameObject);
            AkSoundEngine.PostEvent("Play_lever_well_activate", gameObject);
        }
    }
    public void WellOff()
    {
        if (On)
        {
            On = false;
            AkSoundEngine.PostEvent("Stop_wells_ambient_close_loop", gameObject);
            AkSoundEngine.PostEvent("Play_lever_well_deactivate", gameObject);
        }
    }

    /// <summary>
    /// When a "Leaves Blow" child exists, m_cWellEnterExitPosition is returned. Otherwise the
    /// well's own position is returned.
    /// </summary>
    public Vector3 GetTargetPosition()
    {
        if (m_blowParticleSystem != null)
        {
            return m_cWellEnterExitPosition.position;
        }
        return transform.position;
    }

    /// <summary>
    /// Entering is allowed only while the well is on. It fires the EnterWell scripted event masked
    /// to Abe.
    /// </summary>
    public void EnterWell()
    {
        if (On)
        {
            ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.EnterWell, ScriptedEvent.ScriptedEventMask.Abe);
        }
    }

    /// <summary>
    /// Follow ignores position and duration. Pan, Cut and Ripple pass both on. Any other Transition
    /// value starts no camera move.
    /// </summary>
    public void StartCameraTransition(Vector3 position, float duration)
    {
        switch (Transition)
        {
            case DynamicCamera.eWellTransitions.Follow:
                {
                    App.camera.StartFollow();
                    break;
                }
            case DynamicCamera.eWellTransitions.Pan:
                {
                    App.camera.StartPan(position, duration);
                    break;
                }
            case DynamicCamera.eWellTransitions.Cut:
                {
                    App.camera.StartCut(position, duration);
                    break;
                }

            case DynamicCamera.eWellTransitions.Ripple:
                {
                    App.camera.StartRipple(position, duration);
                    break;
                }
        }
    }
}
