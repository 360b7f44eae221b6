/*
 * Drives an in-world terminal screen that shows either an overall map or a local map for the area
 * chosen by m_eLocation, along with worker counts and lock and door icons. Start registers that
 * area's worker icons by key, gives each lock and door icon an ID, collects every icon renderer
 * for fading, and hides the objects listed to stay off. DoTransition starts a two-phase fade that
 * Update advances through ProcessTransition: the fade-out lerps screen and icon alpha and glow to
 * zero, then FadeScreenIn swaps textures and icon groups for screen 1 or 2 and fades them back up.
 * Both phases share the same timer, the start and target fields, and the m_bIsTransitioning and
 * m_bIsFadingOut flags. CheckScreenIconsUpToDate reads worker states from App to set the counts
 * and icon visibility, and resetPanel puts the panel back into the screen 1 layout.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Mechanical/DirectoryStoryStone/DirectoryComputerPanelController")]
public class DirectoryComputerPanelController : MonoBehaviour {

	public Camera m_cCamera;
	/// <summary>
	/// Selects which icon set Start registers and which MudokonList dictionary
	/// CheckScreenIconsUpToDate walks.
	/// </summary>
	public MudokonList.zulagList m_eLocation;

	public Texture m_texAllZulagUITexture;
	public Texture m_texAllZulagMapTexture;

	public Texture m_texLocalZulagUITexture;
	public Texture m_texLocalZulagMapTexture;

	public Transform m_cScreen;

	public GameObject m_objMudIcons;
	public GameObject m_objZulagLockIcons;
	public GameObject m_objDoorIcons;

	/// <summary>
	/// Set true by setActive and false by setInactive.
	/// </summary>
	bool mIsActive = false;

	/// <summary>
	/// Backing value for MenuTextFlashTime. An inspector edit changes only this field, so the menu
	/// texts get the new value only when the property setter runs.
	/// </summary>
	[SerializeField] private float m_fMenuTextFlashTime;
	/// <summary>
	/// The setter copies the flash time to both menu texts and to every ZulagMapMenuText under the
	/// two Abe location icons, skipping any reference that is null.
	/// </summary>
	public float MenuTextFlashTime
	{
		get
		{
			return m_fMenuTextFlashTime;
		}
		set
		{
			m_fMenuTextFlashTime = value;
			if( m_cRutpureFarmsMenuText != null )
			{
				m_cRutpureFarmsMenuText.m_fFlashTime = m_fMenuTextFlashTime;
			}
			if (m_cLocalZulagMenuText != null)
			{
				m_cLocalZulagMenuText.m_fFlashTime = m_fMenuTextFlashTime;
			}
			if(m_cAbeGlobalLocationIcon != null)
			{
				// GetComponentsInChildren with no argument skips inactive objects. Texts under
				// whichever Abe icon ToggleIcons has switched off at that moment keep their old
				// flash time.
				foreach( ZulagMapMenuText txt in m_cAbeGlobalLocationIcon.GetComponentsInChildren<ZulagMapMenuText>() )
				{
					txt.m_fFlashTime = m_fMenuTextFlashTime;
				}
			}
			if(m_cAbeLocationIcon != null)
			{
				foreach( ZulagMapMenuText txt in m_cAbeLocationIcon.GetComponentsInChildren<ZulagMapMenuText>() )
				{
					txt.m_fFlashTime = m_fMenuTextFlashTime;
				}
			}
		}
	}

	public ZulagMapMenuText m_cRutpureFarmsMenuText;
	public ZulagMapMenuText m_cLocalZulagMenuText;

	public TextMesh m_cTotalMudCount;
	public TextMesh m_cLocalMudCount;
	/// <summary>
	/// Scale of the count that is not in focus. The focused count sits at 1, so screen 1 shows the
	/// total at 1 and the local count at this value, and screen 2 swaps them.
	/// </summary>
	public float m_fMudCountScale = .75f;
	public GameObject m_cTotalMudBoarder;
	public GameObject m_cLocalMudBoarder;
	/// <summary>
	/// Midpoint between m_fMudCountScale and 1, computed in Start. Both counts meet at this scale
	/// when the fade-out ends. For example, 0.75 gives (1 - 0.75) / 2 + 0.75 = 0.875.
	/// </summary>
	float m_fMudCountScaleHalf;

	/// <summary>
	/// DoTransition sets these lerp endpoints for the fade-out, and FadeScreenIn overwrites them
	/// for the fade-in.
	/// </summary>
	Vector3 m_vecLocalMudCountScaleStart;
	Vector3 m_vecLocalMudCountScaleTarget;
	
	Vector3 m_vecTotalMudCountScaleStart;
	Vector3 m_vecTotalMudCountScaleTarget;

	/// <summary>
	/// Each location case resets this to zero, and CheckMudokons increments it once per Present
	/// worker.
	/// </summary>
	int m_nLocalMudCount;

	//Mudokon Icon Lists
	Dictionary<string, Transform> m_dctMudIcons = new Dictionary<string, Transform>();

	public Transform m_cAbeGlobalLocationIcon;
	public Transform m_cAbeLocationIcon;

	//Icon Lists
	List<ZulagLockIcon> m_lstIconsZL = new List<ZulagLockIcon>();
	List<DoorIcon> m_lstIconsDoor = new List<DoorIcon>();

	//Zulag 1 Icons
	public Transform m_cZulag1_P1ElectricGateA_escMudIcon;
	public Transform m_cZulag1_P1ElectricGateB_escMudIcon;
	public Transform m_cZulag1_P1Secrets_escMudIcon;

	public Transform m_cZulag1_P2_1_BarrelRoom_escMudIcon;
	public Transform m_cZulag1_P2_1_Packaging_escMudIcon;
	public Transform m_cZulag1_P2_1_Secrets_escMudIcon;

	public Transform m_cZulag1_P2_2_Furnace_escMudIcon;
	public Transform m_cZulag1_P2_2_FurnaceEnd_escMudIcon;
	public Transform m_cZulag1_P2_2_Bulkhead_escMudIcon;
	public Transform m_cZulag1_P2_2_Grinders1_escMudIcon;
	public Transform m_cZulag1_P2_2_Grinders2_escMudIcon;
	public Transform m_cZulag1_P2_2_ZulagLock_escMudIcon;

	public Transform m_cZulag1_P3_Secrets_escMudIcon;

	public Transform m_cZulag1_P1_Start_rtnMudIcon;
	public Transform m_cZulag1_P1_ElectricGate_rtnMudIcon;
	public Transform m_cZulag1_P1_Lift_rtnMudIcon;
	public Transform m_cZulag1_P1_Secrets_rtnMudIcon;

	public Transform m_cZulag1_P2_1_BarrelRoom_rtnMudIcon;
	public Transform m_cZulag1_P2_1_Packaging_rtnMudIcon;
	public Transform m_cZulag1_P2_1_Secrets_rtnMudIcon;

	public Transform m_cZulag1_P2_2_Furnace_rtnMudIcon;
	public Transform m_cZulag1_P2_2_Grinders1_rtnMudIcon;
	public Transform m_cZulag1_P2_2_Grinders2_rtnMudIcon;
	public Transform m_cZulag1_P2_2_ZulagLock_rtnMudIcon;

	public Transform m_cZulag1_P3_SideRoom_rtnMudIcon;

	public GameObject m_cZulag1EscapeMudIcons;
	public GameObject m_cZulag1ReturnMudIcons;
	public ZulagLockIcon m_cZulag1_ZL;
	public DoorIcon m_cZulag1_Door;

	//Zulag 2 Icons
	public Transform m_cZulag2_P1aMudIcon;
	public Transform m_cZulag2_P1bMudIcon;
	public Transform m_cZulag2_P1cMudIcon;
	public Transform m_cZulag2_P1dMudIcon;
	public Transform m_cZulag2_P2MudIcon;
	public Transform m_cZulag2_P3MudIcon;

	public ZulagLockIcon m_cZulag2_P1IconZL;
	public ZulagLockIcon m_cZulag2_P2IconZL;
	public ZulagLockIcon m_cZulag2_P3IconZL;

	public DoorIcon m_cZulag2_MainHubDoor;
	public DoorIcon m_cZulag2_P1HubDoor;
	public DoorIcon m_cZulag2_P1TrialDoor;
	public DoorIcon m_cZulag2_P2HubDoor;
	public DoorIcon m_cZulag2_P2TrialDoor;
	public DoorIcon m_cZulag2_P3HubDoor;
	public DoorIcon m_cZulag2_P3TrialDoor;

	//Zulag 3 Icons
	public Transform m_cZulag3_P1aMudIcon;
	public Transform m_cZulag3_P1bMudIcon;
	public Transform m_cZulag3_P1cMudIcon;
	public Transform m_cZulag3_P1dMudIcon;
	public Transform m_cZulag3_P2MudIcon;
	public Transform m_cZulag3_P3aaMudIcon;
	public Transform m_cZulag3_P3abMudIcon;
	public Transform m_cZulag3_P3bMudIcon;

	public ZulagLockIcon m_cZulag3_P1IconZL;
	public ZulagLockIcon m_cZulag3_P2IconZL;
	public ZulagLockIcon m_cZulag3_P3IconZL;

	public DoorIcon m_cZulag3_MainHubDoor;
	public DoorIcon m_cZulag3_P1HubDoor;
	public DoorIcon m_cZulag3_P1TrialDoor;
	public DoorIcon m_cZulag3_P2HubDoor;
	public DoorIcon m_cZulag3_P2TrialDoor;
	public DoorIcon m_cZulag3_P3HubDoor;
	public DoorIcon m_cZulag3_P3TrialDoor;

	//Zulag 4 Icons
	public Transform m_cZulag4_P1MudIcon;
	public Transform m_cZulag4_P2aMudIcon;
	public Transform m_cZulag4_P2bMudIcon;
	public Transform m_cZulag4_P2cMudIcon;
	public Transform m_cZulag4_P3aMudIcon;
	public Transform m_cZulag4_P3bMudIcon;
	public Transform m_cZulag4_P4MudIcon;
	public ZulagLockIcon m_cZulag4IconZL;
	public DoorIcon m_cZulag4_DoorHub;
	public DoorIcon m_cZulag4_DoorTrial;

	//Screen Transition stuff

	Timer m_cTransitionTimer = TimerManager.GetTimer(false);
	/// <summary>
	/// True while either fade phase is running. DoTransition drops a request made during this time,
	/// and the requested screen is lost with it.
	/// </summary>
	public bool m_bIsTransitioning;
	public float m_fTransitionTime = 1.0f;

	/// <summary>
	/// Tells ProcessTransition whether an expiring phase should chain into FadeScreenIn. It is
	/// false once the fade-in is under way.
	/// </summary>
	bool m_bIsFadingOut;

	float m_fMaxGlowStrength;

	//Screen Texture Alpha target/start values
	float m_fAlphaStart;
	float m_fGlowStart;
	float m_fAlphaTarget;
	float m_fGlowTarget;

	//Keep a list of all of the renderers of the icons so we can fade them
	List<Renderer> m_lstIconRenderers = new List<Renderer>();

	//Keep track of objects that we want to deactivate when we load the map
	List<GameObject> m_lstObjectsToKeepOff = new List<GameObject>();

	//Next screen we're transitioning to
	int m_nNextScreen;

	// Use this for initialization
	void Start () {

		//Grab the max glow strength so we can lerp to it
		m_fMaxGlowStrength = m_cScreen.renderer.material.GetFloat("_GlowStrength");

		//add the mudokon icons we turn off/on as they're free

		switch(m_eLocation)
		{
		// Zulag1 has separate escape and return routes. App.m_bReturnToZulag decides which route's
		// icons are registered, and the parent object of the other route goes into the keep-off
		// list so it stays hidden.
		case MudokonList.zulagList.Zulag1:

			if(App.getInstance().m_bReturnToZulag == false)
			{
				//Zulag 1 Routes that Abe is escaping on
				//Add the icons that we check to turn off
				m_dctMudIcons.Add("Z1_P1_ElectricGateA_esc", m_cZulag1_P1ElectricGateA_escMudIcon);
				m_dctMudIcons.Add("Z1_P1_ElectricGateB_esc", m_cZulag1_P1ElectricGateB_escMudIcon);
				m_dctMudIcons.Add("Z1_P1_Secrets_esc", m_cZulag1_P1Secrets_escMudIcon);

				m_dctMudIcons.Add("Z1_P2_1_BarrelRoom_esc", m_cZulag1_P2_1_BarrelRoom_escMudIcon);
				m_dctMudIcons.Add("Z1_P2_1_Packaging_esc", m_cZulag1_P2_1_Packaging_escMudIcon);
				m_dctMudIcons.Add("Z1_P2_1_Secrets_esc", m_cZulag1_P2_1_Secrets_escMudIcon);

				m_dctMudIcons.Add("Z1_P2_2_Furnace_esc", m_cZulag1_P2_2_Furnace_escMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_FurnaceEnd_esc", m_cZulag1_P2_2_FurnaceEnd_escMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_Bulkhead_esc", m_cZulag1_P2_2_Bulkhead_escMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_Grinders1_esc", m_cZulag1_P2_2_Grinders1_escMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_Grinders2_esc", m_cZulag1_P2_2_Grinders2_escMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_ZulagLock_esc", m_cZulag1_P2_2_ZulagLock_escMudIcon);
				
				m_dctMudIcons.Add("Z1_P3_Secrets_esc", m_cZulag1_P3_Secrets_escMudIcon);
				
				//set these items to not activate while we're changing icons
				m_lstObjectsToKeepOff.Add(m_cZulag1_P1Secrets_escMudIcon.gameObject);
				m_lstObjectsToKeepOff.Add(m_cZulag1_P2_1_Secrets_escMudIcon.gameObject);
				m_lstObjectsToKeepOff.Add(m_cZulag1_P3_Secrets_escMudIcon.gameObject);

				// Hides the entire return-route group while Abe is on the escape route.
				m_lstObjectsToKeepOff.Add(m_cZulag1ReturnMudIcons);

			}
			else
			{
				//Zulag 1 Routes that Abe is returning on
				m_dctMudIcons.Add("Z1_P1_Start_rtn", m_cZulag1_P1_Start_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P1_ElectricGate_rtn", m_cZulag1_P1_ElectricGate_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P1_Lift_rtn", m_cZulag1_P1_Lift_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P1_Secrets_rtn", m_cZulag1_P1_Secrets_rtnMudIcon);

				m_dctMudIcons.Add("Z1_P2_1_BarrelRoom_rtn", m_cZulag1_P2_1_BarrelRoom_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P2_1_Packaging_rtn", m_cZulag1_P2_1_Packaging_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P2_1_Secrets_rtn", m_cZulag1_P2_1_Secrets_rtnMudIcon);

				m_dctMudIcons.Add("Z1_P2_2_Furnace_rtn", m_cZulag1_P2_2_Furnace_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_Grinders1_rtn", m_cZulag1_P2_2_Grinders1_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_Grinders2_rtn", m_cZulag1_P2_2_Grinders2_rtnMudIcon);
				m_dctMudIcons.Add("Z1_P2_2_ZulagLock_rtn", m_cZulag1_P2_2_ZulagLock_rtnMudIcon);

				m_dctMudIcons.Add("Z1_P3_SideRoom_rtn", m_cZulag1_P3_SideRoom_rtnMudIcon);

				//set these items to not activate while we're changing icons
				m_lstObjectsToKeepOff.Add(m_cZulag1_P1_Secrets_rtnMudIcon.gameObject);
				m_lstObjectsToKeepOff.Add(m_cZulag1_P2_1_Secrets_rtnMudIcon.gameObject);

				// Hides the entire escape-route group while Abe is on the return route.
				m_lstObjectsToKeepOff.Add(m_cZulag1EscapeMudIcons);
			}

			//Zulag 1 Zulag Lock
			//no secrets in zulag 1
			m_lstIconsZL.Add(m_cZulag1_ZL);
			// Zulag1 has a single lock and a single door, so both use ID 0.
			m_cZulag1_ZL.m_nID = 0;

			m_lstIconsDoor.Add(m_cZulag1_Door);
			m_cZulag1_Door.m_nID = 0;

			break;
		case MudokonList.zulagList.Zulag2:

			m_dctMudIcons.Add("Z2_Path1a", m_cZulag2_P1aMudIcon);
			m_dctMudIcons.Add("Z2_Path1b", m_cZulag2_P1bMudIcon);
			m_dctMudIcons.Add("Z2_Path1c", m_cZulag2_P1cMudIcon);
			m_dctMudIcons.Add("Z2_Path1d", m_cZulag2_P1dMudIcon);
			m_dctMudIcons.Add("Z2_Path2", m_cZulag2_P2MudIcon);
			m_dctMudIcons.Add("Z2_Path3", m_cZulag2_P3MudIcon);

			//add the Hub and Trial doors
			//add the ZulagLocks
			m_lstIconsZL.Add(m_cZulag2_P1IconZL);
			// Lock IDs run from 0 to 2 by path. The hub door and trial door for a path below share
			// that path's ID, so both P2 doors get 1, for example.
			m_cZulag2_P1IconZL.m_nID = 0;
			m_lstIconsZL.Add(m_cZulag2_P2IconZL);
			m_cZulag2_P2IconZL.m_nID = 1;
			m_lstIconsZL.Add(m_cZulag2_P3IconZL);
			m_cZulag2_P3IconZL.m_nID = 2;

			m_lstIconsDoor.Add(m_cZulag2_P1HubDoor);
			m_cZulag2_P1HubDoor.m_nID = 0;
			m_lstIconsDoor.Add(m_cZulag2_P1TrialDoor);
			m_cZulag2_P1TrialDoor.m_nID = 0;
			
			m_lstIconsDoor.Add(m_cZulag2_P2HubDoor);
			m_cZulag2_P2HubDoor.m_nID = 1;
			m_lstIconsDoor.Add(m_cZulag2_P2TrialDoor);
			m_cZulag2_P2TrialDoor.m_nID = 1;
			
			m_lstIconsDoor.Add(m_cZulag2_P3HubDoor);
			m_cZulag2_P3HubDoor.m_nID = 2;
			m_lstIconsDoor.Add(m_cZulag2_P3TrialDoor);
			m_cZulag2_P3TrialDoor.m_nID = 2;

			break;
		case MudokonList.zulagList.Zulag3:

			m_dctMudIcons.Add("Z3_Path1a", m_cZulag3_P1aMudIcon);
			m_dctMudIcons.Add("Z3_Path1b", m_cZulag3_P1bMudIcon);
			m_dctMudIcons.Add("Z3_Path1c", m_cZulag3_P1cMudIcon);
			m_dctMudIcons.Add("Z3_Path1d", m_cZulag3_P1dMudIcon);
			m_dctMudIcons.Add("Z3_Path2", m_cZulag3_P2MudIcon);
			m_dctMudIcons.Add("Z3_Path3aa", m_cZulag3_P3aaMudIcon);
			m_dctMudIcons.Add("Z3_Path3ab", m_cZulag3_P3abMudIcon);
			m_dctMudIcons.Add("Z3_Path3b", m_cZulag3_P3bMudIcon);

			//add the Hub and Trial doors
			//add the ZulagLocks
			m_lstIconsZL.Add(m_cZulag3_P1IconZL);
			m_cZulag3_P1IconZL.m_nID = 0;
			m_lstIconsZL.Add(m_cZulag3_P2IconZL);
			m_cZulag3_P2IconZL.m_nID = 1;
			m_lstIconsZL.Add(m_cZulag3_P3IconZL);
			m_cZulag3_P3IconZL.m_nID = 2;

			m_lstIconsDoor.Add(m_cZulag3_P1HubDoor);
			m_cZulag3_P1HubDoor.m_nID = 0;
			m_lstIconsDoor.Add(m_cZulag3_P1TrialDoor);
			m_cZulag3_P1TrialDoor.m_nID = 0;
			
			m_lstIconsDoor.Add(m_cZulag3_P2HubDoor);
			m_cZulag3_P2HubDoor.m_nID = 1;
			m_lstIconsDoor.Add(m_cZulag3_P2TrialDoor);
			m_cZulag3_P2TrialDoor.m_nID = 1;
			
			m_lstIconsDoor.Add(m_cZulag3_P3HubDoor);
			m_cZulag3_P3HubDoor.m_nID = 2;
			m_lstIconsDoor.Add(m_cZulag3_P3TrialDoor);
			m_cZulag3_P3TrialDoor.m_nID = 2;

			break;
		case MudokonList.zulagList.Zulag4:

			// Zulag4 registers seven path icons with one lock and two doors, and the hub and trial
			// doors both use ID 0.
			m_dctMudIcons.Add("Z4_Path1", m_cZulag4_P1MudIcon);
			m_dctMudIcons.Add("Z4_Path2a", m_cZulag4_P2aMudIcon);
			m_dctMudIcons.Add("Z4_Path2b", m_cZulag4_P2bMudIcon);
			m_dctMudIcons.Add("Z4_Path2c", m_cZulag4_P2cMudIcon);
			m_dctMudIcons.Add("Z4_Path3a", m_cZulag4_P3aMudIcon);
			m_dctMudIcons.Add("Z4_Path3b", m_cZulag4_P3bMudIcon);
			m_dctMudIcons.Add("Z4_Path4", m_cZulag4_P4MudIcon);

			//add the Hub and Trial doors
			//add the ZulagLock
			m_lstIconsZL.Add(m_cZulag4IconZL);
			m_cZulag4IconZL.m_nID = 0;

			m_lstIconsDoor.Add(m_cZulag4_DoorHub);
			m_cZulag4_DoorHub.m_nID = 0;
			m_lstIconsDoor.Add(m_cZulag4_DoorTrial);
			m_cZulag4_DoorTrial.m_nID = 0;

			//set these items to not activate while we're changing icons
			m_lstObjectsToKeepOff.Add(m_cZulag4_P1MudIcon.gameObject);

			break;
		}


		//Icons just get turned off/on depending on location

		//add all of the icon renderers to our list
		//8 icons for the map, 1 for the secrets, + any for the Z Locks/Doors
		foreach(Renderer rend in m_cAbeGlobalLocationIcon.GetComponentsInChildren<Renderer>())
		{
			// The renderers are gathered before the keep-off objects are deactivated at the end of
			// Start, so those hidden icons are still included and fade with the rest.
			m_lstIconRenderers.Add(rend);
		}

		foreach(Renderer rend in m_cAbeLocationIcon.GetComponentsInChildren<Renderer>())
		{
			m_lstIconRenderers.Add(rend);
		}

		foreach(Renderer rend in m_objMudIcons.GetComponentsInChildren<Renderer>())
		{
			m_lstIconRenderers.Add(rend);
		}

		foreach(Renderer rend in m_objZulagLockIcons.GetComponentsInChildren<Renderer>())
		{
			m_lstIconRenderers.Add(rend);
		}

		foreach(Renderer rend in m_objDoorIcons.GetComponentsInChildren<Renderer>())
		{
			m_lstIconRenderers.Add(rend);
		}

		// For example, m_fMudCountScale 0.5 gives 0.25 + 0.5 = 0.75.
		m_fMudCountScaleHalf = (1.0f-m_fMudCountScale)/2.0f + m_fMudCountScale;

		//make sure all of these items are off by default
		foreach(GameObject obj in m_lstObjectsToKeepOff)
		{
			// Hides the objects after the renderers are collected. CheckMudokons also refuses to
			// reactivate them.
			obj.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		//Check for our transition
		if(m_bIsTransitioning)
		{
			// Each fade phase advances only here, once per frame, while the flag is set.
			ProcessTransition();
		}
	}

	void OnGUI()
	{
	}





	/// <summary>
	/// The glow slots reuse the UI and map textures, so the glow always matches the visible
	/// content.
	/// </summary>
	void ChangeScreenTexture(Texture newUITex, Texture newMapTex)
	{

		m_cScreen.renderer.material.SetTexture("_UITex", newUITex);
		m_cScreen.renderer.material.SetTexture("_MapTex", newMapTex);

		m_cScreen.renderer.material.SetTexture("_GlowTex", newUITex);
		m_cScreen.renderer.material.SetTexture("_GlowTex2", newMapTex);



	}

	/// <summary>
	/// Starts the fade-out at once and records the target screen, then sets both count scales to
	/// converge on the half scale. For example, screen 1 with scale 0.75 moves local from 1 to
	/// 0.875 and total from 0.75 to 0.875. FadeScreenIn later grows them to their final sizes.
	/// </summary>
	public void DoTransition(int screen)
	{
		//we're not asking to transition, lets go
		if(!m_bIsTransitioning)
		{
			//This will start a screen transition
			//for now it will fade, making this a function so it's easy to do something different later

			//fade out the old screen
			FadeScreenOut();

			m_nNextScreen = screen;

			switch(m_nNextScreen)
			{
			case 1:
				m_vecLocalMudCountScaleStart = new Vector3(1.0f,1.0f,1.0f);
				m_vecLocalMudCountScaleTarget = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);
				m_vecTotalMudCountScaleStart = new Vector3(m_fMudCountScale,m_fMudCountScale,m_fMudCountScale);
				m_vecTotalMudCountScaleTarget = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);
				break;
			case 2:
				m_vecLocalMudCountScaleStart = new Vector3(m_fMudCountScale,m_fMudCountScale,m_fMudCountScale);
				m_vecLocalMudCountScaleTarget = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);

				m_vecTotalMudCountScaleStart = new Vector3(1.0f,1.0f,1.0f);
				m_vecTotalMudCountScaleTarget = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);
				break;
			default:
				break;
			}
		}
	}

	void ProcessTransition()
	{
		// Treats CountdownDuration as time remaining. With a 1 s transition and 0.25 s left, this
		// gives 0.75. The Mathf.Lerp and Vector3.Lerp calls clamp the fraction to the range 0 to
		// 1.
		float fPercentComplete = 1.0f - (m_cTransitionTimer.CountdownDuration/m_fTransitionTime);

		//Lerp transition for alpha and stuff for the map
		float fAlpha = Mathf.Lerp(m_fAlphaStart, m_fAlphaTarget, fPercentComplete);
		float fGlow = Mathf.Lerp(m_fGlowStart, m_fGlowTarget, fPercentComplete);

		//lerp the icon textures
		m_cScreen.renderer.material.SetFloat("_Alpha", fAlpha);
		// The screen glow is written to _GlowStrength2. Its full value comes from the screen's own
		// _GlowStrength, which Start reads.
		m_cScreen.renderer.material.SetFloat("_GlowStrength2", fGlow);

		ProcessIconTransition(fAlpha,fGlow);


		////mud count also gets scaled down and back up
		Vector3 vecLocalMudCount = Vector3.Lerp(m_vecLocalMudCountScaleStart, m_vecLocalMudCountScaleTarget, fPercentComplete);
		Vector3 vecTotalMudCount = Vector3.Lerp(m_vecTotalMudCountScaleStart, m_vecTotalMudCountScaleTarget, fPercentComplete);

		//these scale both the text and the sprite they sit on
		m_cLocalMudCount.transform.localScale = vecLocalMudCount;
		m_cLocalMudBoarder.transform.localScale = vecLocalMudCount;
		m_cTotalMudCount.transform.localScale = vecTotalMudCount;
		m_cTotalMudBoarder.transform.localScale = vecTotalMudCount;
		


		// The values are applied on the frame the timer expires before the phase ends, so that
		// frame still draws.
		if(m_cTransitionTimer.State == Timer.TimerState.Expired)
		{
			//done with the transition, so clean the timer up
			m_cTransitionTimer.Reset();
			
			m_bIsTransitioning = false;

			//if we were fading out, fade back in
			if(m_bIsFadingOut)
			{
				// FadeScreenIn sets m_bIsTransitioning back to true, so Update carries straight on
				// into the fade-in on the next frame.
				FadeScreenIn();
			}
		}
	}

	/// <summary>
	/// Accessing rend.material gives each renderer its own material instance, so these alpha and
	/// glow changes do not alter a shared material. The icons use _GlowStrength, unlike the screen.
	/// </summary>
	void ProcessIconTransition(float fAlpha, float fGlow)
	{
		//Lerp alpha and glow for the different icons (list of renderers)
		foreach(Renderer rend in m_lstIconRenderers)
		{
			Color col = rend.material.color;
			col.a = fAlpha;
			rend.material.color = col;
			rend.material.SetFloat("_GlowStrength", fGlow);
		}
	}
	
	/// <summary>
	/// Fades from full alpha and the stored maximum glow down to zero over m_fTransitionTime.
	/// Calling it restarts the shared timer.
	/// </summary>
	void FadeScreenOut()
	{
		//start the fade
		m_bIsTransitioning = true;

		m_bIsFadingOut = true;

		m_fAlphaStart = 1.0f;
		m_fGlowStart = m_fMaxGlowStrength;
		m_fAlphaTarget = 0.0f;
		m_fGlowTarget = 0.0f;

		m_cTransitionTimer.Start(m_fTransitionTime);
	}

	/// <summary>
	/// Runs when the screen has reached zero alpha, so the texture and icon swap is not visible.
	/// For example, screen 2 with scale 0.75 grows the local count from 0.875 to 1 and shrinks the
	/// total from 0.875 to 0.75.
	/// </summary>
	void FadeScreenIn()
	{

		switch(m_nNextScreen)
		{
		case 1:
			ChangeScreenTexture(m_texAllZulagUITexture, m_texAllZulagMapTexture);
			ToggleIcons(false);
		
			m_vecLocalMudCountScaleStart = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);
			m_vecLocalMudCountScaleTarget = new Vector3(m_fMudCountScale,m_fMudCountScale,m_fMudCountScale);
		
			m_vecTotalMudCountScaleStart = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);
			m_vecTotalMudCountScaleTarget = new Vector3(1.0f,1.0f,1.0f);
		
			break;
		case 2:
			ChangeScreenTexture(m_texLocalZulagUITexture, m_texLocalZulagMapTexture);
			ToggleIcons(true);

			m_vecLocalMudCountScaleStart = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);
			m_vecLocalMudCountScaleTarget = new Vector3(1.0f,1.0f,1.0f);

			m_vecTotalMudCountScaleStart = new Vector3(m_fMudCountScaleHalf,m_fMudCountScaleHalf,m_fMudCountScaleHalf);
			m_vecTotalMudCountScaleTarget = new Vector3(m_fMudCountScale,m_fMudCountScale,m_fMudCountScale);

			break;
		// For any other screen value, the textures and icons stay as they were and the last scale
		// endpoints are reused.
		default:
			break;
		}
		
		

		// Mirrors FadeScreenOut in reverse. Because m_bIsFadingOut is false, this phase ends
		// without chaining into another fade.
		m_bIsTransitioning = true;

		m_bIsFadingOut = false;

		m_fAlphaStart = 0.0f;
		m_fGlowStart = 0.0f;
		m_fAlphaTarget = 1.0f;
		m_fGlowTarget = m_fMaxGlowStrength;

		m_cTransitionTimer.Start(m_fTransitionTime);

	}

	//Resets the icons and etc whenever the player leaves the terminal
	void resetPanel()
	{
		//Reset our UI textures
		ChangeScreenTexture(m_texAllZulagUITexture, m_texAllZulagMapTexture);
		// Rebuilds the counts and icon visibility from the current App state. ToggleIcons then
		// switches to the global layout.
		CheckScreenIconsUpToDate();//this updates the icons, so just do that
		
		ToggleIcons(false);

		// These scales match the end state of a fade to screen 1: the local count at
		// m_fMudCountScale and the total at 1.
		m_cLocalMudCount.transform.localScale = new Vector3(m_fMudCountScale, m_fMudCountScale, m_fMudCountScale);
		m_cLocalMudBoarder.transform.localScale = new Vector3(m_fMudCountScale, m_fMudCountScale, m_fMudCountScale);
		
		m_cTotalMudCount.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_cTotalMudBoarder.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Disables the HUD through InputManager and turns on the flash sound of both menu texts.
	/// </summary>
	void setActive()
	{
		mIsActive = true;
		InputManager.DisableHud();

		
		m_cRutpureFarmsMenuText.m_bPlayTextFlashSound = true;
		m_cLocalZulagMenuText.m_bPlayTextFlashSound = true;
	}
	
	
	/// <summary>
	/// Reverses setActive by re-enabling the HUD and muting both menu texts' flash sound.
	/// </summary>
	void setInactive()
	{
		mIsActive = false;
		InputManager.EnableHud();

		
		m_cRutpureFarmsMenuText.m_bPlayTextFlashSound = false;
		m_cLocalZulagMenuText.m_bPlayTextFlashSound = false;
	}

	/// <summary>
	/// Sets the total from App, or to the fixed text 99 when m_b99Muds is set. It then recounts the
	/// local workers from this location's MudokonList dictionary, which maps a location key to
	/// worker IDs. Finally it refreshes every lock and door icon.
	/// </summary>
	void CheckScreenIconsUpToDate()
	{

		if(App.getInstance().m_b99Muds)
		{
			m_cTotalMudCount.text = "99";
		}
		else
		{
			m_cTotalMudCount.text = App.getInstance().MudokonCount.ToString();
		}

		//goes through the list and gets the mudokons in that area
		//sets their icon to null/unchecked

		switch(m_eLocation)
		{
		case MudokonList.zulagList.Zulag1:
			// Resetting the count first makes each call a fresh recount rather than adding to the
			// previous total.
			m_nLocalMudCount = 0;

			if(App.getInstance().m_bReturnToZulag == false)
			{
				// The same escape or return choice as in Start decides which dictionary is read,
				// so the keys line up with the icons registered there.
				foreach(string key in MudokonList.m_zulag1E.Keys)
				{
					CheckMudokons( MudokonList.m_zulag1E[key], key );
				}
			}
			else
			{
				foreach(string key in MudokonList.m_zulag1R.Keys)
				{
					CheckMudokons( MudokonList.m_zulag1R[key], key );
				}
			}

			// With m_b99Muds set, the local count shows fixed text. CheckMudokons has already run,
			// though, so icon visibility still follows the real worker states.
			if(App.getInstance().m_b99Muds)
			{
				m_cLocalMudCount.text = "29";
			}
			else
			{
				m_cLocalMudCount.text = m_nLocalMudCount.ToString();
			}
			break;
		case MudokonList.zulagList.Zulag2:
			m_nLocalMudCount = 0;

			foreach(string key in MudokonList.m_zulag2.Keys)
			{
				CheckMudokons( MudokonList.m_zulag2[key], key );
			}

			if(App.getInstance().m_b99Muds)
			{
				m_cLocalMudCount.text = "18";
			}
			else
			{
				m_cLocalMudCount.text = m_nLocalMudCount.ToString();
			}
			
			// The main hub door is not in m_lstIconsDoor, so Zulag2 and Zulag3 refresh it
			// separately here.
			m_cZulag2_MainHubDoor.UpdateMainHubIcon(m_eLocation);
			break;
		case MudokonList.zulagList.Zulag3:
			m_nLocalMudCount = 0;

			foreach(string key in MudokonList.m_zulag3.Keys)
			{
				CheckMudokons( MudokonList.m_zulag3[key], key );
			}

			if(App.getInstance().m_b99Muds)
			{
				m_cLocalMudCount.text = "14";
			}
			else
			{
				m_cLocalMudCount.text = m_nLocalMudCount.ToString();
			}
			
			m_cZulag3_MainHubDoor.UpdateMainHubIcon(m_eLocation);
			break;
		case MudokonList.zulagList.Zulag4:
			m_nLocalMudCount = 0;

			foreach(string key in MudokonList.m_zulag4.Keys)
			{
				CheckMudokons( MudokonList.m_zulag4[key], key );
			}

			if(App.getInstance().m_b99Muds)
			{
				m_cLocalMudCount.text = "11";
			}
			else
			{
				m_cLocalMudCount.text = m_nLocalMudCount.ToString();
			}

			break;
		}

		//Update our icon lists
		//zlock icons
		foreach(ZulagLockIcon icon in m_lstIconsZL)
		{
			// Each lock icon reads its state for m_eLocation itself. The ID assigned in Start is
			// the only per-icon input this class gives it.
			icon.UpdateIcon(m_eLocation);
		}	

		//now doors
		foreach(DoorIcon icon in m_lstIconsDoor)
		{
			// Door icons are refreshed the same way, including both the hub and trial doors for a
			// path.
			icon.UpdateIcon(m_eLocation);
		}

	}

	/// <summary>
	/// Counts Present workers from IDs into m_nLocalMudCount and hides the icon for location once
	/// none are left. An empty IDs list counts as none left.
	/// </summary>
	void CheckMudokons( List<int> IDs, string location)
	{
		// A location key without a registered icon is skipped entirely, so its workers are not
		// added to m_nLocalMudCount.
		if(m_dctMudIcons.ContainsKey(location))
		{
			bool noneLeft = true;
			
			for(int i=0;i<IDs.Count;i++)
			{
				if( App.getInstance().GetMudokonState( IDs[i] ) == App.MudokonState.Present )
				{
					noneLeft = false;
					m_nLocalMudCount++;
				}
			}

			//turn off the icon
			if(m_dctMudIcons[location].gameObject != null)
			{
				// For example, a Zulag1 secrets icon in the keep-off list with one Present worker
				// adds 1 to the count but stays hidden.
				if( noneLeft )
				{
					//none left, turn it off
					m_dctMudIcons[location].gameObject.SetActive(false);
				}
				else if( !m_lstObjectsToKeepOff.Contains( m_dctMudIcons[location].gameObject ) )
				{
					m_dctMudIcons[location].gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// True shows the local view: the Abe local icon, the worker, lock and door groups, and the
	/// local menu text. False shows the global Abe icon and the farms menu text. Activating a group
	/// parent does not reactivate a child icon that CheckMudokons switched off itself.
	/// </summary>
	void ToggleIcons(bool on)
	{
		m_cAbeGlobalLocationIcon.gameObject.SetActive(!on);

		m_cAbeLocationIcon.gameObject.SetActive(on);

		m_objMudIcons.SetActive(on);
		m_objZulagLockIcons.SetActive(on);
		m_objDoorIcons.SetActive(on);

		if(on)
		{
			m_cRutpureFarmsMenuText.gameObject.SetActive(false);
			m_cLocalZulagMenuText.gameObject.SetActive(true);
		}
		else
		{
			m_cRutpureFarmsMenuText.gameObject.SetActive(true);
			m_cLocalZulagMenuText.gameObject.SetActive(false);
		}
	}

}
