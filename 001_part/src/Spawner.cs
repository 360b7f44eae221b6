/*
 * Base spawner that instantiates a prefab at its own transform or at a given point, and in pulse
 * mode spawns repeatedly on a cycle of delays. In pulse mode Update starts a coroutine whenever
 * none is running; the coroutine waits the current delay, advances round-robin through the list
 * and spawns only if the spawner is still enabled. With emission limited, each started pulse
 * decrements a counter, and the spawner disables itself once the counter drops below zero. Only
 * the enabled flag is saved and restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Spawner : ScriptedObject
{
    public enum Type
    {
        Single,
        Pulse
    };

    [SerializeField]
    private Type    m_eType;
    [SerializeField]
    private bool    m_bEnabled;
    [SerializeField]
    protected GameObject m_cSpawned;
    /// <summary>
    /// Delays in seconds cycled by pulse mode; must not be empty in pulse mode, because the
    /// coroutine indexes into it.
    /// </summary>
    [SerializeField]
    private List<float> m_lstPulseTimes;
    [SerializeField]
    private bool    m_limitEmmision;
    /// <summary>
    /// With a limit of 2, the third pulse to start drops this to -1 and disables the spawner in the
    /// same Update, so that pulse spawns nothing when its wait ends and two objects are spawned,
    /// unless the spawner is re-enabled in the meantime.
    /// </summary>
    [SerializeField]
    private int     m_numPluses;

    private bool    m_bPulsing;

    /// <summary>
    /// Index into m_lstPulseTimes of the next delay.
    /// </summary>
    private int     m_nPulseTimeIndex;

    // Deactivating the object ends the pulse coroutine; a pause only disables this component.
    private void OnDisable()
    {
        if (!gameObject.activeInHierarchy)
            m_bPulsing = false;
    }

    public Type SpawnerType
    {
        get { return m_eType; }
        set { m_eType = value; }
    }

    public bool Enabled
    {
        get { return m_bEnabled; }
        set { m_bEnabled = value; }
    }

    public GameObject Spawned
    {
        get { return m_cSpawned; }
        set { m_cSpawned = value; }
    }

    public List<float> PulseTimes
    {
        get { return m_lstPulseTimes; }
        set { m_lstPulseTimes = value; }
    }

    public bool limitEmmision
    {
        get { return m_limitEmmision; }
        set { m_limitEmmision = value; }
    }

    public int numPulses
    {
        get { return m_numPluses; }
        set { m_numPluses = value; }
    }

    /// <summary>
    /// Spawns at this object's position and rotation; subclasses override both overloads.
    /// </summary>
    public virtual Transform Spawn()
    {
        GameObject newObject = Instantiate(m_cSpawned, transform.position, transform.rotation) as GameObject;
        return newObject.transform;
    }

    public virtual Transform Spawn(Transform cSpawnPoint)
    {
        GameObject newObject = Instantiate(m_cSpawned, cSpawnPoint.position, cSpawnPoint.rotation) as GameObject;
        return newObject.transform;
    }

    private IEnumerator Pulse()
    {
        // Set before the first yield, so the Update that started this coroutine already sees it
        // running and starts no second one.
        m_bPulsing = true;
        yield return new WaitForSeconds(m_lstPulseTimes[m_nPulseTimeIndex]);

        // Advances and wraps: with three delays the index goes 0, 1, 2, 0.
        if (m_nPulseTimeIndex < m_lstPulseTimes.Count - 1)
        {
            ++m_nPulseTimeIndex;
        }
        else
        {
            m_nPulseTimeIndex = 0;
        }

        // Spawns only if still enabled after the wait.
        SpawnerActivate();
        m_bPulsing = false;
    }

    public void SpawnerEnable()
    {
        if (!m_bEnabled)
        {
            m_bEnabled = true;
        }
    }

    public void SpawnerDisable()
    {
        if (m_bEnabled)
        {
            m_bEnabled = false;
        }
    }

    /// <summary>
    /// Entry point that respects Enabled, which Spawn itself does not check.
    /// </summary>
    public void SpawnerActivate()
    {
        if (Enabled)
        {
            Spawn();
        }
    }

    public void Update()
    {
        if (m_eType == Type.Pulse && Enabled)
        {
            if (!m_bPulsing)
            {
                StartCoroutine(Pulse());

                if (m_limitEmmision)
                {
                    --m_numPluses;
                }
            }

            // Checked each frame while enabled, so the disable happens in the same Update as the
            // decrement that crosses below zero.
            if (m_numPluses < 0 && m_limitEmmision)
            {
                SpawnerDisable();
            }
        }
    }

    public class SpawnerObjectState : ScriptedObjectState
    {
        private const int nVersion = 0;

        /// <summary>
        /// Only the enabled flag persists; the pulse index, the counter and the pulsing state are
        /// not saved.
        /// </summary>
        public bool m_savedEnabled;

        public SpawnerObjectState()
        {
        }

        private SpawnerObjectState(SpawnerObjectState state)
            : base(state)
        {
            m_savedEnabled = state.m_savedEnabled;
        }

        public override ScriptedObjectState Clone()
        {
            return new SpawnerObjectState(this);
        }

        public override void IO()
        {
            int nCurrentVersion = nVersion;
            IOStream.IO(ref nCurrentVersion);

            IOStream.IO(ref m_savedEnabled);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.SpawnerObjectState;
        }
    }

    /// <summary>
    /// Builds a new snapshot each call, and the base fields are added after it.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new SpawnerObjectState();
        SpawnerObjectState state = ObjectState as SpawnerObjectState;

        state.m_savedEnabled = m_bEnabled;

        base.StoreState();

        return true;
    }

    /// <summary>
    /// Skipped when the object resets on level load unless forced; the base state is restored after
    /// the flag.
    /// </summary>
    public override void RestoreState( bool bForceRestore = false )
    {
        if ( !bForceRestore )
        {
            if ( WillResetOnLevelLoad() )
            {
                return;
            }
        }

        SpawnerObjectState state = ObjectState as SpawnerObjectState;

        m_bEnabled = state.m_savedEnabled;

        base.RestoreState( false );
    }

    public override bool UpdateState()
    {
        return StoreState();
    }
}
