/*
 * A hive breaks when a pickup other than a coin enters its trigger and Breakable is set. Breaking
 * turns its bottom rigidbodies into falling physics bodies, plays an impact sound, and switches
 * off the honey drip and any linked Honey. Update then watches the first bottom body's speed to
 * play a ground-impact sound once. Saving keeps the broken flag, one rigidbody state per bottom
 * body and the drip flag.
 */
using System.Collections.Generic;

public class Hive : ScriptedObject
{
    [UnityEngine.SerializeField]
    private bool m_breakable;

    public bool Breakable
    {
        get { return m_breakable; }
        set { m_breakable = value; }
    }

    #region SaveRestore
    public class HiveObjectState : ScriptedObjectState
    {
        private const int nVersion = 0;

        public bool m_savedBroken;
        /// <summary>
        /// One entry per m_hiveBottom body, in list order.
        /// </summary>
        public List<RigidBodyState> m_savedRigidBodyStates = new List<RigidBodyState>();
        public bool m_bSavedHoneyDripsEnabled;

        public HiveObjectState() { }

        private HiveObjectState(HiveObjectState state)
            : base(state)
        {
            m_savedBroken = state.m_savedBroken;
            m_savedRigidBodyStates = state.m_savedRigidBodyStates;
            m_bSavedHoneyDripsEnabled = state.m_bSavedHoneyDripsEnabled;
        }

        public override ScriptedObjectState Clone()
        {
            return new HiveObjectState(this);
        }

        public override void IO()
        {
            // Always save a version number before any data
            int nVersion = 0;
            IOStream.IO(ref nVersion);

            IOStream.IO(ref m_savedBroken);
            App.SaveLoadSystem.IORigidBodyStateList(ref m_savedRigidBodyStates);
            IOStream.IO(ref m_bSavedHoneyDripsEnabled);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.HiveObjectState;
        }
    }

    private bool m_broken = false;

    public bool Broken
    {
        get
        {
            return m_broken;
        }
    }

    public List<UnityEngine.Rigidbody> m_hiveBottom;

    private bool m_bHoneyDripsEnabled = true;

    public UnityEngine.Transform m_cHoneyDrip;
    public Honey m_cHoney;

    /// <summary>
    /// The Broken check makes repeat calls do nothing. Freed bottom bodies fall under gravity, and
    /// the drip object and any linked Honey are turned off.
    /// </summary>
    public void Break()
    {
        if (!Broken)
        {
            foreach (UnityEngine.Rigidbody cRigidBody in m_hiveBottom)
            {
                cRigidBody.isKinematic = false;
                cRigidBody.useGravity = true;
            }
            m_broken = true;

            AkSoundEngine.PostEvent("Play_hive_throw_impact", this.gameObject);

            m_bHoneyDripsEnabled = false;
            if (m_cHoneyDrip != null)
            {
                m_cHoneyDrip.gameObject.SetActive(false);
            }

            if (m_cHoney != null && m_cHoney.m_bEnabled)
            {
                m_cHoney.m_bEnabled = false;
            }
        }
    }

    #region Constructor, Start, Get/Set

    private void Start()
    {

        base.Start();
    }

    #endregion

    #region Typical Monobehaviour override

    private bool m_playedBrokenImpactSound = false;
    private float m_brokenPartLastVelocity;

    /// <summary>
    /// Watches only the first bottom body. m_brokenPartLastVelocity starts at 0, so no sound plays
    /// while the piece speeds up. The first frame its speed drops, say from 4.2 to 1.1 on hitting
    /// the ground, plays the impact sound once.
    /// </summary>
    private void Update()
    {
        // I need to detect the bottom part hitting the ground
        if (m_broken && !m_playedBrokenImpactSound && m_hiveBottom.Count > 0)
        {
            if (m_hiveBottom[0].velocity.magnitude < m_brokenPartLastVelocity)
            {
                AkSoundEngine.PostEvent("Play_hive_ground_impact", this.gameObject);
                m_playedBrokenImpactSound = true;
            }

            m_brokenPartLastVelocity = m_hiveBottom[0].velocity.magnitude;
        }
    }

    /// <summary>
    /// Any pickup except a coin breaks a breakable hive; non-breakable hives ignore it.
    /// </summary>
    private void OnTriggerEnter(UnityEngine.Collider cCollider)
    {
        PickUp pPickUp = cCollider.GetComponent<PickUp>();
        if (pPickUp != null && !(pPickUp is Coin))
        {
            // check to see if it falls into a catagory of breakable things
            if (Breakable)
            {
                Break();
            }
        }
    }

    #endregion

    public override bool StoreState()
    {
        ObjectState = new HiveObjectState();
        HiveObjectState localState = ObjectState as HiveObjectState;

        localState.m_savedBroken = m_broken;
        // RestoreState pairs saved entries with bodies by index, so m_hiveBottom must keep the
        // same order between store and restore.
        for (int i = 0; i < m_hiveBottom.Count; ++i)
        {
            localState.m_savedRigidBodyStates.Add(Savable.SaveRigidBodyState(m_hiveBottom[i]));
        }
        localState.m_bSavedHoneyDripsEnabled = m_bHoneyDripsEnabled;

        base.StoreState();

        return (true);
    }

    public override void RestoreState(bool bForceRestore = false)
    {
       if (!bForceRestore && WillResetOnLevelLoad())
       {
           return;
       }

       HiveObjectState localState = ObjectState as HiveObjectState;

       base.RestoreState();

       m_broken = localState.m_savedBroken;
       for (int i = 0; i < localState.m_savedRigidBodyStates.Count; ++i)
       {
           UnityEngine.Rigidbody cRigidBody = m_hiveBottom[i];
           Savable.RestoreRigidBodyState(localState.m_savedRigidBodyStates[i], ref cRigidBody);
       }
       m_bHoneyDripsEnabled = localState.m_bSavedHoneyDripsEnabled;

       // The drip object's active state is rebuilt from the restored flag.
       if (m_cHoneyDrip != null)
       {
           if (m_bHoneyDripsEnabled)
           {
               m_cHoneyDrip.gameObject.SetActive(true);
           }
           else
           {
               m_cHoneyDrip.gameObject.SetActive(false);
           }
       }
    }

    public override bool UpdateState()
    {
        return (StoreState());
    }
    #endregion
}
