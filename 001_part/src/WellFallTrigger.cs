/*
 * Holds a Well reference and a right-side flag for other components.
 */
using UnityEngine;

public class WellFallTrigger : MonoBehaviour
{
    public bool m_isRight = false;
    public Well m_well;
	
}
