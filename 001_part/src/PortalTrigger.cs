/*
 * Plays the portal-entry sound when a character enters this trigger while the parent Portal is
 * open. It only fires for Abe at an AbeEntrance portal or a MudokonSlave at a Slave portal, and
 * only while that character is leaping or hopping.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Portal/Trigger")]
public class PortalTrigger : ScriptedObject
{
	private Portal m_portal;
	
	// Public - ScriptedObject - Other
	
	public override void Awake()
	{
		m_portal = transform.parent.GetComponent<Portal>();
	}

	// Private - MonoBehaviour

	public void OnTriggerEnter(Collider cCollider)
	{
		if ( m_portal != null && m_portal.IsOpen )
		{
			Character cChar = cCollider.GetComponent<Character>();
			
			if ( cChar != null )
			{
				if (( m_portal.type == Portal.Type.AbeEntrance && cChar.Type == Character.Types.Abe ) ||
					( m_portal.type == Portal.Type.Slave && cChar.Type == Character.Types.MudokonSlave ) )
				{
					switch( cChar.State )
					{
						case Character.States.Leap:
						case Character.States.Hop:
						{
							AkSoundEngine.PostEvent("Play_Rescue_Portal_Enter", m_portal.gameObject);
							break;
						}
					}
				}
			}
		}
	}
}
