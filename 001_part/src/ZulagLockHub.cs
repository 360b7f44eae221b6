/*
 * Sets up a hub lock: it copies saved per-platform lock flags from App into the ZulagLockEffect
 * children and gives them the lit colour and materials. Start decides whether the main door may
 * open and sets a delay. Update counts the delay down, then unlocks and opens the door if allowed
 * and plays one trial-success jingle.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/ZulagLock/ZulagLockHub")]
public class ZulagLockHub : ScriptedObject
{
	/// <summary>
	/// zulag4 uses a single platform. The other hubs use three.
	/// </summary>
	public enum Hub 
    {
        zulag2,
        zulag3,
        zulag4,
        AlfDLC
    }

    [SerializeField]
    Hub m_hub;
    [SerializeField]
    Transform m_mainDoorTransform;
    private Door m_mainDoor;

    // first child is the child on the pole, the rest are platform parts
    private ZulagLockEffect[] m_lockEffects = new ZulagLockEffect[3];

    [SerializeField]
    private Color m_lightOnColour;

    [SerializeField]
    private Material m_lightOnMaterialRound;
    [SerializeField]
    private Material m_lightOnMaterialSquare;

    public Hub HubValue
    {
        get { return m_hub; }
        set { m_hub = value; }
    }

    public Transform MainDoorTransform
    {
        get { return m_mainDoorTransform; }
        set { m_mainDoorTransform = value; }
    }

    public Color LightOnColour
    {
        get { return m_lightOnColour; }
        set { m_lightOnColour = value; }
    }

    public Material LightOnMaterialRound
    {
        get { return m_lightOnMaterialRound; }
        set { m_lightOnMaterialRound = value; }
    }

    public Material LightOnMaterialSquare
    {
        get { return m_lightOnMaterialSquare; }
        set { m_lightOnMaterialSquare = value;  }
    }

	// Use this for initialization
	void Start () 
    {
        // Start needs the main door transform to hold a Door below it, and children named p1 to
        // p3, each with a ZulagLockEffect.
        m_mainDoor = m_mainDoorTransform.GetComponentInChildren<Door>();

        if(m_hub == Hub.zulag4) {
            m_lockEffects[0] = transform.FindChild("p1").GetComponent<ZulagLockEffect>();
        } else {
            for(int i = 0; i < m_lockEffects.Length; ++i) {
                // Index i maps to child "p" + (i + 1), so slot 0 is p1 and slot 2 is p3. For
                // zulag4 only slot 0 is filled, and the other slots stay null.
                m_lockEffects[i] = transform.FindChild("p" + (i+1)).GetComponent<ZulagLockEffect>();
            }
        }

        // check if spirits are set, then if so, then turn the platforms main light on and play effects, etc
        // then if all platforand set, and trigger the doors to open
        switch (m_hub)
        {
            // The three-platform hubs read their flags by index 0 to 2 from their own App list.
            // Each effect gets the same colour and both materials.
            case Hub.zulag2:
                {
                    for (int i = 0; i < m_lockEffects.Length; i++) 
                    {
                        m_lockEffects[i].m_isOn = App.getInstance().m_lstZulag2Lock[i];
                        m_lockEffects[i].m_colour = m_lightOnColour;
                        m_lockEffects[i].m_lightOnMaterialRound = m_lightOnMaterialRound;
                        m_lockEffects[i].m_lightOnMaterialSquare = m_lightOnMaterialSquare;
                    }
                    break;
                }
            case Hub.zulag3:
                {
                    for (int i = 0; i < m_lockEffects.Length; i++) 
                    {
                        m_lockEffects[i].m_isOn = App.getInstance().m_lstZulag3Lock[i];
                        m_lockEffects[i].m_colour = m_lightOnColour;
                        m_lockEffects[i].m_lightOnMaterialRound = m_lightOnMaterialRound;
                        m_lockEffects[i].m_lightOnMaterialSquare = m_lightOnMaterialSquare;
                    }
                    break;
                }
            // zulag4 has a single bool in App instead of a list.
            case Hub.zulag4:
                m_lockEffects[0].m_isOn = App.getInstance().m_bZulag4Lock;
                m_lockEffects[0].m_colour = m_lightOnColour;
                m_lockEffects[0].m_lightOnMaterialRound = m_lightOnMaterialRound;
                m_lockEffects[0].m_lightOnMaterialSquare = m_lightOnMaterialSquare;
                break;

            case Hub.AlfDLC:
                {
                    for (int i = 0; i < m_lockEffects.Length; i++) 
                    {
                        m_lockEffects[i].m_isOn = App.getInstance().m_abAlfDLCLock[i];
                        m_lockEffects[i].m_colour = m_lightOnColour;
                        m_lockEffects[i].m_lightOnMaterialRound = m_lightOnMaterialRound;
                        m_lockEffects[i].m_lightOnMaterialSquare = m_lightOnMaterialSquare;
                    }
                    break;
                }
                
        }
        

        // zulag4 checks only slot 0 because its other slots are null. It always waits two seconds
        // before acting.
        if(m_hub == Hub.zulag4) {
            // only do 1 platform
            m_trialSuccessDelay = 2f;

            if (!m_lockEffects[0].m_isOn)
            {
                m_openMainDoor = false;
            }
        } else {
            // if not going to open main door, then don't trigger this on trail success either
            foreach (ZulagLockEffect lockEffect in m_lockEffects)
            {
                if (!lockEffect.m_isOn)
                {
                    m_openMainDoor = false;
                }
            }
        }

        // if just teleported from trail success, delay unlocking so we can play the fanfare first
        if (App.getInstance().m_nTrialSuccess > 0)
        {
            m_trialSuccessDelay = 2f;
        }

        base.Start();
	}

    /// <summary>
    /// The delay starts at 0, so without a trial success the door opens on the first Update.
    /// m_openMainDoor starts true and can only be cleared in Start.
    /// </summary>
    float m_trialSuccessDelay;
    bool m_openMainDoor = true;
	// Update is called once per frame
	void Update () 
    {
        // The countdown keeps running below zero. Only its sign matters.
        m_trialSuccessDelay -= Time.deltaTime;
        if (m_trialSuccessDelay <= 0f && m_openMainDoor)
        {
            // Checking Open first means the door is unlocked and opened only while it is closed,
            // not once per frame.
            if (!m_mainDoor.Open)
            {
                m_mainDoor.DoorUnlock();
                m_mainDoor.DoorOpen();
            }
        }

        if (App.getInstance().m_nTrialSuccess > 0 && m_trialSuccessDelay <= 0f)
        {
            // Values 1 to 5 pick jingle part 1 to 5. For example, 3 waits out the delay and then
            // posts part 3. Any other positive value plays nothing.
            switch (App.getInstance().m_nTrialSuccess)
            {
                case 1:
                    {
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt1", gameObject);
                        break;
                    }
                case 2:
                    {
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt2", gameObject);
                        break;
                    }
                case 3:
                    {
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt3", gameObject);
                        break;
                    }
                case 4:
                    {
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt4", gameObject);
                        break;
                    }
                case 5:
                    {
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt5", gameObject);
                        break;
                    }
            }
            // The counter is cleared after the first check, so the jingle plays once and a later
            // Start sees no trial success.
            App.getInstance().m_nTrialSuccess = 0;
        }
	}
}
