/*
 * Sets up a hub of numbered trial effects at start, and after a trial has been won it opens the
 * main door and plays a jingle. Start finds the children named Trial1, Trial2 and onward, copies
 * each one's on flag from one of two App lists, and records whether every trial is on. Update then
 * waits two seconds while App's trial success count is positive, acts once, and resets that count
 * to zero so it does not repeat.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/FlintLock/FlintLockHub")]
public class FlintLockHub : ScriptedObject
{
    private FlintLockTrialEffect[] m_trialEffects;
    [SerializeField]
    private int m_numTrials;
    [SerializeField]
    private bool m_isParamonia;
    [SerializeField]
    private Transform m_mainDoorTransform;
    private Door m_mainDoor;
    private bool m_openMainDoor = true;
    private float m_trialSuccessDelay;

    public int NumTrials
    {
        get
        {
            return m_numTrials;
        }
        set
        {
            m_numTrials = value;
        }
    }

    public bool isParamonia
    {
        get
        {
            return m_isParamonia;
        }
        set
        {
            m_isParamonia = value;
        }
    }

    public Transform MainDoorTransform
    {
        get
        {
            return m_mainDoorTransform;
        }
        set
        {
            m_mainDoorTransform = value;
        }
    }

    public override void Start()
    {
        // The array length comes from the serialized trial count, so the hub needs children Trial1
        // through TrialN, each carrying a FlintLockTrialEffect.
        m_trialEffects = new FlintLockTrialEffect[m_numTrials];
        m_mainDoor = m_mainDoorTransform.GetComponentInChildren<Door>();
        int a;
        for (a = 0; a < m_trialEffects.Length; a++)
        {
            m_trialEffects[a] = transform.FindChild("Trial" + (a+1).ToString()).GetComponent<FlintLockTrialEffect>();
        }
        // The flag picks which App list supplies the on states; list index b matches child
        // Trial(b+1).
        if (m_isParamonia)
        {
            for (int b = 0; b < m_trialEffects.Length; b++)
            {
                m_trialEffects[b].m_isOn = App.getInstance().m_lstParaHubTrials[b];
            }
        }
        else
        {
            for (a = 0; a < m_trialEffects.Length; a++)
            {
                m_trialEffects[a].m_isOn = App.getInstance().m_lstScrabHubTrials[a];
            }
        }
        // The main door opens later only when every trial is on; with zero trials the loop does
        // nothing and the flag stays true.
        foreach (FlintLockTrialEffect effect in m_trialEffects)
        {
            if (!effect.m_isOn)
            {
                m_openMainDoor = false;
            }
        }
        // The two-second delay is set only here; if the count turns positive after Start, the
        // delay is already at or below zero and Update acts on the next frame.
        if (App.getInstance().m_nTrialSuccess > 0)
        {
            m_trialSuccessDelay = 2f;
        }
        base.Start();
    }

    public void Update()
    {
        if(App.getInstance().m_nTrialSuccess > 0)
        {
            m_trialSuccessDelay -= Time.deltaTime;
            if (m_trialSuccessDelay <= 0f)
            {
                if (m_openMainDoor)
                {
                    if (!m_mainDoor.Open)
                    {
                        m_mainDoor.DoorUnlock();
                        m_mainDoor.DoorOpen();
                    }
                }
                // Counts 1 to 5 pick jingle parts one to five; any other count plays nothing but
                // is still reset below.
                switch (App.getInstance().m_nTrialSuccess)
                {
                    case 1:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt1", this.gameObject);
                        break;
                    case 2:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt2", this.gameObject);
                        break;
                    case 3:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt3", this.gameObject);
                        break;
                    case 4:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt4", this.gameObject);
                        break;
                    case 5:
                        AkSoundEngine.PostEvent("Play_positive_jingle_pt5", this.gameObject);
                        break;
                }
                App.getInstance().m_nTrialSuccess = 0;
            }
        }
    }
}
