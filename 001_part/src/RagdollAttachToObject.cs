/*
 * On the first collision with an object whose name contains "Swinging", while the ragdoll may
 * attach and is not yet attached, moves this body part to the contact point and hinges it to the
 * other collider's rigidbody.
 */
using UnityEngine;
public class RagdollAttachToObject : MonoBehaviour
{
	#region Public Variables
	public CharacterRagdoll m_ragdollControl = null;
	#endregion

	#region Private Methods
	void OnCollisionEnter( Collision collision )
	{
		if ( m_ragdollControl.m_isAttached == false && m_ragdollControl.m_canAttach == true && collision.gameObject.name.Contains("Swinging") == true )
		{
			// The flag is set first so that later collisions do not add more joints.
			m_ragdollControl.m_isAttached = true;
			Vector3 position	= collision.contacts[0].point;
			transform.position = position;

			HingeJoint joint	= (HingeJoint)gameObject.AddComponent(typeof(HingeJoint));
			joint.connectedBody = collision.contacts[0].otherCollider.rigidbody;
		}
	}
	#endregion
}
