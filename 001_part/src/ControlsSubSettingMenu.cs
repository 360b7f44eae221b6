/*
 * Keeps two control-option toggles in sync with the shared settings data. InitialiseMenu loads the
 * stored values into the toggles, and each setter copies the toggle's current state back to the
 * settings.
 */
using UnityEngine;

public class ControlsSubSettingMenu : SubSettingMenu
{
    public UIToggle m_cAnalogueRunToggle;
    public UIToggle m_cSimpleHopToggle;
    public GameObject m_cControllerLayoutButton;

    public override void InitialiseMenu()
    {
        m_cAnalogueRunToggle.value = GlobalSettings.getSettingsData().m_bButtonToRun;
        // Calling the setter right after loading the toggle makes the settings and the toggle
        // agree from the start.
        SetAnalogueRunToggle();

        m_cSimpleHopToggle.value = GlobalSettings.getSettingsData().m_bSimpleHop;
        SetSimpleHopToggle();
    }

    public void SetAnalogueRunToggle()
    {
        GlobalSettings.getSettingsData().m_bButtonToRun = m_cAnalogueRunToggle.value;
    }

    public void SetSimpleHopToggle()
    {
        GlobalSettings.getSettingsData().m_bSimpleHop = m_cSimpleHopToggle.value;
    }
}
