/*
 * Each volume adds itself to a shared static list in Awake and removes itself in OnDestroy. It
 * tests points against a box of size localScale, centred on the transform and rotated with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StreamVolume : MonoBehaviour {

	public static List<StreamVolume> m_StreamVolumes = new List<StreamVolume>(); 	
	
	public List<int> m_sceneIndices;
	public bool active = true;	
	
	void Awake()
	{
		m_StreamVolumes.Add(this);
	}
	
	void OnDestroy()
	{
		m_StreamVolumes.Remove(this);
	}
	
	public bool IsInside(Vector3 point)
	{
		// Only the offset's direction is rotated into local axes, not scaled, so bounds come from
		// localScale. Points exactly on a face count as outside.
		Vector3 localPoint = transform.InverseTransformDirection(point-transform.position);
		Vector3 bounds = transform.localScale*0.5f;
		
		if     (
					localPoint.x < bounds.x 
			&&	localPoint.x > -bounds.x
			&&	localPoint.y < bounds.y 
			&&	localPoint.y > -bounds.y
			&&	localPoint.z < bounds.z
			&&	localPoint.z > -bounds.z
		)
		{
			return true;
		}
		return false;
	}
}
