/*
 * Represents one selectable trial marble on the temple map: it holds links to its neighbours in
 * four directions, a selector object shown when it is selected, and a look-at point the controller
 * moves the camera to. At start it hides its marble if the matching trial flag in App's list for
 * the location is false. It also crossfades a map-section Animator when the controller enters or
 * leaves its area.
 */
using UnityEngine;

public class NativeMapMarble : MonoBehaviour
{
    public NativeMapController m_cNativeMapController;
    public int m_iTrialNumber;
    public Transform m_cMarble;
    public Transform m_cSelector;
    public NativeMapMarble m_cUpInputMarble;
    public NativeMapMarble m_cDownInputMarble;
    public NativeMapMarble m_cLeftInputMarble;
    public NativeMapMarble m_cRightInputMarble;

    public Transform m_cLookAtTransform;
    /// <summary>
    /// Filled in by Start; the controller reads it as the camera target for this trial's map area.
    /// </summary>
    public Vector3 m_vecLookAtPoint;
    public Animator m_cMapSectionAnimator;

    private float m_fHeightOfCamAboveMap;

    void Update()
    {
        // Without a gamepad the selector is hidden every frame, so selection highlights appear
        // only for gamepad play.
        if (!InputManager.IsGamepadConnected())
        {
            m_cSelector.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        FadeOutSelector();

        switch (m_cNativeMapController.m_eLocation)
        {
            case NativeMapController.location.Paramonia:
                // Trial numbers are 1-based: trial 1 reads index 0 of the list.
                if (!(App.getInstance().m_lstParaHubTrials[m_iTrialNumber - 1]))
                {
                    m_cMarble.gameObject.SetActive(false);
                }
                break;

            case NativeMapController.location.Scrabania:
                if (!(App.getInstance().m_lstScrabHubTrials[m_iTrialNumber - 1]))
                {
                    m_cMarble.gameObject.SetActive(false);
                }
                break;
        }

        // This uses the same lowering as the controller's hub point, so the camera keeps the same
        // height gap above this marble's area.
        m_fHeightOfCamAboveMap = Mathf.Abs(m_cLookAtTransform.position.y - this.transform.position.y);
        m_vecLookAtPoint = m_cLookAtTransform.position;
        m_vecLookAtPoint.y -= m_fHeightOfCamAboveMap;
    }

    private void FadeInSelector()
    {
        m_cSelector.gameObject.SetActive(true);
    }

    private void FadeOutSelector()
    {
        m_cSelector.gameObject.SetActive(false);
    }

    public void SelectMarble()
    {
        FadeInSelector();
    }

    public void DeSelectMarble()
    {
        FadeOutSelector();
    }

    /// <summary>
    /// Returns true only when a neighbour is linked in the given direction, and false for an
    /// unlinked one.
    /// </summary>
    public bool CheckInput(NativeMapController.input input)
    {
        switch(input)
        {
            case NativeMapController.input.Up:
                if (m_cUpInputMarble != null)
                {
                    return true;
                }
                break;

            case NativeMapController.input.Down:
                if (m_cDownInputMarble != null)
                {
                    return true;
                }
                break;

            case NativeMapController.input.Left:
                if (m_cLeftInputMarble != null)
                {
                    return true;
                }
                break;

            case NativeMapController.input.Right:
                if (m_cRightInputMarble != null)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public void AnimatePanelUp()
    {
        // A zero-length crossfade switches the section Animator instantly.
        m_cMapSectionAnimator.CrossFade("Native_Map_Moving_Up", 0f);
    }

    public void AnimatePanelDown()
    {
        m_cMapSectionAnimator.CrossFade("Native_Map_Moving_Down", 0f);
    }
}
