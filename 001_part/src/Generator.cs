#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.Collections.Generic;

public class Generator :JAWStateDriven
{

	// Set in Inspector
	public Generator m_cBackgroundGenerator;

	// Non - Editable Variables
	private static int m_nClosedState = Animator.StringToHash("Base Layer.Closed");
	private bool m_bGeneratorStopped;
	public List<GameObject> m_lstElectricityEffects = new List<GameObject>();
	public List<GameObject> m_lstElectricityLights = new List<GameObject>();
	public bool m_bHasElectricityEffects = true;

	private List<GeneratorMaterialSettings> m_lstGeneratorMaterialSettings = new List<GeneratorMaterialSettings>();
	private bool m_bElectricityEffectsEnabled = true;
	

	//-------------------------------------------------------------------------------------
	public void GeneratorDisable()
	{
		Animator.SetTrigger("tShutdown");

		AkSoundEngine.PostEvent("Stop_amb_zulag4_generator", gameObject);

		for (int i=0; i < m_lstGeneratorMaterialSettings.Count; i++)
		{
			m_lstGeneratorMaterialSettings[i].StartFade();
		}

		if (m_bHasElectricityEffects)
			DisableElectricityEffects();

		if (m_cBackgroundGenerator)
			m_cBackgroundGenerator.GeneratorDisable();
	}

	//--------------------------------------------------------------------------------------
	public override void Awake()
	{
		m_lstGeneratorMaterialSettings.AddRange(GetComponentsInChildren<GeneratorMaterialSettings>());
		GeneratorMaterialSettings cGeneratorMaterialSettings = GetComponent<GeneratorMaterialSettings>();
		if (cGeneratorMaterialSettings)
		{
			m_lstGeneratorMaterialSettings.Add(cGeneratorMaterialSettings);
		}

		base.Awake();
	}

	//-------------------------------------------------------------------------------------
	public override void Update()
	{
		base.Update();

		if (m_bGeneratorStopped == false && m_cCurrentStateInfo.nameHash == m_nClosedState && !Animator.IsInTransition(0))
		{
			m_bGeneratorStopped = true;
			ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.GeneratorStopped, ScriptedEvent.ScriptedEventMask.Abe);
		}
	}
	
	//-------------------------------------------------------------------------------------
	private void DisableElectricityEffects()
	{
		m_bElectricityEffectsEnabled = false;

		for (int i=0; i < m_lstElectricityEffects.Count; i++)
		{
			m_lstElectricityEffects[i].SetActive(false);
		}

		for (int i=0; i < m_lstElectricityLights.Count; i++)
		{
			m_lstElectricityLights[i].SetActive(false);
		}
	}

	//-------------------------------------------------------------------------------------
	private void EnableElectricityEffects()
	{
		m_bElectricityEffectsEnabled = true;

		for (int i=0; i < m_lstElectricityEffects.Count; i++)
		{
			m_lstElectricityEffects[i].SetActive(true);
		}

		for (int i=0; i < m_lstElectricityLights.Count; i++)
		{
			m_lstElectricityLights[i].SetActive(true);
		}
	}

	//-------------------------------------------------------------------------------------
	public override bool StoreState()
	{
		ObjectState = new GeneratorObjectState();
			GeneratorObjectState cState = ObjectState as GeneratorObjectState;

		cState.m_bSavedElectricityEffectsEnabled = m_bElectricityEffectsEnabled;
		cState.m_bSavedGeneratorStopped = m_bGeneratorStopped;
		foreach (GeneratorMaterialSettings cGeneratorMaterialSettings in m_lstGeneratorMaterialSettings)
		{
			cState.m_lstSavedGeneratorMaterialSettingsStates.Add(new GeneratorMaterialSettingsState(cGeneratorMaterialSettings));
		}

		return base.StoreState();
	}

	//-------------------------------------------------------------------------------------
	public override void RestoreState(bool bForceRestore = false)
	{
		if (!bForceRestore && WillResetOnLevelLoad())
			return;

		GeneratorObjectState cState = ObjectState as GeneratorObjectState;

		m_bElectricityEffectsEnabled = cState.m_bSavedElectricityEffectsEnabled;
		m_bGeneratorStopped = cState.m_bSavedGeneratorStopped;

		if (m_bHasElectricityEffects)
		{
			if (m_bElectricityEffectsEnabled)
				EnableElectricityEffects();
			else
				DisableElectricityEffects();
		}		

		for (int i = 0; i < cState.m_lstSavedGeneratorMaterialSettingsStates.Count; i++)
		{
			GeneratorMaterialSettings cGeneratorMaterialSetting = m_lstGeneratorMaterialSettings[i];
			Savable.RestoreGeneratorMaterialSettings(cState.m_lstSavedGeneratorMaterialSettingsStates[i], ref cGeneratorMaterialSetting);
		}

		base.RestoreState(bForceRestore);
	}

	//-------------------------------------------------------------------------------------
	public override bool UpdateState()
	{
		return StoreState();
	}

	#region GeneratorObjectState
	//-------------------------------------------------------------------------------------- 
	public class GeneratorObjectState : StateDrivenObjectState
	{
		private const int nVersion = 0;

		public bool m_bSavedElectricityEffectsEnabled;
		public bool m_bSavedGeneratorStopped;
		public List<GeneratorMaterialSettingsState> m_lstSavedGeneratorMaterialSettingsStates = new List<GeneratorMaterialSettingsState>();
		//-------------------------------------------------------------------------------------- 
		public GeneratorObjectState() {}
		//--------------------------------------------------------------------------------------
		private GeneratorObjectState(GeneratorObjectState state)
			: base(state)
		{
			this.m_bSavedElectricityEffectsEnabled = state.m_bSavedElectricityEffectsEnabled;
			this.m_bSavedGeneratorStopped = state.m_bSavedGeneratorStopped;
			this.m_lstSavedGeneratorMaterialSettingsStates = state.m_lstSavedGeneratorMaterialSettingsStates;
		}

		//-------------------------------------------------------------------------------------
		public override ScriptedObjectState Clone()
		{
			return new GeneratorObjectState(this);
		}
		//-------------------------------------------------------------------------------------
		public override void IO()
		{
			int nTemp = 0;
			IOStream.IO(ref nTemp);
			IOStream.IO(ref m_bSavedElectricityEffectsEnabled);
			IOStream.IO(ref m_bSavedGeneratorStopped);
			App.SaveLoadSystem.IOGeneratorMaterialSettingsStateList(ref m_lstSavedGeneratorMaterialSettingsStates);
			base.IO();
		}
		//-------------------------------------------------------------------------------------
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.GeneratorObjectState;
		}
	}
	#endregion
	
}
