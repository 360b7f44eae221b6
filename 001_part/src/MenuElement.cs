/*
 * Base for menu elements. It finds the scene's MenuController, plays the select sound when an
 * active element is selected, and manages the element's place in NGUI's keyboard and controller
 * navigation links. Awake caches the element's original neighbour links, so an element taken out
 * of navigation by RemoveFromButtonKeyChain can be put back with ResetButtonKey. The last pressed
 * key is stored on the controller so that an inactive element can pass it on.
 */
using UnityEngine;

public class MenuElement : MonoBehaviour {

    #region Inspector settings
    public UIButtonKeys m_buttonKeys;

    #endregion
    #region local variables
    protected MenuController m_cMenuController;
    protected UIButtonKeys m_cInitialLeftButtonKey;
    protected UIButtonKeys m_cInitialRightButtonKey;
    protected UIButtonKeys m_cInitialUpButtonKey;
    protected UIButtonKeys m_cInitialDownButtonKey;
    #endregion
    #region hidden variables
    [HideInInspector]
    public bool m_bElementActive = true;
    #endregion
    public virtual void Awake()
    {
        // Takes the first MenuController found in the scene. The original links are copied here,
        // before anything can rewire them.
        m_cMenuController = FindObjectOfType(typeof(MenuController)) as MenuController;
        m_buttonKeys = GetComponent<UIButtonKeys>();

        m_cInitialLeftButtonKey = m_buttonKeys.selectOnLeft;
        m_cInitialRightButtonKey = m_buttonKeys.selectOnRight;
        m_cInitialUpButtonKey = m_buttonKeys.selectOnUp;
        m_cInitialDownButtonKey = m_buttonKeys.selectOnDown;
    }

    public virtual void OnSelect(bool selected)
    {
        // An inactive element sends the controller's last key to its own UIButtonKeys again, which
        // then handles it as a fresh key press.
        if (selected)
        {
            if (m_bElementActive)
            {
                AkSoundEngine.PostEvent("Play_fe_ui_select", m_cMenuController.gameObject);
            }
            else
            {
                //if menu element is clicked post to controller type Text on so it can set itself
                m_buttonKeys.SendMessage("OnKey", m_cMenuController.m_eLastKeyCode);
            }
        }
    }
    void OnKey(KeyCode key)
    {
        // Recorded so that OnSelect can send it again.
        m_cMenuController.m_eLastKeyCode = key;
    }


    public void AddElementBackToMenu()
    {
        ResetButtonKey();
        // Both methods show or hide the parent object, not this element's own object.
        transform.parent.gameObject.SetActive(true);
    }
    public void RemoveElementFromMenu()
    {
        RemoveFromButtonKeyChain();
        transform.parent.gameObject.SetActive(false);
    }
    protected void RemoveFromButtonKeyChain()
    {

        // Splices this element out of each direction like a doubly linked list. For example, with
        // A, B and C in a row, removing B sets A's right link to C and C's left link to A. A
        // neighbour changes only if it points back at this element, and this element's own links
        // are kept.
        UIButtonKeys leftElement = m_buttonKeys.selectOnLeft;
        UIButtonKeys rightElement = m_buttonKeys.selectOnRight;
        UIButtonKeys upElement = m_buttonKeys.selectOnUp;
        UIButtonKeys downElement = m_buttonKeys.selectOnDown;

        if (leftElement != null && leftElement.selectOnRight == m_buttonKeys)
        {
            leftElement.selectOnRight = m_buttonKeys.selectOnRight;
        }
        if (rightElement != null && rightElement.selectOnLeft == m_buttonKeys)
        {
            rightElement.selectOnLeft = m_buttonKeys.selectOnLeft;
        }
        if (upElement != null && upElement.selectOnDown == m_buttonKeys)
        {
            upElement.selectOnDown = m_buttonKeys.selectOnDown;
        }
        if (downElement != null && downElement.selectOnUp == m_buttonKeys)
        {
            downElement.selectOnUp = m_buttonKeys.selectOnUp;
        }
    }
    protected void ResetButtonKey()
    {
        // The element's own links come back from the copies taken in Awake. For example, once B is
        // restored with left A and right C, A's right link (still C) becomes B, and C's left link
        // (still A) becomes B.
        m_buttonKeys.selectOnLeft = m_cInitialLeftButtonKey;
        m_buttonKeys.selectOnRight = m_cInitialRightButtonKey;
        m_buttonKeys.selectOnUp = m_cInitialUpButtonKey;
        m_buttonKeys.selectOnDown = m_cInitialDownButtonKey;
        // Neighbours that skip over this element are pointed back at it.
        if (m_buttonKeys.selectOnLeft != null && m_buttonKeys.selectOnLeft.selectOnRight == m_buttonKeys.selectOnRight)
            m_buttonKeys.selectOnLeft.selectOnRight = m_buttonKeys;
        if (m_buttonKeys.selectOnRight != null && m_buttonKeys.selectOnRight.selectOnLeft == m_buttonKeys.selectOnLeft)
            m_buttonKeys.selectOnRight.selectOnLeft = m_buttonKeys;
        if (m_buttonKeys.selectOnUp != null && m_buttonKeys.selectOnUp.selectOnDown == m_buttonKeys.selectOnDown)
            m_buttonKeys.selectOnUp.selectOnDown = m_buttonKeys;
        if (m_buttonKeys.selectOnDown != null && m_buttonKeys.selectOnDown.selectOnUp == m_buttonKeys.selectOnUp)
            m_buttonKeys.selectOnDown.selectOnUp = m_buttonKeys;
    }
}
