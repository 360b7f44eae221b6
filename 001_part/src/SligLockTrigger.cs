/*
 * Hands the player-controlled slig that enters this trigger to the SligLock under the same parent
 * as its target and wakes the lock. Other sligs and other colliders are ignored.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/SligLock/SligLock Trigger")]
public class SligLockTrigger : MonoBehaviour
{
	public SligLockTrigger()
	{

	}

	private void OnTriggerEnter(Collider cCollider)
	{
		Slig cSlig = cCollider.GetComponent<Slig>();
		if(cSlig != null && cSlig == App.Player)
		{
			// The lock is looked up on each event, so it must exist under the same parent.
			SligLock sligLock = transform.parent.GetComponentInChildren<SligLock>();
			sligLock.m_interactionTarget = cSlig;
			sligLock.SligLockActivate();
		} 
	}

	/// <summary>
	/// Only the slig that woke the lock switches it off when it leaves.
	/// </summary>
	private void OnTriggerExit(Collider cCollider)
	{
		Slig cSlig = cCollider.GetComponent<Slig>();
		SligLock sligLock = transform.parent.GetComponentInChildren<SligLock>();
		if(cSlig == null || sligLock.m_interactionTarget != cSlig)
			return;
		sligLock.SligLockDeActivate();
	}
}
