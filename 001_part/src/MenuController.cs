/*
 * Drives menu navigation between panels: it shows and hides the settings, sub-settings, controller
 * layout, button layout and confirmation panels, plays their NGUI In and Out animations, and turns
 * input off for the length of each transition. A transition runs in two halves. One method calls
 * StartTransition and starts an animation. The animation's finish callback, named by string, then
 * calls a later method on this object, and input comes back at the end, usually through
 * FinishTransition. Every enable updates m_currentPanel and m_lastPanel, which together form a
 * one-step history that confirmation uses to return to the panel underneath. Start must run before
 * any DisableControls, because it saves the key and axis settings that EnableControls restores.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// The panel that was current before the confirmation animated in is restored before
    /// FinishTransition runs, so the selection lands on that panel and not on the confirmation
    /// panel.
    /// </summary>
    public virtual void FinishConfirmationTransition() {
        m_bIsInConfirmation = false;
        m_currentPanel = m_lastPanel;
        FinishTransition();
    }
    
    /// <summary>
    /// True from DisableControls until the next EnableControls, that is, while a transition is
    /// running.
    /// </summary>
    public bool AreControlsDisabled() {
        return m_bDisabledControls;
    }
    
    #region Inspector settings
    public MenuController.inputs m_input;
    public Camera m_cCamera;
    #endregion
    #region public variables
    public MainMenuPanel m_currentPanel;
    #endregion
    #region protected variables
    /// <summary>
    /// The panel that was current before the latest enablePanel or enablePanelAnimation; only one
    /// step is kept.
    /// </summary>
    protected MainMenuPanel m_lastPanel;
    /// <summary>
    /// Saved copies of NGUI's primary submit and cancel keys and of its axis names, taken in Start
    /// and written back by EnableControls.
    /// </summary>
    protected KeyCode m_submit1;
    protected KeyCode m_cancel1;
    protected string m_horizontalAxis;
    protected string m_verticalAxis;
    protected string m_scrollAxis;
    #endregion
    #region public hide variables
    [HideInInspector]
    public KeyCode m_eLastKeyCode;
    #endregion
    #region Settings panel States
    public MainMenuPanel m_cSettingsTopLevelPanel;
    public SubSettingPanel m_cSettingsSubLevelPanel;
    public ControllerLayoutPanel m_cControllerLayout;
    public ConfirmationPanel m_cConfimationPanel;
    public Transform m_cButtonLayout;
    #endregion
    #region subsetting types
    public enum SubSettingMenu
    {
        None,
        Controls,
        Graphics,
        Audio
    }
    public enum inputs
    {
        mouse,
        keyboard,
        controller,
        touch,
        all
    }
    #endregion
    #region SettingsDepth bools
    /// <summary>
    /// Which sub-settings menu is open. ActivateSubSettingMenu uses it to pick the banner, and
    /// ActivateSettings resets it to None.
    /// </summary>
    protected SubSettingMenu m_eCurrentSubSettingMenu = SubSettingMenu.None;
    public bool m_bIsInConfirmation;
    protected bool m_bIsInControllerLayout;
    protected bool m_isInSubSettings = false;
    public JALVINOMenuLocalisation m_subSettingsLable;
    #endregion
    #region animation variables
    /// <summary>
    /// True from enablePanelAnimation until FinishTransition.
    /// </summary>
    protected bool m_bPanelAnimation = false;
    protected bool m_bDisabledControls;
    #endregion
    #region sound functions
    protected void DoStartNewGameVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.StartNewGame);
    }
    protected void DoScreenChangeVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.FrontEndScreenChange);
    }
    #endregion

    #region GameObject LifeTime

    protected virtual void Start()
    {
        // Initialise NGUI for controller support --------------------
        // Save current event handler mapping
        UICamera.eventHandler.submitKey1 = InputManager.m_eMenuAcceptKeyCode; //io supports multiple types keys but we want to use different keys here(circle is back instead of cross);
        UICamera.eventHandler.cancelKey1 = InputManager.m_eMenuBackKeyCode;

        // The primary keys and axis names are saved here, before any DisableControls can blank
        // them, so EnableControls has values to restore.
        m_submit1 = UICamera.eventHandler.submitKey0;
        m_cancel1 = UICamera.eventHandler.cancelKey0;

        m_horizontalAxis = UICamera.eventHandler.horizontalAxisName;
        m_verticalAxis = UICamera.eventHandler.verticalAxisName;
        m_scrollAxis = UICamera.eventHandler.scrollAxisName;
        
        // Every panel is activated so that InitialiseMenus runs with all menu objects active, and
        // all of them are deactivated again afterwards. Each enablePanel also moves the history,
        // so after Start m_currentPanel is the confirmation panel and m_lastPanel is the
        // controller layout, although both are hidden.
        enablePanel(m_cSettingsTopLevelPanel);
        enablePanel(m_cSettingsSubLevelPanel);
        enablePanel(m_cControllerLayout);
        enablePanel(m_cConfimationPanel);
        m_cSettingsSubLevelPanel.InitialiseMenus();

        setInput();

        //disable pages
        disablePanel(m_cSettingsTopLevelPanel);
        disablePanel(m_cSettingsSubLevelPanel);
        disablePanel(m_cControllerLayout);
        disablePanel(m_cConfimationPanel);

    }



    #endregion
    #region Initialisation
    private void setInput()
    {
        // Touch scheme, with mouse and keyboard events off and controller and touch events on.
        UICamera.currentScheme = UICamera.ControlScheme.Touch;
        UICamera.eventHandler.useMouse = false;
        UICamera.eventHandler.useKeyboard = false;
        UICamera.eventHandler.useController = true;
        UICamera.eventHandler.useTouch = true;
    }


    #endregion
    #region Panel Manipulation

    //ordering
    //SM - StartMenu
    //S - settings
    //O - options
    //ND - newdata
    //LD - LoadData
    //MPA = Movie Player Access hub
    //M - Movie Play
    protected virtual void enablePanelAnimation(MainMenuPanel panel)
    {
        // The panel being replaced becomes m_lastPanel. The new panel is current before its
        // animation starts, so StartTransition or FinishTransition calls made during the animation
        // act on the new panel.
        m_lastPanel = m_currentPanel;
        m_currentPanel = panel;

        // EnableThenPlay activates the panel if it is hidden, and DoNotDisable keeps it shown when
        // the In animation ends.
        ActiveAnimation activeAnimation = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "In", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
        activeAnimation.eventReceiver = this.gameObject;
        // The callback is looked up by name on this object, so renaming FinishTransition breaks
        // the chain and leaves input off.
        activeAnimation.callWhenFinished = "FinishTransition";

        m_bPanelAnimation = true;
    }
    protected virtual void enablePanel(MainMenuPanel panel)
    {
        // Shows the panel at once, with no animation and no change to input, but still shifts the
        // panel history.
        panel.gameObject.SetActive(true);

        m_lastPanel = m_currentPanel;
        m_currentPanel = panel;
    }
    protected virtual void disablePanel(MainMenuPanel panel)
    {
        // Only hides the panel. The current and last panels are left as they are, so
        // m_currentPanel can point at a hidden panel.
        panel.gameObject.SetActive(false);
    }

    //called in unity animations
    public virtual void StartTransition()
    {
        // Input is cut first, so no key or axis event reaches the menu during the animation.
        DisableControls();
        m_currentPanel.TurnOffOffest();
    }
    public virtual void FinishTransition()
    {
        ActiveAnimation ac = m_currentPanel.GetComponent<ActiveAnimation>();
        // Clearing the stored callback stops a later play of this panel's animation from calling
        // FinishTransition again, unless a new callback is set.
        if (ac != null) ac.callWhenFinished = string.Empty;

        m_bPanelAnimation = false;

        EnableControls();
        // The selection goes on whatever panel is current now, so callers must update
        // m_currentPanel before this runs.
        m_currentPanel.SetSelectedObject();
    }
    #endregion
    #region controls
    protected void EnableControls()
    {
        m_bDisabledControls = false;

        //enable events
        UICamera.eventHandler.m_bAllowInput = true;

        //used saved events types
        UICamera.eventHandler.submitKey0 = m_submit1;
        // The secondary keys are read from InputManager again rather than from saved copies, so
        // any change to those key codes during a transition takes effect here.
        UICamera.eventHandler.submitKey1 = InputManager.m_eMenuAcceptKeyCode;
        UICamera.eventHandler.cancelKey0 = m_cancel1;
        UICamera.eventHandler.cancelKey1 = InputManager.m_eMenuBackKeyCode;

        UICamera.eventHandler.horizontalAxisName = m_horizontalAxis;
        UICamera.eventHandler.verticalAxisName = m_verticalAxis;
        UICamera.eventHandler.scrollAxisName = m_scrollAxis;
    }
    protected void DisableControls()
    {
        m_bDisabledControls = true;

        //disable events
        UICamera.eventHandler.m_bAllowInput = false;

        // Keys are set to None and axis names cleared; EnableControls puts them back from the
        // copies saved in Start.
        UICamera.eventHandler.submitKey0 = KeyCode.None;
        UICamera.eventHandler.submitKey1 = KeyCode.None;
        UICamera.eventHandler.cancelKey0 = KeyCode.None;
        UICamera.eventHandler.cancelKey1 = KeyCode.None;

        UICamera.eventHandler.horizontalAxisName = string.Empty;
        UICamera.eventHandler.verticalAxisName = string.Empty;
        UICamera.eventHandler.scrollAxisName = string.Empty;
    }
    #endregion

    #region SharedCall backs
    public void ActivateConfirmation(ConfirmationPanel.ConfirmationType eType,  ConfirmationPanel.OnConfirmationAccept acceptCallback = null, ConfirmationPanel.OnConfirmationCancel cancelCallback = null, GameObject cSelectedObject = null)
    {
        // The flag stays set until FinishConfirmationTransition clears it.
        m_bIsInConfirmation = true;


        // A MainMenuController starts its own variant of the transition in place of the base
        // StartTransition.
        if (this is MainMenuController)
            (this as MainMenuController).StartTransitionNoConfirmation();
        else
            StartTransition();

        // Animating the confirmation panel in makes the panel beneath it m_lastPanel, which
        // FinishConfirmationTransition later restores.
        enablePanelAnimation(m_cConfimationPanel);

        m_cConfimationPanel.FadeOverlayIn();

        m_cConfimationPanel.SetConfirmation(eType, acceptCallback, cancelCallback, cSelectedObject);
    }

    public void BackFromConfirmation()
    {
      

        if (this is MainMenuController)
            (this as MainMenuController).StartTransitionNoConfirmation();
        else
            StartTransition();
        
        m_cConfimationPanel.FadeOverlayOut();
        // Plays Out on the current panel, normally the confirmation panel. DisableAfterForward
        // hides that panel when the animation ends, and then BackFromConfirmationCallback runs.
        ActiveAnimation activeAnimation = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
        activeAnimation.eventReceiver = this.gameObject;
        activeAnimation.callWhenFinished = "BackFromConfirmationCallback";

        // Clearing the selection stops a button behind the overlay from staying selected while the
        // panel leaves.
        UICamera.selectedObject = null;
    }

    public virtual void BackFromConfirmationCallback()
    {
        m_cConfimationPanel.LeaveConfirmationScreen();
    }

    #region Button layout functions
    public void BeginButtonLayout()
    {
        // Plays the exit sound and animates the current panel and the banner out. The layout
        // editor is shown only when the Out animation finishes.
        AkSoundEngine.PostEvent("Play_fe_ui_exit", this.gameObject);
        StartTransition();
        m_cSettingsSubLevelPanel.AnimateBannerOut();
        ActiveAnimation activeAnimation = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
        activeAnimation.eventReceiver = this.gameObject;
        activeAnimation.callWhenFinished = "ActivateButtonLayout";
    }
    public void RestoreDefaultButtonLayout()
    {
        InputManager.SetDefaultTouchLayout();
    }
    public void ButtonLayoutLarger()
    {
        // Each call changes the touch layout scale by a step of 0.1, up or down; any limits are
        // left to InputManager.
        InputManager.TouchLayoutIncScale(0.1f);
    }
    public void ButtonLayoutSmaller()
    {
        InputManager.TouchLayoutIncScale(-0.1f);
    }
    public void EndButtonLayout()
    {
        m_cButtonLayout.gameObject.SetActive(false);
        // Editing ends before the sub-settings menu returns, and that menu reuses
        // m_eCurrentSubSettingMenu for its banner. The settings are saved last, so the edited
        // layout is stored.
        InputManager.EndEditingTouchLayout();

        ActivateSubSettingMenu();
        App.SaveLoadSystem.SerializeSettingsData();

    }
    public void ActivateButtonLayout()
    {
        // This path turns input back on directly, not through FinishTransition, so no panel
        // selection is set while the editor is shown.
        EnableControls();
        m_cButtonLayout.gameObject.SetActive(true);
        InputManager.BeginEditingTouchLayout();
    }


    #endregion
    #region Settings back functions
    public virtual void BackToSettings()
    {
        // The first buttons of the sub-settings menus are reset before leaving, so the next visit
        // starts from them.
        ResetSubSettingsButtons();
        StartTransition();
        m_cSettingsSubLevelPanel.AnimateBannerOut();
        ActiveAnimation activeAnimation = ActiveAnimation.Play(m_currentPanel.m_cAnimator, "Out", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
        activeAnimation.eventReceiver = this.gameObject;
        activeAnimation.callWhenFinished = "ActivateSettings";
        // The flag is cleared at once, before the Out animation ends.
        m_isInSubSettings = false;
    }
    //CALLED from animation timeline only
    public void ActivateSettings()
    {
        enablePanelAnimation(m_cSettingsTopLevelPanel);

        // Returning from any sub-settings menu points the top-level panel's first button at its
        // first entry. With None, the first button is left as it was.
        switch (m_eCurrentSubSettingMenu)
        {
            case SubSettingMenu.Controls:
                m_cSettingsTopLevelPanel.updateFirstButton(m_cSettingsTopLevelPanel.m_buttons[0]);
                break;
            case SubSettingMenu.Graphics:
                m_cSettingsTopLevelPanel.updateFirstButton(m_cSettingsTopLevelPanel.m_buttons[0]);
                break;
            case SubSettingMenu.Audio:
                m_cSettingsTopLevelPanel.updateFirstButton(m_cSettingsTopLevelPanel.m_buttons[0]);
                break;
        }

        // Reset so that the next return to the top level does not repeat the first-button change.
        m_eCurrentSubSettingMenu = SubSettingMenu.None;
    }
    #endregion
    #region Settings functions
    protected void ActivateSubSettingMenu()
    {
        m_isInSubSettings = true;
        enablePanelAnimation(m_cSettingsSubLevelPanel);
        // The banner is chosen from m_eCurrentSubSettingMenu, so callers must set it first, as the
        // three SettingsTo methods do.
        m_cSettingsSubLevelPanel.AnimateBannerIn(m_eCurrentSubSettingMenu);
    }
    public void SettingsToControls()
    {
        m_eCurrentSubSettingMenu = SubSettingMenu.Controls;
        // The sub-settings title is switched by localisation key before the panel animates in.
        m_subSettingsLable.SetKey("jaw_controls");
        ActivateSubSettingMenu();
    }
    public void SettingsToGraphics()
    {
        m_eCurrentSubSettingMenu = SubSettingMenu.Graphics;
        m_subSettingsLable.SetKey("fend_graphics");
        ActivateSubSettingMenu();
    }
    public void SettingsToAudio()
    {
        m_eCurrentSubSettingMenu = SubSettingMenu.Audio;
        m_subSettingsLable.SetKey("fend_audio");
        ActivateSubSettingMenu();
    }
    

    #endregion
    #region controller layout functions
    public void ActivateControllerLayout()
    {
       
        // Input is cut and the layout panel is shown without animation; the panel's own transition
        // then takes over. The selection is cleared so no settings button stays highlighted.
        StartTransition();
        m_bIsInControllerLayout = true;
        enablePanel(m_cControllerLayout);
        m_cControllerLayout.TransitionToControllerLayout();
        UICamera.selectedObject = null;

    }
    protected void BackFromControllerLayout()
    {
        StartTransition();
        // Input stays off until FinishFromControllerLayoutTransition runs.
        m_cControllerLayout.TransitionFromControllerLayout();
     
    }
    public virtual void FinishFromControllerLayoutTransition()
    {
        // FinishTransition runs while the controller layout is still current, so input comes back
        // and that panel's selection is set before the panel is hidden.
        FinishTransition();
        m_bIsInControllerLayout = false;
        disablePanel(m_cControllerLayout);
       

        // The sub-settings panel becomes current again and focus moves to the controls menu's
        // controller layout button. The cast expects m_cControlsMenu to be a
        // ControlsSubSettingMenu.
        enablePanel(m_cSettingsSubLevelPanel);
        UICamera.selectedObject = (m_cSettingsSubLevelPanel.m_cControlsMenu as ControlsSubSettingMenu).m_cControllerLayoutButton;
    }
    public virtual void FinishFromPauseMenuControllerLayoutTransition()
    {
        // Only hides the current panel; the panel history and the input state are left as they
        // are.
        disablePanel(m_currentPanel);
    }
    #endregion
    protected void ResetSubSettingsButtons()
    {
        m_cSettingsSubLevelPanel.ResetFirstButton();
    }
    #endregion
}
