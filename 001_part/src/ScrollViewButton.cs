/*
 * A button inside a scroll view that can be locked. Locking marks it inactive, relabels it, shows
 * the locked material and takes it out of navigation; unlocking restores all of these. Subclasses
 * decide the state in DoToggleLocked.
 */
using UnityEngine;

public class ScrollViewButton : MainMenuButton
{

    public ScrollViewPanel m_cScrollViewPanel;
    public Material m_matLocked;
    public Material m_matScreen;
    private string m_strInitialLocalisationKey;
    public JALVINOMenuLocalisation m_cJAWMenuLocalisation;

    public override void Awake() {
        base.Awake();
        // The original label key, kept for restoring on unlock.
        m_strInitialLocalisationKey =m_cJAWMenuLocalisation.m_strLocalisationKey;
    }

    /// <summary>
    /// Empty by default; subclasses call ToggleLocked with their own rule.
    /// </summary>
    public virtual void DoToggleLocked()
    {
        
    }



    public void ToggleLocked(bool bLocked)
    {
        if (bLocked)
        {
            m_bElementActive = false;
            m_cJAWMenuLocalisation.SetKey("fend_locked");
            SetGlassBallColour(m_matLocked);
            RemoveFromButtonKeyChain();
        }
        else
        {
            m_bElementActive = true;
            m_cJAWMenuLocalisation.SetKey(m_strInitialLocalisationKey);
            SetGlassBallColour(m_matDeSelectedMaterial);
            ResetButtonKey();
        }
    }

    public override void OnSelect(bool selected)
    {
        if (selected && m_bElementActive)
        {
            // The scroll view recentres only on unlocked buttons.
            m_cScrollViewPanel.CenterOnButton();
        }

        base.OnSelect(selected);
    }
}
