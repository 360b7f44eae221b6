using UnityEngine;

/// <summary>
/// Disperses the parent portal's birds when a character of a type in the mask enters this trigger.
/// </summary>
public class PortalDeactivator : MonoBehaviour 
{
	[SerializeField] private Character.Types m_characterMask;

	public Character.Types characterMask
	{
		get { return m_characterMask; }
		set { m_characterMask = value; }
	}
	
	private void OnTriggerEnter(Collider otherCollider)
	{
		Character abeChar = otherCollider.GetComponent<Character>();
		// The mask must contain every bit of the character's type, and the object must sit under a
		// parent that may hold the Portal.
		if ( (abeChar != null) && (this.characterMask & abeChar.Type) == abeChar.Type && this.transform.parent != null )
		{
			Portal portal = this.transform.parent.GetComponent<Portal>();
			
			if ( portal != null )
			{
				// If we are abe and we are respawning, then do not disperse birds
				if (abeChar is Abe && App.abe.m_bRespawning)
				{
					return;
				}
				
				// They have entered the trigger, so deactivate birds permanently
				portal.DisperseBirds(abeChar, true);
			}
		}
	}
	
	private void OnTriggerExit(Collider otherCollider)
	{
		Character abeChar = otherCollider.GetComponent<Character>();
		if ( (abeChar != null) && (this.characterMask & abeChar.Type) == abeChar.Type && this.transform.parent != null )
		{
			Portal portal = this.transform.parent.GetComponent<Portal>();

			if (portal != null)
			{
				// They have left the trigger
				portal.RemoveDisperedBirdColliderReference(abeChar);
			}
		}
	}
}
