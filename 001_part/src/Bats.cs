using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Switches a group of child Bat objects off when Abe is far from their average position and back
/// on when he returns, rechecking distance every frame once enabled.
/// </summary>
public class Bats : MonoBehaviour
{
	private bool m_bCanGetOnScreenFlag = true;
	private const float TIME_SLICE_RETEST_OFFSCREEN = 15f;

	private Bat[] m_bats;
	private Vector3 m_vAveragePosition;
	private float m_fAbeDistance;
	
	private bool m_bTimeSliceDebugLogEnable = false;
    private string m_sDebugParentName = "";
	private int m_nDebugAbeDistance = 0;

	// Custom Begin

	private bool m_bTimeSliceCustomLevelAtUpdateEnable = false;
	private bool m_bTimeSliceCustomLevelAtUpdateFlag = false;
	private int m_nTimeSliceCustomLevelAtUpdateCount = 0;

	// Custom End

	// Variables for Time Slicing Optimization Start
	public bool m_bTimeSliceProximityActivationEnable = false;
	private bool m_bTimeSliceOffScreen = false;
	private List<bool> m_blProximityWasActive;

	private float m_fTimeSliceDeltaTime;
	// Variables for Time Slicing End
    
	// Use this for initialization
	void Start()
	{
		// Gets bat reference
		m_bats = GetComponentsInChildren<Bat>();
		// The average is taken once at Start, so bats that fly away later are still measured from
		// their starting centre.
		m_vAveragePosition = new Vector3( 0.0f, 0.0f, 0.0f );

		for(int i = 0; i < m_bats.Length; i++)
		{
			m_vAveragePosition.x += m_bats[i].transform.position.x;
			m_vAveragePosition.y += m_bats[i].transform.position.y;
			m_vAveragePosition.z += m_bats[i].transform.position.z;
		}
		
		// Guards the divide when there are no Bat children; the centre then stays at the world
		// origin.
		if(m_bats.Length > 0)
		{
			m_vAveragePosition.x /= m_bats.Length;
			m_vAveragePosition.y /= m_bats.Length;
			m_vAveragePosition.z /= m_bats.Length;
		}
	
		// Added for debug purposes
		if(m_bTimeSliceDebugLogEnable)
		{
			// Assumes this object has a parent; with debug logging on and no parent this line
			// throws.
			m_sDebugParentName = gameObject.transform.parent.name;
		}

		// Time Slice Variables for Optimization
		m_bTimeSliceProximityActivationEnable = false;

		// Custom Begin
		if(m_bTimeSliceCustomLevelAtUpdateEnable) m_bTimeSliceCustomLevelAtUpdateFlag = true;
		// Custom End

		// Turns on Time slicing
		if(m_bTimeSliceProximityActivationEnable)
		{
			RunProximityActivation();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Custom Begin
		if(m_bTimeSliceCustomLevelAtUpdateEnable && m_bTimeSliceCustomLevelAtUpdateFlag)
        {
            // Flag
			m_bTimeSliceCustomLevelAtUpdateFlag = false;

			// Test: Is this the correct level?
			if( App.getInstance().GetCurrentLevelName() == LevelList.ScriptedEventLevels.FreeFireZone.ToString( ) )
			{
				// Checks to see if we're already done this initialization process, this might not be needed after all, but to be safe, keep the limit
				if(m_bTimeSliceProximityActivationEnable == false)
				{
					// Turn on Proximity Function Handler here
					m_bTimeSliceProximityActivationEnable = true;
				}
			}
		}
		// Custom End



		// Checks if enabled
		if(m_bTimeSliceProximityActivationEnable)
		{
			// Call function to run proximity times lice optimization tests
			RunProximityActivation();
		}
	}
	
	
	// Runs proximity detection for game objects to disable
	public void RunProximityActivation()
	{
		// Validates if time slicing is enabled, for optimization purposes
		if(m_bTimeSliceProximityActivationEnable)
		{
			// Hysteresis: while off, Abe must come within 15 units to switch back on; while on, he
			// must leave 17 units to switch off, so standing near the edge does not toggle every
			// frame.
			if(m_bTimeSliceOffScreen)
			{
				UpdateOffscreenStatus(false);
			}
			else
			{
				UpdateOffscreenStatus(true);
			}
			
			// Distance Range Debug Band Output
			if(m_bTimeSliceDebugLogEnable)
			{
				m_nDebugAbeDistance = (int)(m_fAbeDistance) / 20;
			}
			
			// Keeps track of previous state for Time Sliced Objects that are Static or Manager based Objects
			// Turns off object if player is too far
			if(m_bTimeSliceOffScreen == false)
			{
				// Accumulated only while the bats are on screen and never read or reset here.
				m_fTimeSliceDeltaTime += Time.deltaTime;

				if(m_bCanGetOnScreenFlag == false)
				{
					// Set before deactivating so the next frame takes the reactivation branch once
					// Abe is back in range.
					m_bTimeSliceOffScreen = true;

					// Deactivate all children
					ProximityDeactivateAll();
				}
			}
			// If player if in close proximity then turns on objects
			else if(m_bCanGetOnScreenFlag == true)	
			{
				// Only reached when currently off and Abe is back inside the 15 unit retest
				// radius.
				m_bTimeSliceOffScreen = false;
				
				// Switches back non-statics objects if they are active
				ProximityActivateAllNotDead();
			}
		}
	}
	
	
	// Updates Off Screen Status, flag to determine if object is close to Abe
	void UpdateOffscreenStatus(bool useLargerRange = true)
	{
		// Updates to see if player is in range
		m_bCanGetOnScreenFlag = true;

		// Uses larger range especially for Ears Listening, which can see the objects even past Camera Frustrum
		float fRadius = 17f;
		// A false argument selects the tighter 15 unit radius used while the bats are switched
		// off.
		if(!useLargerRange)
			fRadius = TIME_SLICE_RETEST_OFFSCREEN;

		// Translates the position data to the actual array     
		m_fAbeDistance = Vector3.Distance( m_vAveragePosition, App.abe.CentrePoint );

		// Checks if the game object itself is still close enough to Abe and if it's active
		if(m_fAbeDistance > fRadius)
		{
			// Strictly greater, so a distance of exactly the radius still counts as in range.
			m_bCanGetOnScreenFlag = false;
		}
	}
	
	
	// Deactivates all enemies, helps with optimization
	void ProximityDeactivateAll()
	{
		// Deactivates every bat that is still active
		for(int i = 0; i < m_bats.Length; i++)
		{
		    // Skips bats already inactive so SetActive is not called on them again.
		    if (m_bats[i].gameObject.activeSelf)
		    {
		        m_bats[i].gameObject.SetActive(false);
		    }
		}
	}

	
	// Activate when in close proximity once again, helps with optimization
	void ProximityActivateAllNotDead()
	{
		// Activates bats that are not dead, deactivates the others
		for(int i = 0; i < m_bats.Length; i++)
		{
			// Only living bats whose AI is active come back; dead or AI-disabled ones are forced
			// off so reactivation never revives them.
			if(m_bats[i].Dead == false && m_bats[i].m_activeAI)
			{
				// Switching visualization for those not in sight
				if(m_bats[i].gameObject.activeSelf == false)
				{
					m_bats[i].gameObject.SetActive(true);
				}
			}
			// Check for dead objects to not proxiated back on
			else if(m_bats[i].gameObject.activeSelf)
			{
				m_bats[i].gameObject.SetActive(false);
			}
		}
	}
	
	
	// Notifies the game object that it should restore back to its saved state
	public bool NotifyRestore()
	{
		// Bats exception case
		// If still offscreen (unlikely) and Abe (most certainly no longer in this spot)
		if(m_bTimeSliceOffScreen == false)
		{
			// Both branches do the same thing: after a restore the living bats are always switched
			// back on regardless of the stored off-screen flag.
			ProximityActivateAllNotDead(); // Switch on only those not dead
		}
		else // Bats were already off screen (unlikely) and Abe (most certainly no longer in this spot)
		{
			ProximityActivateAllNotDead(); // Switch on only those not dead
		}
		
		// Returns whether the bats are on screen
		return m_bTimeSliceOffScreen == false;
	}
	
}
