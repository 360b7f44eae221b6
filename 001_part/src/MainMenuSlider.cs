/*
 * Plays the settings slider tick sound, posted on the menu controller's game object.
 */
using UnityEngine;

public class MainMenuSlider : MenuElement
{

    public void PlayOnChangeSound()
    {
        AkSoundEngine.PostEvent("Play_fe_ui_settings_slider_tick", m_cMenuController.gameObject);

    }
}
