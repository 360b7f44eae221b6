/*
 * Base panel for menu screens built on a swipeable scroll view. Awake caches the scroll view's
 * starting position and the child ScrollViewButtons. Each time the panel is enabled, the scroll
 * view is reset to that position. It also provides background in and out animations and centres
 * the view on whichever UI object is currently selected.
 */
using UnityEngine;

public class ScrollViewPanel : MainMenuPanel
{
    public Animator m_cBackgroundAnimator;

    // all the stuff for scrolllview panels requiring them to be scrolled with swipes
    public UIScrollView m_cScrollView;

    public UICenterOnChild m_cCenter;
    protected Vector3 m_vecPosition;

    public MeshRenderer m_cScreenShotRenderer;
    public Material m_matScreenFirst;
    protected ScrollViewButton[] m_acScrollViewButtons;

    public override void Awake()
    {
        base.Awake();

        // This position is captured once, and OnEnable restores it so every visit starts from the
        // same scroll offset.
        m_vecPosition = m_cScrollView.transform.position;

        // The button list is gathered only once. Unity's default search skips inactive children,
        // and buttons added later are not picked up.
        m_acScrollViewButtons = GetComponentsInChildren<ScrollViewButton>();
    }

    public virtual void OnEnable()
    {
        m_cScrollView.ResetPosition();
        m_cScrollView.transform.position = m_vecPosition;
    }

    public override void SetSelectedObject()
    {
        base.SetSelectedObject();
        CenterOnButton();
    }

    public void AnimateBackgroundIn()
    {
        // DoNotDisable keeps the background visible after "In"; the "Out" variant below disables
        // it when the animation finishes.
        ActiveAnimation AnimateBackground = ActiveAnimation.Play(m_cBackgroundAnimator, "In", AnimationOrTween.Direction.Forward,
                                                                AnimationOrTween.EnableCondition.EnableThenPlay,
                                                                AnimationOrTween.DisableCondition.DoNotDisable);
    }

    public void AnimateBackgroundOut()
    {
        ActiveAnimation AnimateBackground = ActiveAnimation.Play(m_cBackgroundAnimator, "Out", AnimationOrTween.Direction.Forward,
                                                                AnimationOrTween.EnableCondition.EnableThenPlay,
                                                                AnimationOrTween.DisableCondition.DisableAfterForward);
    }

    public void CenterOnButton()
    {
        // Does nothing when no object is selected or when no centring component is assigned.
        if (UICamera.selectedObject != null && m_cCenter)
        {
            m_cCenter.CenterOn(UICamera.selectedObject.transform);
        }
    }

    public void SetScreenShotPlaneMaterial(Material matScreen)
    {
        m_cScreenShotRenderer.material = matScreen;
    }
}
