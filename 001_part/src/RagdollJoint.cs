/*
 * Each ragdoll joint lists itself in a static registry while it exists and passes damage messages
 * to its owning CharacterRagdoll. Grinder, underfloor-grinder and Other damage gib the ragdoll at
 * this joint's transform, Zap passes on the message sender, and any other type is ignored.
 */
using UnityEngine;
using System.Collections.Generic;
public class RagdollJoint : MonoBehaviour, AIMessageDamage
{
	#region Public Variables
	public CharacterRagdoll m_cCharacterRagdoll;
	/// <summary>
	/// Shared by all instances, with entries added in Awake and removed in OnDestroy.
	/// </summary>
	public static List< RagdollJoint > m_lstRagdollJoints = new List< RagdollJoint >( 16 );
	#endregion

	#region Private Variables
	#endregion

	#region Private Methods
	void Awake()
	{
		m_lstRagdollJoints.Add( this );	
	}

	void OnDestroy()
	{
		m_lstRagdollJoints.Remove( this );
	}

	#endregion

	#region Public Methods
	#endregion

	#region AIMessageDamage Interface
	public void TakeDamageInterface( TakeDamageMessage cTakeDamageMessage )
	{
		switch( cTakeDamageMessage.Type )
		{
			case TakeDamageMessage.Types.Grinder :
			case TakeDamageMessage.Types.UnderfloorMeatGrinder :
			case TakeDamageMessage.Types.Other :
				{
					m_cCharacterRagdoll.GibRagdoll(transform);	
					break;
				}
			case TakeDamageMessage.Types.Zap:
				{
					m_cCharacterRagdoll.Zapped(cTakeDamageMessage.Sender);
					break;
				}
		}
	}
	#endregion
}
