/*
 * Moves this object along a Bezier spline at a constant speed, using a time value that builds up
 * each frame. Changing most properties calls Reset, which re-attaches to the spline and works out
 * how long one pass and one repeat take. Start caches the Rigidbody, attaches to the spline, then
 * calls Reset. Update advances the time, then clamps or wraps it according to the mode, turns it
 * into a distance and places the transform there. When the time passes the spline's duration, the
 * object is set at the spline end and given back to physics with the end velocity.
 */
using System;
using UnityEngine;

[Serializable]
public class RepeatController : BezierSplineGOController  {

	/// <summary>
	/// Clamp holds the time at the end of the iteration. Loop and PingPong wrap the time.
	/// LoopTriggered moves only while LoopTriggered is set, and clears that flag after one pass.
	/// </summary>
	public enum RepeatMode
	{
		Clamp,
		Loop,
		LoopTriggered,
		PingPong
	}

	[SerializeField]
    private RepeatMode m_eMode = new RepeatMode();
	public RepeatMode Mode
	{
		get { return m_eMode; }
		set { m_eMode = value; Reset(); }
	}

	public BezierSplineGO Spline
	{
		get { return BezierSplineGO; }
		set { BezierSplineGO = value; Reset(); }
	}

	[SerializeField]
	private float m_speed = 0;
	public float Speed
	{
		get { return m_speed; }
		set { m_speed = value; Reset(); }
	}

	private bool m_loopTriggered = false;
	public bool LoopTriggered
	{
		get { return m_loopTriggered; }
		set { m_loopTriggered = value; Reset(); }
	}

	private bool m_Enabled = true;
	public bool Enabled
	{
		get { return m_Enabled; }
		set { m_Enabled = value; }
	}

	[SerializeField]
	private bool m_AttachToStart = false;
	public bool AttachToStart
	{
		get { return m_AttachToStart; }
		set { m_AttachToStart = value; Reset(); }
	}

	[SerializeField]
	private bool m_alignNormal = false;
	public bool AlignNormal
	{
		get { return m_alignNormal; }
		set { m_alignNormal = value; Reset(); }
	}

	[SerializeField]
	private float m_delay = 0.0f;
	public float Delay
	{
		get { return m_delay; }
		set { m_delay = value; Reset(); }
	}

	private Quaternion m_defaultRotation;
	private bool firstUpdate = true;
	
	public float m_time = 0.0f;
	private BezierSplineGO.Position m_initialPosition;
	private Vector3 m_splineEndPosition;
	private Vector3 m_splineEndVelocity;

	private float m_splineDuration;
	private float m_iterationDuration;

	Rigidbody rigidBody;

	/// <summary>
	/// This does nothing outside play mode. While Speed is not above float.Epsilon, both durations
	/// stay at float.MaxValue, so the end of the spline is never reached.
	/// </summary>
	public void Reset()
	{
		if( Application.isPlaying )
		{
			m_splineDuration = float.MaxValue;
			m_time = 0.0f;

			if (Spline != null)
			{
				Attach(Spline, m_AttachToStart, true);
				if(AttachToStart == false)
				{
					m_initialPosition = m_position;
				}

				if (Speed > float.Epsilon)
				{
					// With Length 20 and Speed 5, one pass takes 4 seconds. The time starts from
					// the attached position's distance, so motion carries on from that point.
					m_splineDuration = Spline.Length / Speed;
					m_time = m_initialPosition.DistanceFromStart / Speed;
				}

				m_splineEndPosition = Spline.CalculatePoint(Spline.MaxT);
				m_splineEndVelocity = Spline.CalculateTangent(Spline.MaxT).normalized * Speed;
			}

			if( Mode == RepeatMode.PingPong )
			{
				// A PingPong run goes out and back, so 4 seconds becomes 8.
				m_splineDuration *= 2.0f;
			}

			m_iterationDuration = m_splineDuration;
			if( Mode != RepeatMode.PingPong )
			{
				// Looping modes wait Delay at the end before restarting; in Clamp a Delay above zero
				// lets the time pass the spline end, which hands the object to physics. PingPong
				// ignores it.
				m_iterationDuration += m_delay;
			}
		}
	}

	public void Start()
	{
		rigidBody = GetComponent<Rigidbody> ();

		firstUpdate = true;

		m_splineEndVelocity = Vector3.zero;
		m_splineDuration = float.MaxValue;
		m_iterationDuration = float.MaxValue;
		
		m_time = 0.0f;
		
		if (Spline != null)
		{
			Spline.UpdateOnlyWhenVisible = true;
			
			Attach(Spline, m_AttachToStart, true);
			
			m_initialPosition = m_position;
		}

		FlyingMine flyingMine = transform.GetComponent<FlyingMine>();
		if (flyingMine && flyingMine.m_SecondSpline != null)
		{
			flyingMine.m_SecondSpline.UpdateOnlyWhenVisible = true;
		}

		Reset();
	}
	
	public void Update()
	{
		if( firstUpdate )
		{
			// The rotation is captured on the first frame. AlignNormal then applies its tilt on
			// top of this captured rotation.
			firstUpdate = false;
			m_defaultRotation = transform.rotation;
		}

		if( Enabled )
		{
		if( Mode != RepeatMode.LoopTriggered || LoopTriggered )
		{
			m_time += Time.deltaTime;
		}

		switch( Mode )
		{
		case RepeatMode.Clamp:
		{
			if( m_time > m_iterationDuration )
			{
				m_time = m_iterationDuration;
			}
		}
			break;

		case RepeatMode.LoopTriggered:
		{
			if( m_time > m_iterationDuration )
			{
				m_time = 0.0f;
				m_loopTriggered = false;
			}
		}
			break;

		case RepeatMode.Loop:
		case RepeatMode.PingPong:
		{
			// With a duration of 8, a time of 8.3 wraps to 0.3.
			m_time = Mathf.Repeat(m_time, m_iterationDuration);
		}
			break;
		}
		
		// Time still advances while the spline is hidden, but the transform is left where it is.
		if (Spline != null && !Spline.isVisible)
        {
            return;
        }

		if( m_time <= m_splineDuration )
		{
			if( rigidBody != null && rigidBody.isKinematic == false )
			{
				rigidbody.isKinematic = true;
			}

			if (Spline != null)
			{
				float fSplineDistance = Speed * m_time;
				
				if( Mode == RepeatMode.PingPong )
				{
					if( m_time > m_splineDuration * 0.5f )
					{
						// The second half is mirrored. At time 6 with Speed 5 the distance is 30,
						// which becomes 40 - 30 = 10 on the way back.
						fSplineDistance = Spline.Length * 2.0f - fSplineDistance;
					}
				}

				// AddDistance takes an offset from the current position, so the object steps
				// forward or back by the difference.
				m_position = Spline.AddDistance(m_position, fSplineDistance - m_position.DistanceFromStart);
				
				if (AlignNormal == true)
				{
					Vector3 velocity = new Vector3();
					transform.position = Spline.CalculatePointAndTangent(m_position.T, ref velocity);
					
					// These two cross products give the part of world up that is perpendicular to
					// the tangent. Rotating up onto it tilts the object to follow the slope.
					Vector3 normal   = Vector3.Cross(velocity,   Vector3.up);
		            Vector3 binormal = Vector3.Cross(normal  , velocity).normalized;
		
					transform.rotation = Quaternion.FromToRotation(Vector3.up, binormal) * m_defaultRotation;
				}
				else
				{
					transform.position = Spline.CalculatePoint(m_position.T);
				}
			}
		}
		else if( rigidBody != null && rigidBody.isKinematic == true )
		{
			//restore physics handling
			transform.position = m_splineEndPosition;
			rigidbody.isKinematic = false;
			rigidbody.WakeUp();
			rigidBody.velocity = m_splineEndVelocity;
			rigidBody.angularVelocity = Vector3.zero;
		}
		}
	}
}
