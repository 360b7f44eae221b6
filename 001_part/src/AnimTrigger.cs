/*
 * Plays up to three named animations, each on its own target, whenever any collider enters this
 * trigger. A slot is skipped when its target, its animation name or the target's legacy Animation
 * component is missing.
 */
using UnityEngine;

public class AnimTrigger : MonoBehaviour
{
    public Transform target1;
    public string animationName1 = null;

    public Transform target2;
    public string animationName2 = null;

    public Transform target3;
    public string animationName3 = null;



    protected bool m_bEnabled = true;

    public bool Enabled
    {
        get { return m_bEnabled; }
        set { m_bEnabled = value; }
    }

    /// <summary>
    /// The three slots are checked one after another and do not depend on each other. The entering
    /// collider is never inspected, so any object that enters fires every configured slot.
    /// </summary>
    public virtual void OnTriggerEnter(Collider cCollider)
    {
        if (target1 != null && animationName1 != null && target1.animation != null)
            target1.animation.Play(animationName1);

        if (target2 != null && animationName2 != null && target2.animation != null)
            target2.animation.Play(animationName2);

        if (target3 != null && animationName3 != null && target3.animation != null)
            target3.animation.Play(animationName3);
    }
}
