using UnityEngine;
using System.Collections.Generic;

public class MudokonSlaveSoundbankLoader : MonoBehaviour
{
    private List<MudokonSlave.voiceOverSwitches> m_lstLoadedSoundBanks = new List<MudokonSlave.voiceOverSwitches> ();
	
	/// <summary>
	/// Starts the MudokonSlave sound bank loader.
	/// </summary>
	private void Start ()
	{
		// Get a List of all loaded sound banks
		for (int i = 0; i < MudokonSlave.m_lstMudokonSlaves.Count; i++)
		{
			if (!m_lstLoadedSoundBanks.Contains(MudokonSlave.m_lstMudokonSlaves[i].m_voiceOver))
			{
				m_lstLoadedSoundBanks.Add(MudokonSlave.m_lstMudokonSlaves[i].m_voiceOver);
			}
		}
		// Load those sound banks
		for (int i = 0; i < m_lstLoadedSoundBanks.Count; i++)
		{
#if !UNITY_IPHONE
			uint bankID;
			AKRESULT result = AkSoundEngine.LoadBank(m_lstLoadedSoundBanks[i].ToString().ToLower(), -1, out bankID);
			
			if (result != AKRESULT.AK_Success)
			{
			}
#endif
		}
	}
	
	/// <summary>
	/// Destroys all Sound Banks that were loaded (Called by Unity on destroying the game OBJ)
	/// </summary>
	private void OnDestroy ()
	{
		for (int i = m_lstLoadedSoundBanks.Count - 1; i >= 0; i--)
		{
			System.IntPtr x = System.IntPtr.Zero;
			AkSoundEngine.UnloadBank(m_lstLoadedSoundBanks[i].ToString(), x);
		}
	}
}
