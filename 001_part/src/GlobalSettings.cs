/*
 * Holds the player's options in one static Data object shared by every caller; the component only
 * publishes itself as the instance while it exists. Settings are serialised through Data.IO, with
 * later options gated by stream version. getSettingsData and setSettingsData both force four
 * entries of the watched-movie list to true, and setSettingsData also clears the co-op and
 * pre-order skin flags on the object it receives.
 */
using UnityEngine;

public class GlobalSettings : MonoBehaviour
{
	private static GlobalSettings m_cInstance;
	public GlobalSettings()
	{
	}

	public class Data
	{
		public bool m_bVibration;
		public bool m_bCoop;
		public bool m_bButtonToRun;

		public bool m_bSimpleHop;
		
		public float m_fGamma;
		public float m_fResolution;
		
		public bool m_bGlows;
		public bool m_bBlooms;
		public bool m_bLensDirt;
		public bool m_bFog;
		public bool m_bVignetting;
		public bool m_bGraphicsFXAAGamma;
		public bool m_bGraphicsLights;
		
		public Vector2 mNativeResolution;
		
		/// <summary>
		/// Sized 22, so index 21, the highest one forced to true below, is valid.
		/// </summary>
		public bool[] m_lstPlayerWatchedMovie = new bool[22];
		
		public float m_fMasterVolume;
		public float m_fSoundEffectsVolume;
		public float m_fMusicVolume;
		public float m_fVoiceVolume;
		
		public bool m_bSubtitles;
		
		//if true, then use alternate pre-order skin for Abe
		public bool m_bUsingPreorderDLCSkin;
		public bool m_bPlayerSeenAlfDLCMessage;
		
		public Data()
		{
			//set defaults here

			m_bButtonToRun = false;
			m_bSimpleHop = true;
			
			m_bVibration = true;
			m_fGamma = 0.5f;
			m_fResolution = 0.5f;
			m_bGlows = true;
			m_bBlooms = true;
			m_bLensDirt = true;
			m_bFog = true;
			m_bVignetting = true;
			m_bGraphicsFXAAGamma = true;
			m_bGraphicsLights = true;

			m_fMasterVolume = 1;
			m_fSoundEffectsVolume = 1;
			m_fMusicVolume = 1;
			m_fVoiceVolume = 1;
		}
		
		/// <summary>
		/// m_bCoop and mNativeResolution are not serialised. Options added in versions 1 and 2 are
		/// only touched at those versions; on an older read they keep their current values, which
		/// for a freshly built Data are the constructor defaults.
		/// </summary>
		public void IO()
		{
			IOStream.IO(ref m_lstPlayerWatchedMovie);

			IOStream.IO(ref m_bVibration);
			IOStream.IO(ref m_fGamma);
			IOStream.IO(ref m_fResolution);
			IOStream.IO(ref m_bGlows);
			IOStream.IO(ref m_bBlooms);
			IOStream.IO(ref m_bLensDirt);
			IOStream.IO(ref m_bFog);
			IOStream.IO(ref m_bVignetting);
			IOStream.IO(ref m_bGraphicsFXAAGamma);
			IOStream.IO(ref m_bGraphicsLights);
			
			IOStream.IO(ref m_fMasterVolume);
			IOStream.IO(ref m_fSoundEffectsVolume);
			IOStream.IO(ref m_fMusicVolume);
			IOStream.IO(ref m_fVoiceVolume);
			
			IOStream.IO(ref m_bSubtitles);
			
			IOStream.IO( ref m_bUsingPreorderDLCSkin );

			if( IOStream.GetCurrentVersion() >= 1 )
			{
				IOStream.IO( ref m_bPlayerSeenAlfDLCMessage );
			}

			if( IOStream.GetCurrentVersion() >= 2 )
			{
				IOStream.IO( ref m_bButtonToRun );
				IOStream.IO( ref m_bSimpleHop );
			}
		}
	}

	/// <summary>
	/// Built with constructor defaults on first use of the class, so settings are readable before
	/// any Awake runs or any save is loaded.
	/// </summary>
	private static Data m_cData = new Data();
	/// <summary>
	/// Returns null before Awake and after OnDestroy.
	/// </summary>
	public static GlobalSettings getInstance()
	{
		return m_cInstance;
	}

	public static bool IsSimpleHopHack()
	{
		return ( getSettingsData().m_bSimpleHop || !InputManager.IsGamepadConnected() )
				&& !InputManager.isJumpingSlide;
	}

	public static bool ButtonToRunHack()
	{
		return getSettingsData().m_bButtonToRun
				&& InputManager.IsGamepadConnected();
	}

	public static void SetNativeResolution(float w, float h)
	{
		m_cData.mNativeResolution.x = w;
		m_cData.mNativeResolution.y = h;
	}

	public static Vector2 GetNativeResolution()
	{
		return m_cData.mNativeResolution;		
	}

	public static Data getSettingsData()
	{
		// Every call sets these four entries to true again, overriding any value loaded or
		// assigned for them.
		m_cData.m_lstPlayerWatchedMovie[16] = true;
		m_cData.m_lstPlayerWatchedMovie[17] = true;
		m_cData.m_lstPlayerWatchedMovie[20] = true;
		m_cData.m_lstPlayerWatchedMovie[21] = true;
		return m_cData; 
	}

	public static void setSettingsData(Data cData)
	{
		// The passed object is kept by reference, not copied, so the lines below modify the
		// caller's instance.
		m_cData = cData;
		m_cData.m_bCoop = false;
		m_cData.m_bUsingPreorderDLCSkin = false;
		m_cData.m_lstPlayerWatchedMovie[16] = true;
		m_cData.m_lstPlayerWatchedMovie[17] = true;
		m_cData.m_lstPlayerWatchedMovie[20] = true;
		m_cData.m_lstPlayerWatchedMovie[21] = true;
	}	
	
	public static void IO()
	{
		m_cData.IO();
	}	

	// Use this for initialization
	public void Awake()
	{
		m_cInstance = this;

		if (SystemInfo.deviceModel.Equals("NVIDIA SHIELD Android TV"))
		{
			// On one device model, m_fResolution becomes 1080 divided by the screen height, capped
			// at 1: a 2160-pixel screen gives 0.5, and a 720-pixel screen gives 1.
			m_cData.m_fResolution = Mathf.Min(1.0f, 1080.0f / Screen.height);
		}
	}
	
	public void OnDestroy()
	{
		m_cInstance = null;
	}
}
