/*
 * Base menu panel: on Awake it collects every MainMenuButton beneath it and remembers the
 * inspector's focus button. SetSelectedObject turns each button's m_offest on and gives UICamera
 * focus to the current first button, and TurnOffOffest switches the offsets off again.
 */
using UnityEngine;

public class MainMenuPanel : MonoBehaviour
{
	public MenuController	m_cMenuController;
	
	public MainMenuButton[]	m_buttons;
	
	public MainMenuButton m_firstButton;
	
	MainMenuButton	m_cInitialFirstButton;
	
	public Animator	m_cAnimator;
	
	// Use this for initialization
	public virtual  void Awake()
	{
		m_buttons = GetComponentsInChildren<MainMenuButton>();
		
		// Stored so that ResetFirstButton can restore the inspector choice after updateFirstButton
		// has changed it.
		m_cInitialFirstButton = m_firstButton;
	}
	
	public virtual void SetSelectedObject()
	{
		if (m_buttons != null)
		{
			foreach (MainMenuButton button in m_buttons)
			{
				if (button.m_offest != null)
				{
					button.m_offest.enabled = true;
				}
			}
		}
		
		if (m_firstButton != null)
		{
			UICamera.selectedObject = m_firstButton.gameObject;
		}
	}
	
	public void TurnOffOffest()
	{
		if (m_buttons != null)
		{
			foreach (MainMenuButton button in m_buttons)
			{
				if (button.m_offest != null)
				{
					button.m_offest.enabled = false;
				}
			}
		}
	}
	
	public void updateFirstButton(MainMenuButton button)
	{
		// If the button's element is inactive, the focus target is cleared, and SetSelectedObject
		// then selects nothing.
		if(button.m_bElementActive)
			m_firstButton = button;
		else
			m_firstButton = null;
	}
	
	public void ResetFirstButton()
	{
		m_firstButton = m_cInitialFirstButton;
	}
	
	public void ResetMenuButtons()
	{
		foreach(MainMenuButton button in m_buttons)
		{
			button.AddElementBackToMenu();
		}
	}
}
