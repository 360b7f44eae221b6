/*
 * Saves the world rotation of each object a rotator turns, in array order, plus its rotation
 * multiplier, and streams the list after the version.
 */
using System.Collections.Generic;
using UnityEngine;
public class RotatorState
{
	public int nVersion;
	/// <summary>
	/// Starts empty. The rotator constructor adds one entry per object, so each index matches
	/// m_acObjectsToRotate.
	/// </summary>
	public List<Quaternion> m_savedRotations = new List<Quaternion>();
	public float m_savedRotationMultiplier;
	public RotatorState()
	{
	}
	public RotatorState(Rotator rotator)
	{
		for (int i = 0; i < rotator.m_acObjectsToRotate.Length; i++)
		{
			m_savedRotations.Add(rotator.m_acObjectsToRotate[i].rotation);
		}
		m_savedRotationMultiplier = rotator.m_fRotationMultiplier;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedRotations);
		IOStream.IO(ref m_savedRotationMultiplier);
	}
}
