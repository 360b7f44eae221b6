/*
 * Changes the scene's global fog when a collider enters this object's box trigger. It blends the
 * fog colour, the fog start and end distances, or both, from their values at entry to set targets
 * over a set duration. OnTriggerEnter captures the current RenderSettings values and the chosen
 * easing function for each enabled transition. FixedUpdate then advances each transition until it
 * reaches its target. Entering again restarts each enabled transition from the current fog values.
 */
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add a BoxCollider, and Start turns it into a trigger so that
/// OnTriggerEnter fires.
/// </summary>
[RequireComponent (typeof (BoxCollider))]
[System.Serializable]
public class FogTrigger : MonoBehaviour
{
	/// <summary>
	/// Takes elapsed time and duration and returns a blend amount. Both transitions apply it from
	/// their start value, where 0 means the start value and 1 means the target.
	/// </summary>
	private delegate float InterpolationFunction( float fTime, float fDuration );
	
	//box collider
	private BoxCollider m_cBoxCollider;
	
	//fog color
	public bool m_bFogColorTransition = false;
	private bool m_bFogColorTransitioning = false;
	private Color m_colorFogColorTransitionStart;
	public Color m_colorFogColorTransitionTarget;
	public float m_fFogColorTransitionDuration;
	private float m_fFogColorTransitionTime = 0.0f;
	InterpolationFunction m_cFogColorTransitionInterpolationFunction;
	/// <summary>
	/// This is an index into m_acInterpolationFunctions, from 0 to 12. A value outside that range
	/// throws IndexOutOfRangeException in OnTriggerEnter.
	/// </summary>
	public int m_nFogColorTransitionInterpolationFunctionIndex;
	
	//fog depth
	public bool m_bFogDepthTransition = false;
	private bool m_bFogDepthTransitioning = false;
	public float m_fFogDepthTransitionStartDistanceTarget;
	public float m_fFogDepthTransitionEndDistanceTarget;
	public float m_fFogDepthTransitionDuration;
	InterpolationFunction m_cFogDepthTransitionInterpolationFunction;
	public int m_nFogDepthTransitionInterpolationFunctionIndex;
	private float m_fFogDepthTransitionStartDistanceStart;
	private float m_fFogDepthTransitionEndDistanceStart;
	/// <summary>
	/// Target minus start, computed on entry. It is negative when a fog distance shrinks.
	/// </summary>
	private float m_fFogDepthTransitionStartDistanceRange = 0.0f;
	private float m_fFogDepthTransitionEndDistanceRange = 0.0f;
	/// <summary>
	/// These flags choose which way the overshoot clamp in FixedUpdate compares.
	/// </summary>
	private bool m_bFogDepthTransitionIncreasingStartDistance = false;
	private bool m_bFogDepthTransitionIncreasingEndDistance = false;
	private float m_fFogDepthTransitionTime = 0.0f;
	
	//interpolation array
	private InterpolationFunction[] m_acInterpolationFunctions = { new InterpolationFunction (Interpolation.Linear),
									new InterpolationFunction (Interpolation.ExponentialIn),
									new InterpolationFunction (Interpolation.ExponentialOut),
									new InterpolationFunction (Interpolation.ExponentialInOut),
									new InterpolationFunction (Interpolation.SinIn),
									new InterpolationFunction (Interpolation.SinOut),
									new InterpolationFunction (Interpolation.SinInOut),
									new InterpolationFunction (Interpolation.CubicIn),
									new InterpolationFunction (Interpolation.CubicOut),
									new InterpolationFunction (Interpolation.CubicInOut),
									new InterpolationFunction (Interpolation.QuadIn),
									new InterpolationFunction (Interpolation.QuadOut),
									new InterpolationFunction (Interpolation.QuadInOut) };
	
	// Use this for initialization
	void Start()
	{
		//get collider and make trigger
		m_cBoxCollider = GetComponent<BoxCollider>();
		m_cBoxCollider.isTrigger = true;
	}
	
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime returns the fixed step, so durations are measured in game
	/// seconds.
	/// </summary>
	void FixedUpdate()
	{
		//do things through time
		
		//fog color transition
		if( m_bFogColorTransitioning )
		{
			//fog color transition
			float fInterpolationAmount = m_cFogColorTransitionInterpolationFunction( m_fFogColorTransitionTime, m_fFogColorTransitionDuration );
			// The blend amount uses the time before this step is added, so the first step writes
			// the start colour. Color.Lerp clamps the amount to 0..1, so once the function returns
			// 1 or more the colour equals the target and the transition ends.
			Color cFogColor = Color.Lerp( m_colorFogColorTransitionStart, m_colorFogColorTransitionTarget, fInterpolationAmount );
			RenderSettings.fogColor = cFogColor;
			
			//time
			m_fFogColorTransitionTime += Time.deltaTime;
			
			//done
			if( cFogColor == m_colorFogColorTransitionTarget )
			{
				m_bFogColorTransitioning = false;
			}
		}
			
		//fog transition
		if( m_bFogDepthTransitioning )
		{
			//fog depth transitions
			float fInterpolationAmount = m_cFogDepthTransitionInterpolationFunction( m_fFogDepthTransitionTime, m_fFogDepthTransitionDuration );
			// The distance blend is not clamped, so an amount above 1 overshoots and is corrected
			// below. The != guards stop rewriting a distance that already sits on its target.
			if( RenderSettings.fogStartDistance != m_fFogDepthTransitionStartDistanceTarget )
			{
				RenderSettings.fogStartDistance = m_fFogDepthTransitionStartDistanceStart + ( m_fFogDepthTransitionStartDistanceRange * fInterpolationAmount );
			}
			if( RenderSettings.fogEndDistance != m_fFogDepthTransitionEndDistanceTarget )
			{
				RenderSettings.fogEndDistance = m_fFogDepthTransitionEndDistanceStart + ( m_fFogDepthTransitionEndDistanceRange * fInterpolationAmount );
			}
			
			//time
			m_fFogDepthTransitionTime += Time.deltaTime;

			//clamp interpolated value if target reached
			if( m_bFogDepthTransitionIncreasingStartDistance )
			{
				// For example, with start 10 and target 50 the range is 40. An amount of 0.5 gives
				// 30, and an amount of 1.1 gives 54, which is clamped here to 50.
				if( RenderSettings.fogStartDistance >= m_fFogDepthTransitionStartDistanceTarget )
				{
					RenderSettings.fogStartDistance = m_fFogDepthTransitionStartDistanceTarget;
				}
			}
			else
			{
				// When the start already equals the target, the flag is false and this <= check
				// snaps the distance to the target on the first step.
				if( RenderSettings.fogStartDistance <= m_fFogDepthTransitionStartDistanceTarget )
				{
					RenderSettings.fogStartDistance = m_fFogDepthTransitionStartDistanceTarget;
				}
			}
			if( m_bFogDepthTransitionIncreasingEndDistance )
			{
				if( RenderSettings.fogEndDistance >= m_fFogDepthTransitionEndDistanceTarget )
				{
					RenderSettings.fogEndDistance = m_fFogDepthTransitionEndDistanceTarget;
				}
			}
			else
			{
				if( RenderSettings.fogEndDistance <= m_fFogDepthTransitionEndDistanceTarget )
				{
					RenderSettings.fogEndDistance = m_fFogDepthTransitionEndDistanceTarget;
				}
			}
			
			//done
			if( RenderSettings.fogStartDistance == m_fFogDepthTransitionStartDistanceTarget
				&& RenderSettings.fogEndDistance == m_fFogDepthTransitionEndDistanceTarget )
			{
				// The transition stops only when both distances equal their targets exactly; the
				// clamps above make that exact match reachable.
				m_bFogDepthTransitioning = false;
			}
		}
	}
	
	/// <summary>
	/// Any collider entering triggers this, with no check on which object it is. Each entry resets
	/// the enabled transitions to time zero.
	/// </summary>
	void OnTriggerEnter()
	{
		//reset for fog color
		if( m_bFogColorTransition )
		{
			m_bFogColorTransitioning = true;
			m_fFogColorTransitionTime = 0.0f;
			m_colorFogColorTransitionStart = RenderSettings.fogColor;
			m_cFogColorTransitionInterpolationFunction = m_acInterpolationFunctions[ m_nFogColorTransitionInterpolationFunctionIndex ];
		}
		
		//reset for fog depth
		if( m_bFogDepthTransition )
		{
			m_bFogDepthTransitioning = true;
			m_fFogDepthTransitionTime = 0.0f;
			m_fFogDepthTransitionStartDistanceStart = RenderSettings.fogStartDistance;
			m_fFogDepthTransitionEndDistanceStart = RenderSettings.fogEndDistance;
			// The ranges are taken from the fog values at entry, so the blend always runs from the
			// current fog to the target, whatever set the fog before.
			m_fFogDepthTransitionStartDistanceRange = m_fFogDepthTransitionStartDistanceTarget - m_fFogDepthTransitionStartDistanceStart;
			m_fFogDepthTransitionEndDistanceRange = m_fFogDepthTransitionEndDistanceTarget - m_fFogDepthTransitionEndDistanceStart;
			if( m_fFogDepthTransitionStartDistanceTarget > m_fFogDepthTransitionStartDistanceStart )
			{
				m_bFogDepthTransitionIncreasingStartDistance = true;
			}
			else
			{
				m_bFogDepthTransitionIncreasingStartDistance = false;
			}
			if( m_fFogDepthTransitionEndDistanceTarget > m_fFogDepthTransitionEndDistanceStart )
			{
				m_bFogDepthTransitionIncreasingEndDistance = true;
			}
			else
			{
				m_bFogDepthTransitionIncreasingEndDistance = false;
			}
			m_cFogDepthTransitionInterpolationFunction = m_acInterpolationFunctions[ m_nFogDepthTransitionInterpolationFunctionIndex ];
		}
	}
}
