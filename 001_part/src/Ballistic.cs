using UnityEngine;

/// <summary>
/// Moves its transform along a constant-gravity arc from StartPosition to FinishPosition, then
/// removes itself. Any Launch_ call resets the arc but not m_time, so it is meant to be launched
/// once before its first Update.
/// </summary>
public class Ballistic : MonoBehaviour
{
	private Vector3 m_startPosition; // Starting position
	private Vector3 m_finishPosition; // Expected finish position
	public Vector3 m_startVelocity; // Starting velocity
	private float m_gravity; // The gravity. 
	private float m_duration; // It indicates how long it will be taken to finish
	private float m_horizontalSpeed; // It indicates horizontal speed.
	private float m_verticalSpeed; // It indicates vertical speed.
	private float m_peakHeight; // It indicates the peak height.
	public float m_time; //The time is elapsed. 

	private Vector3 m_vecDeltaPosition = Vector3.zero; // delta position during update.
	public bool m_bUpdateTransform = true; // update transform or not ( use prediected result )
	
	// Property
	#region Property
	public Vector3 StartPosition { get{ return m_startPosition; } set{ m_startPosition = value;} }
	public Vector3 FinishPosition { get{ return m_finishPosition; } set{ m_finishPosition = value;} }
	public float Gravity { get{ return m_gravity; } set{ m_gravity = value; } }
	public float Duration { get{ return m_duration; } set{ m_duration = value; } }
	public float HorizontalSpeed { get{ return m_horizontalSpeed; } set{ m_horizontalSpeed = value; } }
	public float VerticalSpeed { get{ return m_verticalSpeed; } set{ m_verticalSpeed = value; } }
	public float PeakHeight { get{ return m_peakHeight; } set{ m_peakHeight = value; } }
	public Vector3 DeltaPosition { get{ return m_vecDeltaPosition; } }

	#endregion
	
	// It calculates the trajectory through giving the most of variables. 
	public void Launch_HorizontalSpeed( Vector3 startPosition, Vector3 finishPosition, float horizontalSpeed, float gravity )
	{
		m_horizontalSpeed = horizontalSpeed;
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_gravity = gravity;
		
		// Duration
		Vector3 vec = finishPosition - startPosition;
		vec.y = 0.0f;
		m_duration = vec.magnitude / horizontalSpeed;	
		// Zero horizontal distance or an infinite speed gives a zero duration; the start velocity
		// is then left at zero so the division below never runs on zero.
		if( m_duration > Mathf.Epsilon )
		{
			// Start velocity
			m_startVelocity = (finishPosition - startPosition) / m_duration;
			
			// vertical start
			float difference = finishPosition.y-startPosition.y;
			// Solves y(T) = vy*T + g*T^2/2 for vy. Example: start (0,0,0), finish (10,0,0), speed
			// 5, gravity -10 gives T = 2 and vy = (0 + 20)/2 = 10, which lands back at y = 0.
			m_startVelocity.y = (difference - m_gravity*0.5f*m_duration*m_duration)/m_duration;
		}
		else
		{
			m_startVelocity = Vector3.zero;
		}
	}

	// It calculates the trajectory through giving the most of variables. 
	public void Launch_HorizontalSpeed( Vector3 startPosition, Vector3 finishPosition, float horizontalSpeed, float gravity, bool bUpdateTransform )
	{
		m_horizontalSpeed = horizontalSpeed;
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_gravity = gravity;
		
		// Duration
		Vector3 vec = finishPosition - startPosition;
		vec.y = 0.0f;
		m_duration = vec.magnitude / horizontalSpeed;	
		if( m_duration > Mathf.Epsilon )
		{
			// Start velocity
			m_startVelocity = (finishPosition - startPosition) / m_duration;
			
			// vertical start
			float difference = finishPosition.y-startPosition.y;
			m_startVelocity.y = (difference - m_gravity*0.5f*m_duration*m_duration)/m_duration;
		}
		else
		{
			m_startVelocity = Vector3.zero;
		}
		m_bUpdateTransform = bUpdateTransform;
	}

	// It calculates the trajectory through giving the most of variables. 
	public void Launch_Gravity( Vector3 startPosition, Vector3 finishPosition, float duration, float gravity )
	{
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_duration = duration;
		m_gravity = gravity;
		
		if( duration > Mathf.Epsilon )
		{
			// Start velocity
			m_startVelocity = (finishPosition - startPosition) / duration;
			
			// vertical start
			float difference = finishPosition.y-startPosition.y;
			// Like the horizontal-speed variant, this replaces the straight-line vertical speed
			// already set above instead of adding to it.
			m_startVelocity.y = (difference - m_gravity*0.5f*duration*duration)/duration;
		}
		else
		{
			m_startVelocity = Vector3.zero;
		}
	}
	
	// It calculates the trajectory through giving the most of variables. 
	public void Launch_Gravity( Vector3 startPosition, Vector3 finishPosition, float duration, float gravity, bool bUpdateTransform )
	{
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_duration = duration;
		m_gravity = gravity;
		
		if( duration > Mathf.Epsilon )
		{
			// Start velocity
			m_startVelocity = (finishPosition - startPosition) / duration;
			
			// vertical start
			float difference = finishPosition.y-startPosition.y;
			m_startVelocity.y = (difference - m_gravity*0.5f*duration*duration)/duration;
		}
		else
		{
			m_startVelocity = Vector3.zero;
		}
		m_bUpdateTransform = bUpdateTransform;
	}

	// It calculates the trajectory through giving the most of variables. 
	public void Launch_VerticalSpeed( Vector3 startPosition, Vector3 finishPosition, float duration, float verticalSpeed )
	{
		m_verticalSpeed = verticalSpeed;
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_duration = duration;

		if( duration > Mathf.Epsilon )
		{
			// Start velocity
			m_startVelocity = (finishPosition - startPosition) / duration;
			m_startVelocity.y = verticalSpeed;
			
			// gravity
			float difference = finishPosition.y-startPosition.y;
			// Solves the same motion equation for gravity instead. Example: rise 0, vy 10 and T 2
			// give g = (0 - 20)*2/4 = -10.
			m_gravity = (difference - m_startVelocity.y*duration)*2.0f/(duration*duration);
		}
		else
		{
			m_startVelocity = Vector3.zero;
		}
	}
	
	// It calculates the trajectory through giving the most of variables. 
	public void Launch_VerticalSpeed( Vector3 startPosition, Vector3 finishPosition, float duration, float verticalSpeed, bool bUpdateTransform )
	{
		m_verticalSpeed = verticalSpeed;
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_duration = duration;

		if( duration > Mathf.Epsilon )
		{
			// Start velocity
			m_startVelocity = (finishPosition - startPosition) / duration;
			m_startVelocity.y = verticalSpeed;
			
			// gravity
			float difference = finishPosition.y-startPosition.y;
			m_gravity = (difference - m_startVelocity.y*duration)*2.0f/(duration*duration);
		}
		else
		{
			m_startVelocity = Vector3.zero;
		}
		m_bUpdateTransform = bUpdateTransform;
	}

	// It calculates the trajectory through giving the most of variables. 
	public void Launch_Height( Vector3 startPosition, Vector3 finishPosition, float duration, float peakHeight )
	{
		m_peakHeight = peakHeight;
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_duration = duration;

		// Height
		float max = Mathf.Max( m_startPosition.y, m_finishPosition.y ) + peakHeight;
		float height = max - startPosition.y;	
			
		// Find vertical speed
		float verticalSpeed = 0.0f;
		
		float difference = finishPosition.y - startPosition.y;
		// With g = -vy^2/(2*height) at the apex, landing at the given rise needs A*vy^2 + B*vy + C
		// = 0. Example: height 5, T 2, rise 0 gives A = -0.2, B = 2, C = 0, so the roots are 0 and
		// 10.
		float A = - m_duration * m_duration / ( 4.0f * height );
		float B = m_duration;
		float C = -difference;
		float root = B*B-4.0f*A*C;
		if( root > 0 )
		{
			float root1 = (-B-Mathf.Sqrt(root))/(2.0f*A);
			float root2 = (-B+Mathf.Sqrt(root))/(2.0f*A);
			// The larger root is the upward throw. In the example above it is 10, so gravity
			// becomes -100/10 = -10.
			verticalSpeed = Mathf.Max( root1, root2 );
		}
		else
		{
			// With no real root, vertical speed and gravity both stay zero and the object travels
			// in a straight line.
			verticalSpeed = 0.0f;
		}
		
		m_gravity = -(verticalSpeed * verticalSpeed)/(2.0f*height);

		// Start velocity
		m_startVelocity = (finishPosition - startPosition) / m_duration;
		m_startVelocity.y = verticalSpeed;
	}
	
	// It calculates the trajectory through giving the most of variables. 
	public void Launch_Height( Vector3 startPosition, Vector3 finishPosition, float duration, float peakHeight, bool bUpdateTransform )
	{
		m_peakHeight = peakHeight;
		m_startPosition = startPosition;
		m_finishPosition = finishPosition;
		m_duration = duration;

		// Height
		float max = Mathf.Max( m_startPosition.y, m_finishPosition.y ) + peakHeight;
		float height = max - startPosition.y;	
			
		// Find vertical speed
		float verticalSpeed = 0.0f;
		
		float difference = finishPosition.y - startPosition.y;
		float A = - m_duration * m_duration / ( 4.0f * height );
		float B = m_duration;
		float C = -difference;
		float root = B*B-4.0f*A*C;
		if( root > 0 )
		{
			float root1 = (-B-Mathf.Sqrt(root))/(2.0f*A);
			float root2 = (-B+Mathf.Sqrt(root))/(2.0f*A);
			verticalSpeed = Mathf.Max( root1, root2 );
		}
		else
		{
			verticalSpeed = 0.0f;
		}
		
		m_gravity = -(verticalSpeed * verticalSpeed)/(2.0f*height);

		// Start velocity
		m_startVelocity = (finishPosition - startPosition) / m_duration;
		m_startVelocity.y = verticalSpeed;
		
		m_bUpdateTransform = bUpdateTransform;
	}
	
	// It calculates the trajectory through giving the most of variables. 
	public void Launch_SpeedAndHeight( Vector3 startPosition, Vector3 finishPosition, float horizontalSpeed, float peakHeight )
	{
		m_horizontalSpeed = horizontalSpeed;
		m_peakHeight = peakHeight;
		Vector3 vecS = new Vector3(finishPosition.x-startPosition.x, 0.0f, finishPosition.z-startPosition.z );
		
		// The 0.1 floor keeps a zero or negative speed from dividing by zero. Example: distance 10
		// at speed 0 gives duration 100.
		float duration = vecS.magnitude/Mathf.Max(0.1f,horizontalSpeed);
		Launch_Height( startPosition, finishPosition, duration, peakHeight );
	}
	
	// It calculates the trajectory through giving the most of variables. 
	public void Launch_SpeedAndHeight( Vector3 startPosition, Vector3 finishPosition, float horizontalSpeed, float peakHeight, bool bUpdateTransform )
	{
		m_horizontalSpeed = horizontalSpeed;
		m_peakHeight = peakHeight;
		Vector3 vecS = new Vector3(finishPosition.x-startPosition.x, 0.0f, finishPosition.z-startPosition.z );
		
		float duration = vecS.magnitude/Mathf.Max(0.1f,horizontalSpeed);
		// Launch_Height resets nothing else, so the bUpdateTransform flag is applied after it.
		Launch_Height( startPosition, finishPosition, duration, peakHeight );
		m_bUpdateTransform = bUpdateTransform;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		
		if( m_time < m_duration )
		{
			Vector3 vecPosition = new Vector3( transform.position.x, transform.position.y, transform.position.z ); 
			// S = v0*t + 1/2*at^2
			Vector3 vec = m_startPosition + m_startVelocity*m_time + new Vector3(0.0f, m_gravity, 0.0f)*0.5f*m_time*m_time;
			
			// Measured against the real transform, so with m_bUpdateTransform false this is the
			// distance still left to the predicted point.
			m_vecDeltaPosition = vec - vecPosition;
			
			if( m_bUpdateTransform )
			{
				transform.position = vec;
			}
		}
		else
		{
			// Once the duration has passed, the object snaps exactly to the target so any
			// accumulated float error is dropped.
			m_vecDeltaPosition = m_finishPosition - transform.position; 
			if( m_bUpdateTransform )
			{
				transform.position = m_finishPosition;
			}
			// Only this component is destroyed; the GameObject stays where it is.
			Destroy( this );
		}
	}
}
