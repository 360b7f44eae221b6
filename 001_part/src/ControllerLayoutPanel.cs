/*
 * Runs a two-step fade into and out of the controller layout screen, driven by a single overlay
 * colour tween. Playing the tween forward covers the screen; its finish callback then shows or
 * hides the layout object and plays the tween in reverse. The reverse tween's callback notifies
 * the menu controller's object that the transition has ended. Each step clears the tween's
 * receiver and callback before it sets new ones.
 */
using UnityEngine;

public class ControllerLayoutPanel : MainMenuPanel
{
    public TweenColor m_cControllerLayoutOverlay;
    public GameObject m_cLayout;

    public void TransitionToControllerLayout()
    {
        // Clearing first means a callback left over from an earlier step cannot fire on this
        // tween.
        ClearTweenEvent();
        //the Controls Setting Menu fades out, then we...
        m_cControllerLayoutOverlay.PlayForward();
        m_cControllerLayoutOverlay.eventReceiver = gameObject;
        // The callback is a message name sent to the receiver object, so it must match the private
        // method below exactly.
        m_cControllerLayoutOverlay.callWhenFinished = "ActivateLayoutPlane";
    }

    private void ActivateLayoutPlane()
    {
        ClearTweenEvent();
        //the Controller Layout Screen Fades in
        m_cLayout.SetActive(true);
        m_cControllerLayoutOverlay.PlayReverse();
        // The callback now goes to the menu controller's object rather than this panel, which
        // hands control back to the controller once the overlay has cleared.
        m_cControllerLayoutOverlay.eventReceiver = m_cMenuController.gameObject;
        m_cControllerLayoutOverlay.callWhenFinished = "FinishTransition";
    }

    public void TransitionFromControllerLayout()
    {
        ClearTweenEvent();
        m_cControllerLayoutOverlay.PlayForward();
        m_cControllerLayoutOverlay.eventReceiver = gameObject;
        m_cControllerLayoutOverlay.callWhenFinished = "DeactivateLayoutPlane";
    }

    private void DeactivateLayoutPlane()
    {
        ClearTweenEvent();
        m_cLayout.SetActive(false);
        m_cControllerLayoutOverlay.PlayReverse();
        m_cControllerLayoutOverlay.eventReceiver = m_cMenuController.gameObject;
        // This message name differs from the one used when entering, so the controller can tell
        // the two transitions apart.
        m_cControllerLayoutOverlay.callWhenFinished = "FinishFromControllerLayoutTransition";
    }

    private void ClearTweenEvent()
    {
        m_cControllerLayoutOverlay.eventReceiver = null;
        m_cControllerLayoutOverlay.callWhenFinished = string.Empty;
    }
}
