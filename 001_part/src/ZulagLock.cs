/*
 * A lock panel with seven lights in four groups and a renderer whose material slots stand for
 * those groups. Start collects the lights, finds each group's material slot by name, records one
 * off colour and builds a two-state machine, idle and active, where entering active fires the
 * animator's tActivate trigger. Switching a group on recolours its lights and swaps its slot to
 * the on material; group 4 also marks this lock as opened in App-wide flags and, for the
 * three-part locks, derives a trial success value from how many of its set are open. Only the four
 * group flags are saved; restoring sets everything off first and then reapplies each saved group
 * in order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("Scripts/Mechanical/ZulagLock/ZulagLock")]

public class ZulagLock : JAWStateDriven
{

	/// <summary>
	/// Chooses which App flag activateZulagLock sets; none has no case there, so it sets no flag
	/// and computes no trial value.
	/// </summary>
	public enum Lock
	{
		zulag2Lock1,
		zulag2Lock2,
		zulag2Lock3,
		zulag3Lock1,
		zulag3Lock2,
		zulag3Lock3,
		zulag4Lock1,
		none,
		zulag1Lock1,
		AlfDLCLock1,
		AlfDLCLock2,
		AlfDLCLock3
	}


	// Editable Variables
	[SerializeField] private Lock m_lock;
	/// <summary>
	/// Colour given to every light of a group when that group is switched on.
	/// </summary>
	[SerializeField] private Color m_lightOnColour;
	[SerializeField] private Material m_lightOnMaterial; // Material assigned to the lights when turned on
	
	
	// Non - Editable Variables
	private Material m_lightOffMaterial; // Material assigned to the lights when turned off
	/// <summary>
	/// One colour shared by all lights; the loop in Start overwrites it for each entry, so it ends
	/// as the colour of the seventh light.
	/// </summary>
	private Color	m_lightOffColour;
	/// <summary>
	/// Working copy of the renderer's materials, because renderer.materials hands back a copy; a
	/// slot is edited here and the whole array is assigned back.
	/// </summary>
	private Material[] m_renderMats;
	private int m_matIndex;
	public Light m_cLight1;
	public Light m_cLight2;
	public Light m_cLight3;
	public Light m_cLight4;
	public Light m_cLight5;
	public Light m_cLight6;
	public Light m_cLight7;
	/// <summary>
	/// Filled in Start from the seven public fields: group 1 uses entries 0 and 1, group 2 entries
	/// 2 and 3, group 3 entries 4 and 5, group 4 entry 6.
	/// </summary>
	private Light[] m_lights = new Light[7];
	/// <summary>
	/// Slot index per group found by name in Start; if no material name matches, the index stays 0
	/// and that group writes slot 0.
	/// </summary>
	private int m_cGroup1MatIndex;
	private int m_cGroup2MatIndex;
	private int m_cGroup3MatIndex;
	private int m_cGroup4MatIndex;

	/// <summary>
	/// These four flags are the only state this lock saves.
	/// </summary>
	private	bool m_bGroup1On;
	private bool m_bGroup2On;
	private bool m_bGroup3On;
	private bool m_bGroup4On;
	
	
	

	//--------------------------------------------------------------------------------------
	public Lock LockValue
	{
		get { return m_lock; }
		set { m_lock = value; }
	}
	//--------------------------------------------------------------------------------------
	public Color LightOnColour
	{
		get { return m_lightOnColour; }
		set { m_lightOnColour = value; }
	}
	//--------------------------------------------------------------------------------------
	public Material LightOnMaterial
	{
		get { return m_lightOnMaterial; }
		set { m_lightOnMaterial = value; }
	}
	
	//--------------------------------------------------------------------------------------
	private void ActiveEnter()
	{
		// The only work done on entering the active state.
		m_cAnimator.SetTrigger("tActivate");
	}
	//--------------------------------------------------------------------------------------
	private void ActiveExecute()
	{}
	//--------------------------------------------------------------------------------------
	private void ActiveExit()
	{}
	//--------------------------------------------------------------------------------------
	private void IdleEnter()
	{}
	//--------------------------------------------------------------------------------------
	private void IdleExecute()
	{}
	//--------------------------------------------------------------------------------------
	private void IdleExit()
	{}
	//--------------------------------------------------------------------------------------
	private void Start()
	{	
		m_lights[0] = m_cLight1;
		m_lights[1] = m_cLight2;
		m_lights[2] = m_cLight3;
		m_lights[3] = m_cLight4;
		m_lights[4] = m_cLight5;
		m_lights[5] = m_cLight6;
		m_lights[6] = m_cLight7;
		
		m_renderMats = renderer.materials;
		
		// Sets the array index for lightOff materials
		int index = 0;
		// Names map out of order: Mat01 is group 3, Mat02 group 2, Mat03 group 1, Mat04 group 4.
		// Each match also overwrites m_lightOffMaterial, so it ends as the last matching slot's
		// material, and the else-if chain means a name containing both Mat01 and Mat02 counts only
		// as Mat01.
		foreach(Material mat in renderer.materials)
		{
			if(mat.name.Contains("Mat01"))
			{
				m_cGroup3MatIndex = index;
				m_lightOffMaterial = mat;
			}

			else if(mat.name.Contains("Mat02"))
			{
				m_cGroup2MatIndex = index;
				m_lightOffMaterial = mat;
			}

			else if(mat.name.Contains("Mat03"))
			{
				m_cGroup1MatIndex = index;
				m_lightOffMaterial = mat;
			}

			else if(mat.name.Contains("Mat04"))
			{
				m_cGroup4MatIndex = index;
				m_lightOffMaterial = mat;
			}

			index++;
		}
		
		// Sets the lights to initial off colours
		foreach (Light light in m_lights)
		{
		m_lightOffColour = light.color;
		}
		
		Dictionary<JAWStateMachine.SMStates, JAWState> definition = new Dictionary<JAWStateMachine.SMStates, JAWState>( MyStateMachineComparer.Instance) 
		{
				{JAWStateMachine.SMStates.ZulagLockIdle, new JAWState(IdleEnter, IdleExecute, IdleExit)},
				{JAWStateMachine.SMStates.ZulagLockActive, new JAWState(ActiveEnter, ActiveExecute, ActiveExit)},
		};
		
		Init(definition, JAWStateMachine.SMStates.ZulagLockIdle);
		base.Start();
	}	
	
	//--------------------------------------------------------------------------------------
	private void TurnLightGroupOn(int lightGroupNum)
	{	
		// Numbers other than 1 to 4 do nothing. Every case assigns the whole array back so the
		// renderer shows the swapped slot, and group 4 calls activateZulagLock before raising its
		// flag.
		switch(lightGroupNum)
		{
			case 1:
			
				TurnLightOn(0);
				TurnLightOn(1);
				m_renderMats[m_cGroup1MatIndex] = m_lightOnMaterial;
				renderer.materials = m_renderMats;
				m_bGroup1On = true;
				break;
			
			case 2:
				
				TurnLightOn(2);
				TurnLightOn(3);
				m_renderMats[m_cGroup2MatIndex] = m_lightOnMaterial;
				renderer.materials = m_renderMats;
				m_bGroup2On = true;
				break;
				
			case 3:
				
				TurnLightOn(4);
				TurnLightOn(5);
				m_renderMats[m_cGroup3MatIndex] = m_lightOnMaterial;
				renderer.materials = m_renderMats;
				m_bGroup3On = true;
				break;
			
			case 4:
				
				TurnLightOn(6);
				m_renderMats[m_cGroup4MatIndex] = m_lightOnMaterial;
				renderer.materials = m_renderMats;
				activateZulagLock();
				m_bGroup4On = true;
				break;			
		}
	}

	//--------------------------------------------------------------------------------------
	private void TurnLightOn(int lightNum)
	{	
		// Changes colour only; intensity and enabled state are left as they are.
		m_lights[lightNum].color = m_lightOnColour;
	}


	//--------------------------------------------------------------------------------------
	private void activateZulagLock()
	{	
		// These flags record a first-time false-to-true change in one three-part set; zulag1Lock1
		// and zulag4Lock1 set a single bool and leave all three false, and an already-set flag
		// also leaves them false, so no trial value is computed then.
		bool changed = false;
		bool changedZulag3 = false;
		bool changedAlfDLC = false;
		switch(m_lock)
		{
		case ZulagLock.Lock.zulag1Lock1:
			App.getInstance().m_bZulag1Lock = true;
			break;
		case ZulagLock.Lock.zulag2Lock1:
			if(!App.getInstance().m_lstZulag2Lock[0])
				changed = true;
			App.getInstance().m_lstZulag2Lock[0] = true;
			break;
		case ZulagLock.Lock.zulag2Lock2:
			if(!App.getInstance().m_lstZulag2Lock[1])
				changed = true;
			App.getInstance().m_lstZulag2Lock[1] = true;
			break;
		case ZulagLock.Lock.zulag2Lock3:
			if(!App.getInstance().m_lstZulag2Lock[2])
				changed = true;
			App.getInstance().m_lstZulag2Lock[2] = true;
			break;
		case ZulagLock.Lock.zulag3Lock1:
			if(!App.getInstance().m_lstZulag3Lock[0])
				changedZulag3 = true;
			App.getInstance().m_lstZulag3Lock[0] = true;
			break;
		case ZulagLock.Lock.zulag3Lock2:
			if(!App.getInstance().m_lstZulag3Lock[1])
				changedZulag3 = true;
			App.getInstance().m_lstZulag3Lock[1] = true;
			break;
		case ZulagLock.Lock.zulag3Lock3:
			if(!App.getInstance().m_lstZulag3Lock[2])
				changedZulag3 = true;
			App.getInstance().m_lstZulag3Lock[2] = true;
			break;
		case ZulagLock.Lock.zulag4Lock1:
			App.getInstance().m_bZulag4Lock = true;
			break;
		case ZulagLock.Lock.AlfDLCLock1:
			if(!App.getInstance().m_abAlfDLCLock[0])
				changedAlfDLC = true;
			App.getInstance().m_abAlfDLCLock[0] = true;
			break;
		case ZulagLock.Lock.AlfDLCLock2:
			if(!App.getInstance().m_abAlfDLCLock[1])
				changedAlfDLC = true;
			App.getInstance().m_abAlfDLCLock[1] = true;
			break;
		case ZulagLock.Lock.AlfDLCLock3:
			if(!App.getInstance().m_abAlfDLCLock[2])
				changedAlfDLC = true;
			App.getInstance().m_abAlfDLCLock[2] = true;
			break;
		}

		// Only the set whose flag just changed is counted; totalLocks stays 0 when nothing
		// changed, and the check below keeps the division from running.
		int nUnlockedLocks = 0;
		int totalLocks = 0;
		if (changed)
		{

			if (App.getInstance().m_lstZulag2Lock[0])
			{
				nUnlockedLocks++;
			}
			if (App.getInstance().m_lstZulag2Lock[1])
			{
				nUnlockedLocks++;
			}
			if (App.getInstance().m_lstZulag2Lock[2])
			{
				nUnlockedLocks++;
			}
			totalLocks = 3;
		}
		else if (changedZulag3)
		{

			if (App.getInstance().m_lstZulag3Lock[0])
			{
				nUnlockedLocks++;
			}
			if (App.getInstance().m_lstZulag3Lock[1])
			{
				nUnlockedLocks++;
			}
			if (App.getInstance().m_lstZulag3Lock[2])
			{
				nUnlockedLocks++;
			}
			totalLocks = 3;
		}
		else if (changedAlfDLC)
		{
			for (int i = 0; i < App.getInstance().m_abAlfDLCLock.Length; i++)
			{
				if (App.getInstance().m_abAlfDLCLock[i])
				{
					nUnlockedLocks++;
				}
			}
			totalLocks = App.getInstance().m_abAlfDLCLock.Length;
		}

		if (nUnlockedLocks > 0)
		{
			// Integer division: with three locks, 1 open gives 4/3=1 plus 1 = 2, 2 open gives
			// 8/3=2 plus 1 = 3, 3 open gives 12/3=4 plus 1 = 5.
			App.getInstance().m_nTrialSuccess = (nUnlockedLocks * 4 /totalLocks) + 1;
		}
	}
	
	//--------------------------------------------------------------------------------------
	/// <summary>
	/// deActivateZulagLock. Turns all the lights off and sets the material back to the light off material
	/// </summary>
	private void deActivateZulagLock()
	{	
		// All four slots receive the same off material chosen in Start.
		m_renderMats[m_cGroup1MatIndex] = m_lightOffMaterial;
		m_renderMats[m_cGroup2MatIndex] = m_lightOffMaterial;
		m_renderMats[m_cGroup3MatIndex] = m_lightOffMaterial;
		m_renderMats[m_cGroup4MatIndex] = m_lightOffMaterial;
		renderer.materials = m_renderMats;
		
		foreach (Light cLight in m_lights)
		{
			cLight.color = m_lightOffColour;
		}
		// Returns the machine to idle; IdleEnter is empty, so no animator trigger fires here.
		SetState(JAWStateMachine.SMStates.ZulagLockIdle);
	}
	
	
	//--------------------------------------------------------------------------------------
	/// <summary>
	/// ZulagLockActivated. Called from the ZulagLockActivatedEvent (Animation Event)
	/// </summary>
	public void ZulagLockActivated()
	{	
		SetState(JAWStateMachine.SMStates.ZulagLockActive);
	}
	//--------------------------------------------------------------------------------------
	public override bool StoreState()
	{
		// A fresh state object is created each time, so an earlier stored object is not changed;
		// true is returned whatever base.StoreState reports.
		ObjectState = new ZulagLockObjectState();
		ZulagLockObjectState cState = ObjectState as ZulagLockObjectState;

		cState.m_savedGroup1On = m_bGroup1On;
		cState.m_savedGroup2On = m_bGroup2On;
		cState.m_savedGroup3On = m_bGroup3On;
		cState.m_savedGroup4On = m_bGroup4On;
		base.StoreState();
		return (true);

	}
	//--------------------------------------------------------------------------------------
	public override void RestoreState(bool bForceRestore = false)
	{
		// Unless forced, nothing is restored for an object that will reset on level load.
		if (!bForceRestore && WillResetOnLevelLoad())
			return;

		ZulagLockObjectState cState = ObjectState as ZulagLockObjectState;

		m_bGroup1On = cState.m_savedGroup1On;
		m_bGroup2On = cState.m_savedGroup2On;
		m_bGroup3On = cState.m_savedGroup3On;
		m_bGroup4On = cState.m_savedGroup4On;

		// Resetting to off first keeps groups saved as off dark, then groups are reapplied 1 to 4;
		// restoring group 4 runs activateZulagLock again, which sets its App flag again but
		// recomputes the trial value only if that flag was still false.
		deActivateZulagLock();

		if (m_bGroup1On)
			TurnLightGroupOn(1);

		if (m_bGroup2On)
			TurnLightGroupOn(2);

		if (m_bGroup3On)
			TurnLightGroupOn(3);

		if (m_bGroup4On)
			TurnLightGroupOn(4);

		base.RestoreState();
       
	}
	//--------------------------------------------------------------------------------------
	public override bool UpdateState()
	{
		// Updating is just a fresh store of the current group flags.
		return StoreState();
	}

	#region ZulagLockObjectState
	//-------------------------------------------------------------------------------------- 
	public class ZulagLockObjectState : StateDrivenObjectState
	{
		private const int nVersion = 0;

		public bool m_savedGroup1On;
		public bool m_savedGroup2On;
		public bool m_savedGroup3On;
		public bool m_savedGroup4On;
		//-------------------------------------------------------------------------------------- 
		public ZulagLockObjectState() {}
		//--------------------------------------------------------------------------------------
		private ZulagLockObjectState(ZulagLockObjectState state)
			: base(state)
		{
			// Copies the four group flags on top of the base state copied by the base constructor.
			this.m_savedGroup1On = state.m_savedGroup1On;
			this.m_savedGroup2On = state.m_savedGroup2On;
			this.m_savedGroup3On = state.m_savedGroup3On;
			this.m_savedGroup4On = state.m_savedGroup4On;

		}

		//-------------------------------------------------------------------------------------
		public override ScriptedObjectState Clone()
		{
			return new ZulagLockObjectState(this);
		}
		//-------------------------------------------------------------------------------------
		public override void IO()
		{
			// A leading integer goes first, then the four flags, then the base state; the same ref
			// calls serve saving and loading, so this order is the stored layout and must not be
			// changed.
			int nTemp = 0;
			IOStream.IO(ref nTemp);
			IOStream.IO(ref m_savedGroup1On);
			IOStream.IO(ref m_savedGroup2On);
			IOStream.IO(ref m_savedGroup3On);
			IOStream.IO(ref m_savedGroup4On);

			base.IO();
		}
		//-------------------------------------------------------------------------------------
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.ZulagLockObjectState;
		}
	}
	#endregion

}
