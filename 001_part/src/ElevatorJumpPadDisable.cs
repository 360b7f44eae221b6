using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Disable lift jump pads when travelling along lift.
/// </summary>
public class ElevatorJumpPadDisable : MonoBehaviour
{
    /// <summary>
    /// Only non-character colliders parented to a lift count: the lift body reaching this pad
    /// switches the pad off and records it on that lift.
    /// </summary>
    private void OnTriggerEnter(Collider cCollider)
    {
        if (cCollider.transform.parent != null)
        {
            // Check we haven't collided with Abe mollocking his way onto lift.
            if (cCollider.GetComponent<Character>() == null)
            {
                LiftController cLiftController = cCollider.transform.parent.GetComponent<LiftController>();
                if (cLiftController != null)
                {
                    // Check we aren't already in range - happens when unpausing the game
                    foreach (ElevatorJumpPadDisable e in cLiftController.m_lstElevatorJumpPadDisablesInRange)
                    {
                        if (e == this)
                        {
                            return;
                        }
                    }

                    cLiftController.m_lstElevatorJumpPadDisablesInRange.Add(this);
                    gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Removes this pad from the lift's in-range list; removing an absent entry does nothing.
    /// </summary>
    private void OnTriggerExit(Collider cCollider)
    {
        if (cCollider.transform.parent != null)
        {
            // Check we haven't collided with Abe mollocking his way onto lift.
            if (cCollider.GetComponent<Character>() == null)
            {
                LiftController cLiftController = cCollider.transform.parent.GetComponent<LiftController>();
                if (cLiftController != null)
                {
                    cLiftController.m_lstElevatorJumpPadDisablesInRange.Remove(this);
                }
            }
        }
    }
}
