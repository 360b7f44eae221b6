/*
 * Base class for one settings sub-menu. Awake starts the panel fully transparent, ActivateMenu
 * loads values from settings before the object is enabled, and a single alpha tween fades the menu
 * in (forward) and out (reverse). Subclasses override InitialiseMenu.
 */
using UnityEngine;

public class SubSettingMenu : MonoBehaviour
{
    public UIPanel m_cPanel;

    public MenuElement m_cFirstElement;
    public TweenAlpha m_cMenuFader;

    private void Awake()
    {
        m_cPanel.alpha = 0.0f;
    }

    public virtual void InitialiseMenu() { }
    public virtual void ActivateMenu() {
        // Initialising before SetActive means the widgets already hold the stored values on the
        // first visible frame.
        InitialiseMenu();
        gameObject.SetActive(true);
    }

    public void DeActivateMenu() { gameObject.SetActive(false); }
    public void FadeMenuIn() { m_cMenuFader.PlayForward(); }
    public void FadeMenuOut() { m_cMenuFader.PlayReverse(); }
}
