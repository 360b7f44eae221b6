/*
 * Blends sky plane settings while the player is inside this object's box trigger. Each Update maps
 * the player into the box's local space and turns the position along x, or along y when
 * m_bVertical is set, into a fraction through the chosen Interpolation function. It lerps the two
 * end settings into a SkyPlaneSettings component added in Awake and copies the enabled fields to
 * the sky plane. When the player leaves, one last update snaps the sky to whichever end setting
 * lies on that side of the box middle. Nothing more is applied until the player enters again.
 */
using UnityEngine;
 
[RequireComponent (typeof (BoxCollider))]
public class SkyPlaneTrigger : MonoBehaviour
{
	// -------------------------------------------------------------
	// Public Member Data
	// -------------------------------------------------------------
	
	public SkyPlane m_cSkyPlane;
	/// <summary>
	/// False blends along the box's local x axis, from left to right; true blends along local y,
	/// from bottom to top.
	/// </summary>
	public bool m_bVertical;
	
	/// <summary>
	/// Each flag decides whether ApplyBlendSettings copies that value; disabled fields keep
	/// whatever the sky plane already has.
	/// </summary>
	public bool m_bEnableAltitude = true;
	public bool m_bEnableCloudHeight = true;
	public bool m_bEnableZenithColor = true;
	public bool m_bEnableHorizonColor = true;
	public bool m_bEnableCloudColor = true;
	
	public SkyPlaneSettings m_cLeftOrBottomSettings;
	public SkyPlaneSettings m_cRightOrTopSettings;
	
	public Interpolation.Method m_eInterpolationMethod = Interpolation.Method.Linear;
	
	// -------------------------------------------------------------
	// Private Member Data
	// -------------------------------------------------------------
	
	private BoxCollider m_cSkyPlaneTriggerVolume;
	/// <summary>
	/// True after an update with the player inside, so the exit snap happens once for each exit.
	/// </summary>
	private bool m_bSetExitValues;
	
	private SkyPlaneSettings m_cSkyPlaneSettingsCurrent;
	
	
	// -------------------------------------------------------------------
	// Method:		Awake
	// Description:	Good time to call other gameobjects, add requests to engines or conntect events.
	// -------------------------------------------------------------------
	public void Awake()
	{
		m_cSkyPlaneTriggerVolume = GetComponent<BoxCollider>();
		// Added at runtime as scratch storage for the blended values.
		m_cSkyPlaneSettingsCurrent = gameObject.AddComponent<SkyPlaneSettings>();
		// Forced to a trigger, so the player passes through without a collision.
		m_cSkyPlaneTriggerVolume.isTrigger = true;
	}
	
	// -------------------------------------------------------------------
	// Method:		Update
	// Description:	Update every frame.  Can be used to look for a change in a flag, or poll something.
	// -------------------------------------------------------------------
	public void Update()
	{
		if (App.Player != null)
		{
			Vector3 v3TriggerVolumeLocalPos;
			v3TriggerVolumeLocalPos = transform.InverseTransformPoint(App.Player.transform.position);
			
			if(!m_bVertical)
			{
				// The box extent along local x in the collider's own coordinates: for example,
				// center.x 0 and size.x 10 give -5 to 5.
				float fLevelMinS = m_cSkyPlaneTriggerVolume.center.x - m_cSkyPlaneTriggerVolume.size.x * 0.5f;
				float fLevelMaxS = m_cSkyPlaneTriggerVolume.center.x + m_cSkyPlaneTriggerVolume.size.x * 0.5f;
				
				//check if inside the volume
				if(m_cSkyPlaneTriggerVolume.bounds.Contains(App.Player.transform.position))
				{
					m_bSetExitValues = true;
					// The enum value indexes the function table, and the function gets the
					// distance from the low edge and the full width: with -5 to 5 and the player
					// at local x 2.5, it receives 7.5 and 10.
					float fLevelPercentage = Interpolation.Functions[(int)m_eInterpolationMethod]((v3TriggerVolumeLocalPos.x - fLevelMinS), (fLevelMaxS - fLevelMinS));
					CalculateBlendSettings(fLevelPercentage);
					ApplyBlendSettings(m_cSkyPlaneSettingsCurrent);
				}
				else if(m_bSetExitValues)
				{
					m_bSetExitValues = false;
					// With -5 to 5, a player who leaves at local x -6 gets the left settings and
					// one at 6 gets the right settings.
					if (v3TriggerVolumeLocalPos.x < (fLevelMinS + fLevelMaxS) * 0.5f)
					{
						ApplyBlendSettings(m_cLeftOrBottomSettings);
					}
					else
					{
						ApplyBlendSettings(m_cRightOrTopSettings);
					}
				} 
			}
			else
			{
				// Same as the horizontal case, using the box's y centre and height.
				float fLevelMinS = m_cSkyPlaneTriggerVolume.center.y - m_cSkyPlaneTriggerVolume.size.y * 0.5f;
				float fLevelMaxS = m_cSkyPlaneTriggerVolume.center.y + m_cSkyPlaneTriggerVolume.size.y * 0.5f;
				
				//check if inside the volume
				if(m_cSkyPlaneTriggerVolume.bounds.Contains(App.Player.transform.position))
				{
					m_bSetExitValues = true;
					float fLevelPercentage = Interpolation.Functions[(int)m_eInterpolationMethod]((v3TriggerVolumeLocalPos.y - fLevelMinS), (fLevelMaxS - fLevelMinS));
					CalculateBlendSettings(fLevelPercentage);
					ApplyBlendSettings(m_cSkyPlaneSettingsCurrent);
				}
				else if(m_bSetExitValues)
				{
					m_bSetExitValues = false;
					if (v3TriggerVolumeLocalPos.y < (fLevelMinS + fLevelMaxS) * 0.5f)
					{
						ApplyBlendSettings(m_cLeftOrBottomSettings);
					}
					else
					{
						ApplyBlendSettings(m_cRightOrTopSettings);
					}
				} 
			}

		}
	}
		
	private void CalculateBlendSettings(float fPercentage)
	{
		// Unity object truthiness skips blending when either end is unassigned or destroyed, which
		// leaves the last blended values in place.
		if (m_cLeftOrBottomSettings && m_cRightOrTopSettings)
		{
			// Mathf.Lerp and Color.Lerp clamp the fraction to 0..1, so results outside that range
			// hold the end values.
			m_cSkyPlaneSettingsCurrent.m_fAltitude = Mathf.Lerp(m_cLeftOrBottomSettings.m_fAltitude, m_cRightOrTopSettings.m_fAltitude, fPercentage);
			m_cSkyPlaneSettingsCurrent.m_fCloudHeight = Mathf.Lerp(m_cLeftOrBottomSettings.m_fCloudHeight, m_cRightOrTopSettings.m_fCloudHeight, fPercentage);
			m_cSkyPlaneSettingsCurrent.m_cZenithColor = Color.Lerp(m_cLeftOrBottomSettings.m_cZenithColor, m_cRightOrTopSettings.m_cZenithColor, fPercentage);
			m_cSkyPlaneSettingsCurrent.m_cHorizonColor = Color.Lerp(m_cLeftOrBottomSettings.m_cHorizonColor, m_cRightOrTopSettings.m_cHorizonColor, fPercentage);
			m_cSkyPlaneSettingsCurrent.m_cCloudColor = Color.Lerp(m_cLeftOrBottomSettings.m_cCloudColor, m_cRightOrTopSettings.m_cCloudColor, fPercentage);
		}
	}
	
	private void ApplyBlendSettings (SkyPlaneSettings cSkyPlaneSettings)
	{
		// Null or destroyed settings apply nothing, and the material is not touched either.
		if (cSkyPlaneSettings)
		{
			if (m_bEnableAltitude)
			{
				m_cSkyPlane.m_altitude = cSkyPlaneSettings.m_fAltitude;
			}
			
			if (m_bEnableCloudHeight)
			{
				m_cSkyPlane.m_fCloudHeight = cSkyPlaneSettings.m_fCloudHeight;
			}
			
			if (m_bEnableZenithColor)
			{
				m_cSkyPlane.m_zenithColor = cSkyPlaneSettings.m_cZenithColor;
			}
			
			if (m_bEnableHorizonColor)
			{
				m_cSkyPlane.m_horizonColor = cSkyPlaneSettings.m_cHorizonColor;
			}
			
			if (m_bEnableCloudColor)
			{
				m_cSkyPlane.m_cloudColor = cSkyPlaneSettings.m_cCloudColor;
			}
			
			// Runs once after all enabled fields are copied.
			m_cSkyPlane.SetMaterialProperties();
		}
	}
}
