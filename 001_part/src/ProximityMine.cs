/*
 * A mine that explodes when a character, a pickup other than a coin, or a ragdoll joint enters its
 * trigger, unless the character is an Abe that is respawning. Every instance adds itself to a
 * shared static list in Awake and removes itself in OnDestroy. Start may drop its obstacle-check
 * controller, then sets up a single idle state whose handlers do nothing and grounds the mine.
 * Restoring a saved state keeps the sound player off unless the mine is active afterwards.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
[RequireComponent(typeof(BoxCollider))]
public class ProximityMine : Explosive {
  //level designer populated
  public bool m_bObstacle;
  public BezierSplineGOController m_cObstacleCheckController;

  //private
  public static List<ProximityMine> m_lstProximityMines = new List<ProximityMine> (64);
  private SoundPlayer m_cSoundPlayer;
  
  public override void Awake() {
    m_lstProximityMines.Add(this);

    m_cSoundPlayer = GetComponent<SoundPlayer>();

    base.Awake();
  }

  public override void OnDestroy() {
    m_lstProximityMines.Remove(this);
    base.OnDestroy();
  }

  public override void Start() {
    // Only for mines flagged as obstacles: if the controller's search finds no character-type
    // spline object, the controller component is destroyed and the mine goes on without it.
    if (m_bObstacle && m_cObstacleCheckController != null && !m_cObstacleCheckController.Search(false, new BezierSplineGO.BezierSplineGOTypes[] {
      BezierSplineGO.BezierSplineGOTypes.character})) {
      Destroy (m_cObstacleCheckController);
    }

    Dictionary<JAWStateMachine.SMStates, JAWState> stateMap = new Dictionary<JAWStateMachine.SMStates, JAWState> (MyStateMachineComparer.Instance) {
            { JAWStateMachine.SMStates.ProximityMineIdle, new JAWState (
				    IdleEnter,
				    IdleExecute,
				    IdleExit) }
    };

    
    Init(stateMap, JAWStateMachine.SMStates.ProximityMineIdle);
    
    base.Start ();
    
    Ground ();
  }
  
  public override void OnTriggerEnter(Collider cCollider) {
    PickUp cPickup = cCollider.GetComponent<PickUp>();
    RagdollJoint rj = cCollider.GetComponent<RagdollJoint>();
    Character cCharacter = cCollider.GetComponent<Character>();

    if (cCharacter is Abe) {
      Abe character = cCollider.GetComponent<Abe> ();
      if (character.m_bRespawning) return;
    }

    // Coins never set the mine off; any Character, any other pickup, and any ragdoll joint do.
    if (cCharacter != null || (cPickup != null && !(cPickup is Coin)) || rj != null)
    {
      // The collider's transform is passed on as what triggered the explosion.
      Explode(true, m_damage, Explosion.ExplosionSource.ProximityMine, cCollider.transform);
      
      if (cPickup != null)
      {
        if (cPickup is Rock)
        {
          App.getInstance().CheckOddsAndRockersTrophy(cPickup as Rock);
        }

        // The pickup that set the mine off is destroyed after the explosion starts.
        Destroy(cPickup.gameObject);
      }

      if (rj != null)
      {
        //unragdoll timer will destroy ragdoll painful object.
        rj.m_cCharacterRagdoll.GibRagdoll();
      }
    }
  }

  public override void Explode(bool bChainExplosion, int damage, Explosion.ExplosionSource eExplosionSource, Transform cTriggeredBy = null)
  {
    AkSoundEngine.PostEvent("Play_Mine_Explode_1", this.gameObject); 
    // Whatever source the caller passed, ProximityMine is always sent to the base explosion.
    base.Explode(bChainExplosion, damage, Explosion.ExplosionSource.ProximityMine, cTriggeredBy);
  }

  public override void RestoreState(bool bForceRestore = false) {
    // If the object will reset on level load and the restore is not forced, nothing is restored,
    // and the sound player keeps its current setting.
    if (!bForceRestore && WillResetOnLevelLoad()) return; //unless user forces it

    // The sound player is off while the base restore runs, and it is turned back on only if the
    // restored mine is Active.
    m_cSoundPlayer.enabled = false;

    base.RestoreState(bForceRestore);

    if (Active)
    {
        m_cSoundPlayer.enabled = true;
    }
  }

  private void IdleEnter() {}
  private void IdleExecute() {}
  private void IdleExit() {}

}
