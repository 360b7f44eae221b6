/*
 * A timed mine that, once m_bActivated is set, moves from Idle to Activated. There it adds frame
 * time against the fuse, lights one of four lights at a time on a 0.2 s timer, and beeps, then
 * explodes and returns to Idle. Idle sets the lights and button to their inactive colours and
 * clears m_bActivated, so the mine can be set off again. Start must first collect the four child
 * light materials that every state enter handler colours, then it builds the two-state map.
 * StoreState and RestoreState copy the fuse, elapsed time, light index and both timers through the
 * nested TimedMineObjectState, which serializes them behind a version number.
 */
using UnityEngine;
using static Savable;
using System.Collections.Generic;

/*
Timed mines (BP click-able) has an explosion at end of fuse time
has a fuse light diode that lights every .2s nominal.  
*/

[System.Serializable]
public class TimedMine : Explosive 
{

//taken from level: designer populated
[SerializeField] private float m_fFuseTime;

//Private:
  private float m_explosionTimer = 0f;
  
  /// <summary>
  /// Seconds between beeps; Beep restarts the beep timer with this value each time that timer
  /// expires.
  /// </summary>
  private const float m_fBeepTime = 1f;

  public  Transform m_cHandIK; //this is externed for the player to grab.
  
  
  //lights
  private int m_currentLights;
  
  /// <summary>
  /// Filled in Start from four child renderers; the wrap at 4 in changeLights depends on this
  /// length.
  /// </summary>
  private Material[] m_lightMaterials = new Material[4];
  /// <summary>
  /// Light-cycle timer: started in ActivatedEnter, restarted after every light change, stopped in
  /// ActivatedExit.
  /// </summary>
  private Timer m_timer = TimerManager.GetTimer (false);
  private float m_lightChangeTime = 0.2f;

  //Public
  public Color m_cActivateFlashColor;
  public Color m_cActivateOffColor;

  public Color m_cInactiveColor;

  public Color m_cInactiveButtonColor;
  public Color m_cInactiveButtonTintColor1;
  public Color m_cInactiveButtonTintColor2;
  
  public Color m_cActiveButtonColor;
  public Color m_cActiveButtonTintColor1;
  public Color m_cActiveButtonTintColor2;

  public Renderer m_cButtonRenderer;

  /// <summary>
  /// Restarted only by Beep when it has expired; stopped in ActivatedExit.
  /// </summary>
  private Timer m_cBeepTimer = TimerManager.GetTimer (false);

  public float m_fInactivePulseSpeed = 1.0f;
  public float m_fActivePulseSpeed = 1.0f;
    
  //Fuse timer
  public float FuseTime {
    get {return m_fFuseTime;}
    set {m_fFuseTime = value;}
  }

  //Statemachine
  private void ActivatedEnter() {
    // All four lights begin dark; the first one lights when the light timer first expires, 0.2 s
    // later.
    for (int i = 0; i < m_lightMaterials.Length; ++i) {
      m_lightMaterials [i].color = m_cActivateOffColor;
    }

    m_timer.Start(m_lightChangeTime);
    SetButtonMaterial(m_cActiveButtonColor, m_cActiveButtonTintColor1, m_cActiveButtonTintColor2, m_fActivePulseSpeed);
  }
  
  private void ActivatedExecute() {
    if (m_timer != null) {
      // Reset comes before changeLights because changeLights starts the timer again.
      if (m_timer.State == Timer.TimerState.Expired) {
	m_timer.Reset();
	changeLights();
      }
    }
    if (m_cBeepTimer != null)
    {
      if (m_cBeepTimer.State == Timer.TimerState.Expired)
      {
        m_cBeepTimer.Reset();
        Beep();
      }
    }

    // Elapsed time counts only while Activated; with a 3 s fuse the mine explodes on the first
    // frame where the total passes 3.
    m_explosionTimer += Time.deltaTime;
    if (m_explosionTimer > m_fFuseTime) {
      AkSoundEngine.PostEvent("Play_Bomb_Explode", gameObject);
      Explode(true, m_damage, Explosion.ExplosionSource.TimedMine);
      // Going back to Idle clears m_bActivated and restores the inactive colours, so the mine can
      // be set off again.
      SetState(JAWStateMachine.SMStates.TimedMineIdle);
    }
  }
  
  private void ActivatedExit() { 
    m_timer.Stop();
    m_cBeepTimer.Stop();
  }

  private void changeLights() {
    // Turns off the current light, advances the index with a wrap from 3 to 0, and lights the next
    // one.
    m_lightMaterials [m_currentLights].color = m_cActivateOffColor;
    
    m_currentLights++;
    if (m_currentLights >= 4) {
      m_currentLights = 0;
    }

    m_lightMaterials [m_currentLights].color = m_cActivateFlashColor;
    m_timer.Start(m_lightChangeTime);
    
    
    //Play Beep sound
    AkSoundEngine.PostEvent("Play_timed_mine_beep", gameObject);
    // Pitch follows the fraction of the fuse used: 1.5 s into a 3 s fuse gives 0.5, rising toward
    // 1 near the explosion.
    AkSoundEngine.SetRTPCValue("timed_mine_pitch", m_explosionTimer/m_fFuseTime);
  }
  
  private void Beep() {
    AkSoundEngine.PostEvent("Play_timed_mine_beep", gameObject);
    m_cBeepTimer.Start(m_fBeepTime);
    
  }
  
  private void IdleEnter() {
    foreach (Material material in m_lightMaterials) {
      material.color = m_cInactiveColor;
    } 

    SetButtonMaterial(m_cInactiveButtonColor, m_cInactiveButtonTintColor1, m_cInactiveButtonTintColor2, m_fInactivePulseSpeed);

    // Clearing the flag stops IdleExecute from starting the mine again at once.
    m_bActivated = false;
  }
  
  private void IdleExecute() {
    if (m_bActivated) {
      SetState(JAWStateMachine.SMStates.TimedMineActivated);
      // Each activation counts its fuse from zero.
      m_explosionTimer = 0f;
    }
  }
  
  private void IdleExit() { }
  

  //overrides:
  public override void Start() {
    Transform mine = transform.FindChild ("timed_mine").transform;
    
    //Parallel array of material objects used for dynamc lighing
    m_lightMaterials[0] = mine.FindChild("TimeLights01").GetComponent<Renderer>().material;
    m_lightMaterials[1] = mine.FindChild("TimeLights02").GetComponent<Renderer>().material;
    m_lightMaterials[2] = mine.FindChild("TimeLights03").GetComponent<Renderer>().material;
    m_lightMaterials[3] = mine.FindChild("TimeLights04").GetComponent<Renderer>().material;
    
    foreach (Material material in m_lightMaterials) {
      // The lights stay black until a state enter handler sets them to the inactive or active
      // colours.
      material.color = new Color(0f,0f,0f);
    }

    Dictionary<JAWStateMachine.SMStates, JAWState> stateMap = new Dictionary<JAWStateMachine.SMStates, JAWState> (MyStateMachineComparer.Instance) {
      { JAWStateMachine.SMStates.TimedMineIdle, new JAWState (
	      IdleEnter,
	      IdleExecute,
	      IdleExit) },
      
      { JAWStateMachine.SMStates.TimedMineActivated, new JAWState (
	      ActivatedEnter,
	      ActivatedExecute,
	      ActivatedExit) }
    };

    Init(stateMap, JAWStateMachine.SMStates.TimedMineIdle);
    
    base.Start ();

    Ground ();
  }  
  
  private void SetButtonMaterial( Color cColor, Color cTintColor1, Color cTintColor2, float fPulseSpeed )
  {
    // The colours and pulse speed are set through shader property names on the button renderer's
    // material.
    m_cButtonRenderer.material.SetColor("_Color", cColor); 		// top button, outer side
    m_cButtonRenderer.material.SetColor("_TintColor1",cTintColor1);      // top button, thin strip between inner and outer side
    m_cButtonRenderer.material.SetColor("_TintColor2",cTintColor2);      // top button, inner bits
    m_cButtonRenderer.material.SetFloat("_Pulse_Speed",fPulseSpeed);   
  }

  public override bool StoreState() {
    // A new state object is made each time, so earlier snapshots are left as they were.
    ObjectState = new TimedMineObjectState();
    TimedMineObjectState tmos = ObjectState as TimedMineObjectState;
    tmos.m_savedFuseTime = m_fFuseTime;
    tmos.m_savedExplosionTimer = m_explosionTimer;
    tmos.m_savedCurrentLights = m_currentLights;
    tmos.m_savedTimerState = SaveTimerState(m_timer);
    tmos.m_savedBeepTimerState = SaveTimerState(m_cBeepTimer);

    base.StoreState();
    return true;
  }

  public override void RestoreState(bool bForceRestore = false) { //overriden function
    if (!bForceRestore && WillResetOnLevelLoad()) return; //unless user forces it

    // The mine-specific snapshot is read back from ObjectState once the base restore has run.
    TimedMineObjectState tmos = ObjectState as TimedMineObjectState;
    base.RestoreState();

    m_fFuseTime = tmos.m_savedFuseTime;
    m_explosionTimer = tmos.m_savedExplosionTimer;
    m_currentLights = tmos.m_savedCurrentLights;
    RestoreTimerState(tmos.m_savedTimerState, ref m_timer);
    RestoreTimerState(tmos.m_savedBeepTimerState, ref m_cBeepTimer);
    
    // The lights are set to black after a restore; the next light change or state enter colours
    // them again.
    foreach (Material material in m_lightMaterials) {
      material.color = new Color(0f,0f,0f);
    }
  }

  public override bool UpdateState() {
    // An update is simply a full new snapshot.
    return StoreState();
  }

  public class TimedMineObjectState : ExplosiveObjectState
  {
    const int nVersion = 0;

    public float m_savedFuseTime;
    public float m_savedExplosionTimer;
    public int m_savedCurrentLights;
    public TimerState m_savedTimerState;
    public TimerState m_savedBeepTimerState;

    public TimedMineObjectState() : base() {}
    private TimedMineObjectState(TimedMineObjectState state) : base(state) {
      m_savedFuseTime = state.m_savedFuseTime;
      m_savedExplosionTimer = state.m_savedExplosionTimer;
      m_savedCurrentLights = state.m_savedCurrentLights;
      m_savedTimerState = state.m_savedTimerState;
      m_savedBeepTimerState = state.m_savedBeepTimerState;
    }

    public override ScriptedObjectState Clone() {
      return new TimedMineObjectState(this);
    }

    /// <summary>
    /// Reading and writing use the same field order, so any field added has to keep this order and
    /// the version number.
    /// </summary>
    public override void IO() {
      // A local copy lets the constant version go through the by-ref IO call.
      int nTmoVersion = nVersion;
      IOStream.IO(ref nTmoVersion);

      IOStream.IO(ref m_savedFuseTime);
      IOStream.IO(ref m_savedExplosionTimer);
      IOStream.IO(ref m_savedCurrentLights);
      App.SaveLoadSystem.IOTimerState(ref m_savedTimerState);
      App.SaveLoadSystem.IOTimerState(ref m_savedBeepTimerState);
      
      base.IO();
    }
    /// <summary>
    /// Tells the save system which state class to create when loading.
    /// </summary>
    public override SaveLoad.ClassID GetClassID() {
      return SaveLoad.ClassID.TimedMineObjectState;
    }
  }
}
