/*
 * An electric gate switches between on and off states. Each switch enables or disables a child
 * DamageTrigger, particle emission and lights, and starts or stops its ambient sound. The public
 * enable, disable and toggle calls mark a change as manual, so the state entered posts the
 * activate or deactivate sound instead of the plain ambient event. Each instance is listed in a
 * shared static list while it exists. Restoring a save sets the enabled flag and applies the
 * effects directly rather than through the state callbacks.
 */
using System;
using Object = System.Object;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Scripts/Mechanical/Electric Gate/Electric Gate")]
public class ElectricGate : JAWStateMachine
{
	public class ElectricGateObjectState : JAWStateMachine.StateMachineObjectState
	{
		private const int nVersion = 0;

		/// <summary>
		/// Saved copy of m_bEnabled.
		/// </summary>
		public bool m_bSavedEnabled;
		
		public ElectricGateObjectState() {}
		private ElectricGateObjectState(ElectricGateObjectState state)
			: base(state)
		{
			this.m_bSavedEnabled = state.m_bSavedEnabled;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new ElectricGateObjectState(this);
		}
		public override void IO()
		{
			int nVersion = ElectricGateObjectState.nVersion;
			IOStream.IO(ref nVersion);
			IOStream.IO(ref this.m_bSavedEnabled);
			
			base.IO();
		}
		public override SaveLoad.ClassID GetClassID() { return SaveLoad.ClassID.ElectricGateObjectState; }
	}

	/// <summary>
	/// Chooses the initial state in Start and tracks the current one; the setter alone changes
	/// neither state nor effects.
	/// </summary>
	[SerializeField]
    private bool m_bEnabled;
    public bool Enabled 
    { 
        get { return m_bEnabled; }
		set { m_bEnabled = value; }
    }

    /// <summary>
    /// Overwritten in Awake with the first DamageTrigger found on this object or its children.
    /// </summary>
    public DamageTrigger m_cDamageTrigger;

    /// <summary>
    /// Static list shared by every gate: added to in Awake and removed from in OnDestroy.
    /// </summary>
    public static List<ElectricGate> m_lstElectricGates = new List<ElectricGate>();
    public BezierSplineGOController m_cObstacleCheckController;

    /// <summary>
    /// Set by the public switching methods and cleared by the next OnEnter or OffEnter, which use
    /// it to pick the activate or deactivate sound.
    /// </summary>
    private bool m_bWasOperatedManually;

    public override void Awake()
    {
        m_lstElectricGates.Add(this);

        m_cDamageTrigger = GetComponentInChildren<DamageTrigger>();

        base.Awake();
    }

    public override void Start()
    {
        // If the search over character types returns false, the controller component is destroyed
        // before the state machine starts.
        if (m_cObstacleCheckController != null)
        {
            if (m_cObstacleCheckController.Search(false, new BezierSplineGO.BezierSplineGOTypes[] { BezierSplineGO.BezierSplineGOTypes.character }) == false)
            {
                Destroy(m_cObstacleCheckController);
            }
        }

        Dictionary<JAWStateMachine.SMStates, JAWState> dictStates = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance) 
		{ 
			{ JAWStateMachine.SMStates.ElectricGateOn, new JAWState(OnEnter, OnExecute, OnExit) },
			{ JAWStateMachine.SMStates.ElectricGateOff, new JAWState(OffEnter, OffExecute, OffExit) },
		};

        // Cleared so the first state entry posts the plain ambient event rather than the activate
        // or deactivate sound.
        m_bWasOperatedManually = false;

        // Init runs before base.Start here.
        if (m_bEnabled)
        {
            Init(dictStates, JAWStateMachine.SMStates.ElectricGateOn);
        }
        else
        {
            Init(dictStates, JAWStateMachine.SMStates.ElectricGateOff);
        }

        base.Start();
    }

    public void ElectricGateEnable()
    {
        // Does nothing when the gate is already enabled, and in that case the manual flag is not
        // set either.
        if (!this.Enabled)
        {
            m_bWasOperatedManually = true;
            this.Enabled = true;
            SetState(JAWStateMachine.SMStates.ElectricGateOn);
        }
    }
    public void ElectricGateToggle()
    {
        // The flag is set before delegating; the method called then sets it again and switches
        // state.
        m_bWasOperatedManually = true;
        if (!this.Enabled)
        {
            ElectricGateEnable(); 
        }
        else
        {
            ElectricGateDisable();
        }
    }
    public void ElectricGateDisable()
    {
        if (this.Enabled)
        {
            m_bWasOperatedManually = true;
            this.Enabled = false;
            SetState(JAWStateMachine.SMStates.ElectricGateOff);
        }
    }

    public override void OnDestroy()
    {
        m_lstElectricGates.Remove(this);
        base.OnDestroy();
    }
	
	public override bool StoreState()
	{
		this.ObjectState = new ElectricGateObjectState();
		ElectricGateObjectState electricGateState = this.ObjectState as ElectricGateObjectState;
		electricGateState.m_bSavedEnabled = this.m_bEnabled;
		base.StoreState();
		
		return true;
	}
	public override void RestoreState(bool bForceRestore = false)
	{
		if(!bForceRestore && this.WillResetOnLevelLoad() == true)
		{
			return;
		}
		
		ElectricGateObjectState electricGateState = this.ObjectState as ElectricGateObjectState;
		
		// m_bEnabled is restored before base.RestoreState, then the effects are applied directly.
		// This path posts only the ambient start or stop event, never the activate or deactivate
		// sound.
		this.m_bEnabled = electricGateState.m_bSavedEnabled;
		base.RestoreState(false);
		RestoreElecticEffect(this.m_bEnabled);
	}
	public override bool UpdateState()
	{
		return StoreState();
	}
	
	/// <summary>
	/// Performs the same effect switch as OnEnter and OffEnter but without the manual-sound choice.
	/// Example: false disables the damage trigger, stops emission on every child particle system,
	/// disables every child light and posts Stop_amb_electric_gate.
	/// </summary>
	private void RestoreElecticEffect(bool enabled)
	{
        m_cDamageTrigger.Enabled = enabled;
		ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();

		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].enableEmission = enabled;
		}
		
		Light[] lights = gameObject.GetComponentsInChildren<Light>();

		for(int i = 0; i < lights.Length; i++)
		{
			lights[i].enabled = enabled;
		}
		

			
		
		if(enabled == true)
		{
			AkSoundEngine.PostEvent("Play_amb_electric_gate", gameObject);
		}
		else
		{
			AkSoundEngine.PostEvent("Stop_amb_electric_gate", gameObject);
		}

	}

    private void OffEnter()
    {
        m_cDamageTrigger.Enabled = false;

        ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();

        for(int i = 0; i < particles.Length; i++)
        {
            particles[i].enableEmission = false;
        }
        
        Light[] lights = gameObject.GetComponentsInChildren<Light>();

        for(int i = 0; i < lights.Length; i++)
        {
            lights[i].enabled = false;
        }

        // A manual switch-off plays the deactivate sound; otherwise the ambient loop event is
        // stopped.
        if (m_bWasOperatedManually)
        {
            m_bWasOperatedManually = false;
            AkSoundEngine.PostEvent("Play_amb_electric_gate_deactivate", gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Stop_amb_electric_gate", gameObject);
        }
    }

    private void OffExecute()
    {
        
    }

    private void OffExit()
    {
        
    }

    private void OnEnter()
    {
        m_cDamageTrigger.Enabled = true;

        ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();
        
        for(int i = 0; i < particles.Length; i++)
        {
            particles[i].enableEmission = true;
        }
        
        Light[] lights = gameObject.GetComponentsInChildren<Light>();

        for(int i = 0; i < lights.Length; i++)
        {
            lights[i].enabled = true;
        }

        if (m_bWasOperatedManually)
        {
            m_bWasOperatedManually = false;
            AkSoundEngine.PostEvent("Play_amb_electric_gate_activate", gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Play_amb_electric_gate", gameObject);
        }
    }

    private void OnExecute()
    {
        
    }

    private void OnExit()
    {
        
    }
}
