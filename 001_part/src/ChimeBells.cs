/*
 * Drives three chime bells and a clapper as a state machine built on JAWStateMachine. Start
 * registers Idle, PlayRandom, PlayTune and TunePlayed handlers. Each handler waits on its own
 * Timer; when that timer expires, a NextBeat step strikes the bell the clapper was travelling to
 * and sends the clapper toward the next target. Update moves the clapper every frame from the
 * velocity those steps set, and once a possession begun by StartPossession finishes, it calls
 * Possessed to play the tune if unlocked or random notes if not. After a full tune, TunePlayed
 * releases two waves of spirit effects before returning to Idle, and StoreState and RestoreState
 * carry all of this through ChimeBellObjectState.
 */
using UnityEngine;
using System;

public class ChimeBells : JAWStateMachine 
{
  // Public Constants ----------------------------------------------
  public const int BellCount = 3;
  
  // Public Enumerations -------------------------------------------
  public enum State
  {
    /// <summary>
    /// Mirrors the active state machine entry for the playRandom and playTune properties and for
    /// saving; each Enter method sets it, and RestoreState assigns it directly.
    /// </summary>
    Idle, PlayRandom, PlayTune, Done, Possess, TunePlayed
  }
  
  // Public Properties ---------------------------------------------
  public string tuneSequence
  {
    get { return m_tuneSequence; }
    set { m_tuneSequence = value; }
  }
  
  public int tempo
  {
    get { return m_tempo; }
    set 
    { 
      // Tempo is clamped to at least 1 and the beat delay is recomputed at once, so beatDelay
      // follows every write; a tempo of 120 gives a delay of 0.5 seconds.
      m_tempo = Mathf.Max(1, value);
      
      UpdateBeatDelay(); 
    }
  }
  
  public float clapperRadius
  {
    get { return m_clapperRadius; }
    // Kept above zero because Update divides by the radius when turning the clapper and
    // IdleNextBeat scales its random offset by it.
    set { m_clapperRadius = Mathf.Max(0.01f, value); }
  }
  
  public float clapperSpeed
  {
    get { return m_clapperSpeed; }
    // Kept above zero so the clapper keeps drifting forward and turning; the value is in units per
    // second, since Update multiplies it by Time.deltaTime.
    set { m_clapperSpeed = Mathf.Max(0.01f, value); }
  }

  public GameObject bellEffect
  {
    get { return m_bellEffect; }
    set { m_bellEffect = value; }
  }

  public GameObject tuneEffect
  {
    get { return m_tuneEffect; }
    set { m_tuneEffect = value; }
  }

  public Transform effectLocation
  {
    get { return m_effectLocation; }
    set { m_effectLocation = value; }
  }
 
  public bool playRandom
  {
    // Setting true switches state only when random play is not already running, and setting false
    // only when it is, so repeated writes do not restart it and a false write leaves other states
    // alone.
    get { return m_state == State.PlayRandom; }
    set 
    {
      // Play Random
      if (m_state != State.PlayRandom && value == true)
      {
        SetState(SMStates.ChimeBellPlayRandom, false, false);
      }
      // Stop Playing Random
      else if (m_state == State.PlayRandom && value == false)
      {
        SetState(SMStates.ChimeBellIdle, false, false);
      }
    }
  }
  
  public bool playTune
  {
    // Same pattern as playRandom: a write changes state only on a real change, and switching it
    // off returns to Idle.
    get { return m_state == State.PlayTune; }
    set 
    {
      // Play Tune
      if (m_state != State.PlayTune && value == true)
      {
        SetState(SMStates.ChimeBellPlayTune, false, false);
      }
      // Stop Playing Tune
      else if (m_state == State.PlayTune && value == false)
      {
        SetState(SMStates.ChimeBellIdle, false, false);
      }
    }
  }
  
  public bool unlocked
  {
    get { return m_unlocked; }
    set { m_unlocked = value; }
  }

  public bool tunePlayed
  {
    get { return m_tunePlayed; }
    set { m_tunePlayed = value; }
  }

  public State state
  {
    get { return m_state; }
  }
  
  public float beatDelay
  {
    get { return m_beatDelay; }
  }
  
  private void UpdateBeatDelay()
  {
    // Converts beats per minute into seconds per beat: tempo 60 gives 1 second and tempo 90 about
    // 0.67 seconds. The Epsilon guard keeps the division finite.
    m_beatDelay = 60.0f/Mathf.Max(float.Epsilon, (float)tempo);
  }
  
  public override void Awake()
  {
    base.Awake();

    // Looks up children named Bell1, Bell2 and Bell3; a missing child leaves both array slots
    // null, and the strike and targeting code checks those slots before most uses.
    for (int index=0; index<BellCount; ++index)
    {
      Transform bell = transform.FindChild("Bell" + (1 + index));
      if (bell != null)
      {
        m_bells[index] = bell.GetComponent<Oscillator>();
        m_bellTargets[index] = bell.FindChild("Clapper Target");
      }
    }
    
    // Idle target
    m_idleTarget = transform.FindChild("Clapper Target");
    
    // Clapper
    m_clapper = transform.FindChild("Clapper");
  }
  
  public override void Start()
  {
    // Needed because the serialized m_tempo is set without passing through the tempo setter, so
    // m_beatDelay would otherwise stay at zero.
    UpdateBeatDelay();
    
    m_chantingTimer = 0.0f;
    
    // Create states
    var states = new System.Collections.Generic.Dictionary<SMStates, JAWState>(MyStateMachineComparer.Instance)
    {
      {
        SMStates.ChimeBellIdle, new JAWState(
          IdleEnter, IdleExecute, IdleExit)
      },
      {
        SMStates.ChimeBellPlayTune, new JAWState(
          PlayTuneEnter, PlayTuneExecute, PlayTuneExit)
      },
      {
        SMStates.ChimeBellPlayRandom, new JAWState(
          PlayRandomEnter, PlayRandomExecute, PlayRandomExit)
      },
      {
        SMStates.ChimeBellTunePlayed, new JAWState(
          TunePlayedEnter, TunePlayedExecute, TunePlayedExit)
      }
    };
    
    // Initialize state machine
    Init(states, SMStates.ChimeBellIdle);
    
    base.Start();
  }
  
  public override void Update()
  {
    // Move clapper
    if (m_clapper != null)
    {
      // The clapper moves by two velocities at once: the straight-line velocity set by
      // SetClapperDestination and a constant forward drift of clapperSpeed.
      m_clapper.position += (m_clapperVelocity + m_clapper.forward * clapperSpeed) * Time.deltaTime;
      // Turning at 360 * speed / (pi * radius) degrees per second makes the forward drift trace a
      // circle whose circumference is pi * radius; with speed 1 and radius 1 that is about 114.6
      // degrees per second, so the clapper wobbles as it travels.
      m_clapper.Rotate(0.0f, 360.0f * clapperSpeed / (Mathf.PI * clapperRadius) * Time.deltaTime, 0.0f);
    }
    
    // Update destination time
    m_destinationTime -= Time.deltaTime;
    
    // Once the travel time from SetClapperDestination runs out, the straight-line velocity is
    // dropped and only the circling drift remains, so the clapper settles near its target instead
    // of carrying on past it.
    if (m_destinationTime < 0.0f)
    {
      m_clapperVelocity = Vector3.zero;
    }
    
        
    // Update chanting timer
    if (m_chantingTimer > 0.0f)
    {
      // The chanting timer counts only while positive; reaching zero or below switches random play
      // off through the playRandom setter, which returns to Idle only if random play was running.
      m_chantingTimer -= Time.deltaTime;
      
      if (m_chantingTimer <= 0.0f)
      {
        playRandom = false;
      }
    }

    // Check for possession
    if (m_cControllableCharacterPossessing != null && m_cControllableCharacterPossessing.m_cPossessionEffect != null)
    {
      // Polled every frame: when the possessing character's effect has finished, Possessed chooses
      // the tune or random play. The reference is then cleared so this fires once per possession,
      // and the player character is told possession is complete.
      if (m_cControllableCharacterPossessing.m_cPossessionEffect.IsFinished())
      {
        Possessed();
        m_cControllableCharacterPossessing = null;
        App.abe.PossessionComplete();
      }
    }
    
    base.Update();
  }
  
  private void SetClapperDestination(Vector3 destination, float duration)
  {
    if (m_clapper != null)
    {
      Vector3 offset = destination - m_clapper.position;
      // The velocity is the offset divided by the travel time, so the clapper arrives just as the
      // time runs out; an offset of 2 units over 0.5 seconds gives 4 units per second. A zero
      // duration is guarded by Epsilon.
      m_clapperVelocity = offset / Mathf.Max(float.Epsilon, duration);
      m_destinationTime = duration;
    }
  }
  
  private void StrikeBell(int bellIndex)
  {
    if (bellIndex <= BellCount && m_bells[bellIndex] != null)
    {
      // Vibrate device
      DoChimeBellStirkeBellVibration();
      
      // Start oscillator
      m_bells[bellIndex].oscillating = false;
      // Clearing and then setting oscillating restarts the swing of a bell that is already moving,
      // so each strike starts a fresh motion.
      m_bells[bellIndex].oscillating = true;
      // Index 0 and any other unmatched index play the low sound, 1 the medium and 2 the high one.
      switch(bellIndex)
      {
        case 0:
        default:
          AkSoundEngine.PostEvent("Play_chimelock_low", this.gameObject);
          break;
        case 1:
          AkSoundEngine.PostEvent("Play_chimelock_med", this.gameObject);
          break;
        case 2:
          AkSoundEngine.PostEvent("Play_chimelock_hi", this.gameObject);
          break;
      }
      
      // Spawn bell effect
      if (m_bellEffect != null && m_bellTargets[bellIndex] != null)
      {
        var effect = Instantiate(m_bellEffect, m_bellTargets[bellIndex].position, 
          m_bellTargets[bellIndex].rotation) as GameObject;
        ChimeBellsSpirit cChimeSpirit = effect.GetComponent<ChimeBellsSpirit>();
        if(cChimeSpirit != null)
        {
          // Each bell spirit gets a fresh save ID and a back reference to these bells, and is kept
          // in m_lstChimeBellSpiritBell so StoreState can record it by reference.
          cChimeSpirit.m_savable.ID = Savable.generateNewSaveID();
          cChimeSpirit.m_cParticleSettings.m_cChimeBellReference = this;
          m_lstChimeBellSpiritBell.Add(cChimeSpirit);
        }

        AkSoundEngine.PostEvent("Play_chimelock_ghost_wisps", this.gameObject);
      }
    }
  }

    /// <summary>
  /// Unlock the chime bells.
  /// </summary>
  public void ChimeBellsUnlock()
  {
    // Only sets the flag; it takes effect at the next finished possession, where Possessed chooses
    // the tune over random play.
    unlocked = true;
  }
  
  /// <summary>
  /// Called once the possession effect has finished.
  /// </summary>
  public void Possessed()
  {
    // Unlocked bells play the stored tune; otherwise they play random notes until the chant stops.
    if (unlocked)
    {
      playTune = true;
    }
    else
    {
      playRandom = true;
    }
  }

  protected void DoChimeBellStirkeBellVibration()
  {
    // The strike vibration differs by whether the bells are unlocked.
    if(unlocked)
    {
      App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.ChimeBellStruck);
    }
    else
    {
      App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.ChimeBellStruckNoPassword);
    }
  }

  protected void DoChimeBellPossessedVibration()
  {
    App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.ChimeBellPossession);
  }
  
  /// <summary>
  /// Snapshot of the runtime fields of ChimeBells, filled by StoreState and read back by
  /// RestoreState; spirits and the possessing character are held as integer references rather than
  /// as objects.
  /// </summary>
  public class ChimeBellObjectState : JAWStateMachine.StateMachineObjectState
  {
    const int nVersion = 0;
    public TimerState m_savedIdleTimerState;
    public int m_savedTuneSequencePosition;
    public TimerState m_savedPlayTuneTimerState;
    public int m_savedRandomCount;
    public int m_savedRandomBellIndex;
    public TimerState m_savedPlayRandomTimerState;
    public bool m_savedUnlocked;
    public bool m_savedTunePlayed;
    public State m_savedState;
    public Vector3 m_savedClapperPosition;
    public Quaternion m_savedClapperRotation;
    public Vector3 m_savedClapperVelocity;
    public float m_savedDestinationTime;
    public float m_savedBeatDelay;
    public float m_savedChantingTimer;
    public TimerState m_savedTunePlayedSpiritTimerState;
    public int m_savedTunePlayedSpiritsSpawned;
    public bool m_savedLastSpiritLaunched;
    public bool m_bSavedSpiritsInOrb;
    public System.Collections.Generic.List<int> m_savedChimeBellSpiritBellReferences;    
    public System.Collections.Generic.List<int> m_savedChimeBellSpiritTunePlayedReferences;
    public int m_nSavedControllableCharacterPossessing;
    
    public ChimeBellObjectState()
    {
    }
    
    private ChimeBellObjectState(ChimeBellObjectState state)
      : base(state)
    {
      // Copies field by field; the two reference lists are assigned, not duplicated, so a clone
      // shares them with its source.
      m_savedIdleTimerState = state.m_savedIdleTimerState;
      m_savedTuneSequencePosition = state.m_savedTuneSequencePosition;
      m_savedPlayTuneTimerState = state.m_savedPlayTuneTimerState;
      m_savedRandomCount = state.m_savedRandomCount;
      m_savedRandomBellIndex = state.m_savedRandomBellIndex;
      m_savedPlayRandomTimerState = state.m_savedPlayRandomTimerState;
      m_savedUnlocked = state.m_savedUnlocked;
      m_savedTunePlayed = state.m_savedTunePlayed;
      m_savedState = state.m_savedState;
      m_savedClapperPosition = state.m_savedClapperPosition;
      m_savedClapperRotation = state.m_savedClapperRotation;
      m_savedClapperVelocity = state.m_savedClapperVelocity;
      m_savedDestinationTime = state.m_savedDestinationTime;
      m_savedBeatDelay = state.m_savedBeatDelay;
      m_savedChantingTimer = state.m_savedChantingTimer;
      m_savedTunePlayedSpiritTimerState = state.m_savedTunePlayedSpiritTimerState;
      m_savedTunePlayedSpiritsSpawned = state.m_savedTunePlayedSpiritsSpawned;
      m_savedLastSpiritLaunched = state.m_savedLastSpiritLaunched;
      m_bSavedSpiritsInOrb = state.m_bSavedSpiritsInOrb;
      m_savedChimeBellSpiritBellReferences = state.m_savedChimeBellSpiritBellReferences;
      m_savedChimeBellSpiritTunePlayedReferences = state.m_savedChimeBellSpiritTunePlayedReferences;
      m_nSavedControllableCharacterPossessing = state.m_nSavedControllableCharacterPossessing;
      
    }
    
    public override ScriptedObjectState Clone()
    {
      return new ChimeBellObjectState(this);
    }
    
    public override void IO()
    {
      int nLatestVersion = 0;
      // A version number comes first in the stream; every field after it keeps this exact order,
      // because the same IO calls both write and read it.
      IOStream.IO(ref nLatestVersion);

      App.SaveLoadSystem.IOTimerState(ref m_savedIdleTimerState);
      IOStream.IO(ref m_savedTuneSequencePosition);
      App.SaveLoadSystem.IOTimerState(ref m_savedPlayTuneTimerState);
      IOStream.IO(ref m_savedRandomCount);
      IOStream.IO(ref m_savedRandomBellIndex);
      App.SaveLoadSystem.IOTimerState(ref m_savedPlayRandomTimerState);
      IOStream.IO(ref m_savedUnlocked);
      IOStream.IO(ref m_savedTunePlayed);
      IOStream.IOEnum(ref m_savedState);
      IOStream.IO(ref m_savedClapperPosition);
      IOStream.IO(ref m_savedClapperRotation);
      IOStream.IO(ref m_savedClapperVelocity);
      IOStream.IO(ref m_savedDestinationTime);
      IOStream.IO(ref m_savedBeatDelay);
      IOStream.IO(ref m_savedChantingTimer);
      App.SaveLoadSystem.IOTimerState(ref m_savedTunePlayedSpiritTimerState);
      IOStream.IO(ref m_savedTunePlayedSpiritsSpawned);
      IOStream.IO(ref m_savedLastSpiritLaunched);
      IOStream.IO(ref m_bSavedSpiritsInOrb);
      IOStream.IO(ref m_savedChimeBellSpiritBellReferences);
      IOStream.IO(ref m_savedChimeBellSpiritTunePlayedReferences);
      IOStream.IO(ref m_nSavedControllableCharacterPossessing);
      
      
      // The base class fields follow this class's fields in the stream.
      base.IO();
    }

    public override SaveLoad.ClassID GetClassID()
    {
      return SaveLoad.ClassID.ChimeBellObjectState;
    }
  }

  // Private Fields ------------------------------------------------
  [SerializeField]
  private GameObject m_bellEffect;
  [SerializeField]
  private GameObject m_tuneEffect;
  public GameObject m_tuneEffectBellsToOrb;
  [SerializeField]
  private Transform m_effectLocation;
  /// <summary>
  /// The tune as a string of bell digits from '1' to '3', one per beat in PlayTune.
  /// </summary>
  [SerializeField]
  private string m_tuneSequence = string.Empty;
  /// <summary>
  /// Beats per minute, read through the tempo property and turned into seconds by UpdateBeatDelay.
  /// </summary>
  [SerializeField]
  private int m_tempo = 60;
  [SerializeField]
  private float m_clapperRadius = 1.0f;
  [SerializeField]
  private float m_clapperSpeed = 1.0f;
  private Timer m_idleTimer = TimerManager.GetTimer(false);
  private int m_tuneSequencePosition;
  private Timer m_playTuneTimer = TimerManager.GetTimer(false);
  public float m_lifetimeOfTuneEffect;
  private System.Random m_random = new System.Random();
  private int m_randomCount;
  private int m_randomBellIndex;
  private Timer m_playRandomTimer = TimerManager.GetTimer(false);
  private Oscillator[] m_bells = new Oscillator[BellCount];
  private Transform[] m_bellTargets = new Transform[BellCount];
  private bool m_unlocked;
  private bool m_tunePlayed;
  private State m_state;
  private Transform m_idleTarget;
  public Transform m_clapper;
  private Vector3 m_clapperVelocity;

  private float m_destinationTime;
  private float m_beatDelay;
  private float m_chantingTimer;
  public float m_fPossessionTimerDuration;

  public System.Collections.Generic.List<ChimeBellsSpirit> m_lstChimeBellSpiritBell = new System.Collections.Generic.List<ChimeBellsSpirit>();
  public System.Collections.Generic.List<ChimeBellsSpirit> m_lstChimeBellSpiritTunePlayed = new System.Collections.Generic.List<ChimeBellsSpirit>();
  /// <summary>
  /// Target count for each spirit wave; the spawn methods show how many actually appear in each.
  /// </summary>
  public int m_iTunePlayedSpiritsToSpawn;
  private Timer m_cTunePlayedSpiritTimer = TimerManager.GetTimer(false);
  private int m_iTunePlayedSpiritsSpawned;
  public float m_fTimeBetweenTunePlayedSpirits;
  private bool m_bLastSpiritLaunched;
  private bool m_bSpiritsInOrb;
  private ControllableCharacter m_cControllableCharacterPossessing = null;
  
  #region State Methods ------------------------------------------
  private void IdleEnter()
  {
    m_state = State.Idle;
    // Starting with zero length makes the first idle beat fire on the next expiry check, so the
    // clapper starts moving at once.
    m_idleTimer.Start(0.0f);
  }
  
  private void IdleExecute()
  {    
    // While the player is chanting and the tune has never been completed, the bells offer
    // themselves as a possession target whenever they lie inside the player's possession range;
    // once TunePlayedExit sets m_tunePlayed, they stop.
    if (Ear2.GetInstance().AbeChanting())
    {
      if(m_tunePlayed == false)
      {
        if(App.abe.m_cPossessionRange.Contains(this.transform.position))
        {
          App.abe.AddPossessionTarget(this.transform,m_fPossessionTimerDuration);
          
        }
      }
    }
    
    if (m_idleTimer != null && m_idleTimer.State == Timer.TimerState.Expired)
    {
      m_idleTimer.Reset();
      IdleNextBeat();
    }
  }
  
  private void IdleExit()
  {
  }
  
  private void IdleNextBeat()
  {
    // Also called from TunePlayedExecute, so the clapper keeps drifting while the spirits are
    // released.
    if(m_state == State.Idle || m_state == State.TunePlayed)
    {
      if (m_idleTarget != null)
      {
        // Sends the clapper to a random point within clapperRadius of the idle target over one
        // second and checks again a second later, which gives a slow drift; without an idle target
        // nothing moves and the timer is not restarted.
        SetClapperDestination(
          m_idleTarget.position + UnityEngine.Random.insideUnitSphere * clapperRadius, 1.0f);
        m_idleTimer.Start(1.0f);
      }
    }
  }
  
  private void PlayRandomEnter()
  {
    m_state = State.PlayRandom;
    // The count starts at zero so the first beat only aims the clapper and strikes nothing.
    m_randomCount = 0;
    m_playRandomTimer.Start();
    AkSoundEngine.PostEvent("Set_volume_chimebell", this.gameObject);
  }
  
  private void PlayRandomExecute()
  {
    // Stopping the chant ends the possession and returns to Idle; PlayRandomNextBeat checks
    // m_state itself, so a timer expiry handled after leaving this state does nothing.
    if(Ear2.GetInstance().AbeChanting() == false)
    {
      App.abe.PossessionEnded(0.0f,ControllableCharacter.PossessionTargetType.ChimeBell);
      SetState(SMStates.ChimeBellIdle);
    }
    
    if (m_playRandomTimer != null && m_playRandomTimer.State == Timer.TimerState.Expired)
    {
      m_playRandomTimer.Reset();
      PlayRandomNextBeat();
    }
  }
  
  private void PlayRandomExit()
  {
    AkSoundEngine.PostEvent("Reset_volume_chimebell", this.gameObject);
    AkSoundEngine.PostEvent("Play_generic_negative_feedback", gameObject);
  }
  
  private void PlayRandomNextBeat()
  {
    if (m_state == State.PlayRandom)
    {
      // Strike bell
      if (m_randomCount > 0)
      {        
        // Strikes the bell chosen on the previous beat, which the clapper has been travelling
        // toward for the whole delay.
        StrikeBell(m_randomBellIndex);
      }
      
      // Random selection
      m_randomBellIndex = m_random.Next() % BellCount;
      
      // Beat delay to start of next beat
      float delay = beatDelay * (0.5f + (float)m_random.NextDouble());
            
      // Target
      if (m_bellTargets[m_randomBellIndex] != null)
      {
        // The delay is beatDelay times a factor from 0.5 up to but not including 1.5, so at tempo
        // 60 the next strike comes 0.5 to 1.5 seconds later, and the clapper is timed to arrive
        // right then.
        SetClapperDestination(m_bellTargets[m_randomBellIndex].position, delay);
      }
      
      m_randomCount++;
      
      // Start next beat timer
      m_playRandomTimer.Start(delay);
    }
  }
  
  private void PlayTuneEnter()
  {
    m_state = State.PlayTune;
    // Position 0 means the next beat only aims at the first note; the tune then advances one
    // character per beat.
    m_tuneSequencePosition = 0;
    m_playTuneTimer.Start();
    AkSoundEngine.PostEvent("Set_volume_chimebell", this.gameObject);
  }
  
  private void PlayTuneExecute()
  {
    if (m_playTuneTimer != null && m_playTuneTimer.State == Timer.TimerState.Expired)
    {
      m_playTuneTimer.Reset();
      PlayTuneNextBeat();
    }
  }
  
  private void PlayTuneExit()
  {
    AkSoundEngine.PostEvent("Reset_volume_chimebell", this.gameObject);
  }
  
  private void PlayTuneNextBeat()
  {
    if (m_state == State.PlayTune)
    {
      // Strike bell
      if (m_tuneSequencePosition > 0)
      {
        // Strikes the note aimed at on the previous beat; subtracting '1' maps '1', '2' and '3' to
        // indices 0, 1 and 2. With "312", beat one aims at 2, beat two strikes 2 and aims at 0,
        // beat three strikes 0 and aims at 1, and beat four strikes 1 and finds the end, so three
        // notes take four beats.
        int bellIndex = m_tuneSequence[m_tuneSequencePosition - 1] - '1';
        StrikeBell(bellIndex);
        
        // Trigger shockwave
        if (bellIndex <= BellCount && m_bellTargets[bellIndex] != null)
        {
          // A struck bell also sends out a shockwave when its clapper target carries a Shockwave
          // component.
          Shockwave shockwave = m_bellTargets[bellIndex].GetComponent<Shockwave>();
          if (shockwave != null)
          {
            shockwave.CreateShockwave();
          }
        }
      }
      
      // No more?
      if (m_tuneSequencePosition >= m_tuneSequence.Length)
      {
        // Reaching the end, which for an empty sequence happens on the first beat, ends the
        // possession and moves to TunePlayed.
        App.abe.PossessionEnded(0.0f,ControllableCharacter.PossessionTargetType.ChimeBell);
        SetState(SMStates.ChimeBellTunePlayed);        
      }
      else
      { 
        // Start next beat
        int bellIndex = m_tuneSequence[m_tuneSequencePosition] - '1';
        // The clapper is timed to reach the next bell exactly one beat later, when the timer
        // expires and that bell is struck.
        SetClapperDestination(m_bellTargets[bellIndex].position, beatDelay);
        m_tuneSequencePosition++;
        m_playTuneTimer.Start(beatDelay);
      }
    }
  }
  
  private void TunePlayedEnter()
  {
    m_state = State.TunePlayed;
    // The spirit timer drives both release waves, while the idle timer keeps the clapper drifting
    // during them.
    m_cTunePlayedSpiritTimer.Start(m_fTimeBetweenTunePlayedSpirits);
    
    m_idleTimer.Start();
    
    AkSoundEngine.PostEvent("Play_chimelock_ghosts_door_open", this.gameObject);

    App.musicsystem.GamePlayLevelUp();

    // Each entry restarts from the bells-to-orb wave with a zero spawn count.
    m_bSpiritsInOrb = false;
    m_iTunePlayedSpiritsSpawned = 0;
  }
  
  private void TunePlayedExecute()
  {
    if (m_cTunePlayedSpiritTimer != null && m_cTunePlayedSpiritTimer.State == Timer.TimerState.Expired)
    {
      m_cTunePlayedSpiritTimer.Reset();
      
      // New Bell State here
      if (m_bSpiritsInOrb)
      {
        SpawnTunePlayedSpirit();
      }
      else
      {
        SpawnTunePlayedSpiritBellsToOrb();
      }
      
    }
    
    if (m_idleTimer != null && m_idleTimer.State == Timer.TimerState.Expired)
    {
      m_idleTimer.Reset();
      IdleNextBeat();
    }
    
    // Returns to Idle only after the last tune spirit has launched and the tune spirit list has
    // become empty.
    if (m_bLastSpiritLaunched && m_lstChimeBellSpiritTunePlayed.Count == 0)
    {
      SetState(SMStates.ChimeBellIdle);
    }
  }
  
  private void TunePlayedExit()
  {
    m_bLastSpiritLaunched = false;
    // Marking the tune as played stops IdleExecute from offering the bells for possession again,
    // and the scripted event tells listeners under the Abe mask that the tune is done.
    m_tunePlayed = true;
    ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.ChimeBellsTunePlayed, ScriptedEvent.ScriptedEventMask.Abe);
  }
  
  private void SpawnTunePlayedSpiritBellsToOrb()
  {
    // Spawn orb instead
    Transform cTransformAbe = this.transform;
    // Spawned at the bells' own transform. After m_iTunePlayedSpiritsToSpawn of these, the count
    // resets and the wave switches to tune effects; with a target of 3, the third spawn sets
    // m_bSpiritsInOrb.
    GameObject effect = (GameObject) Instantiate(m_tuneEffectBellsToOrb, cTransformAbe.position, 
                                                cTransformAbe.rotation);
    
    ChimeBellsSpirit cChimeSpirit = effect.GetComponent<ChimeBellsSpirit>();
    if (cChimeSpirit != null)
    {
      cChimeSpirit.m_cParticleSettings.m_cChimeBellReference = this;
      m_lstChimeBellSpiritTunePlayed.Add(cChimeSpirit);
    }
    
    m_iTunePlayedSpiritsSpawned++;
    
    if (m_iTunePlayedSpiritsSpawned >= m_iTunePlayedSpiritsToSpawn)
    {
      m_bSpiritsInOrb = true;
      m_iTunePlayedSpiritsSpawned = 0;
    }
  
    m_cTunePlayedSpiritTimer.Start(m_fTimeBetweenTunePlayedSpirits);
  }
  
  private void SpawnTunePlayedSpirit()
  {
    // Uses the effect location when one is set, and this object's transform otherwise.
    Transform eTrans = m_effectLocation ? m_effectLocation : transform;
    GameObject effect = (GameObject)(Instantiate(m_tuneEffect, eTrans.position, eTrans.rotation));
    
    ChimeBellsSpirit cChimeSpirit = effect.GetComponent<ChimeBellsSpirit>();
    if (cChimeSpirit != null)
    {
      cChimeSpirit.m_savable.ID = Savable.generateNewSaveID();
      cChimeSpirit.m_cParticleSettings.m_cChimeBellReference = this;
      m_lstChimeBellSpiritTunePlayed.Add(cChimeSpirit);
    }

    m_iTunePlayedSpiritsSpawned++;
    
    // The count runs one past the target before stopping. With a target of 3, spawns one to three
    // restart the timer, while the fourth sets m_bLastSpiritLaunched and leaves the timer stopped,
    // so four tune spirits appear.
    if (m_iTunePlayedSpiritsSpawned <= m_iTunePlayedSpiritsToSpawn)
    {
      m_cTunePlayedSpiritTimer.Start(m_fTimeBetweenTunePlayedSpirits);
    }
    else
    {
      m_bLastSpiritLaunched = true;
    }
  }
  #endregion


  public void StartPossession(ControllableCharacter cControllableCharacterPossessing)
  {
    // Stores the character whose possession effect Update polls; Possessed runs only after that
    // effect reports it has finished.
    m_cControllableCharacterPossessing = cControllableCharacterPossessing;
    DoChimeBellPossessedVibration();
  }


  public override bool StoreState()
  {
    // A fresh snapshot object is made on every call and replaces the previous ObjectState.
    ObjectState = new ChimeBellObjectState();
    ChimeBellObjectState state = ObjectState as ChimeBellObjectState;
    
    state.m_savedIdleTimerState = Savable.SaveTimerState(m_idleTimer);
    state.m_savedTuneSequencePosition = m_tuneSequencePosition;
    state.m_savedPlayTuneTimerState = Savable.SaveTimerState(m_playTuneTimer);
    state.m_savedRandomCount = m_randomCount;
    state.m_savedRandomBellIndex = m_randomBellIndex;
    state.m_savedPlayRandomTimerState = Savable.SaveTimerState(m_playRandomTimer);
    state.m_savedUnlocked = unlocked;
    state.m_savedTunePlayed = tunePlayed;
    state.m_savedState = m_state;
    // Reads m_clapper directly, so saving expects a clapper to be present.
    state.m_savedClapperPosition = m_clapper.position;
    state.m_savedClapperRotation = m_clapper.rotation;
    state.m_savedClapperVelocity = m_clapperVelocity;
    state.m_savedDestinationTime = m_destinationTime;
    state.m_savedBeatDelay = m_beatDelay;
    state.m_savedChantingTimer = m_chantingTimer;

    state.m_savedTunePlayedSpiritTimerState = Savable.SaveTimerState(m_cTunePlayedSpiritTimer);
    state.m_savedTunePlayedSpiritsSpawned = m_iTunePlayedSpiritsSpawned;
    state.m_savedLastSpiritLaunched = m_bLastSpiritLaunched;
    state.m_bSavedSpiritsInOrb = m_bSpiritsInOrb;
    state.m_savedChimeBellSpiritBellReferences = Savable.GetChimeBellSpiritReferenceList(m_lstChimeBellSpiritBell);
    state.m_savedChimeBellSpiritTunePlayedReferences = Savable.GetChimeBellSpiritReferenceList(m_lstChimeBellSpiritTunePlayed);

    // The possessing character is saved as a transform reference only when one is set; otherwise
    // the field keeps its default.
    if (m_cControllableCharacterPossessing != null)
    {
      state.m_nSavedControllableCharacterPossessing = Savable.GetTransformReference(m_cControllableCharacterPossessing.transform);
    }

    base.StoreState();
    
    return true;
  }
  
  public override void RestoreState(bool bForceRestore = false)
  {
    // Objects that reset on level load keep their fresh state unless the restore is forced.
    if (bForceRestore == false && WillResetOnLevelLoad() == true)
      return;
    
    ChimeBellObjectState state = ObjectState as ChimeBellObjectState;
    // The base class state is restored before this class's fields.
    base.RestoreState(false);
    
    Savable.RestoreTimerState(state.m_savedIdleTimerState, ref m_idleTimer);
    m_tuneSequencePosition = state.m_savedTuneSequencePosition;
    Savable.RestoreTimerState(state.m_savedPlayTuneTimerState, ref m_playTuneTimer);
    m_randomCount = state.m_savedRandomCount;
    m_randomBellIndex = state.m_savedRandomBellIndex;
    Savable.RestoreTimerState(state.m_savedPlayRandomTimerState, ref m_playRandomTimer);
    unlocked = state.m_savedUnlocked;
    tunePlayed = state.m_savedTunePlayed;
    // m_state is assigned directly rather than through SetState, so no Enter method of this class
    // runs during a restore.
    m_state = state.m_savedState;
    m_clapper.position = state.m_savedClapperPosition;
    m_clapper.rotation = state.m_savedClapperRotation;
    m_clapperVelocity = state.m_savedClapperVelocity;
    m_destinationTime = state.m_savedDestinationTime;
    m_beatDelay = state.m_savedBeatDelay;
    m_chantingTimer = state.m_savedChantingTimer;

    Savable.RestoreTimerState(state.m_savedTunePlayedSpiritTimerState, ref m_cTunePlayedSpiritTimer);
    m_iTunePlayedSpiritsSpawned = state.m_savedTunePlayedSpiritsSpawned;
    m_bLastSpiritLaunched = state.m_savedLastSpiritLaunched;
    m_bSpiritsInOrb = state.m_bSavedSpiritsInOrb;
    // The spirit lists are rebuilt from the saved references and replace the current list objects.
    m_lstChimeBellSpiritBell = Savable.GetChimeBellsSpiritList(state.m_savedChimeBellSpiritBellReferences);
    m_lstChimeBellSpiritTunePlayed = Savable.GetChimeBellsSpiritList(state.m_savedChimeBellSpiritTunePlayedReferences);

    Transform t = Savable.GetTransform(state.m_nSavedControllableCharacterPossessing);

    // The possessing character is replaced only when the saved reference resolves to a transform;
    // otherwise the current reference is kept.
    if (t != null)
    {
      m_cControllableCharacterPossessing = t.GetComponent<ControllableCharacter>();
    }
    
  }
  
  public override bool UpdateState()
  {
    // Updating simply takes a fresh snapshot.
    return StoreState();
  }
}
