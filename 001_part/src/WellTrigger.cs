/*
 * Each frame while the player is Abe, points Abe's WellFocus at the parent Well while this
 * trigger's bounds overlap Abe's controller. On leaving, it clears the focus only if it still
 * points here, so a neighbouring well's focus is not erased.
 */
using UnityEngine;

public class WellTrigger : MonoBehaviour
{
    Well m_cWell;

    void Start()
    {
        m_cWell = transform.parent.GetComponent<Well>();
    }

    void Update()
    {
        if (App.Player != null && App.Player is Abe)
        {
            if (collider.bounds.Intersects(App.abe.CharacterController.bounds))
            {
                if (App.abe.WellFocus != m_cWell)
                {
                    App.abe.WellFocus = m_cWell;
                }
            }
            else if (App.abe.WellFocus == m_cWell)
            {
                App.abe.WellFocus = null;
            }
        }
    }
}
