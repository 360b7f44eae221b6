/*
 * A spawned bird that homes in on the player each frame while drawing a lightning arc to the
 * player's chest. Once within half a unit it is destroyed and leaves an impact particle at that
 * spot. Every Update steps straight toward the chest, or toward the player position when there is
 * no chest. The nested state class saves speed, direction, the m_lastBird flag, animation time and
 * particle state, so a loaded game resumes the flight.
 */
using UnityEngine;

public class SpawnedPortalBird : ScriptedObject 
{
	public class ShrykullBirdObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;
		
		public float				m_savedFlyAwaySpeed;
		public Vector3				m_savedFlyDirection;
		public bool					m_savedLastBird;

		public float				m_savedAnimatorNormalizedTime;

		public ParticleSystemState				m_savedParticleState;

		public ShrykullBirdObjectState() : base() { }
		
		private ShrykullBirdObjectState(ShrykullBirdObjectState state) : base(state)
		{
			m_savedFlyAwaySpeed				= state.m_savedFlyAwaySpeed;
			m_savedFlyDirection				= state.m_savedFlyDirection;
			m_savedLastBird					= state.m_savedLastBird;

			m_savedAnimatorNormalizedTime	= state.m_savedAnimatorNormalizedTime;

			m_savedParticleState = state.m_savedParticleState;
		}
		
		public override ScriptedObjectState Clone()
		{
			ScriptedObjectState newSOS = new ShrykullBirdObjectState(this);
			return newSOS;
		}
		
		/// <summary>
		/// Serialization order is version, speed, direction, m_lastBird, animation time, particle
		/// state, then base fields; loading depends on the same order.
		/// </summary>
		public override void IO()
		{
			int nSavedFileVersion = 0;
			IOStream.IO(ref nSavedFileVersion);
			
			IOStream.IO(ref m_savedFlyAwaySpeed);
			IOStream.IO(ref m_savedFlyDirection);
			IOStream.IO(ref m_savedLastBird);
			IOStream.IO(ref m_savedAnimatorNormalizedTime);
			
			App.SaveLoadSystem.IOParticleSystemState(ref m_savedParticleState);
			
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.ShrykullBirdObjectState;
		}
	}

	private	float m_flyAwaySpeed = 5.0f;
	private Vector3 m_flyDirection;

	public bool m_lastBird;
	private Abe m_abe;

	private Animator				m_cAnimator;
	private ParticleSystem			m_cParticleSystem;

	public LightningArc				m_cLightenignArc;
	public GameObject				m_cImpactParticle;

	public float flyAwaySpeed
	{
		get { return m_flyAwaySpeed; }
		set { m_flyAwaySpeed = value; }
	}

	private Vector3 playerPosition
	{
		get
		{
			if ( App.Player.m_Chest != null )
			{
				return App.Player.m_Chest.position;
			}
			
			return App.Player.Position;
		}
	}

	// ScriptedObject - Intraface - IDataBuiltIn

	private void Awake()
	{
		base.Awake();

		m_abe = App.abe;

		m_cAnimator = GetComponent<Animator>();
		m_cParticleSystem = GetComponentInChildren<ParticleSystem>();
	}
	
	private void Start()
	{
		m_cLightenignArc.target = App.Player.m_Chest;
		m_cLightenignArc.Reset();
	}

	private void Update()
	{
		// The arc is switched on every frame, so rendering stays on for the bird's whole life.
		m_cLightenignArc.rendering = true;
		
		Vector3 difference = playerPosition - transform.position;
		transform.position = Vector3.MoveTowards(transform.position, playerPosition, flyAwaySpeed * Time.deltaTime);
		
		// The gap is taken before the step, so arrival means the bird began the frame within 0.5
		// units (0.25 squared). Destroy then leads to OnDestroy spawning the impact.
		if ( difference.sqrMagnitude < 0.25f )
		{
			Destroy(this.gameObject);
		}
	}

	public void FlyToPlayer()
	{
		// Only sets the facing: the direction toward the player is nudged by a random vector of
		// length 0.7 and renormalized, so birds launch at slightly different angles. Update still
		// moves straight at the player.
		m_flyDirection = (playerPosition - transform.position).normalized;
		m_flyDirection += (Random.onUnitSphere * 0.7f);
		m_flyDirection.Normalize();
	
		transform.forward = m_flyDirection;
	}
	
	private void OnDestroy()
	{
		Instantiate(m_cImpactParticle, transform.position, Quaternion.identity);

		base.OnDestroy();
	}
	
	// Savable - Intraface - ScriptedObject

	public override bool StoreState()
	{
		ObjectState = new ShrykullBirdObjectState();
		ShrykullBirdObjectState SOS = ObjectState as ShrykullBirdObjectState;
		
		SOS.m_savedFlyAwaySpeed = m_flyAwaySpeed;
		SOS.m_savedFlyDirection = m_flyDirection;
		SOS.m_savedLastBird		= m_lastBird;

		SOS.m_savedAnimatorNormalizedTime = m_cAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		
		SOS.m_savedParticleState = Savable.SaveParticleSystemState(m_cParticleSystem);
		
		base.StoreState();
		return true;
	}
	
	public override void RestoreState(bool bForceRestore = false)
	{
		if (!bForceRestore)
		{
			if (WillResetOnLevelLoad())
			{
				return;
			}
		}
		
		ShrykullBirdObjectState SOS = ObjectState as ShrykullBirdObjectState;
		
		base.RestoreState(false);

		m_flyAwaySpeed	= SOS.m_savedFlyAwaySpeed;
		m_flyDirection	= SOS.m_savedFlyDirection;
		m_lastBird		= SOS.m_savedLastBird;
		
		// Restarting the Fly state at the saved normalized time keeps the wing cycle where it was
		// when saved.
		m_cAnimator.CrossFade("Fly", 0.0f, 0, SOS.m_savedAnimatorNormalizedTime);
		
		Savable.RestoreParticleSystemState(SOS.m_savedParticleState, ref m_cParticleSystem);
	}
	
	public override bool UpdateState()
	{
		return StoreState();
	}
}
