/*
 * Sets the attached animator's playback speed once from a difficulty value, if an animator exists.
 */
using UnityEngine;

public class SwingingRock : MonoBehaviour
{
    public DifficultyValuesFloat m_cSpeed = new DifficultyValuesFloat();

    void Start()
    {
        Animator animator = GetComponent<Animator>();

        if ( animator != null )
        {
            animator.speed = m_cSpeed.GetDifficultyValue();
        }
    }
}
