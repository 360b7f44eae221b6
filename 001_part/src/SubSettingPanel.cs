/*
 * Hosts the controls, graphics and audio sub-menus, and only one of them, the current menu, is
 * shown at a time. AnimateBannerIn makes the chosen menu current, which deactivates all three
 * menus and then activates and re-initialises the chosen one. It then plays the banner "In"
 * animation, whose completion fades that menu in. AnimateBannerOut fades the current menu out at
 * once and plays the banner "Out" with no callback.
 */
using UnityEngine;

public class SubSettingPanel : MainMenuPanel
{
    public Animator m_cBannerAnimator;

    public SubSettingMenu m_cControlsMenu;
    public SubSettingMenu m_cGraphicsMenu;
    public SubSettingMenu m_cAudioMenu;

    private SubSettingMenu m_cCurrentMenu;

    MenuController.SubSettingMenu m_eSettingsMenu;
    bool m_bFadeMenuOut;
    bool m_bFadeMenuIn;

    Timer m_cFadeTimer = TimerManager.GetTimer(false);
    float m_fFadeTime = 0.2f;

    public override void Awake()
    {
        base.Awake();

        m_cCurrentMenu = m_cControlsMenu;
        // Activating each menu and then deactivating it makes Unity run each menu's Awake, which
        // sets its panel alpha to 0, even though all three start hidden.
        m_cControlsMenu.gameObject.SetActive(true);
        m_cGraphicsMenu.gameObject.SetActive(true);
        m_cAudioMenu.gameObject.SetActive(true);

        m_cControlsMenu.gameObject.SetActive(false);
        m_cGraphicsMenu.gameObject.SetActive(false);
        m_cAudioMenu.gameObject.SetActive(false);
    }

    public void InitialiseMenus()
    {
        m_cControlsMenu.InitialiseMenu();
        m_cGraphicsMenu.InitialiseMenu();
        m_cAudioMenu.InitialiseMenu();
    }

    public override void SetSelectedObject()
    {
        // Gives focus to the first element of whichever menu is current. Before any switch, that
        // is the controls menu.
        UICamera.selectedObject = m_cCurrentMenu.m_cFirstElement.gameObject;
    }

    public void AnimateBannerIn(MenuController.SubSettingMenu eSettingsMenu)
    {
        m_eSettingsMenu = eSettingsMenu;
        SetCurrentMenu();

        ActiveAnimation AnimateBanner = ActiveAnimation.Play(m_cBannerAnimator, "In", AnimationOrTween.Direction.Forward,
                                                                AnimationOrTween.EnableCondition.EnableThenPlay,
                                                                AnimationOrTween.DisableCondition.DoNotDisable);

        // When the banner animation finishes, "FadeMenuIn" is sent to the current menu's object.
        AnimateBanner.eventReceiver = m_cCurrentMenu.gameObject;
        AnimateBanner.callWhenFinished = "FadeMenuIn";
    }

    public void AnimateBannerOut()
    {
        m_cCurrentMenu.FadeMenuOut();
        ActiveAnimation AnimateBanner = ActiveAnimation.Play(m_cBannerAnimator, "Out", AnimationOrTween.Direction.Forward,
                                                                AnimationOrTween.EnableCondition.EnableThenPlay,
                                                                AnimationOrTween.DisableCondition.DisableAfterForward);
        // The callback is cleared so that a "FadeMenuIn" set by an earlier AnimateBannerIn cannot
        // fire after the menu has been faded out.
        AnimateBanner.eventReceiver = null;
        AnimateBanner.callWhenFinished = string.Empty;
    }

    private void SetCurrentMenu()
    {
        m_cControlsMenu.DeActivateMenu();
        m_cGraphicsMenu.DeActivateMenu();
        m_cAudioMenu.DeActivateMenu();

        // A value that matches none of the cases keeps the previous current menu, and that menu is
        // reactivated below.
        switch (m_eSettingsMenu)
        {
            case MenuController.SubSettingMenu.Controls:
                m_cCurrentMenu = m_cControlsMenu;
                break;
            case MenuController.SubSettingMenu.Graphics:
                m_cCurrentMenu = m_cGraphicsMenu;
                break;
            case MenuController.SubSettingMenu.Audio:
                m_cCurrentMenu = m_cAudioMenu;
                break;
        }
        m_cCurrentMenu.ActivateMenu();
    }
}
