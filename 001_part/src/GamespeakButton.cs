/*
 * A selectable button that switches an optional Light on while selected and sends OnPress and
 * OnClick messages to its own object, so the other components there respond as if it were tapped.
 */
using UnityEngine;

public class GamespeakButton : MonoBehaviour
{
    public Light m_light;
    public bool m_selected;
    public void selectButton(bool chantButton = false)
    {
        // A chant selection skips the select sound and the press-down message, and only lights the
        // button.
        if (!chantButton)
        {
            AkSoundEngine.PostEvent("Play_fe_ui_select", this.gameObject);
            SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
        turnLightOn();
        m_selected = true;
    }
    public void deSelectButton()
    {
        // Press-up is sent before OnClick, so receivers see the release before the click.
        SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        turnLightOff();
        m_selected = false;
    }

    #region Helper function
    private void turnLightOff()
    {
        if (m_light != null)
        {
            m_light.enabled = false;
        }
    }
    private void turnLightOn()
    {
        if (m_light != null)
        {
            m_light.enabled = true;
        }
    }
    #endregion


}
