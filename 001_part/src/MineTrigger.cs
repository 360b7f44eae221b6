/*
 * Each frame, while the player is Abe, this trigger's parent is set as Abe's current mine when the
 * bounds overlap, and cleared when they separate, but only if Abe still points at this parent.
 */
using UnityEngine;

public class MineTrigger : MonoBehaviour 
{
    void Update()
    {
        if (App.Player != null && App.Player is Abe)
        {
            Abe cAbe = App.Player.GetComponent<Abe>();

            if (collider.bounds.Intersects(cAbe.CharacterController.bounds))
            {
                if (cAbe.m_cMine != transform.parent)
                {
                    cAbe.m_cMine = transform.parent;
                }
            }
            else
            {
                if (cAbe.m_cMine == transform.parent)
                {
                    cAbe.m_cMine = null;
                }
            }                        
        }
    }
}
