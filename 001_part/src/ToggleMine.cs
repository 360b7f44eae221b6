/*
 * A toggle mine whose light switches between red and green on a timing pattern chosen by
 * difficulty. Toggling it once it is armed disarms it on green and blows it up on red, and each
 * outcome goes to the mine trophy check. Its states are Activating (the arming animation; a second
 * toggle explodes it), Activated (the light switching), Deactivated (disarmed and green; a toggle
 * rearms it through Activating) and Explode. While IsEnabled is true, contact with a character, a
 * pickup other than a coin, or a ragdoll joint explodes it. Start makes its own button material
 * and chooses the first state from IsEnabled; saving keeps the light colour, pattern position,
 * pattern timer and the animator's armed flag.
 */
using UnityEngine;
using static Savable;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent(typeof(BoxCollider))]
public class ToggleMine : Explosive {

  /// <summary>
  /// True while the light is green; which way a toggle in Activated goes depends on it.
  /// </summary>
  private bool m_bGreen;

  /// <summary>
  /// Seconds each light phase lasts, read by m_nPatternIndex, which wraps to 0 after the last
  /// entry.
  /// </summary>
  public DifficultyValuesListFloat m_cPattern;
  private int m_nPatternIndex;

  //private
  private Timer m_cPatternTimer = TimerManager.GetTimer (false);

  //animation states
  public static int m_nArmedState = Animator.StringToHash("Base Layer.Armed");
  public static int m_nDisarmedState = Animator.StringToHash("Base Layer.Disarmed");

  /// <summary>
  /// Made in Start and given to the button's skinned mesh, so setting its colour changes the
  /// visible button.
  /// </summary>
  private Material m_cButtonMaterial;

  public Transform m_cHandIKLeft; //this is externed for the player to grab.
  public Transform m_cHandIKRight; //this is externed for the player to grab.

  private void ActivatedEnter() {
    // Activated is cleared on entry, so only a toggle made after entering is acted on.
    IsEnabled = true;
    Activated = false;
    m_bGreen = false;
    m_cButtonMaterial.color = Color.red;

    m_nPatternIndex = 0;
    // Always starts red at index 0, so the first red phase lasts pattern[0] seconds.
    m_cPatternTimer.Start(m_cPattern.GetDifficultyValue()[m_nPatternIndex]);
  }
  
  private void ActivatedExecute() {
    //Change the light colour between red and green.
    if (m_cPatternTimer != null) {
      if (m_cPatternTimer.State == Timer.TimerState.Expired) {
        // Reset comes before the colour change because ActivatedChangeColour starts the timer
        // again.
        m_cPatternTimer.Reset();
        ActivatedChangeColour();
      }
    }
    
    // A toggle is acted on only once the Armed animation state is reached and no transition is
    // running; until then Activated just stays set.
    if (CurrentStateInfo.nameHash == m_nArmedState && !Animator.IsInTransition(0) && Activated) {
      if (m_bGreen) {
        SetState(JAWStateMachine.SMStates.ToggleMineDeactivated);

        // Mine Games
        App.getInstance().CheckMineGamesTrophy(this, true);
      }
      else {
        SetState(JAWStateMachine.SMStates.ToggleMineExplode);

        // Mine Games
        App.getInstance().CheckMineGamesTrophy(this, false);
      }
    }
  }
  
  private void ActivatedExit() { 
    m_cPatternTimer.Stop(true);
  }

  private void ActivatedChangeColour()
  {
    // The index moves on before the colour flips, and the new phase uses the new index: for
    // pattern [1,2,3] the light is red for 1 s, green for 2 s, red for 3 s, then green for 1 s.
    if (m_nPatternIndex == m_cPattern.GetDifficultyValue().Count-1) {
      m_nPatternIndex = 0;
    }
    else {
      m_nPatternIndex++;
    }
    m_bGreen = !m_bGreen;

    if(m_bGreen)
    {
      m_cButtonMaterial.color = Color.green;
      if (this != null) {
        AkSoundEngine.PostEvent("Play_Bomb_Green_Light_Beep", this.gameObject);
      }
    }
    else
    {
      m_cButtonMaterial.color = Color.red;
      if (this != null) {
        AkSoundEngine.PostEvent("Play_Bomb_Red_Light_Beep", this.gameObject);
      }
    }
    m_cPatternTimer.Start(m_cPattern.GetDifficultyValue()[m_nPatternIndex]);
  }

  private void ActivatingEnter() {
    //set bool on
    Animator.SetBool("bArmed", true);
    IsEnabled = true;
    Activated = false;
    // The flag is set green while the button shows red; ActivatedEnter later sets both to red.
    m_bGreen = true;
    m_cButtonMaterial.color = Color.red;
    AkSoundEngine.PostEvent("Play_Bomb_Activate", gameObject);
  }
  
  private void ActivatingExecute() {
    //If toggled again, go into an explosion
    if (Activated) {
      SetState(JAWStateMachine.SMStates.ToggleMineExplode);
    }
    
    //When the mine is done the animation and go back to the activated state.
    else if (m_cCurrentStateInfo.nameHash == m_nArmedState && !m_cAnimator.IsInTransition(0)) {
      SetState(JAWStateMachine.SMStates.ToggleMineActivated);
    }
  }
  
  private void ActivatingExit() { }


  private void DeactivateEnter() {

    //set bool off
    Animator.SetBool("bArmed", false);
    // Clearing IsEnabled means trigger contacts no longer set off a disarmed mine.
    IsEnabled = false;
    Activated = false;

    if (!m_bGreen) {
      m_bGreen = true;
    }
    
    m_cButtonMaterial.color = Color.green;

    AkSoundEngine.PostEvent("Play_Bomb_Deactivate", gameObject);
  }
  
  private void DeactivateExecute() {
    //when we reach the end of the deactivation state we need to go back to the activated state
    if (CurrentStateInfo.nameHash == m_nDisarmedState && !Animator.IsInTransition(0) && Activated) {
      SetState(JAWStateMachine.SMStates.ToggleMineActivating);
    }
  }
  
  private void DeactivateExit() { }


  private void ExplodeEnter() {
    // The object that toggled the mine is passed on as what triggered the explosion.
    Explode(true, m_damage, Explosion.ExplosionSource.ToggleMine, ActivatedBy);
    AkSoundEngine.PostEvent("Play_Bomb_Explode", gameObject);
  }
  
  /// <summary>
  /// Nothing leaves Explode, so the mine stays in this state after it blows up.
  /// </summary>
  private void ExplodeExecute() {
    
  }
  private void ExplodeExit() {  }


  public override void OnTriggerEnter(Collider cCollider) {
    PickUp cPickup = cCollider.GetComponent<PickUp>();
    RagdollJoint rj = cCollider.GetComponent<RagdollJoint>();
    Character cCharacter = cCollider.GetComponent<Character>();

    if (cCharacter is Abe) {
      Abe character = cCollider.GetComponent<Abe> ();
      if (character.m_bRespawning) return;
    }

    // Contacts count only while enabled; Deactivated clears IsEnabled.
    if (IsEnabled){
      // Here the character check uses Unity's implicit bool conversion, with the same filter as
      // the other mines: no coins.
      if (cCharacter || (cPickup != null && !(cPickup is Coin)) || rj != null)
      {
        Explode(true, m_damage, Explosion.ExplosionSource.ToggleMine, cCollider.transform);
        AkSoundEngine.PostEvent("Play_Bomb_Explode", gameObject); 
        
        if (cPickup != null)
        {
          if (cPickup is Rock)
          {
            App.getInstance().CheckOddsAndRockersTrophy(cPickup as Rock);
          }

          Destroy(cPickup.gameObject);
        }
        
        if (rj != null)
        {
          //unragdoll timer will destroy ragdoll painful object.
          rj.m_cCharacterRagdoll.GibRagdoll();
        }
      }
    }
  }

  public override void Start() {
    // Each mine builds its own material from the shader found by name, so one button's colour
    // never changes another's.
    m_cButtonMaterial = new Material(Shader.Find("JAW/Self-Illumin/Diffuse Color"));
    m_cButtonMaterial.color = Color.red;

    //Tinting first material for emmission fo colouring decal... :S
    Transform cButtonModel = transform.Find("polySurface22/togglemine_button");
    // Depends on this exact child path under the model; the button material replaces the mesh's
    // material here.
    SkinnedMeshRenderer cSkinnedMeshRenderer = cButtonModel.GetComponent<SkinnedMeshRenderer>();
    cSkinnedMeshRenderer.material = m_cButtonMaterial;

    Dictionary<JAWStateMachine.SMStates, JAWState> stateMap = new Dictionary<JAWStateMachine.SMStates, JAWState> (MyStateMachineComparer.Instance) {
      { JAWStateMachine.SMStates.ToggleMineActivated, new JAWState (ActivatedEnter, ActivatedExecute, ActivatedExit) },
      { JAWStateMachine.SMStates.ToggleMineDeactivated, new JAWState (DeactivateEnter, DeactivateExecute, DeactivateExit) },
      { JAWStateMachine.SMStates.ToggleMineExplode, new JAWState (ExplodeEnter, ExplodeExecute, ExplodeExit) },
      { JAWStateMachine.SMStates.ToggleMineActivating, new JAWState (ActivatingEnter, ActivatingExecute, ActivatingExit) }
    };

    // An enabled mine starts straight in Activated, without the Activating arming animation;
    // otherwise it starts disarmed.
    if (IsEnabled) {
      Init(stateMap, JAWStateMachine.SMStates.ToggleMineActivated);
    }
    else {
      Init(stateMap, JAWStateMachine.SMStates.ToggleMineDeactivated);
    }

    base.Start ();

    Ground ();
  }  
  
  public override bool StoreState() {
    // A new snapshot object is made each time, so older ones are left as they were.
    ObjectState = new ToggleMineObjectState();
    ToggleMineObjectState tmos = ObjectState as ToggleMineObjectState;
    tmos.m_savedGreen = m_bGreen;
    tmos.m_savedPatternIndex = m_nPatternIndex;
    tmos.m_savedPatternTimerState = SaveTimerState(m_cPatternTimer);
    // The animator's armed flag is saved so the restored animation matches the restored logic.
    tmos.m_savedAnimatorArmed = m_cAnimator.GetBool("bArmed");

    base.StoreState();
    return true;
  }

  public override void RestoreState(bool bForceRestore = false) { //overriden function
    if (!bForceRestore && WillResetOnLevelLoad()) return; //unless user forces it
    
    ToggleMineObjectState tmos = ObjectState as ToggleMineObjectState;
    base.RestoreState();

    m_bGreen = tmos.m_savedGreen;
    m_nPatternIndex = tmos.m_savedPatternIndex;
    RestoreTimerState(tmos.m_savedPatternTimerState, ref m_cPatternTimer);
    m_cAnimator.SetBool("bArmed", tmos.m_savedAnimatorArmed);
    // The button colour is not saved itself; it is set again from the restored green flag.
    if (m_bGreen)
    {
      m_cButtonMaterial.color = Color.green;
    }
    else
    {
      m_cButtonMaterial.color = Color.red;
    }
  }

  public override bool UpdateState() {
    return StoreState();
  }

  public class ToggleMineObjectState : ExplosiveObjectState
  {
    const int nVersion = 0;

    public bool m_savedGreen;
    public int m_savedPatternIndex;
    public TimerState m_savedPatternTimerState;
    public bool m_savedAnimatorArmed;

    public ToggleMineObjectState() : base() {}
    private ToggleMineObjectState(ToggleMineObjectState state) : base(state) {
      m_savedGreen = state.m_savedGreen;
      m_savedPatternIndex = state.m_savedPatternIndex;
      m_savedPatternTimerState = state.m_savedPatternTimerState;
      m_savedAnimatorArmed = state.m_savedAnimatorArmed;
    }

    public override ScriptedObjectState Clone() {
      return new ToggleMineObjectState(this);
    }

    /// <summary>
    /// Reading and writing use the same order: version, colour, index, timer, armed flag, then the
    /// base fields.
    /// </summary>
    public override void IO() {
      int nTmoVersion = nVersion;
      IOStream.IO(ref nTmoVersion);

      IOStream.IO(ref m_savedGreen);
      IOStream.IO(ref m_savedPatternIndex);
      App.SaveLoadSystem.IOTimerState(ref m_savedPatternTimerState);
      IOStream.IO(ref m_savedAnimatorArmed);
      base.IO();
    }
    /// <summary>
    /// Tells the save system which state class to create when loading.
    /// </summary>
    public override SaveLoad.ClassID GetClassID() {
      return SaveLoad.ClassID.ToggleMineObjectState;
    }
  }
}
