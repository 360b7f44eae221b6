/*
 * Reflects live gamespeak input on the tutorial screen by highlighting one of three buttons: right
 * while the alt input is held, chant while chant is held, and left otherwise. Update polls the
 * input every frame and calls the select methods.
 */
using UnityEngine;

	
	/// This Display the gamespeak control on the tutoril screen**
	public class GamespeakPanel : MainMenuPanel {	
		public GamespeakButton m_left;
		public GamespeakButton m_right;
		public GamespeakButton m_chant;
		
    	// Update is called once per frame
    	void Update () {			
      		// The checks run in this order, so chant wins when both inputs are held: startChant
      		// deselects the right button straight after.
      		if( InputManager.GameSpeakAltRaw() && !m_chant.m_selected) //Alt
			{			
				selectRight();
			}
			
			if( InputManager.Chant() )
			{  
				startChant();
			}
			else
			{
				stopChant();
			}
			
			if( !InputManager.GameSpeakAltRaw() && !InputManager.Chant() ) //Normal
			{
				selectLeft();
			}
		}
		
		void selectRight() {
			// Each select method acts only when its button is not already selected, so held input
			// does not reselect every frame.
			if( !m_right.m_selected ) 
			{
				m_right.selectButton(false);
				m_left.deSelectButton();
				m_chant.deSelectButton();
			}
		}
		
		void selectLeft() 
		{
			if( !m_left.m_selected )
			{
				m_left.selectButton(false);
				m_right.deSelectButton();
				m_chant.deSelectButton();
			}
		}
		
		void startChant() 
		{
			if( !m_chant.m_selected ) 
			{
				m_chant.selectButton(true);
				m_right.deSelectButton();
				m_left.deSelectButton();
			}
		}
		
		void stopChant() 
		{
			if( m_chant.m_selected ) 
			{
				m_chant.deSelectButton();
				
				// While alt is held, left is not selected here, and the right button is left to
				// the alt branch of Update.
				if( !InputManager.GameSpeakAltRaw() )
				{
					m_left.selectButton(false);
				}
			}
		}
		
		/// <summary>
		/// Each time the panel is shown, it starts with the left button highlighted.
		/// </summary>
		void OnEnable() 
		{
			//enable button to grey
			m_left.selectButton(false);
			m_right.deSelectButton();
			m_chant.deSelectButton();
		}
	}
