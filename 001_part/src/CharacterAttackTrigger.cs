using UnityEngine;

/// <summary>
/// Trigger on an attacking creature, switched on and off through Character.CanKill. A character it
/// touches while on is handed to the owner's Kill(Transform).
/// </summary>
public class CharacterAttackTrigger : MonoBehaviour
{
	private Character m_cOwner;

	void Awake()
	{
		for (Transform cParent = transform; cParent != null && m_cOwner == null; cParent = cParent.parent)
		{
			m_cOwner = cParent.GetComponent<Character>();
		}
	}

	void OnTriggerEnter(Collider cCollider)
	{
		Character cTarget = cCollider.GetComponent<Character>();
		if (m_cOwner == null || cTarget == null || cTarget == m_cOwner || cTarget.Dead)
		{
			return;
		}
		m_cOwner.gameObject.SendMessage("Kill", cTarget.transform, SendMessageOptions.DontRequireReceiver);
	}
}
