/*
 * Tells Abe which ring pull is in reach when his collider enters this trigger, and clears it when
 * he leaves; other colliders are ignored.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/Ring Pull/Ring Pull Trigger")]
public class RingPullTrigger : MonoBehaviour
{
	public RingPull m_cRingPull = null;

	// Unity Intraface
	private void OnTriggerEnter(Collider cCollider)
	{
		Abe cAbe = cCollider.GetComponent<Abe>();
		if (cAbe != null)
		{
			cAbe.RingPullInRange(m_cRingPull);
		}
	}
	
	private void OnTriggerExit(Collider cCollider)
	{
		Abe cAbe = cCollider.GetComponent<Abe>();
		if (cAbe != null)
		{
			cAbe.RingPullOutRange();
		}
	}
}
