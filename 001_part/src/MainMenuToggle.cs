/*
 * Plays a select or deselect settings sound, chosen by the toggle's current value and posted on
 * the menu controller's object.
 */
using UnityEngine;

public class MainMenuToggle : MenuElement
{
    public UIToggle m_cToggle;
	public void PlayOnChangeSound()
	{
        if (m_cToggle.value)
        {
            AkSoundEngine.PostEvent("Play_fe_ui_settings_select", m_cMenuController.gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Play_fe_ui_settings_deselect", m_cMenuController.gameObject);
        }
	}
}
