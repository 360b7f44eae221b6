/*
 * Shows either an open or a closed door object for a location, based on unlock flags held on the
 * App instance. UpdateIcon sets a single door chosen by m_nID, while UpdateMainHubIcon checks
 * whether every entry in a location's flag array is set. A true flag shows the open icon, and
 * m_bOpen records the last choice.
 */
using UnityEngine;

public class DoorIcon : MonoBehaviour
{
	public GameObject m_cClosedDoorIcon;
	public GameObject m_cOpenDoorIcon;

	[HideInInspector] public bool m_bOpen;
	/// <summary>
	/// While left at -1, UpdateIcon does nothing; otherwise it indexes the location's flag array,
	/// so it must be within that array's length.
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
				if(!App.getInstance().m_bZulag1Lock)
					SetIconToClosed();
				else
					SetIconToOpen();
				break;
			}
			case MudokonList.zulagList.Zulag2:
			{
				// When the loaded level name contains p plus the one-based ID (for example ID 0
				// and p1), this door shows open whatever its flag says.
				if(Application.loadedLevelName.Contains("p" + (m_nID + 1).ToString()))
					SetIconToOpen();
				else
				{
					if(App.getInstance().m_lstZulag2Lock[m_nID])
						SetIconToClosed();
					else
						SetIconToOpen();
				}
				break;
			}
			case MudokonList.zulagList.Zulag3:
			{
				if(Application.loadedLevelName.Contains("p" + (m_nID + 1).ToString()))
					SetIconToOpen();
				else
				{
					if(App.getInstance().m_lstZulag3Lock[m_nID])
						SetIconToClosed();
					else
						SetIconToOpen();
				}
				break;
			}
			case MudokonList.zulagList.Zulag4:
			{
				if(!App.getInstance().m_bZulag4Lock)
					SetIconToClosed();
				else
					SetIconToOpen();
				break;
			}
		}
	}

	public void UpdateMainHubIcon(MudokonList.zulagList eLocation)
	{
		bool bAllUnlocked = true;
		
		switch (eLocation)
		{
			case MudokonList.zulagList.Zulag2:
			{
				for (int i = 0; i < App.getInstance().m_lstZulag2Lock.Length; i++)
				{
					if (!App.getInstance().m_lstZulag2Lock[i])
						bAllUnlocked = false;
				}
				
				if (bAllUnlocked)
					SetIconToOpen();
				else
					SetIconToClosed();
				break;
			}

			case MudokonList.zulagList.Zulag3:
			{
				for (int i = 0; i < App.getInstance().m_lstZulag3Lock.Length; i++)
				{
					if (!App.getInstance().m_lstZulag3Lock[i])
						bAllUnlocked = false;
				}
				
				// Here a false entry leaves the icon as it was.
				if (bAllUnlocked)
					SetIconToOpen();
				break;
			}
		}
	}

	private void SetIconToOpen()
	{
		m_bOpen = true;
		m_cClosedDoorIcon.SetActive(false);
		m_cOpenDoorIcon.SetActive(true);
	}

	private void SetIconToClosed()
	{
		m_bOpen = false;
		m_cOpenDoorIcon.SetActive(false);
		m_cClosedDoorIcon.SetActive(true);
	}
}
