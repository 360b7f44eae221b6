/*
 * Switches between a locked and an unlocked lock object for one location, using the flags on the
 * App instance. Zulag1 and Zulag4 read a single flag; Zulag2 and Zulag3 read the array entry at
 * m_nID, and a true value shows unlocked.
 */
using UnityEngine;

public class ZulagLockIcon : MonoBehaviour
{
	public GameObject m_cLockedZulagLockIcon;
	public GameObject m_cUnlockedZulagLockIcon;

	[HideInInspector] public bool m_bUnlocked;
	/// <summary>
	/// While left at -1, UpdateIcon returns without touching either icon.
	/// </summary>
	[HideInInspector] public int m_nID = -1;

	public void UpdateIcon(MudokonList.zulagList eLocation)
	{
		if(m_nID == -1)
			return;

		switch(eLocation)
		{
			case MudokonList.zulagList.Zulag1:
			{
				if(App.getInstance().m_bZulag1Lock)
					SetIconToUnlocked();
				else
					SetIconToLocked();
				break;
			}
			case MudokonList.zulagList.Zulag2:
			{
				if(App.getInstance().m_lstZulag2Lock[m_nID])
					SetIconToUnlocked();
				else
					SetIconToLocked();	
				break;
			}
			case MudokonList.zulagList.Zulag3:
			{
                if (App.getInstance().m_lstZulag3Lock[m_nID])
					SetIconToUnlocked();
				else
					SetIconToLocked();	
				break;
			}
			case MudokonList.zulagList.Zulag4:
			{
				if(App.getInstance().m_bZulag4Lock)
					SetIconToUnlocked();
				else
					SetIconToLocked();	
				break;
			}
		}
	}

	private void SetIconToUnlocked()
	{
		// m_bUnlocked mirrors which of the two objects is active.
		m_bUnlocked = true;
		m_cLockedZulagLockIcon.SetActive(false);
		m_cUnlockedZulagLockIcon.SetActive(true);
	}

	private void SetIconToLocked()
	{
		m_bUnlocked = false;
		m_cUnlockedZulagLockIcon.SetActive(false);
		m_cLockedZulagLockIcon.SetActive(true);
	}
}
