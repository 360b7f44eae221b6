using System.Linq;
using UnityEngine;


public class ElevatorTrigger : MonoBehaviour
{
    private Bounds m_bounds;
    private float m_fRadius;

    void Start()
    {
        // Radius is the half-diagonal, used for a cheap proximity test before the exact
        // bounds intersection.
        m_bounds = collider.bounds;
        m_fRadius = m_bounds.extents.magnitude;
    }

    /// <summary>
    /// Bounds are refreshed each frame because the lift moves. A character is in range only when
    /// close, active in gameplay and overlapping the bounds.
    /// </summary>
    void Update()
    {
        m_bounds = collider.bounds;
        Vector3 centre = m_bounds.center;

        for (int i = 0; i < Character.m_lstCharacter.Count; i++)
        {
            Character character = Character.m_lstCharacter[i];
            if (character.CharacterController != null && character.CharacterController.enabled)
            {
                if (character.FastProximityTest(centre, m_fRadius) && character.IsActiveInGameplay() && m_bounds.Intersects(character.CharacterController.bounds))
                {
                    if (character.ElevatorTransform != transform)
                    {
                        character.ElevatorInRange(transform);
                    }
                }
                else
                {
                    if (character.ElevatorTransform == transform)
                    {
                        if (character is Abe || character is Slig)// slog and handler will never evac on 8 lift levels though give they might be immune to damage - they just won't be on a lift
                        {
                            // An Abe or Slig riding the lift keeps its link; the remaining
                            // characters are still checked this frame.
                            if (character.State == Character.States.Lift)
                                continue;
                        }
                        character.ElevatorOutRange();
                    }
                }
            }
        }
    }
}
