using UnityEngine;

/// <summary>
/// Scene singleton: the most recently awakened instance wins, and getInstance returns null once it
/// is destroyed.
/// </summary>
public class LevelSettings : MonoBehaviour 
{
	private static LevelSettings m_instance = null;
	public ePickUpType PickUpType;

	//
	//  Min levels controlled by the level settings, and the default min/max light levels
	//
	public float m_AbeLuminance;
	public float m_ElumLuminance;
	public float m_MudNativeLuminance;
	public float m_MudSlaveLuminance;
	public float m_ParamiteLuminance;
	public float m_ScrabLuminance;
	public float m_SligLuminance;
	public float m_SlogLuminance;

    // in bones the level designer has pre-existing meat
    public int m_nMaxNumberOfMeat = 10;


	// Max ragdolls
	public int m_nMaxNumberOfRagdolls = 10;
	public float m_fTimeForRagdollToFadeOffscreen = 10.0f;

	public static LevelSettings getInstance()
	{
		return m_instance;
	}
	
	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		m_instance = null;
	}
}
