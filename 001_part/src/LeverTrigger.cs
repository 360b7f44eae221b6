/*
 * Each frame, gives the player character a reference to m_cLever while its controller bounds
 * overlap this trigger's collider, and clears that reference after the player leaves, unless the
 * lever is in use.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/Lever/Lever Trigger")]
public class LeverTrigger : MonoBehaviour
{
	public Lever m_cLever;

	void Update ()
	{
        if( App.Player != null && App.Player is ControllableCharacter )
        {
            ControllableCharacter cCharacter = App.Player.GetComponent<ControllableCharacter>();
            if( collider.bounds.Intersects(cCharacter.CharacterController.bounds) == true )
            {
                if( cCharacter.m_cLever != m_cLever )
                {
	                cCharacter.m_cLever = m_cLever;
                }
            }
            else if( cCharacter.m_cLever == m_cLever && cCharacter.m_bUsingLever == false )
            {
                // The lever is cleared only if it is still this trigger's lever and not in use, so
                // leaving mid-pull keeps it. Another trigger's assignment is also left alone.
                cCharacter.m_cLever = null;
            }
        }
	}
}
