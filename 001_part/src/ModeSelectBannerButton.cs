/*
 * A banner button that lights its Light and plays a whoosh while selected, turns the light off on
 * deselection, and plays the mode select sound on press down.
 */
using UnityEngine;

public class ModeSelectBannerButton : MainMenuButton {

    public Light m_light;

    public void Start()
    {
        // The light starts off and stays off until the first selection.
        m_light.enabled = false;
    }
    void OnSelect(bool isSelected)
    {
        if (isSelected)
        {
            AkSoundEngine.PostEvent("Play_fe_ui_canvas_whoosh", m_cMenuController.gameObject);
            m_light.enabled = true;
        }
        else
        {
            m_light.enabled = false;
        }
    }
    void OnPress(bool isDown)
    {
        if (isDown)
        {
            AkSoundEngine.PostEvent("Play_fe_ui_mode_select", m_cMenuController.gameObject);
        }
    }
}
