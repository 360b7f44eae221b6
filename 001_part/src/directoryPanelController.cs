/*
 * A panel turns about its Z axis between two pages. The rotation is smoothed over one second using
 * a timer from TimerManager, and which of two window objects is active swaps halfway through.
 * startTransition records the target screen and angles, and Update advances the turn and ends it.
 * Init must run first to supply the windows and the base angles that resetPanel returns to.
 */
using UnityEngine;

public class directoryPanelController : MonoBehaviour 
{
	Timer m_transitionTimer;
    public bool isTransitioning { get { return m_isTransitioning; } }
    private bool m_isTransitioning = false;

  	private bool mIsActive = false;

	public bool m_bHasExitButton=true;
	
	private float m_fPanelX;
	private float m_fPanelY;
	private float m_fPanelZ;
	private float m_transitionTime = 1.0f;
	private float m_startZ;
	private float m_targetZ;
	private float m_rotZ;
	private int m_nScreen=1;

	private GameObject m_cWindow1GameObject;
	private GameObject m_cWindow2GameObject;
	private bool m_bHasToggledWindowObjects = false;

    /// <summary>
    /// The optional 90° Z rotation is applied before the base angles are recorded, so resetPanel
    /// returns to the rotated pose.
    /// </summary>
    public void Init( bool startRotated, GameObject window1GameObject, GameObject window2GameObject )
    {
        if( startRotated ) 
        {
            transform.rotation *= Quaternion.Euler( 0, 0, 90 );
        }

		m_cWindow1GameObject = window1GameObject;
		m_cWindow2GameObject = window2GameObject;
		m_nScreen = 1;
		ToggleWindowGameObjects();

		m_fPanelX = transform.eulerAngles.x;
		m_fPanelY = transform.eulerAngles.y;
		m_fPanelZ = transform.eulerAngles.z;
	}

    void Update() 
    {
        // Check to see if we're in a transition.
        if( m_isTransitioning )
        {
            // t is the timer's CountdownDuration divided by the one-second transition time,
            // clamped to 0..1, and the turn ends once that value passes the transition time.
            // Example: turning 90° from 0, at 0.5 s t is 0.5 and SmoothStep gives z = 45.
            float t = Mathf.Clamp01( m_transitionTimer.CountdownDuration / m_transitionTime );
            float z = Mathf.SmoothStep( m_startZ, m_targetZ, t );

			if (!m_bHasToggledWindowObjects)
			{
				// The windows swap once, just past halfway through the turn.
				if ( t > 0.50f )
				{
					ToggleWindowGameObjects();
				}
			}

            transform.eulerAngles = new Vector3( m_fPanelX, m_fPanelY, z );

            if( m_transitionTimer.CountdownDuration > m_transitionTime )
            {
                // We're done with the transition.
                stopTransition();
            }
        }

        if(( mIsActive )&&(m_bHasExitButton))
        {
            InputManager.EnableMenuBackButton();
        }
    }

	private void setActive( )
	{
		mIsActive = true;
		InputManager.DisableHud( );
	}

	private void setInactive( )
	{
		mIsActive = false;
		InputManager.EnableHud( );
	}

	void OnGUI()
	{
        if(( mIsActive )&&(m_bHasExitButton))
        {
            InputManager.DrawExitButton( );
        }
	}
	
	public void startTransition( float rot, int screen )
    {
        // Calls made during a turn are ignored. With rot 0 the screen number is still stored and
        // the vibration plays, but no timer starts, so the windows do not swap.
        if( !m_isTransitioning )
        {
			DoPageTurnVibration();
			m_nScreen = screen;
         	m_bHasToggledWindowObjects = false;
            m_startZ = transform.eulerAngles.z;
            m_targetZ = transform.eulerAngles.z + rot;

            if( m_startZ != m_targetZ ) 
            {
                m_transitionTimer = TimerManager.GetTimer();
                m_transitionTimer.Start();
                m_isTransitioning = true;
            }
        }
    }

    private void stopTransition()
    {
        m_isTransitioning = false;
        // Returns the timer to TimerManager; the panel keeps the last z angle set in Update.
        TimerManager.RemoveTimer( m_transitionTimer );
    }

	private void resetPanel()
	{
		transform.eulerAngles = new Vector3( m_fPanelX, m_fPanelY, m_fPanelZ );
		m_nScreen = 1;
		ToggleWindowGameObjects();
	}

	private void ToggleWindowGameObjects()
	{
		// Does nothing, and leaves the swap flag false, unless both windows are set. Screen values
		// other than 1 or 2 set the flag but leave both windows as they are.
		if ((m_cWindow1GameObject != null) &&
			(m_cWindow2GameObject != null))
		{
			m_bHasToggledWindowObjects = true;
			
			// Page 1:
			if (m_nScreen == 1)
			{
				m_cWindow1GameObject.SetActive(true);
				m_cWindow2GameObject.SetActive(false);
			}
			
			// Page 2:
			else if (m_nScreen == 2)
			{
				m_cWindow1GameObject.SetActive(false);
				m_cWindow2GameObject.SetActive(true);
			}
		}
	}

    protected void DoPageTurnVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.StoryStonePageTurn);
    }
}
