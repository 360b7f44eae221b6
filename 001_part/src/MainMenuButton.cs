/*
 * A main menu button that swaps the material on a glass ball mesh as it gains or loses selection,
 * plays the enter sound on press, and records pressed keys on the menu controller. Selection
 * highlighting happens only when a gamepad is connected or touch highlighting is enabled. An
 * inactive element is never recoloured here, so a locked look set through SetGlassBallColour by
 * subclasses stays in place.
 */
using UnityEngine;

public class MainMenuButton : MenuElement
{
    #region InspectorSettings
    public UIButtonOffset m_offest;
    public bool m_touchHighlightEnabled;
    public bool m_isOver;
    public bool m_selected;
    public bool m_isPressed;

    /// <summary>
    /// Buttons whose active state toggleButtons flips.
    /// </summary>
    public MainMenuButton[] m_buttonsToToggle;
    public UIEventTrigger m_buttonMessage;
	public UIPlayAnimation m_buttonAnimation;
    public BoxCollider m_collider;

    public Transform m_objGlassBall;
    public Material m_matSelectedMaterial;
    public Material m_matDeSelectedMaterial;
	
	public UILabel m_cLable;

    #endregion
    #region local variables
    bool m_canTriggerEvent = true;
    #endregion

    public virtual void Awake()
    {
        // MenuElement setup runs first, so the controller and the navigation links are cached
        // before the components are looked up.
        base.Awake();

        // These lookups replace any inspector assignments with the components on this same object,
        // and leave null where a component is missing.
        m_offest = GetComponent<UIButtonOffset>();
        m_buttonMessage = GetComponent<UIEventTrigger>();
        m_buttonAnimation = GetComponent<UIPlayAnimation>();
        m_collider = GetComponent<BoxCollider>();
    }


    #region interface funcitons
    //OnSelect is being at the wrong times
    //Activate on move/touch instead
    public void toggleButtons()
    {
        foreach (MainMenuButton button in m_buttonsToToggle)
        {
            // Each button flips on its own, so a mix of shown and hidden buttons stays mixed, in
            // reverse.
            button.gameObject.SetActive(!button.gameObject.activeSelf);
        }

    }
	public override void OnSelect(bool selected)
	{
		if (InputManager.IsGamepadConnected() || m_touchHighlightEnabled)
        {
            if (selected)
            {
                if (m_bElementActive)
                {
                    SetGlassBallColour(m_matSelectedMaterial);
                    if (m_cLable != null)
                    {
                    }
                }
            }
            else
            {
                if (m_bElementActive)
                {
                    SetGlassBallColour(m_matDeSelectedMaterial);
                    if (m_cLable != null)
                    {
                    }
                }
            }
            
            
        }
        // The base call plays the select sound, or for an inactive element passes the last key on.
        base.OnSelect(selected);
	}
	#endregion


    #region on functions
    protected virtual void OnPress(bool isDown)
    {
        // Inactive (locked) buttons make no sound on press.
        if (!m_bElementActive)
            return;



        if (isDown)
        {
            AkSoundEngine.PostEvent("Play_fe_ui_enter", m_cMenuController.gameObject);
        }
    }
    void OnKey(KeyCode key)
    {
        // Stores the key so that a later selection of an inactive element can send it again.
        m_cMenuController.m_eLastKeyCode = key;
    }
    #endregion


    #region helper function

    protected void SetGlassBallColour(Material matColour)
    {
        if (m_objGlassBall != null)
        {
            //assign the material at materials[1] the desired material,which is how unity works with multi material objects
            Material[] mats = m_objGlassBall.renderer.materials;
            // Only the second material slot changes, so the mesh needs at least two materials. The
            // materials getter returns a copy of the array, so the edited array must be assigned
            // back before it takes effect.
            mats[1] = matColour;
            m_objGlassBall.renderer.materials = mats;
        }
    }

    #endregion
}
