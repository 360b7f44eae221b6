/*
 * Runs a bee swarm as a state machine that waits in its hive, comes out, chases the slowest
 * eligible character in range, stings it at set intervals, then flies upward off screen and
 * returns to the hive or dies. Each state's enter method writes m_state and sets up the timers,
 * audio and swarm flags that the matching execute method then reads. The attack character and
 * attack target are set together through ChangeAttack or through RestoreState. Messages from Abe,
 * Elum and Slig can force the Exit state at any time. BeeObjectState records these fields so that
 * StoreState and RestoreState can rebuild them, including audio and swarm sleep.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(Swarm))]
public class Bees : JAWStateMachine, AIMessageAbe, AIMessageElum, AIMessageSlig
{
    /// <summary>
    /// Registry of live instances: Awake adds each one and OnDestroy removes it; the capacity of 16
    /// only presizes the list.
    /// </summary>
    public static List<Bees> m_lstBees = new List<Bees>(16);

    [SerializeField]
    private Character.Types m_attackCharacters;
    public Character.Types AttackCharacters
    {
        get { return m_attackCharacters; }
        set { m_attackCharacters = value; }
    }

    [SerializeField]
    private float m_attackRange = 5f;
    public float AttackRange
    {
        get { return m_attackRange; }
        set { m_attackRange = value; }
    }

    [SerializeField]
    private float m_attackDuration = 20f;
    public float AttackDuration
    {
        get { return m_attackDuration; }
        set { m_attackDuration = value; }
    }

    /// <summary>
    /// Damage per sting is chosen by target type in ChaseExecute; only the Mudokon value depends on
    /// difficulty, and types not listed there deal 0.
    /// </summary>
    public DifficultyValuesInt m_cDamageRateMudokon;
    public int m_nDamageRateElum;
    public int m_nDamageRateSlig = 34;
    public int m_nDamageRateParamite = 20;

    [SerializeField]
    private float m_speed = 4f;
    public float Speed
    {
        get { return m_speed; }
        set { m_speed = value; }
    }

    [SerializeField]
    private bool m_startInHive = true;
    public bool StartInHive
    {
        get { return m_startInHive; }
        set { m_startInHive = value; }
    }

    /// <summary>
    /// Seconds the swarm hovers after coming out before OutsideHiveExecute starts a chase.
    /// </summary>
    private const float m_outsideHivePauseDuration = 0.5f;

    /// <summary>
    /// Target found while in or just outside the hive; it is handed to ChangeAttack when a chase
    /// starts.
    /// </summary>
    private Character m_slowestCharacter;

    /// <summary>
    /// Record which loop was last posted so RestoreState can post it again; StopAudio clears both.
    /// </summary>
    private bool m_bIdleAudioPlaying;
    private bool m_bAngryAudioPlaying;

    /// <summary>
    /// Record the Reset and Sleep calls made on the swarm so RestoreState can repeat them; they are
    /// set in InHiveEnter and DeadEnter and cleared in InHiveExit.
    /// </summary>
    private bool m_bSwarmReset;
    private bool m_bSwarmSleep;

    /// <summary>
    /// Mirrors the active state machine state for outside readers and for saving; each enter method
    /// assigns it.
    /// </summary>
    public enum State
    {
        InHive,
        OutsideHive,
        Chase,
        Sting,
        Exit,
        Dead
    }

    private State m_state;
    public State state
	{
		get
		{
			return m_state;
		}
	}

    private Character m_attackCharacter;
    public Character AttackCharacter
    {
        get
        {
            return m_attackCharacter;
        }
    }

    /// <summary>
    /// Point the swarm flies toward: the Stingable's target when the character has one, otherwise
    /// the character's own transform.
    /// </summary>
    Transform m_attackTarget;

    float m_attackTime;

    /// <summary>
    /// Difficulty-based seconds between stings; it is reloaded into m_stingTime after each sting.
    /// </summary>
    public DifficultyValuesFloat m_cTimeBetweenStings;

    private Swarm m_swarm;

    /// <summary>
    /// Chase length in seconds; ChaseExecute exits once m_swarmTimer passes it.
    /// </summary>
    public float m_swarmLifetime;
    /// <summary>
    /// Seconds between drone landings during a chase.
    /// </summary>
    public float m_dropoffTime;

    private float m_swarmTimer;
    private float m_dropoffTimer;

    /// <summary>
    /// Index of the next drone to land; it goes up by one at each drop-off and is not reset in this
    /// class except by restore.
    /// </summary>
    private int m_beeIndex;

    private Hive m_hive;
    /// <summary>
    /// Taken in Start; InHiveEnter returns the swarm here, and OutsideHiveEnter places it just
    /// below.
    /// </summary>
    private Vector3 m_startPosition;

    /// <summary>
    /// Countdown to the next sting; ChaseEnter zeroes it, so the first sting lands as soon as the
    /// swarm reaches its target.
    /// </summary>
    float m_stingTime;
    /// <summary>
    /// One message is reused for every sting, and only DamageAmount changes before each send.
    /// </summary>
    TakeDamageMessage m_stingMessage;

    private float m_outsideHiveTime;

    /// <summary>
    /// Collected in Awake; the first renderer's trail time is cached when any renderer exists.
    /// </summary>
    private TrailRenderer[] m_acTrailRenderers;
    private bool m_bResetTrailRenderers;
    private float m_fTrailRendererTime;

    /// <summary>
    /// EnableTrails and DisableTrails only set this flag, which is saved and restored with the
    /// object.
    /// </summary>
    private bool m_bTrailsEnabled = true;
    private void EnableTrails()
    {
        m_bTrailsEnabled = true;
    }
    private void DisableTrails()
    {
        m_bTrailsEnabled = false;
    }

    /// <summary>
    /// First child transform; its active state is saved, and DeadEnter switches it off.
    /// </summary>
    private Transform m_cBeeEffects;
    /// <summary>
    /// Drone speed captured in Start; Update sets droneSpeed from it every frame, 1.5 times as fast
    /// in the Sting state (for example 2 becomes 3).
    /// </summary>
    private float m_defaultBeeSpeed;

    /// <summary>
    /// A single stop event covers both loops, so both flags are cleared together.
    /// </summary>
    void StopAudio()
    {
        m_bIdleAudioPlaying = false;
        m_bAngryAudioPlaying = false;

        AkSoundEngine.PostEvent("Stop_bees", gameObject);
    }

    void PlayIdleAudio()
    {
        AkSoundEngine.PostEvent("Play_bees_idle", gameObject);
        m_bIdleAudioPlaying = true;
    }

    void PlayAngryAudio()
    {
        AkSoundEngine.PostEvent("Play_bees_angry", gameObject);
        m_bAngryAudioPlaying = true;
    }

    /// <summary>
    /// Scans the global character list, keeping active characters whose type matches the mask and
    /// whose squared distance is in range, and returns the lowest MotionSpeed. Returns null when
    /// none qualify, and because the comparison is strict, ties keep the earlier character in the
    /// list.
    /// </summary>
    Character GetSlowestCharacterInRange()
    {
        Character newCharacter = null;
        float slowestSpeed = float.MaxValue;

        for (int i = 0; i < Character.m_lstCharacter.Count; i++)
        {
            Character character = Character.m_lstCharacter[i];
            if (character.IsActiveInGameplay() && (AttackCharacters & character.Type) == character.Type)
            {
				float sqrMag = (transform.position - character.transform.position).sqrMagnitude;
				if (sqrMag < AttackRange * AttackRange)
				{
					if (character.MotionSpeed < slowestSpeed)
					{
						newCharacter = character;
						slowestSpeed = character.MotionSpeed;
					}
				}
            }
        }

        return newCharacter;
    }

    /// <summary>
    /// Clears the old target's m_beesAttacking flag; Update sets it again for the new target once
    /// that target is inside the swarm radius.
    /// </summary>
    void ChangeAttack(Character character)
    {
        if (m_attackCharacter != null)
        {
            m_attackCharacter.m_beesAttacking = false;
        }

        Stingable stingable = character.GetComponent<Stingable>();
        if (stingable != null)
        {
            m_attackCharacter = character;
            m_attackTarget = stingable.target;
        }
        else
        {
            m_attackCharacter = character;
            m_attackTarget = character.transform;
        }
    }

    /// <summary>
    /// The hive is looked up on the parent only, so a swarm with no parent or no Hive there has a
    /// null m_hive, and InHiveExecute then lets it out at once.
    /// </summary>
    public override void Awake()
    {
        m_lstBees.Add(this);

        base.Awake();

        if (transform.parent != null)
        {
            m_hive = transform.parent.GetComponent<Hive>();
        }

        m_swarm = GetComponent<Swarm>();

        m_acTrailRenderers = GetComponentsInChildren<TrailRenderer>();
        if (m_acTrailRenderers.Length > 0)
        {
            m_fTrailRendererTime = m_acTrailRenderers[0].time;
        }

        if (transform.childCount > 0)
        {
            m_cBeeEffects = transform.GetChild(0);
        }
    }

    /// <summary>
    /// The start position is taken before the state machine is initialised, because the enter
    /// methods place the swarm relative to it.
    /// </summary>
    public override void Start()
    {
        m_startPosition = transform.position;

        // Damage starts at 0 here; ChaseExecute fills it in before each send.
        m_stingMessage = new TakeDamageMessage(TakeDamageMessage.Types.Bees, 0, 0f, transform);

        if (m_swarm != null)
        {
            m_defaultBeeSpeed = m_swarm.droneSpeed;
        }

        Dictionary<SMStates, JAWState> states = new Dictionary<SMStates, JAWState>(MyStateMachineComparer.Instance)
        {
            { SMStates.BeeInHive, new JAWState(InHiveEnter, InHiveExecute, InHiveExit) }, 
            { SMStates.BeeOutsideHive, new JAWState(OutsideHiveEnter, OutsideHiveExecute, OutsideHiveExit) },
			
            { SMStates.BeeChase, new JAWState(ChaseEnter, ChaseExecute, ChaseExit) }, 
            { SMStates.BeeExit, new JAWState(ExitEnter, ExitExecute, ExitExit) }, 
            { SMStates.BeeDead, new JAWState(DeadEnter, DeadExecute, DeadExit) }, 
        };

        if (StartInHive)
        {
            Init(states, SMStates.BeeInHive);
        }
        else
        {
            Init(states, SMStates.BeeOutsideHive);
        }

	    base.Start();
	}

	/// <summary>
	/// After the base update this adjusts drone speed and marks the target as under attack while it
	/// is inside the swarm radius, outside the Exit state.
	/// </summary>
	public override void Update()
    {
        base.Update();

        if (m_swarm != null)
        {
            if (m_state == State.Sting)
            {
                m_swarm.droneSpeed = m_defaultBeeSpeed * 1.5f;
            }
            else
            {
                m_swarm.droneSpeed = m_defaultBeeSpeed;
            }

            // This is the only place the flag is set; ChangeAttack, ExitEnter and DeadEnter clear
            // it.
            if (m_attackTarget != null && withinRadius(m_attackTarget.transform.position) && state != State.Exit && m_attackCharacter != null)
            {
                AttackCharacter.m_beesAttacking = true;
            }
        }
    }

    public override void OnDestroy()
    {
        m_lstBees.Remove(this);
        base.OnDestroy();
    }

    /// <summary>
    /// Straight-line distance against the swarm radius; it reads m_swarm directly, and Update
    /// checks that it is not null first.
    /// </summary>
    bool withinRadius(Vector3 position)
    {
        return (position - transform.position).magnitude < m_swarm.radius;
    }

    /// <summary>
    /// Abe's ClawsOut, Elum's SwattedBees and a Slig's Death each send the swarm to Exit; other
    /// message types are ignored.
    /// </summary>
    public void AbeInterface(AbeMessage cAbeMessage)
    {
        switch (cAbeMessage.Type)
        {
            case AbeMessage.Types.ClawsOut:
                {
                    SetState(SMStates.BeeExit);
                }
                break;
        }
    }

    public void ElumInterface(ElumMessage cElumMessage)
    {
        switch (cElumMessage.Type)
        {
            case ElumMessage.Types.SwattedBees:
                {
                    SetState(SMStates.BeeExit);
                }
                break;
        }
    }

    public void SligInterface(SligMessage cSligMessage)
    {
        switch (cSligMessage.Type)
        {
            case SligMessage.Types.Death:
                {
                    SetState(SMStates.BeeExit);
                }
                break;
		}
	}


	/// <summary>
	/// Snapshot of the bee fields; characters are stored as integer references from Savable and
	/// turned back into characters on restore.
	/// </summary>
	public class BeeObjectState : StateMachineObjectState
	{
		public State m_savedState;
		public int m_savedSlowestCharacterReference;
        public int m_savedAttackCharacterReference;
		public float m_savedAttackTime;
		public float m_savedSwarmTimer;
		public float m_savedDropoffTimer;
		public int m_savedBeeIndex;
		public float m_savedStingTime;
		public float m_savedOutsideHiveTime;
        public SwarmState m_savedSwarm;
        public bool m_bSavedResetTrailRenderers;
        public bool m_bSavedBeeEffectsActive;
        public bool m_bSavedIdleAudioPlaying;
        public bool m_bSavedAngryAudioPlaying;
        public bool m_bSavedSwarmSleep;
        public bool m_bSavedSwarmReset;
		public bool m_bSavedTrailsEnabled;
		
		private const int nVersion = 0;

		public BeeObjectState() { }

		BeeObjectState(BeeObjectState state) : base(state)
		{
			m_savedState = state.m_savedState;
			m_savedSlowestCharacterReference = state.m_savedSlowestCharacterReference;
            m_savedAttackCharacterReference = state.m_savedAttackCharacterReference;
			m_savedAttackTime = state.m_savedAttackTime;
			m_savedSwarmTimer = state.m_savedSwarmTimer;
			m_savedDropoffTimer = state.m_savedDropoffTimer;
			m_savedBeeIndex = state.m_savedBeeIndex;
			m_savedStingTime = state.m_savedStingTime;
			m_savedOutsideHiveTime = state.m_savedOutsideHiveTime;
            m_savedSwarm = state.m_savedSwarm;
            m_bSavedResetTrailRenderers = state.m_bSavedResetTrailRenderers;
            m_bSavedBeeEffectsActive = state.m_bSavedBeeEffectsActive;
            m_bSavedIdleAudioPlaying = state.m_bSavedIdleAudioPlaying;
            m_bSavedAngryAudioPlaying = state.m_bSavedAngryAudioPlaying;
            m_bSavedSwarmSleep = state.m_bSavedSwarmSleep;
            m_bSavedSwarmReset = state.m_bSavedSwarmReset;
			m_bSavedTrailsEnabled = state.m_bSavedTrailsEnabled;
		}

		public override ScriptedObjectState Clone()
		{
			return new BeeObjectState(this);
		}

		/// <summary>
		/// One method serves both read and write, so the field order must stay fixed. The version
		/// written is 0, and the trails flag is only read or written when the stream version is at
		/// least 1; an older stream being read leaves it false.
		/// </summary>
		public override void IO()
		{
			int version = nVersion;
			IOStream.IO(ref version);

			IOStream.IOEnum(ref m_savedState);
			IOStream.IO(ref m_savedSlowestCharacterReference);
            IOStream.IO(ref m_savedAttackCharacterReference);
			IOStream.IO(ref m_savedAttackTime);
			IOStream.IO(ref m_savedSwarmTimer);
			IOStream.IO(ref m_savedDropoffTimer);
			IOStream.IO(ref m_savedBeeIndex);
			IOStream.IO(ref m_savedStingTime);
			IOStream.IO(ref m_savedOutsideHiveTime);
			App.SaveLoadSystem.IOSwarmState(ref m_savedSwarm);
			IOStream.IO(ref m_bSavedResetTrailRenderers);
			IOStream.IO(ref m_bSavedBeeEffectsActive);

			IOStream.IO(ref m_bSavedIdleAudioPlaying);
			IOStream.IO(ref m_bSavedAngryAudioPlaying);
			IOStream.IO(ref m_bSavedSwarmSleep);
			IOStream.IO(ref m_bSavedSwarmReset);
			if (IOStream.GetCurrentVersion() >= 1)
			{
				IOStream.IO(ref m_bSavedTrailsEnabled);
			}
			else if(IOStream.m_eIOMethod == IOStream.IOMethod.Read)
			{
				m_bSavedTrailsEnabled = false;
			}

			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.BeeObjectState;
		}
	}
	
	/// <summary>
	/// Builds a new snapshot on every call; the effects flag stays false when there is no effects
	/// child. UpdateState calls this same method.
	/// </summary>
	public override bool StoreState()
	{
		ObjectState = new BeeObjectState();
		BeeObjectState objectState = ObjectState as BeeObjectState;

		objectState.m_savedState = m_state;
		objectState.m_savedSlowestCharacterReference = Savable.GetCharacterReference(m_slowestCharacter);
        objectState.m_savedAttackCharacterReference = Savable.GetCharacterReference(m_attackCharacter);
		objectState.m_savedAttackTime = m_attackTime;
		objectState.m_savedSwarmTimer = m_swarmTimer;
		objectState.m_savedDropoffTimer = m_dropoffTimer;
		objectState.m_savedBeeIndex = m_beeIndex;
		objectState.m_savedStingTime = m_stingTime;
		objectState.m_savedOutsideHiveTime = m_outsideHiveTime;
        objectState.m_bSavedIdleAudioPlaying = m_bIdleAudioPlaying;
        objectState.m_bSavedAngryAudioPlaying = m_bAngryAudioPlaying;
        objectState.m_bSavedSwarmSleep = m_bSwarmSleep;
        objectState.m_bSavedSwarmReset = m_bSwarmReset;
        objectState.m_savedSwarm = Savable.SaveSwarmState(m_swarm);
        objectState.m_bSavedResetTrailRenderers = m_bResetTrailRenderers;

        if (m_cBeeEffects != null)
        {
            objectState.m_bSavedBeeEffectsActive = m_cBeeEffects.gameObject.activeSelf;
        }

		objectState.m_bSavedTrailsEnabled = m_bTrailsEnabled;
		

		base.StoreState();

        return true;
    }

    /// <summary>
    /// Skips the restore when the level will reset, unless forced. A full restore happens for any
    /// save type except entering a level; on level entry with a breakable hive, a swarm saved
    /// outside the hive is switched off instead.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        BeeObjectState objectState = ObjectState as BeeObjectState;

        if (App.getInstance().m_saveload.SaveGameType != SaveLoad.eSaveGameType.eEnterLevel)
        {
            base.RestoreState();

            m_state = objectState.m_savedState;
            m_slowestCharacter = Savable.GetCharacter(objectState.m_savedSlowestCharacterReference);
            m_attackCharacter = Savable.GetCharacter(objectState.m_savedAttackCharacterReference);
            m_attackTime = objectState.m_savedAttackTime;
            m_swarmTimer = objectState.m_savedSwarmTimer;
            m_dropoffTimer = objectState.m_savedDropoffTimer;
            m_beeIndex = objectState.m_savedBeeIndex;
            m_stingTime = objectState.m_savedStingTime;
            m_outsideHiveTime = objectState.m_savedOutsideHiveTime;

            // Audio is stopped before reposting so loops don't stack; if both flags were saved
            // true, only the idle loop restarts.
            StopAudio();

            m_bIdleAudioPlaying = objectState.m_bSavedIdleAudioPlaying;
            m_bAngryAudioPlaying = objectState.m_bSavedAngryAudioPlaying;

            if (m_bIdleAudioPlaying)
            {
                PlayIdleAudio();
            }
            else if (m_bAngryAudioPlaying)
            {
                PlayAngryAudio();
            }

            // The target transform is not saved, so it is derived again by the same rule
            // ChangeAttack uses.
            if (m_attackCharacter != null)
            {
                Stingable stingable = m_attackCharacter.GetComponent<Stingable>();
                if (stingable != null)
                {
                    m_attackTarget = stingable.target;
                }
                else
                {
                    m_attackTarget = m_attackCharacter.transform;
                }
            }
            else
            {
                m_attackTarget = null;
            }

            Savable.RestoreSwarmState(objectState.m_savedSwarm, ref m_swarm);
            m_bSwarmSleep = objectState.m_bSavedSwarmSleep;
            m_bSwarmReset = objectState.m_bSavedSwarmReset;

            // Reset and Sleep run after the swarm data is restored so the drones match the saved
            // hive or dead state.
            if (m_swarm != null)
            {
                if (m_bSwarmReset)
                {
                    m_swarm.Reset();
                }

                if (m_bSwarmSleep)
                {
                    m_swarm.Sleep();
                }
            }

            // Trails are forced off and only switched back on when a version 1 or later stream
            // saved them as enabled.
            m_bTrailsEnabled = true;
            DisableTrails();
            if (IOStream.GetCurrentVersion() >= 1)
            {
                m_bTrailsEnabled = objectState.m_bSavedTrailsEnabled;
            }

            if (m_bTrailsEnabled)
            {
                EnableTrails();
            }

            m_bResetTrailRenderers = objectState.m_bSavedResetTrailRenderers;

            if (m_cBeeEffects != null)
            {
                m_cBeeEffects.gameObject.SetActive(objectState.m_bSavedBeeEffectsActive);
            }
        }
        else if(m_hive != null && m_hive.Breakable)
        {
            //If I was not in the hive, make me inactive
            if(objectState.m_savedState != State.InHive)
            {
                Active = false;
            }
        }
    }

    public override bool UpdateState()
	{
		return StoreState();
	}

    /// <summary>
    /// Zeroing the timers starts the lifetime and drop-off counts from this moment and allows an
    /// immediate first sting.
    /// </summary>
    void ChaseEnter()
    {
        m_state = State.Chase;

        m_stingTime = 0f;
        m_swarmTimer = 0f;
        m_dropoffTimer = 0f;

        PlayAngryAudio();

        EnableTrails();
    }

    /// <summary>
    /// Runs once per frame while chasing: it advances the timers, may switch targets, moves,
    /// stings, lands drones and decides when to exit.
    /// </summary>
    void ChaseExecute()
    {
        //Update swarm timer
        m_swarmTimer += Time.deltaTime;

        m_dropoffTimer += Time.deltaTime;

        // get new target if character slower, or if the current target is not active.
        Character newCharacter = GetSlowestCharacterInRange();
        // No switch is made without a current attack character; the null check below then ends
        // the chase.
        // Switching only happens when the current target is moving faster than 0.1 or has dropped
        // out of gameplay.
        if (newCharacter != null && m_attackCharacter != null && newCharacter != m_attackCharacter &&
            ((newCharacter.MotionSpeed < m_attackCharacter.MotionSpeed && m_attackCharacter.MotionSpeed > 0.1f) || !m_attackCharacter.IsActiveInGameplay()))
        {
            // The ray starts at the swarm and points along the line from the old target to the new
            // one, with that line's length. For example, old at (0,0,0) and new at (3,4,0) cast 5
            // units along (3,4,0); hitting a wall or floor blocks the switch.
            Vector3 cliRayDirection = newCharacter.transform.position - m_attackCharacter.transform.position;
            if (!Physics.Raycast(transform.position, cliRayDirection, cliRayDirection.magnitude, PhysicsMasks.CombinePhysicsMasks(PhysicsMasks.WallLayerMask, PhysicsMasks.FloorLayerMask)))
            {
                ChangeAttack(newCharacter);
            }
        }

        if (m_attackCharacter == null || m_attackTarget == null)
        {
            SetState(SMStates.BeeExit);
            return;
        }

        // update swarm position
        Vector3 toTarget = m_attackTarget.position - transform.position;
        float distance = toTarget.magnitude;

        // Aims slightly above the target by min(0.5, distance × 0.25): 0.25 at distance 1, and 0.5
        // at any distance of 2 or more.
        Vector3 cliTargetPosition = m_attackTarget.position + Vector3.up * Mathf.Min(0.5f, distance * 0.25f);

        // Moves at most Speed × deltaTime per frame, for example 4 × 0.02 = 0.08 units.
        transform.position = Vector3.MoveTowards(transform.position, cliTargetPosition, Speed * Time.deltaTime);

        // deal damage
        m_stingTime -= Time.deltaTime;

        // let the character know how close the bees are
        m_attackCharacter.BeesInRange(distance);

        Vector3 cliDifference = cliTargetPosition - transform.position;

        // Stings only when within about 0.316 units of the aim point (squared 0.1) and the
        // countdown has run out.
        if (cliDifference.sqrMagnitude < 0.1f && m_stingTime < 0f)
        {
            m_stingTime = m_cTimeBetweenStings.GetDifficultyValue();

            switch(m_attackCharacter.GetComponent<Character>().Type)
            {
                case Character.Types.Abe:
                case Character.Types.MudokonNative:
                case Character.Types.AbeElum:
                    m_stingMessage.DamageAmount = m_cDamageRateMudokon.GetDifficultyValue();
                    break;
                case Character.Types.Elum:
                    m_stingMessage.DamageAmount = m_nDamageRateElum;
                    break;
                case Character.Types.Paramite:
                    m_stingMessage.DamageAmount = m_nDamageRateParamite;
                    break;
                case Character.Types.Slig:
                    m_stingMessage.DamageAmount = m_nDamageRateSlig;
                    break;
                default:
                    m_stingMessage.DamageAmount = 0;
                    break;
            }

            Messenger.SendMessage(m_stingMessage, m_attackCharacter.transform);
        }

        //Periodically land a drone
        if (m_dropoffTimer > m_dropoffTime)
        {
            // With the old swarm the landing point is 100 above the swarm; otherwise it is the
            // world point (0,100,0).
            Vector3 landingPosition = Vector3.zero;
            if (Swarm.UseOldSwarm)
            {
                landingPosition = transform.position;
            }
            landingPosition.y += 100f;
            m_dropoffTimer = 0f;
            // The post-increment gives each landing the next drone index.
            m_swarm.LandDrone(m_beeIndex++, landingPosition, 0.5f);
        }

        // Either a dead target or the end of the lifetime sends the swarm to Exit.
        if (m_attackCharacter.Dead || m_swarmTimer > m_swarmLifetime)
        {
            SetState(SMStates.BeeExit);
        }
    }
    void ChaseExit()
    {

    }

    /// <summary>
    /// Puts the swarm to sleep, releases the target flag, stops audio and hides the effects;
    /// DeadExecute does nothing and no shown code leaves this state.
    /// </summary>
    void DeadEnter()
    {
		m_state = State.Dead;

        if (m_swarm != null)
        {
            m_swarm.Sleep();
			m_bSwarmSleep = true;
        }

        if (m_attackCharacter != null)
        {
            m_attackCharacter.m_beesAttacking = false;
        }

        StopAudio();

		if(m_cBeeEffects != null)
		{
			m_cBeeEffects.gameObject.SetActive(false);
		}
    }

    void DeadExecute()
    {

    }

    void DeadExit()
    {

    }

    /// <summary>
    /// m_attackTarget is kept, but Update no longer flags a target once m_attackCharacter is null.
    /// </summary>
    void ExitEnter()
    {
        m_state = State.Exit;
        if (m_attackCharacter != null)
        {
            m_attackCharacter.m_beesAttacking = false;
        }

        m_attackCharacter = null;
    }

    /// <summary>
    /// Rises until the viewport position leaves the range -1 to 2, one full screen past any edge,
    /// then goes back into an intact hive or dies when the hive is missing or broken.
    /// </summary>
    void ExitExecute()
    {
        transform.position += Vector3.up * (Speed * Time.deltaTime);

        Vector3 cameraPosition = Camera.main.WorldToViewportPoint(transform.position);

        if (cameraPosition.x < -1 || cameraPosition.x > 2 ||
            cameraPosition.y < -1 || cameraPosition.y > 2)
        {

            if (m_hive == null || m_hive.Broken)
            {
                SetState(SMStates.BeeDead);
            }
            else
            {
                SetState(SMStates.BeeInHive);
            }
        }
    }

    void ExitExit()
    {

    }

    /// <summary>
    /// Returns to the start position, resets and sleeps the swarm, records both actions for saving,
    /// and switches audio and trails off.
    /// </summary>
    void InHiveEnter()
    {
        m_state = State.InHive;

        transform.position = m_startPosition;

        if (m_swarm != null)
        {
            m_swarm.Reset();
            m_swarm.Sleep();

            m_bSwarmReset = true;
            m_bSwarmSleep = true;
        }

        StopAudio();

        m_bResetTrailRenderers = false;

        DisableTrails();
    }

    /// <summary>
    /// A broken hive releases the bees, an unbreakable hive releases them when a target comes in
    /// range, and an intact breakable hive keeps them waiting; with no hive they come out at once.
    /// </summary>
    void InHiveExecute()
    {
        if (m_hive != null)
        {
            if (m_hive.Broken)
            {
                SetState(SMStates.BeeOutsideHive);
            }
            else if (!m_hive.Breakable)
            {
                m_slowestCharacter = GetSlowestCharacterInRange();
                if (m_slowestCharacter != null)
                {
                    SetState(SMStates.BeeOutsideHive);
                }
            }
        }
        else
        {
            SetState(SMStates.BeeOutsideHive);
        }
    }

    /// <summary>
    /// Wakes the swarm and clears the flags, so a later restore does not put it back to sleep.
    /// </summary>
    void InHiveExit()
    {
        if (m_swarm != null)
        {
            m_swarm.WakeUp();

            m_bSwarmReset = false;
            m_bSwarmSleep = false;
        }
    }

    /// <summary>
    /// Appears 0.25 below the start position; the idle loop plays only for swarms with more than 20
    /// drones, and droneCount is read without a null check.
    /// </summary>
    void OutsideHiveEnter()
    {
        m_state = State.OutsideHive;

        transform.position = m_startPosition + Vector3.down * 0.25f;

        m_outsideHiveTime = 0f;

        if (m_swarm.droneCount > 20)
        {
            PlayIdleAudio();
        }

        EnableTrails();
    }

    /// <summary>
    /// After the pause, a character now in range replaces m_slowestCharacter; otherwise the earlier
    /// pick, such as one made in InHiveExecute, is kept, and the chase starts on that character.
    /// </summary>
    void OutsideHiveExecute()
    {
        m_outsideHiveTime += Time.deltaTime;

        if (m_outsideHiveTime > m_outsideHivePauseDuration)
        {
            //Pick up the slowest character currently in range, if any.
            if (GetSlowestCharacterInRange() != null)
            {
                m_slowestCharacter = GetSlowestCharacterInRange();
            }

            if (m_slowestCharacter != null)
            {
                ChangeAttack(m_slowestCharacter);
                SetState(SMStates.BeeChase);
            }
        }
    }

    void OutsideHiveExit()
    {
    }
}
