/*
 * Moves one bird of a flock whose parent PortalBirds places it on a circle while it is not flying.
 * FlyAway, FlyBack and FlyToPlayer set the flags m_flownAway, m_flyingBack and m_goToPlayer, and
 * Update picks one movement branch from them. Each branch steps toward the fly-away point, the
 * saved circle position or a point above the player at flyAwaySpeed units per second. On arrival
 * it calls back into the parent, Begone after leaving or reaching the player and StartCirlcing
 * after returning, so the parent switches all birds together.
 */
using UnityEngine;

public class PortalBird : MonoBehaviour
{
	private float m_flyAwaySpeed = 5.0f;
	
	private Camera	m_mainCamera;
	private PortalBirds m_portalBirds;

	public Vector3			m_savedCirclePosition;
	public Vector3			m_flyAwayPosition;
	
	private Timer			m_timer;
	
	private bool 			m_flownAway;
	private Vector3			m_flyDirection;
	private bool			m_goToPlayer;
	public bool				m_flyingBack;
	
	private void	Awake()
	{
		m_mainCamera = Camera.main;
		m_portalBirds = transform.parent.GetComponent<PortalBirds>();
	}
	
	private void	Start()
	{
		// A random normalized start time puts each bird at a different point of its flap cycle.
		GetComponent<Animator>().CrossFade(Animator.StringToHash("Base Layer.Fly"), 0.0f, 0, Random.Range(0.0f, 1.0f));
	}
	
	public float flyAwaySpeed
	{
		get { return m_flyAwaySpeed; }
		set { m_flyAwaySpeed = value; }
	}
	
	public bool	flownAway
	{
		get { return m_flownAway; }
		set { m_flownAway = value; }
	}
	
	public bool goToPlayer
	{
		get { return m_goToPlayer; }
		set { m_goToPlayer = value; }
	}
	
	public void FlyAway()
	{
		if ( !flownAway && !goToPlayer )
		{
			this.gameObject.SetActive(true);
			
			m_flownAway = true;
			m_flyingBack = false;

			calcualteFlyAwayPos();
		}
	}
	
	/// <summary>
	/// The direction blends the camera's horizontal sideways axis with world up by a random weight
	/// t, on a random side, and is pulled back along the camera's forward by 0.4. It is then scaled
	/// by flyAwaySpeed times the parent's m_flightTime, so with speed 5 and flight time 2 the point
	/// lies 10 units away and is reached after 2 seconds.
	/// </summary>
	private void calcualteFlyAwayPos()
	{
		Vector3 cross = Vector3.Cross(m_mainCamera.transform.forward, Vector3.up);
		
		float t = Random.value;
		if (Random.value > 0.5f)
		{
			m_flyDirection = (cross * t) + (Vector3.up * (1.0f - t));
		}
		else
		{
			m_flyDirection = (-cross * t) + (Vector3.up * (1.0f - t));
		}
		
		m_flyDirection.Normalize();
		m_flyDirection -= (m_mainCamera.transform.forward * 0.4f);
		m_flyDirection.Normalize();
		
		m_flyAwayPosition = base.transform.position + ((m_flyDirection * flyAwaySpeed) * m_portalBirds.m_flightTime);
	}
	
	public void FlyToPlayer()
	{
		calcualteFlyAwayPos();
		
		ComeBack();
		
		m_flownAway = true;
		
		m_flyDirection = (playerPosition - transform.position).normalized;
		m_flyDirection += (Random.onUnitSphere * 0.7f);
		m_flyDirection.Normalize();
		
		goToPlayer = true;
	}

	/// <summary>
	/// Only starts a timer; Update runs the parameterless FlyToPlayer once the timer expires, and
	/// resets the timer.
	/// </summary>
	public void FlyToPlayer( float delay )
	{
		m_timer = TimerManager.GetTimer(false);
		m_timer.Start(delay);
	}

	public void Begone()
	{
		// Unity's overloaded comparison makes this false once the component has been destroyed.
		if ( this != null )
		{
			this.gameObject.SetActive(false);
		}
	}
	
	public bool gone
	{
		get { return (gameObject.activeSelf) ? false : true; }
	}
	
	public void ComeBack()
	{
		this.gameObject.SetActive(true);
		
		GetComponent<Animator>().CrossFade(Animator.StringToHash("Base Layer.Fly"), 0.0f, 0, Random.Range(0.0f, 1.0f));
		
		m_flownAway = false;
	}
	
	public void FlyBack()
	{
		if ( !m_flyingBack )
		{
			this.transform.position = m_flyAwayPosition;
			this.gameObject.SetActive(true);
			
			GetComponent<Animator>().CrossFade(Animator.StringToHash("Base Layer.Fly"), 0.0f, 0, Random.Range(0.0f, 1.0f));
			
			m_flyingBack = true;
			
			m_flyDirection = m_savedCirclePosition - transform.position;
			m_flyDirection.Normalize();
			transform.forward = m_flyDirection;
		}
	}
	
	public void StartCircling()
	{
		m_flyingBack = false;
		m_flownAway = false;
		
		this.transform.position = m_savedCirclePosition;
	}
	
	public void SnapAway()
	{
		calcualteFlyAwayPos();
		
		m_flyingBack = false;
		m_flownAway = true;
		
		transform.position = m_flyAwayPosition;
	}

	public void saveCirclePosition()
	{
		m_savedCirclePosition = transform.position;
	}

	private void Update()
	{
		if (m_timer != null)
		{
			if (m_timer.State == Timer.TimerState.Expired)
			{
				m_timer.Reset();
				FlyToPlayer();
			}
		}

		if ( gameObject.activeSelf )
		{
			if ( goToPlayer )
			{
				Vector3 difference = playerPosition - transform.position;
				transform.position = Vector3.MoveTowards(transform.position, playerPosition, flyAwaySpeed * Time.deltaTime);
				
				// The gap is measured before the step, so the bird finishes once it was within 0.5
				// units (0.25 squared).
				if ( difference.sqrMagnitude < 0.25f )
				{
					m_portalBirds.Begone();
					goToPlayer = false;
				}
			}
			else if ( flownAway && !m_flyingBack )
			{
				transform.position = Vector3.MoveTowards(transform.position, m_flyAwayPosition, flyAwaySpeed * Time.deltaTime);
				
				if ( transform.position == m_flyAwayPosition )
				{
					m_portalBirds.Begone();
				}
			}
			else if ( m_flyingBack )
			{
				transform.position = Vector3.MoveTowards(transform.position, m_savedCirclePosition, flyAwaySpeed * Time.deltaTime);
				
				if( transform.position == m_savedCirclePosition )
				{
					m_portalBirds.StartCirlcing();
				}
			}
		}
	
	}

	private Vector3	playerPosition
	{
		get { return App.Player.transform.position + (Vector3.up * 0.7f); }
	}
}
