/*
 * Posts a directional sound event when a character of an allowed type leaves this box trigger. The
 * event is chosen by which way the character's spline controller faces on exit. It is posted on
 * the target object if one is set, otherwise on this object. With onceOnly set, the left and right
 * events each fire at most once, tracked separately.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SoundTrigger : MonoBehaviour {
    
    [SerializeField] Character.Types m_characterMask;
    [SerializeField] bool m_onceOnly;
    [SerializeField] string m_leftSoundEvent;
    [SerializeField] string m_rightSoundEvent;
    [SerializeField] Transform m_targetObject;

    public Character.Types characterMask { get { return m_characterMask; } set { m_characterMask = value; } }
    public bool onceOnly { get { return m_onceOnly; } set { m_onceOnly = value; } }
    public string leftSoundEvent { get { return m_leftSoundEvent; } set { m_leftSoundEvent = value; } }
    public string rightSoundEvent { get { return m_rightSoundEvent; } set { m_rightSoundEvent = value; } }
    public Transform targetObject { get { return m_targetObject; } set { m_targetObject = value; } }

    bool m_leftTriggered;
    bool m_rightTriggered;

    void Start()
    {
        m_leftTriggered = false;
        m_rightTriggered = false;
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider != null)
        {
            Character character = collider.GetComponent<Character>();
            // All of the character's type flags must lie within the mask: a mask of A|B accepts
            // type A, but type C fails.
            if (character != null && (characterMask & character.Type) == character.Type)
            {
                SmartSplineController controller = character.GetComponent<SmartSplineController>();
                if (controller != null)
                {
                    if (controller.FacingRight)
                    {
                        // Fires unless onceOnly is set and the right side has already fired;
                        // characters without a SmartSplineController are ignored.
                        if(rightSoundEvent != null && (!onceOnly || (onceOnly && !m_rightTriggered)))
                        {
                            AkSoundEngine.PostEvent(rightSoundEvent, targetObject != null ? targetObject.gameObject : gameObject);
                            m_rightTriggered = true;
                        }
                    }
                    else if(leftSoundEvent != null && (!onceOnly || (onceOnly && !m_leftTriggered)))
                    {
                        AkSoundEngine.PostEvent(leftSoundEvent, targetObject != null ? targetObject.gameObject : gameObject);
                        m_leftTriggered = true;
                    }
                }
            }
        }
    }
}
