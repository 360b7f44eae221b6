// Stand-in for Wwise's AkSoundEngine (Audiokinetic Wwise Unity integration): plays nothing; calls succeed, posted events get playing ids, and the events posted, switches, RTPC values and attenuation factors set are kept in StandIn* tables that tests can read.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
	/// <summary>
	/// Stand-in only: switch group to switch state, per game object.
	/// </summary>
	public static readonly Dictionary<GameObject, Dictionary<string, string>> StandInSwitches = new Dictionary<GameObject, Dictionary<string, string>>();

	/// <summary>
	/// Stand-in only: global RTPC values by name.
	/// </summary>
	public static readonly Dictionary<string, float> StandInRTPCValues = new Dictionary<string, float>();

	/// <summary>
	/// Stand-in only: every event posted, in order, with the object it was posted on.
	/// </summary>
	public static readonly List<KeyValuePair<string, GameObject>> StandInPostedEvents = new List<KeyValuePair<string, GameObject>>();

	/// <summary>
	/// Stand-in only: attenuation scaling factor, per game object.
	/// </summary>
	public static readonly Dictionary<GameObject, float> StandInAttenuationScalingFactors = new Dictionary<GameObject, float>();

	/// <summary>
	/// Loaded banks by name, with their ids.
	/// </summary>
	static readonly Dictionary<string, uint> s_dicLoadedBanks = new Dictionary<string, uint>();

	static uint s_nLastPlayingID;
	static uint s_nLastBankID;

	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
	{
		StandInPostedEvents.Add(new KeyValuePair<string, GameObject>(in_pszEventName, in_gameObjectID));
		return ++s_nLastPlayingID;
	}

	/// <summary>
	/// With AK_EndOfEvent in the flags the callback gets the end of the event on a later frame, with
	/// the cookie and the playing id.
	/// </summary>
	public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
	{
		StandInPostedEvents.Add(new KeyValuePair<string, GameObject>(in_pszEventName, in_gameObjectID));
		uint nPlayingID = ++s_nLastPlayingID;
		if ((in_uFlags & (uint)AkCallbackType.AK_EndOfEvent) != 0 && in_pfnCallback != null)
		{
			AkEndOfEventPump.Queue(in_pfnCallback, in_pCookie, nPlayingID);
		}
		return nPlayingID;
	}

	public static AKRESULT PostTrigger(string in_pszTrigger, GameObject in_gameObjectID)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetSwitch(string in_pszSwitchGroup, string in_pszSwitchState, GameObject in_gameObjectID)
	{
		if (in_gameObjectID != null)
		{
			Dictionary<string, string> dicSwitches;
			if (!StandInSwitches.TryGetValue(in_gameObjectID, out dicSwitches))
			{
				dicSwitches = new Dictionary<string, string>();
				StandInSwitches[in_gameObjectID] = dicSwitches;
			}
			dicSwitches[in_pszSwitchGroup] = in_pszSwitchState;
		}
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value)
	{
		StandInRTPCValues[in_pszRtpcName] = in_value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetAttenuationScalingFactor(GameObject in_GameObjectID, float in_fAttenuationScalingFactor)
	{
		StandInAttenuationScalingFactors[in_GameObjectID] = in_fAttenuationScalingFactor;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetGameObjectOutputBusVolume(GameObject in_emitterID, float in_fControlValue)
	{
		return AKRESULT.AK_Success;
	}

	public static void StopAll(GameObject in_gameObjectID)
	{
	}

	public static AKRESULT LoadBank(string in_pszString, int in_memPoolId, out uint out_bankID)
	{
		if (!s_dicLoadedBanks.TryGetValue(in_pszString, out out_bankID))
		{
			out_bankID = ++s_nLastBankID;
			s_dicLoadedBanks[in_pszString] = out_bankID;
		}
		return AKRESULT.AK_Success;
	}

	public static AKRESULT UnloadBank(string in_pszString, IntPtr in_pInMemoryBankPtr)
	{
		s_dicLoadedBanks.Remove(in_pszString);
		return AKRESULT.AK_Success;
	}
}

/// <summary>
/// Hidden object, made on first use and kept across level loads, whose Update hands end-of-event
/// callbacks on from the frame after the event was posted.
/// </summary>
class AkEndOfEventPump : MonoBehaviour
{
	struct PendingCallback
	{
		public AkCallbackManager.EventCallback m_cCallback;
		public object m_cCookie;
		public uint m_nPlayingID;
		public int m_nFrame;
	}

	static AkEndOfEventPump s_cInstance;

	List<PendingCallback> m_lstPending = new List<PendingCallback>();

	public static void Queue(AkCallbackManager.EventCallback cCallback, object cCookie, uint nPlayingID)
	{
		if (s_cInstance == null)
		{
			GameObject go = new GameObject("AkEndOfEventPump");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			s_cInstance = go.AddComponent<AkEndOfEventPump>();
		}
		PendingCallback cPending = new PendingCallback();
		cPending.m_cCallback = cCallback;
		cPending.m_cCookie = cCookie;
		cPending.m_nPlayingID = nPlayingID;
		cPending.m_nFrame = Time.frameCount;
		s_cInstance.m_lstPending.Add(cPending);
	}

	void Update()
	{
		int nFrame = Time.frameCount;
		List<PendingCallback> lstDue = m_lstPending.FindAll(p => p.m_nFrame < nFrame);
		m_lstPending.RemoveAll(p => p.m_nFrame < nFrame);
		for (int i = 0; i < lstDue.Count; i++)
		{
			lstDue[i].m_cCallback(lstDue[i].m_cCookie, AkCallbackType.AK_EndOfEvent, lstDue[i].m_nPlayingID);
		}
	}
}
