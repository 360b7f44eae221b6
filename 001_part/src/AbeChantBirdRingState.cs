/*
 * Captures a chant bird ring controller's fields into plain public fields and streams them in a
 * fixed order. The constructor that takes the controller copies its transform position and its
 * ring shape, motion, idle and transition values. It also turns the bird list into integer
 * references through Savable. The parameterless constructor leaves everything at defaults so IO
 * can fill it. IO passes the version first and then each field by reference, so the order of the
 * calls is the record layout.
 */
using System.Collections.Generic;
using UnityEngine;
public class AbeChantBirdRingState
{
	public int nVersion;
	/// <summary>
	/// World-space position read from the controller's transform, unlike m_savedLocalPosition,
	/// which copies the controller's own local-position field.
	/// </summary>
	public Vector3 m_vecPosition;
	public float m_fSavedRadius;
	public float m_fSavedHeightVariance;
	public float m_fSavedSpeed;
	public int m_nSavedNumSineWaves;
	/// <summary>
	/// Birds are kept as integer references built by Savable.GetChantBirdReferenceList, not as
	/// objects, so the list can be streamed.
	/// </summary>
	public List<int> m_savedBirdReferences;
	public int m_savedNumBirds;
	public float m_savedSpinAngle;
	public Vector3 m_savedLocalPosition;
	public Vector3 m_savedIdlePosition;
	public float m_savedIdleRadius;
	public float m_savedTimerForTransition;
	public float m_savedNumBirdsAngle;
	public bool m_savedIsActive;
	public bool m_savedIsEnding;
	public bool m_savedIsTransitioning;
	public AbeChantBirdRingState()
	{
	}
	public AbeChantBirdRingState(ChantBirdRingContoller chantBirdRingContoller)
	{
		m_vecPosition = chantBirdRingContoller.transform.position;
		m_fSavedRadius = chantBirdRingContoller.m_radius;
		m_fSavedHeightVariance = chantBirdRingContoller.m_heightVariance;
		m_fSavedSpeed = chantBirdRingContoller.m_speed;
		m_nSavedNumSineWaves = chantBirdRingContoller.m_numSineWaves;
		m_savedBirdReferences = Savable.GetChantBirdReferenceList(chantBirdRingContoller.m_birds);
		m_savedNumBirds = chantBirdRingContoller.m_numBirds;
		m_savedSpinAngle = chantBirdRingContoller.m_spinAngle;
		m_savedLocalPosition = chantBirdRingContoller.m_localPosition;
		m_savedIdlePosition = chantBirdRingContoller.m_idlePosition;
		m_savedIdleRadius = chantBirdRingContoller.m_idleRadius;
		m_savedTimerForTransition = chantBirdRingContoller.m_timerForTransition;
		m_savedNumBirdsAngle = chantBirdRingContoller.m_numBirdsAngle;
		m_savedIsActive = chantBirdRingContoller.m_isActive;
		m_savedIsEnding = chantBirdRingContoller.m_isEnding;
		m_savedIsTransitioning = chantBirdRingContoller.m_isTransitioning;
	}
	public void IO()
	{
		int x = nVersion;
		// The version number leads the record, and the calls after it must stay in this order for
		// data written earlier to line up.
		IOStream.IO(ref x);
		IOStream.IO(ref m_vecPosition);
		IOStream.IO(ref m_fSavedRadius);
		IOStream.IO(ref m_fSavedHeightVariance);
		IOStream.IO(ref m_fSavedSpeed);
		IOStream.IO(ref m_nSavedNumSineWaves);
		IOStream.IO(ref m_savedBirdReferences);
		IOStream.IO(ref m_savedNumBirds);
		IOStream.IO(ref m_savedSpinAngle);
		IOStream.IO(ref m_savedLocalPosition);
		IOStream.IO(ref m_savedIdlePosition);
		IOStream.IO(ref m_savedIdleRadius);
		IOStream.IO(ref m_savedTimerForTransition);
		IOStream.IO(ref m_savedNumBirdsAngle);
		IOStream.IO(ref m_savedIsActive);
		IOStream.IO(ref m_savedIsEnding);
		IOStream.IO(ref m_savedIsTransitioning);
	}
}
