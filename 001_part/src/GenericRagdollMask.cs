/*
 * Holds bone transforms for a humanoid ragdoll, assigned in the inspector: root, hip-knee-foot for
 * each leg, arm and elbow for each side, four spine segments and head. It contains no logic of its
 * own.
 */
using UnityEngine;
public class GenericRagdollMask : MonoBehaviour
{
	#region Public Variables
	public Transform m_cRoot;
	public Transform m_cLeftHip;
	public Transform m_cLeftKnee;
	public Transform m_cLeftFoot;
	public Transform m_cRightHip;
	public Transform m_cRightKnee;
	public Transform m_cRightFoot;
	public Transform m_cLeftArm;
	public Transform m_cLeftElbow;
	public Transform m_cRightArm;
	public Transform m_cRightElbow;
	public Transform m_cSpine00;
	public Transform m_cSpine01;
	public Transform m_cSpine02;
	public Transform m_cSpine03;
	public Transform m_cHead;
	#endregion

	#region Private Variables
	#endregion

	#region Private Methods
	#endregion

	#region Public Methods
	#endregion
}
