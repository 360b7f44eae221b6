/*
 * Base behaviour for objects that blow up. When told to explode, it spawns an explosion effect
 * bound to a box or sphere blast zone and deactivates itself. It also knocks Abe over if he is in
 * the knock-over box, and triggers an optional shockwave and on-screen vibration. A spirit ring
 * shockwave or a Shrykull sender explodes it at once; any other damage sender arms a timer with a
 * random delay that Update checks. It keeps a world bounding box from its child renderers, shifted
 * each frame by a fixed offset, which backs CentrePoint and Ground. StoreState and RestoreState
 * carry its flags and pending chain explosion through an ExplosiveObjectState.
 */
using System;
using UnityEngine;

[Serializable]
public partial class Explosive : JAWStateDriven, AIMessageDamage
{
	private Zappable m_cZappable;

	[SerializeField]
	protected bool m_bEnabled = true;

	protected bool m_bActivated;

	public Transform ActivatedBy;

	public Transform m_cBlastZone;

	public OOBB m_cKnockOverZone;

	public GameObject m_cExplosionEffect;

	public int m_damage;

	public float m_minChainDelay;

	public float m_maxChainDelay;

	private Bounds m_cAABB;

	/// <summary>
	/// Renderer lists are gathered once in InitAABB; children added later are not included in the
	/// bounds.
	/// </summary>
	private MeshRenderer[] m_acMeshRenderers;

	private SkinnedMeshRenderer[] m_acSkinnedMeshRenderers;

	private Vector3 m_lastAABBPosition;

	/// <summary>
	/// Bounds centre minus pivot, so MoveAABB can follow the object without re-measuring renderers.
	/// </summary>
	private Vector3 m_AABBOffset;

	private Timer m_cChainedExplosionTimer = TimerManager.GetTimer();

	/// <summary>
	/// True from StartChainExplosion until Update fires the delayed explosion.
	/// </summary>
	private bool m_bChainExplosionHappening;

	private Explosion.ExplosionSource m_eChainExplosionSource = Explosion.ExplosionSource.Unknown;

	public bool IsEnabled
	{
		get
		{
			return m_bEnabled;
		}
		set
		{
			m_bEnabled = value;
		}
	}

	public bool Activated
	{
		get
		{
			return m_bActivated;
		}
		set
		{
			m_bActivated = value;
		}
	}

	public override Vector3 CentrePoint
	{
		get
		{
			return m_cAABB.center;
		}
	}

	public override void Start()
	{
		InitAABB();
		m_cZappable = GetComponent<Zappable>();
		base.Start();
	}

	public override void Update()
	{
		MoveAABB();
		// A pending chain explosion fires once its random delay expires, then the flag, timer and
		// source are cleared so a later hit can arm it again.
		if (m_bChainExplosionHappening && m_cChainedExplosionTimer.State == Timer.TimerState.Expired)
		{
			Explode(true, m_damage, m_eChainExplosionSource);
			m_bChainExplosionHappening = false;
			m_cChainedExplosionTimer.Reset();
			m_eChainExplosionSource = Explosion.ExplosionSource.Unknown;
		}
		base.Update();
	}

	public void InitState()
	{
		Init(IdleEnter, IdleExecute, IdleExit);
	}

	public virtual void Explode(bool bChainExplosion, int damage, Explosion.ExplosionSource eExplosionSource, Transform cTriggeredBy = null)
	{
		// Without a blast zone, or at end of game, nothing happens at all, including deactivation.
		if (m_cBlastZone != null && !App.getInstance().IsEndOfGame())
		{
			OOBB cBoxZone = m_cBlastZone.GetComponent<OOBB>();
			Sphere cSphereZone = m_cBlastZone.GetComponent<Sphere>();
			GameObject cExplosionObject = UnityEngine.Object.Instantiate(m_cExplosionEffect, m_cBlastZone.position, Quaternion.identity) as GameObject;
			// A box zone takes precedence over a sphere; with neither, the effect is spawned but
			// its Explosion is not initialised.
			if (cBoxZone != null)
			{
				cExplosionObject.GetComponent<Explosion>().Init(bChainExplosion, cBoxZone, damage, cTriggeredBy, eExplosionSource);
			}
			else if (cSphereZone != null)
			{
				cExplosionObject.GetComponent<Explosion>().Init(bChainExplosion, cSphereZone, damage, cTriggeredBy, eExplosionSource);
			}
			Active = false;
			// m_cKnockOverZone is used without a null check, so it must be assigned whenever
			// m_cBlastZone is.
			if (m_cKnockOverZone.Contains(App.abe.transform.position))
			{
				App.abe.ExplosionFallOver(base.transform.position);
			}
			Shockwave cShockwave = GetComponent<Shockwave>();
			if (cShockwave != null)
			{
				cShockwave.CreateShockwave();
			}
			DoExplosionOnScreenVibration();
		}
	}

	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		// Spirit ring and Shrykull senders explode at once, in that order of priority; every other
		// sender gets the delayed chain explosion.
		if (cTakeDamageMessage.Sender.GetComponent<SpiritRingShockwave>())
		{
			Explode(true, m_damage, Explosion.ExplosionSource.SpiritRing);
			return;
		}
		if (cTakeDamageMessage.Sender.GetComponent<Shrykull>())
		{
			if (m_cZappable != null)
			{
				// Marking it zapped before exploding puts the zapped flag into the state that
				// StoreState saves.
				m_cZappable.m_cHasBeenZapped = true;
			}
			Explode(true, m_damage, Explosion.ExplosionSource.Shrykull);
			return;
		}
		Explosion cExplosion = cTakeDamageMessage.Sender.GetComponent<Explosion>();
		if (cExplosion != null)
		{
			StartChainExplosion(cExplosion.m_eExplosionSource);
		}
		else
		{
			StartChainExplosion(Explosion.ExplosionSource.Unknown);
		}
	}

	private void StartChainExplosion(Explosion.ExplosionSource eExplosionSource)
	{
		// Repeat hits while a chain explosion is pending are ignored, so the first hit's delay and
		// source are kept.
		if (!m_bChainExplosionHappening)
		{
			m_bChainExplosionHappening = true;
			m_cChainedExplosionTimer.Start(UnityEngine.Random.Range(m_minChainDelay, m_maxChainDelay));
			m_eChainExplosionSource = eExplosionSource;
		}
	}

	private void InitAABB()
	{
		m_acMeshRenderers = GetComponentsInChildren<MeshRenderer>();
		m_acSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		m_cAABB = default(Bounds);
		UpdateAABB();
		m_lastAABBPosition = base.transform.position;
	}

	private void UpdateAABB()
	{
		if (!(base.transform.position == m_lastAABBPosition))
		{
			m_lastAABBPosition = base.transform.position;
			// Seeding the box at the pivot keeps the pivot inside the bounds even if no renderer
			// covers it.
			m_cAABB.SetMinMax(base.transform.position, base.transform.position);
			MeshRenderer[] acMeshRenderers = m_acMeshRenderers;
			foreach (MeshRenderer meshRenderer in acMeshRenderers)
			{
				if (meshRenderer)
				{
					m_cAABB.Encapsulate(meshRenderer.bounds);
				}
			}
			SkinnedMeshRenderer[] acSkinnedMeshRenderers = m_acSkinnedMeshRenderers;
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in acSkinnedMeshRenderers)
			{
				m_cAABB.Encapsulate(skinnedMeshRenderer.bounds);
			}
			// Example: pivot (0,0,0) with renderer bounds centred at (0,1,0) gives offset (0,1,0);
			// after moving to (5,0,0), MoveAABB puts the centre at (5,1,0).
			m_AABBOffset = m_cAABB.center - base.transform.position;
		}
	}

	private void MoveAABB()
	{
		// Only the centre moves; the extents stay as last measured by UpdateAABB.
		m_cAABB.center = base.transform.position + m_AABBOffset;
	}

	protected void Ground()
	{
		RaycastHit hitInfo;
		Vector3 origin = base.transform.position;
		// The ray starts at the top of the bounds above the pivot and reaches 1 unit down. With
		// the top at y=2 and the floor at y=0.5, the hit is 1.5 away, so nothing moves.
		origin.y = m_cAABB.center.y + m_cAABB.extents.y;
		if (Physics.Raycast(origin, -Vector3.up, out hitInfo, 1f, PhysicsMasks.FloorLayerMask))
		{
			Vector3 position = base.transform.position;
			position.y = hitInfo.point.y;
			base.transform.position = position;
		}
	}

	protected void DoExplosionOnScreenVibration()
	{
		if (IsObjectOnScreen())
		{
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.OnScreenExplosion);
		}
	}

	public override bool StoreState()
	{
		if (ObjectState == null)
		{
			ObjectState = new ExplosiveObjectState();
		}
		ExplosiveObjectState explosiveObjectState = ObjectState as ExplosiveObjectState;
		explosiveObjectState.m_savedEnabledExplosive = m_bEnabled;
		explosiveObjectState.m_savedActivatedExplosive = m_bActivated;
		// ActivatedBy is saved as an integer reference and resolved back to a Transform by
		// Savable.GetTransform on restore.
		explosiveObjectState.m_savedActivatedByReference = Savable.GetTransformReference(ActivatedBy);
		if (m_cZappable != null)
		{
			explosiveObjectState.m_bSavedZappableHasBeenZapped = m_cZappable.m_cHasBeenZapped;
		}
		explosiveObjectState.m_bSavedChainExplosionHappening = m_bChainExplosionHappening;
		explosiveObjectState.m_cSavedChainedExplosionTimer = Savable.SaveTimerState(m_cChainedExplosionTimer);
		explosiveObjectState.m_eSavedChainExplosionSource = m_eChainExplosionSource;
		base.StoreState();
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		if (bForceRestore || !WillResetOnLevelLoad())
		{
			ExplosiveObjectState explosiveObjectState = ObjectState as ExplosiveObjectState;
			base.RestoreState(false);
			m_bEnabled = explosiveObjectState.m_savedEnabledExplosive;
			m_bActivated = explosiveObjectState.m_savedActivatedExplosive;
			ActivatedBy = Savable.GetTransform(explosiveObjectState.m_savedActivatedByReference);
			if (m_cZappable != null)
			{
				m_cZappable.m_cHasBeenZapped = explosiveObjectState.m_bSavedZappableHasBeenZapped;
			}
			m_bChainExplosionHappening = explosiveObjectState.m_bSavedChainExplosionHappening;
			Savable.RestoreTimerState(explosiveObjectState.m_cSavedChainedExplosionTimer, ref m_cChainedExplosionTimer);
			m_eChainExplosionSource = explosiveObjectState.m_eSavedChainExplosionSource;
			// Rebuilds the bounds in case the restored position differs from the last measured
			// one.
			UpdateAABB();
		}
	}

	public override bool UpdateState()
	{
		return StoreState();
	}

	private void IdleEnter()
	{
	}

	private void IdleExecute()
	{
	}

	private void IdleExit()
	{
	}
}
