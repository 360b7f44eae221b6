/*
 * A state-driven enemy with two states, idle and death-by-zap. A Shrykull damage message marks it
 * zapped and switches it to the zap state. That state plays an electrocution animation, and past
 * 70% of the animation it spawns gibs and deactivates. A static list of every live instance lets a
 * dying one check whether all of them have been zapped, and if so it stops their voice lines. Zap
 * status, platform position and voice-line flags are saved through GlukkonObjectState, and on
 * restore any voice line whose flag was set is replayed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Glukkon : JAWStateDriven, AIMessageDamage
{
	#region Save State
	public class GlukkonObjectState : StateDrivenObjectState
	{
		/// <summary>
		/// Version number written to the stream ahead of the fields.
		/// </summary>
		private const int nVersion = 0;

		public bool m_bSavedZappableHasBeenZapped;
		public Vector3 m_vecSavedPlatformPosition;
		public bool m_bSavedGlukkonScreamVOStarted;
		public bool m_bSavedGlukkonChatterVOStarted;
		public bool m_bSavedGlukkonLaughterVOStarted;

		public GlukkonObjectState()
		{

		}

		/// <summary>
		/// Copy constructor used by Clone, copying each saved field after the base state.
		/// </summary>
		public GlukkonObjectState(GlukkonObjectState state) : base(state)
		{
			m_bSavedZappableHasBeenZapped = state.m_bSavedZappableHasBeenZapped;
			m_vecSavedPlatformPosition = state.m_vecSavedPlatformPosition;
			m_bSavedGlukkonScreamVOStarted = state.m_bSavedGlukkonScreamVOStarted;
			m_bSavedGlukkonChatterVOStarted = state.m_bSavedGlukkonChatterVOStarted;
			m_bSavedGlukkonLaughterVOStarted = state.m_bSavedGlukkonLaughterVOStarted;
		}

		public override ScriptedObjectState Clone()
		{
			return new GlukkonObjectState( this );
		}

		/// <summary>
		/// Reads and writes must use this same field order, with the subclass fields coming before
		/// base.IO().
		/// </summary>
		public override void IO()
		{
			int nVersion = GlukkonObjectState.nVersion;
			IOStream.IO( ref nVersion );

			IOStream.IO( ref m_bSavedZappableHasBeenZapped );
			IOStream.IO( ref m_vecSavedPlatformPosition );
			IOStream.IO(ref m_bSavedGlukkonScreamVOStarted);
			IOStream.IO( ref m_bSavedGlukkonChatterVOStarted );
			IOStream.IO( ref m_bSavedGlukkonLaughterVOStarted );

			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.GlukkonObjectState;
		}
	}
	#endregion

	#region Public Variables
	public Transform m_cGibs = null;
	#endregion

	#region Private Variables
	Zappable m_cZappable = null;
	private Vector3 m_vecLocalPosition = Vector3.zero;
	/// <summary>
	/// Shared by all instances: each adds itself in Awake and removes itself in OnDestroy. The 32
	/// is only the starting capacity.
	/// </summary>
	private static List<Glukkon> m_lstGlukkons = new List< Glukkon >(32);
	#endregion

	#region Public Variables
	public Transform m_cPlatform = null;
	#endregion

	#region Private Variablesss
	bool m_bGlukkonScreamVOStarted = false;
	bool m_bGlukkonChatterVOStarted = false;
	bool m_bGlukkonLaughterVOStarted = false;
	#endregion

	#region Private Methods
	void Awake()
	{
		m_lstGlukkons.Add( this );
		base.Awake();	
	}

	void OnDestroy()
	{
		m_lstGlukkons.Remove( this );
		base.OnDestroy();
	}

	// Use this for initialization
	new void Start () 
	{
		m_cZappable = GetComponent< Zappable >();
		// The starting local position is captured here and put back on every restore, because it
		// is not part of the saved state.
		m_vecLocalPosition = transform.localPosition;

		// The state table maps each state to its enter, execute and exit handlers, and Init starts
		// the machine in GlukkonIdle.
		Dictionary<JAWStateMachine.SMStates, JAWState> createdDict = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);

		createdDict.Add(JAWStateMachine.SMStates.GlukkonIdle, new JAWState(IdleEnter, IdleExecute, IdleExit));
		createdDict.Add(JAWStateMachine.SMStates.GlukkonDeathZap, new JAWState(DeathZapEnter, DeathZapExecute, DeathZapExit));

		Init(createdDict, JAWStateMachine.SMStates.GlukkonIdle);
		base.Start();
	}

	void Update()
	{
		// Asks for laughter on every frame while Abe is dead, but PlayGlukkonLaughterVO posts it
		// only while the boardroom glukkons are active.
		if(App.abe.Dead)
			PlayGlukkonLaughterVO();
		base.Update();
	}

	public void TriggerGlukkonChatterVO()
	{
		// The flag makes the chatter play only once, and because the flag is saved, restore can
		// replay the chatter.
		if(!m_bGlukkonChatterVOStarted)
		{
			m_bGlukkonChatterVOStarted = true;
			PlayGlukkonChatterVO();
		}
	}

	void PlayGlukkonScreamVO()
	{
		AkSoundEngine.PostEvent("Play_vo_br_glukkons_scream", App.musicsystem.gameObject);
	}

	void PlayGlukkonChatterVO()
	{
		AkSoundEngine.PostEvent("Play_vo_br_glukkons_summoned", App.musicsystem.gameObject);
	}

	void PlayGlukkonLaughterVO()
	{
		if(App.getInstance().m_bBoardroomGlukkonsActive)
			AkSoundEngine.PostEvent("Play_vo_br_glukkons_laugh", App.musicsystem.gameObject);
	}
	#endregion

	#region AIMessageDamage Interface
	public void TakeDamageInterface( TakeDamageMessage cTakeDamageMessage )
	{
		switch( cTakeDamageMessage.Type )
		{
			case TakeDamageMessage.Types.Shrykull :
				{
					// A shrykull has killed the glukkon
					if(App.getInstance().GetCurrentLevelName().Contains("Boardroom"))
					{
						if(!m_bGlukkonScreamVOStarted)
						{
							m_bGlukkonScreamVOStarted = true;
							PlayGlukkonScreamVO();
						}
					}

					if( m_cZappable != null )
					{
						// Marking the Zappable here is what the all-dead check in DeathZapExecute
						// reads.
						m_cZappable.m_cHasBeenZapped = true;
					}
					SetState(JAWStateMachine.SMStates.GlukkonDeathZap, false, false);
					break;
				}
		}
	}

	void SpawnGibs()
	{
		// The gibs spawn at the Zappable's target position, and the object is then switched off
		// whether or not gibs were assigned.
		if(m_cGibs != null)
			Instantiate(m_cGibs, m_cZappable.target.position, Quaternion.identity);
		Active = false;
	}
	#endregion

	#region Public Methods
	public override bool StoreState()
	{
		// The state object is created on the first save and reused after that.
		if(ObjectState == null)
		{
			ObjectState = new GlukkonObjectState();
		}

		GlukkonObjectState kGlukkonObjectState = ObjectState as GlukkonObjectState;

		if( m_cZappable != null )
		{
			kGlukkonObjectState.m_bSavedZappableHasBeenZapped = m_cZappable.m_cHasBeenZapped;
		}
		// The platform position is saved only when a platform is assigned, and restored under the
		// same condition.
		if(m_cPlatform != null)
			kGlukkonObjectState.m_vecSavedPlatformPosition	= m_cPlatform.position;


		kGlukkonObjectState.m_bSavedGlukkonScreamVOStarted = m_bGlukkonScreamVOStarted;
		kGlukkonObjectState.m_bSavedGlukkonChatterVOStarted = m_bGlukkonChatterVOStarted;
		kGlukkonObjectState.m_bSavedGlukkonLaughterVOStarted = m_bGlukkonLaughterVOStarted;

		base.StoreState();

		return true;
	}

	public override void RestoreState( bool bForceRestore = false )
	{
		// Objects that reset on level load skip restoring unless a restore is forced.
		if ( !bForceRestore && WillResetOnLevelLoad() )
		{
			return;
		}

		GlukkonObjectState kGlukkonObjectState = ObjectState as GlukkonObjectState;
		// The base restore runs before the subclass fields are applied.
		base.RestoreState( false );

		if( m_cZappable != null )
		{
			m_cZappable.m_cHasBeenZapped = kGlukkonObjectState.m_bSavedZappableHasBeenZapped;
		}

		if(m_cPlatform != null)
		{
			m_cPlatform.position = kGlukkonObjectState.m_vecSavedPlatformPosition;
		}
		transform.localPosition = m_vecLocalPosition;

		m_bGlukkonScreamVOStarted = kGlukkonObjectState.m_bSavedGlukkonScreamVOStarted;
		m_bGlukkonChatterVOStarted = kGlukkonObjectState.m_bSavedGlukkonChatterVOStarted;
		m_bGlukkonLaughterVOStarted = kGlukkonObjectState.m_bSavedGlukkonLaughterVOStarted;


		// Every glukkon voice line is stopped first, then each flagged one is replayed, so the
		// audio matches the saved flags rather than what was playing.
		AkSoundEngine.PostEvent("stop_vo_br_glukkons", App.musicsystem.gameObject);
		if(m_bGlukkonChatterVOStarted)
			PlayGlukkonChatterVO();
		if(m_bGlukkonScreamVOStarted)
			PlayGlukkonScreamVO();
		if(m_bGlukkonLaughterVOStarted)
			PlayGlukkonLaughterVO();
	}

	public override bool UpdateState()
	{
		// Updating the state is the same as storing it again.
		return StoreState();
	}
	#endregion

	#region DeathZap
	private void DeathZapEnter()
	{
		m_cAnimator.CrossFade("Electrocuted",0.1f);
	}

	private void DeathZapExecute()
	{
		// Uses the normalised time of animator layer 0. Past 0.7 the gibs spawn and the object is
		// switched off.
		if(m_cAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.7f)
		{
			SpawnGibs();
			// Only an instance whose scream started runs the all-dead check. With three glukkons,
			// the stop event fires only once all three, this one included, have m_cHasBeenZapped
			// set.
			if(m_bGlukkonScreamVOStarted)
			{	
				bool bAllGlukkensDead = true;
				for(int i = 0; i < m_lstGlukkons.Count; ++i)
				{
					if(!m_lstGlukkons[i].m_cZappable.m_cHasBeenZapped)
					{
						bAllGlukkensDead = false;
						break;
					}
				}
				if(bAllGlukkensDead)
				{
					App.musicsystem.PlayOneShotEvent("Stop_vo_br_glukkons");
				}
			}
		}
	}

	private void DeathZapExit()
	{

	}
	#endregion

	#region Idle
	private void IdleEnter()
	{
	
	}

	private void IdleExecute()
	{

	}

	private void IdleExit()
	{
	}
	#endregion
}
