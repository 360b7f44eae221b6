/*
 * Gives scene objects an integer ID in one shared static dictionary, so save data can name other
 * objects by number and find them again on load. Save runs one way: the Save...State helpers build
 * a state object from a live component, and the Get...Reference helpers turn a component into its
 * registered ID, or -1 when it can't be resolved. Restore runs the other way: the Restore...State
 * helpers copy saved values back onto live objects and turn stored IDs back into objects through
 * the Get... lookups. Restoring therefore depends on the dictionary already holding every
 * referenced object, which each Savable fills in its Awake. IDs 0 and -1 mean "no ID" and are
 * never added to the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Component that gives its GameObject a save ID. It also hosts the static capture, reference and
/// restore helpers that the rest of the save system calls.
/// </summary>
public class Savable : MonoBehaviour 

{
 /// <summary>
 /// Holds every awakened Savable that has an object to save. Awake adds to it and OnDestroy removes
 /// from it, so destroyed instances drop out.
 /// </summary>
 public static List<Savable> Savables = new List<Savable>();
 /// <summary>
 /// Shared by all instances and static helpers: maps a save ID to its GameObject. Awake and the ID
 /// setter only add an entry when the key is free, so the first object registered under an ID keeps
 /// it.
 /// </summary>
 public static Dictionary<int, GameObject> m_gameObjectLookUp = new Dictionary<int, GameObject>();

 [SerializeField]
 private ScriptedObject m_objectToSave; 
 [SerializeField]
 private int m_id;
 
 public ScriptedObject ObjectToSave
 {
 get { return m_objectToSave; }
 set { m_objectToSave = value; }
 }
 /// <summary>
 /// Changing the ID moves the registration. The old key is dropped first so a changed ID doesn't
 /// leave a stale entry. The new key is only added if nothing holds it yet. For example, setting 42
 /// while another object already owns 42 changes this ID but leaves the dictionary pointing at the
 /// other object.
 /// </summary>
 public int ID
 {
  get { return m_id; }
  set
  {
   // Any entry under the old ID is removed before the field changes; with 0 or -1 there is nothing
   // to remove.
   if (m_id != 0 && m_id != -1)
   {
    m_gameObjectLookUp.Remove(m_id); 
   }
   
   m_id = value;
   
   // Same rule as in Awake: unassigned values are not registered, and an existing owner of the key
   // is not replaced.
   if (m_id != 0 && m_id != -1)
   {
    if (!m_gameObjectLookUp.ContainsKey(m_id))
    {
     m_gameObjectLookUp.Add(m_id, this.gameObject);
    }
   }
  }
 }
 
 /// <summary>
 /// Registers the ID set in the inspector or serialized data. It runs before any restore can look
 /// this object up.
 /// </summary>
 void Awake()
 {
  // A UnityEngine.Object reference tests false when unassigned or destroyed, so only objects with
  // something to save join the list.
  if (m_objectToSave)
  {
   Savables.Add(this);
  }
 
  // When two objects share an ID, the first to wake keeps the entry; the later one is left out of
  // the lookup.
  if( m_id != 0 && m_id != -1 && !m_gameObjectLookUp.ContainsKey(m_id) )
  {
  m_gameObjectLookUp.Add(m_id, this.gameObject);
  }
 }
 
 /// <summary>
 /// Undoes Awake so the list and dictionary don't keep destroyed objects.
 /// </summary>
 void OnDestroy()
 {
  if (m_objectToSave)
  {
   Savables.Remove(this);
  }
  // The entry is removed by key alone, so it goes even if it was registered by another object with
  // the same ID.
  if (m_gameObjectLookUp.ContainsKey(m_id))
  {
   m_gameObjectLookUp.Remove(m_id);
  }
 }
 
 /// <summary>
 /// Like the other Save...State helpers below, this only forwards to the state type's constructor,
 /// which does the capture.
 /// </summary>
 public static GameObjectState SaveGameObjectState(GameObject obj)
 {
  return new GameObjectState(obj);
 }
 
 /// <summary>
 /// Picks the flag enum whose names match this driver's animator bool parameters. The checks run in
 /// the listed order and the first `is` match wins.
 /// </summary>
 public static AnimatorState SaveAnimatorState(Animator cAnimator)
 {
  if (cAnimator != null)
  {
   JAWStateDriven cDriver = cAnimator.GetComponent<JAWStateDriven>();
   if (cDriver != null)
   {
    if (cDriver is Abe)
     return SaveAnimatorState<Abe.AnimatorFlag>(cAnimator);
    else if (cDriver is ChantBird)
     return SaveAnimatorState<ChantBird.AnimatorFlag>(cAnimator);
    else if (cDriver is Elum)
     return SaveAnimatorState<Elum.AnimatorFlag>(cAnimator);
    else if (cDriver is MudokonNative)
     return SaveAnimatorState<MudokonNative.AnimatorFlag>(cAnimator);
    else if (cDriver is MudokonSlave)
     return SaveAnimatorState<MudokonSlave.AnimatorFlag>(cAnimator);
    else if (cDriver is Paramite)
     return SaveAnimatorState<Paramite.AnimatorFlag>(cAnimator);
    else if (cDriver is Scrab)
     return SaveAnimatorState<Scrab.AnimatorFlag>(cAnimator);
    else if (cDriver is Slig)
     return SaveAnimatorState<Slig.AnimatorFlag>(cAnimator);
    else if (cDriver is Slog)
     return SaveAnimatorState<Slog.AnimatorFlag>(cAnimator);
    else if (cDriver is CargoElevator)
     return SaveAnimatorState<CargoElevator.AnimatorFlag>(cAnimator);  
   }
  }
  // Used for a null animator, an animator without a JAWStateDriven, or a driver type not listed
  // above. The state then holds only what the AnimatorState constructor records, with no per-flag
  // bools.
  return new AnimatorState(cAnimator);
 }
 
 /// <summary>
 /// Stores one bool per name of enum T, at the same index that Enum.GetNames gives it; GetNames
 /// orders names by underlying value. For an enum {None, Run, Jump, NumItems} the array is [false,
 /// GetBool("Run"), GetBool("Jump"), false]. RestoreAnimatorState&lt;T&gt; must use the same enum
 /// so the indexes line up.
 /// </summary>
 public static AnimatorState SaveAnimatorState<T>(Animator cAnimator)
 {
  AnimatorState cOutState = new AnimatorState(cAnimator);
  string[] names =  System.Enum.GetNames(typeof(T));
  cOutState.m_bSavedTriggerStates = new bool[names.Length];
  for (int i = 0; i < names.Length; i++)
  {
   // "None" and "NumItems" are not read from the animator and are stored as false to keep index
   // alignment.
   if (names[i] != "None" && names[i] != "NumItems")
   {
    cOutState.m_bSavedTriggerStates[i] = cAnimator.GetBool(names[i]);
   }
   else
   {
    cOutState.m_bSavedTriggerStates[i] = false;
   }
  }
  return cOutState;
 }
 
 public static ParamiteWebState SaveParamiteWebState(ParamiteWeb cParamiteWeb)
 {
  return new ParamiteWebState(cParamiteWeb);
 }
 
 public static GamespeakEventHeardDataState SaveGamespeakEventHeardDataState(Character.GamespeakEventHeardData cGamespeakEventHeardData)
 {
  return new GamespeakEventHeardDataState(cGamespeakEventHeardData);
 }
 
 public static ParticleSystemState SaveParticleSystemState(ParticleSystem particleSystem)
 {
  return new ParticleSystemState(particleSystem);
 }
 
 /// <summary>
 /// ParticleSystem.Particle is a struct, so the state is built from a copy of the particle.
 /// </summary>
 public static ParticleState SaveParticleState(ParticleSystem.Particle particle)
 {
  return new ParticleState(particle);
 }
 
 public static LightState SaveLightState(Light light)
 {
  return new LightState(light);
 }
 
 public static RigidBodyState SaveRigidBodyState(Rigidbody rigidBody)
 {
  return new RigidBodyState(rigidBody);
 }
 
 public static TimerState SaveTimerState(Timer timer)
 {
  return new TimerState(timer);
 }
 
 public static PossessionEffectState SavePossessionEffectState(PossessionEffect cPossessionEffect)
 {
  return new PossessionEffectState(cPossessionEffect);
 }
 
 public static GeneratorMaterialSettingsState SaveGeneratorMaterialSettingsState(GeneratorMaterialSettings cGeneratorMaterialSettings)
 {
  return new GeneratorMaterialSettingsState(cGeneratorMaterialSettings);
 }
 
 /// <summary>
 /// Bounds is a struct, so the captured value is a copy and won't follow later changes to the
 /// original.
 /// </summary>
 public static BoundsState SaveBoundsState(Bounds bounds)
 {
  return new BoundsState(bounds);
 }
 
 public static CharacterControllerState SaveCharacterControllerState(CharacterController cCharacterController)
 {
  return new CharacterControllerState(cCharacterController);
 }
 
 public static CharacterRagdollState SaveCharacterRagdollState(CharacterRagdoll cCharacterRagdoll)
 {
  return new CharacterRagdollState(cCharacterRagdoll);
 }
 
 public static CharacterPositionInfoState SaveCharacterPositionInfoState(Character.PositionInfo positionInfo)
 {
  return new CharacterPositionInfoState(positionInfo);
 }
 
 public static DisturbedEventState SaveDisturbedEventState(Slig.DisturbedEventData disturbedEvent)
 {
  return new DisturbedEventState(disturbedEvent);
 }
 
 public static DisturbedEventInfoState SaveDisturbedEventInfoState(MudokonSlave.DisturbedEventInfo disturbedEventInfo)
 {
  return new DisturbedEventInfoState(disturbedEventInfo);
 }
 
 public static ScrabDisturbedEventDataState SaveScrabDisturbedEventDataState(Scrab.DisturbedEventData disturbedEventData)
 {
  return new ScrabDisturbedEventDataState(disturbedEventData);
 }
 
 public static ParamiteDisturbedEventDataState SaveParamiteDisturbedEventDataState(Paramite.DisturbedEventData disturbedEventData)
 {
  return new ParamiteDisturbedEventDataState(disturbedEventData);
 }
 
 public static ElumDisturbedEventDataState SaveElumDisturbedEventDataState(Elum.DisturbedEventData sDisturbedEventData)
 {
  return new ElumDisturbedEventDataState(sDisturbedEventData);
 }
 
 public static SlogDisturbedEventDataState SaveSlogDisturbedEventDataState(Slog.DisturbedEventData disturbedEventData)
 {
  return new SlogDisturbedEventDataState(disturbedEventData);
 }
 
 public static SlogAttackTargetDataState SaveSlogAttackTargetDataState(Slog.AttackTargetData attackTargetData)
 {
  return new SlogAttackTargetDataState(attackTargetData);
 }
 
 public static BallisticState SaveBallisticState(Ballistic ballistic)
 {
  return new BallisticState(ballistic);
 }
 
 public static LiftControllerState SaveLiftControllerState(LiftController liftController)
 {
  return new LiftControllerState(liftController);
 }
 
 public static SplinePositionState SaveSplinePositionState(BezierSplineGO.Position splinePosition)
 {
  return new SplinePositionState(splinePosition);
 }
 
 public static SplineCurvePositionState SaveSplineCurvePositionState(BezierSplineGO.BezierCurveGO.Position splineCurvePosition)
 {
  return new SplineCurvePositionState(splineCurvePosition);
 }
 
 public static ElumHoneyInfoState SaveElumHoneyInfoState(Elum.HoneyInfo honeyInfo)
 {
  return new ElumHoneyInfoState(honeyInfo);
 }
 
 public static ElumBeesInfoState SaveElumBeesInfoState(Elum.BeesInfo beesInfo)
 {
  return new ElumBeesInfoState(beesInfo);
 }
 
 public static PortalOrbState SavePortalOrbState(PortalOrb portalOrb)
 {
  return new PortalOrbState(portalOrb);
 }
 
 public static AbeChantBirdRingState SaveAbeChantBirdRingState(ChantBirdRingContoller chantBirdRingContoller)
 {
  return new AbeChantBirdRingState(chantBirdRingContoller);
 }
 
 public static SwarmState SaveSwarmState(Swarm swarm)
 {
  return new SwarmState(swarm);
 }
 
 public static SwarmDroneState SaveSwarmDroneState(Swarm.Drone drone)
 {
  return new SwarmDroneState(drone);
 }

 public static RotatorState SaveRotatorState(Rotator rotator)
 {
  return new RotatorState(rotator);
 }
 
 public static RepeatControllerState SaveRepeatControllerState(RepeatController repeatController)
 {
  return new RepeatControllerState(repeatController);
 }
 
 public static DeathPlaneEventState SaveDeathPlaneEventState(DeathPlaneEvent deathPlaneEvent)
 {
  return new DeathPlaneEventState(deathPlaneEvent); 
 }
 
 public static ShrykullState SaveShrykullState(Shrykull cShrykull)
 {
  return new ShrykullState(cShrykull);
 }
 
 /// <summary>
 /// Returns the Savable ID of an object only if the object is a value in the lookup. Otherwise, or
 /// when it has no Savable component, it returns -1. ContainsValue scans every entry, so each call
 /// costs time in proportion to the number of registered objects.
 /// </summary>
 public static int GetGameObjectReference(GameObject obj)
 {
  if (m_gameObjectLookUp.ContainsValue(obj))
  {
   Savable cSavable = obj.GetComponent<Savable>();
   if (cSavable != null)
   {
    // This reads the component's own ID, not the dictionary key that matched, which is the same
    // value when the object registered itself.
    return cSavable.ID;
   }
   else
   {
    return -1;
   }
  }
  else
  {
   return -1;
  }
 }
 
 /// <summary>
 /// A null transform gives -1, the same "no reference" marker the restore side treats as
 /// unresolvable.
 /// </summary>
 public static int GetTransformReference(Transform obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 /// <summary>
 /// Walks up from the given transform to the nearest object, itself included, that carries a
 /// Savable, and returns that ID. A child two levels under a Savable object returns the ID of that
 /// object. Unlike GetGameObjectReference, it doesn't check that the ID is in the lookup. A null
 /// transform, or a chain with no Savable, gives -1.
 /// </summary>
 public static int GetIKTransformReference(Transform obj)
 {
  Transform cTransform = obj;
  if (obj != null)
  {
   do
   {
    Savable cSavable = cTransform.GetComponent<Savable>();
    if (cSavable != null)
    {
     return cSavable.ID;
    }
    // Reaching the root, whose parent is null, ends the loop.
    cTransform = cTransform.parent;
   }
   while (cTransform != null);
  }
  return -1;
 }
 
 /// <summary>
 /// Null entries and unregistered objects are dropped, not stored as -1. The result can be shorter
 /// than the input, and positions don't line up with the source list.
 /// </summary>
 public static List<int> GetTransformListReference(List<Transform> objs)
 {
  List<int> objReferences = new List<int>();
  foreach (Transform obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.gameObject);
    if (objID != -1)
    {
      objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 /// <summary>
 /// Same filtering as the transform list version, for an array of Zappable components.
 /// </summary>
 public static List<int> GetZappableListReference(Zappable[] objs)
 {
  List<int> objReferences = new List<int>();
  foreach (Zappable obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.gameObject);
    if (objID != -1)
    {
      objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 /// <summary>
 /// Same filtering for ToggleMine components; the result holds only resolvable IDs in input order.
 /// </summary>
 public static List<int> GetToggleMineListReference(List<ToggleMine> objs)
 {
  List<int> objReferences = new List<int>();
  foreach (ToggleMine obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.gameObject);
    if (objID != -1)
    {
      objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 /// <summary>
 /// Records the ID of each trigger's parent object, not the trigger itself. GetJumpPadDisableList
 /// turns each such ID back into the hoist triggers of the JumpPad found on that parent.
 /// </summary>
 public static List<int> GetJumpPadDisableListReference(List<ElevatorJumpPadDisable> objs)
 {
  List<int> objReferences = new List<int>();
  foreach (ElevatorJumpPadDisable obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.transform.parent.gameObject);
    if (objID != -1)
    {
      objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 /// <summary>
 /// This and the single-object Get...Reference helpers that follow all map a null component to -1
 /// and otherwise defer to GetGameObjectReference on the component's GameObject.
 /// </summary>
 public static int GetJumpPadReference(JumpPad obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetBezierSplineGOReference(BezierSplineGO obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetShadowZoneReference(ShadowZone obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetLeverReference(Lever obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetRingPullReference(RingPull obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetHatchReference(Hatch obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetPickUpReference(PickUp obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetWellReference(Well obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetSlogReference(Slog obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetSlogKennelReference(SlogKennel obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 /// <summary>
 /// Null and unregistered Slogs are skipped, so the saved list holds only IDs that GetSlogList can
 /// resolve later.
 /// </summary>
 public static List<int> GetSlogReferenceList(List<Slog> objs)
 {
  List<int> objReferences = new List<int>();
  foreach (Slog obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.gameObject);
    if (objID != -1)
    {
     objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 public static int GetCharacterReference(Character obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 /// <summary>
 /// Same filtering for characters; input order is kept for the IDs that resolve.
 /// </summary>
 public static List<int> GetCharacterListReference(List<Character> objs)
 {
  List<int> objReferences = new List<int>();
  foreach (Character obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.gameObject);
    if (objID != -1)
    {
     objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 public static int GetDoorReference(Door obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetSidewaysDoorReference(SidewaysDoor obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetPortalReference(Portal obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetCargoElevatorReference(CargoElevator obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetElevatorReference(Elevator obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetSligReference(Slig obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetBeesReference(Bees obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetHoneyReference(Honey obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetAbeElumReference(AbeElum obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetCameraVolumeReference(CameraVolume obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 public static int GetChimeBellsReference(ChimeBells obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 /// <summary>
 /// Same filtering for chime bell spirits.
 /// </summary>
 public static List<int> GetChimeBellSpiritReferenceList(List<ChimeBellsSpirit> objs)
 {
  List<int> objReferences = new List<int>();
  foreach (ChimeBellsSpirit obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.gameObject);
    if (objID != -1)
    {
     objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 /// <summary>
 /// Same filtering for chant birds; RestoreAbeChantBirdRingState resolves these IDs in the same
 /// order.
 /// </summary>
 public static List<int> GetChantBirdReferenceList(List<ChantBird> objs)
 {
  List<int> objReferences = new List<int>();
  foreach (ChantBird obj in objs)
  {
   if (obj != null)
   {
    int objID = GetGameObjectReference(obj.gameObject);
    if (objID != -1)
    {
     objReferences.Add(objID);
    }
   }
  }
  
  return objReferences;
 }
 
 /// <summary>
 /// Same null-to--1 rule as the other single references.
 /// </summary>
 public static int GetCheckPointBaseReference(CheckPointBase obj)
 {
  if (obj != null)
  {
   return GetGameObjectReference(obj.gameObject);
  }
  else
  {
   return -1;
  }
 }
 
 /// <summary>
 /// The ref parameter is never reassigned here; all changes go to the object itself. Active state
 /// is applied before the transform.
 /// </summary>
 public static void RestoreGameObjectState(GameObjectState restorer, ref GameObject obj)
 {
  obj.SetActive(restorer.m_savedActive);
  obj.transform.position = restorer.m_savedPosition;
  obj.transform.rotation = restorer.m_savedRotation;
 }
 
 /// <summary>
 /// Returns early for a null animator. Otherwise it first restores the per-flag bools chosen by the
 /// same driver type checks as the save side. It then returns each layer to its saved state and
 /// weight, and evaluates the animator so the result shows at once.
 /// </summary>
 public static void RestoreAnimatorState(AnimatorState restorer, ref Animator cAnimator)
 {
  if (cAnimator == null)
   return;
  JAWStateDriven cDriver = cAnimator.GetComponent<JAWStateDriven>();
  if (cDriver != null)
  {
   if (cDriver is Abe)
    RestoreAnimatorState<Abe.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is ChantBird)
    RestoreAnimatorState<ChantBird.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is Elum)
    RestoreAnimatorState<Elum.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is MudokonNative)
    RestoreAnimatorState<MudokonNative.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is MudokonSlave)
    RestoreAnimatorState<MudokonSlave.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is Paramite)
    RestoreAnimatorState<Paramite.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is Scrab)
    RestoreAnimatorState<Scrab.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is Slig)
    RestoreAnimatorState<Slig.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is Slog)
    RestoreAnimatorState<Slog.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);
   else if (cDriver is CargoElevator)
    RestoreAnimatorState<CargoElevator.AnimatorFlag>(restorer.m_bSavedTriggerStates, ref cAnimator);  
  }
  // Cancels any match-target in progress without completing it, so it can't pull the character off
  // the restored pose.
  cAnimator.InterruptMatchTarget(false);
  // Layer data is indexed 0..m_savedNumLayers-1, so the saved arrays must hold at least that many
  // entries.
  for (int i = 0; i < restorer.m_savedNumLayers; ++i)
  {
   // A next-state hash of 0 means the layer was not transitioning at save time. It resumes the
   // current state at its saved normalized time, for example 0.5 for halfway. A layer that was
   // mid-transition jumps straight to the destination state at its start instead of replaying the
   // blend.
   if (restorer.m_savedAnimatorNextStateHash[i] == 0)
   {
    cAnimator.CrossFade(restorer.m_savedAnimatorStateHash[i], 0f, i, restorer.m_savedAnimatorNormalizedTime[i]);
   }
   else
   {
    cAnimator.CrossFade(restorer.m_savedAnimatorNextStateHash[i], 0f, i, 0f);
   }

   // Weights are set per layer after the state switch on that layer.
   cAnimator.SetLayerWeight(i, restorer.m_savedAnimatorWeight[i]);
  }
  // A zero-delta update applies the cross-fades and parameters now, without moving animation time
  // forward. The call is made twice in a row.
  cAnimator.Update(0.0f);
  cAnimator.Update(0.0f);
 }
 
 /// <summary>
 /// Walks the saved array and reads the name at the same index. The array must have been made from
 /// the same enum T, and it can't be longer than T's name list, or indexing names will fail.
 /// </summary>
 public static void RestoreAnimatorState<T>(bool[] bSavedTriggers, ref Animator cAnimator)
 {
  string[] names =  System.Enum.GetNames(typeof(T));
  for (int i = 0; i < bSavedTriggers.Length; i++)
  {
   // The placeholder names skipped on save are skipped here too, so no parameter with those names
   // is set.
   if (names[i] != "None" && names[i] != "NumItems")
   {
    cAnimator.SetBool(names[i], bSavedTriggers[i]);
   }
  }
 }
 
 /// <summary>
 /// Copies back the detached flag and the bottom anchor used when detached.
 /// </summary>
 public static void RestoreParamiteWebState(ParamiteWebState cParamiteWebState, ref ParamiteWeb cParamiteWeb)
 {
  cParamiteWeb.m_bDetached = cParamiteWebState.m_savedDetached;
  cParamiteWeb.m_vecDetachedBottomAnchor = cParamiteWebState.m_savedDetachedBottomAnchor;
 }
 
 /// <summary>
 /// Rebuilds the live particles from the saved list, then restores playback settings, transform and
 /// play state. The temporary array has exactly m_savedNumParticle slots and is filled in saved
 /// order. The saved particle list must not hold more entries than that count.
 /// </summary>
 public static void RestoreParticleSystemState(ParticleSystemState restorer, ref ParticleSystem particleSystem)
 {
  ParticleSystem.Particle[] tempParticles = new ParticleSystem.Particle[restorer.m_savedNumParticle];  
  int count = 0;
  
  foreach (ParticleState savedState in restorer.m_savedParticleStates)
  {
   // Passing the array element by ref lets RestoreParticleState write straight into the slot
   // instead of into a copy of the struct.
   RestoreParticleState(savedState, ref tempParticles[count++]);
  }
  
  // Only the first m_savedNumParticle entries are handed to the system, which replaces its current
  // particles with them.
  particleSystem.SetParticles(tempParticles, restorer.m_savedNumParticle);
  particleSystem.time = restorer.m_savedTime;
  particleSystem.emissionRate = restorer.m_savedEmissionRate;
  particleSystem.enableEmission = restorer.m_savedEnableEmission;
  particleSystem.gravityModifier = restorer.m_savedGravityModifier;
  particleSystem.loop = restorer.m_savedLoop;
  particleSystem.maxParticles = restorer.m_savedMaxParticles;
  particleSystem.playbackSpeed = restorer.m_savedPlaybackSpeed;
  particleSystem.transform.position = restorer.m_savedPosition;
  particleSystem.transform.rotation = restorer.m_savedRotation;

  // Play state is chosen by priority: playing, then stopped, then paused. If none of the three
  // flags is set, the system keeps whatever state it was in.
  if (restorer.m_savedIsPlaying)
  {
   particleSystem.Play();
  }
  else if (restorer.m_savedIsStopped)
  {
   particleSystem.Stop();
  }
  else if (restorer.m_savedIsPaused)
  {
   particleSystem.Pause();
  }
 }
 
 /// <summary>
 /// Particle is a struct, so the ref parameter is what makes these writes reach the caller's array
 /// element.
 /// </summary>
 public static void RestoreParticleState(ParticleState restorer, ref ParticleSystem.Particle particle)
 {
  particle.angularVelocity = restorer.m_savedAngularVelocity;
  particle.axisOfRotation = restorer.m_savedAxisOfRotation;
  particle.color = restorer.m_savedColor;
  particle.lifetime = restorer.m_savedLifetime;
  particle.position = restorer.m_savedPosition;
  particle.randomSeed = restorer.m_savedRandomSeed;
  particle.rotation = restorer.m_savedRotation;
  particle.size = restorer.m_savedSize;
  particle.startLifetime = restorer.m_savedStartLifetime;
  particle.velocity = restorer.m_savedVelocity;
 }
 
 /// <summary>
 /// Restores color, enabled flag and intensity only; other light settings stay as they are.
 /// </summary>
 public static void RestoreLightState(LightState restorer, ref Light light)
 {
  light.color = restorer.m_cSavedColor;
  light.enabled = restorer.m_bSavedEnabled;
  light.intensity = restorer.m_cSavedIntensity;
 }
 
 /// <summary>
 /// Copies the saved body settings back. Kinematic mode goes first because the velocity writes
 /// below depend on it.
 /// </summary>
 public static void RestoreRigidBodyState(RigidBodyState restorer, ref Rigidbody rigidBody)
 {
  rigidBody.isKinematic = restorer.m_savedIsKinematic;
  rigidBody.angularDrag = restorer.m_savedAngularDrag;
  rigidBody.centerOfMass = restorer.m_savedCenterOfMass;
  rigidBody.detectCollisions = restorer.m_savedDetectCollisions;
  rigidBody.drag = restorer.m_savedDrag;
  rigidBody.freezeRotation = restorer.m_savedFreezeRotation;
  rigidBody.inertiaTensor = restorer.m_savedInertiaTensor;
  rigidBody.inertiaTensorRotation = restorer.m_savedInertiaTensorRotation;
  rigidBody.mass = restorer.m_savedMass;
  rigidBody.maxAngularVelocity = restorer.m_savedMaxAngularVelocity;
  rigidBody.position = restorer.m_savedPosition;
  rigidBody.rotation = restorer.m_savedRotation;
  rigidBody.sleepAngularVelocity = restorer.m_savedSleepAngularVelocity;
  rigidBody.sleepVelocity = restorer.m_savedSleepVelocity;
  rigidBody.solverIterationCount = restorer.m_savedSolverIterationCount;
  rigidBody.useConeFriction = restorer.m_savedUseConeFriction;
  rigidBody.useGravity = restorer.m_savedUseGravity;
  // Velocities are only written when the restored body is non-kinematic; a kinematic body keeps
  // the velocities it already had.
  if (!rigidBody.isKinematic)
  {
   rigidBody.angularVelocity = restorer.m_savedAngularVelocity;
   rigidBody.velocity = restorer.m_savedVelocity;
  }
  // Constraints are stored as a plain value and cast back to the enum here, after every other
  // property.
  rigidBody.constraints = (RigidbodyConstraints)restorer.m_eSavedConstraints;
 }
 
 /// <summary>
 /// Restores the enabled flag, duration, current state and the state to return to after a pause.
 /// </summary>
 public static void RestoreTimerState(TimerState restorer, ref Timer timer)
 {
  timer.m_bEnabled = restorer.m_savedEnabled;
  timer.m_fCountdownDuration = restorer.m_savedCountDownDuration;
  timer.m_eTimerState = restorer.m_savedState;
  timer.m_ePrePausedTimerState = restorer.m_eSavedPrePausedTimerState;
 }
 
 /// <summary>
 /// The possession target is resolved from its saved ID, and then the inner target transform is
 /// chosen from what that object is. GetComponent is called on the resolved transform, so the saved
 /// ID must still be in the lookup.
 /// </summary>
 public static void RestorePossessionEffectState(PossessionEffectState restorer, ref PossessionEffect cPossessionEffect)
 {
  cPossessionEffect.m_bEffectSpawnedParticles = restorer.m_bSavedEffectSpawnedParticles;
  cPossessionEffect.m_cPossessionTargetTransform = GetTransform(restorer.m_nSavedTargetTransform);
  
  // A Slig target aims at its chest and a ChimeBells target at its clapper. Any other object
  // leaves m_cTargetTransform as it was.
  Slig cTargetScript = cPossessionEffect.m_cPossessionTargetTransform.GetComponent<Slig>();
  if (cTargetScript != null)
  {
   cPossessionEffect.m_cTargetTransform = cTargetScript.m_Chest;
  }
  else
  {
   ChimeBells cChimeBellsScript = cPossessionEffect.m_cPossessionTargetTransform.GetComponent<ChimeBells>();
   if (cChimeBellsScript != null)
   {
    cPossessionEffect.m_cTargetTransform = cChimeBellsScript.m_clapper;
   }
  }
  // The effect's particle system is restored last, through the field reference.
  RestoreParticleSystemState(restorer.m_cSavedParticleSystem, ref cPossessionEffect.m_cParticleSystem);  
 }

 /// <summary>
 /// Restores fade time and the two fade progress flags.
 /// </summary>
 public static void RestoreGeneratorMaterialSettings(GeneratorMaterialSettingsState restorer, ref GeneratorMaterialSettings cGeneratorMaterialSettings)
 {
  cGeneratorMaterialSettings.m_fFadeTime = restorer.m_fSavedFadeTime;
  cGeneratorMaterialSettings.m_bFadeStarted = restorer.m_bSavedFadeStarted;
  cGeneratorMaterialSettings.m_bFadeComplete = restorer.m_bSavedFadeComplete;
 }
 
 /// <summary>
 /// Bounds is a struct, so ref is what makes the new center and size reach the caller's variable.
 /// </summary>
 public static void RestoreBoundsState(BoundsState restorer, ref Bounds bounds)
 {
  bounds.center = restorer.m_savedCenter;
  bounds.size = restorer.m_savedSize;
 }
 
 /// <summary>
 /// Restores the enabled flag and the capsule shape (center, height, radius).
 /// </summary>
 public static void RestoreCharacterControllerState(CharacterControllerState restorer, ref CharacterController cCharacterController)
 {
  cCharacterController.enabled = restorer.m_bSavedEnabled;
  cCharacterController.center = restorer.m_vecSavedCenter;
  cCharacterController.height = restorer.m_fSavedHeight;
  cCharacterController.radius = restorer.m_fSavedRadius;
 }
 
 /// <summary>
 /// Saved body states are matched to the ragdoll's bodies by index. The live list must be in the
 /// same order and have at least as many entries as were saved.
 /// </summary>
 public static void RestoreCharacterRagdollState(CharacterRagdollState restorer, ref CharacterRagdoll cCharacterRagdoll)
 {
  for (int i = 0; i < restorer.m_lstSavedRigidBodiesStates.Count; i++)
  {
   RestoreRigidBodyState(restorer.m_lstSavedRigidBodiesStates[i], ref cCharacterRagdoll.m_lstRigidBodies[i]);
  }
  
  cCharacterRagdoll.m_isAttached = restorer.m_isAttached;
  cCharacterRagdoll.m_canAttach = restorer.m_canAttach;
  
  // The offscreen fade timer is restored in place through its field.
  RestoreTimerState(restorer.m_cSavedOffscreenFadeTimer, ref cCharacterRagdoll.m_cOffscreenFadeTimer);
  
  cCharacterRagdoll.m_bCountingDownToOffscreenFade = restorer.m_bSavedCountingDownToOffscreenFade;
  cCharacterRagdoll.m_bBeingEaten = restorer.m_bSavedBeingEaten;
 }
 
 /// <summary>
 /// The spline is resolved by ID; an unregistered ID leaves cBezierSplineGO null. The position on
 /// it is then restored in place.
 /// </summary>
 public static void RestoreCharacterPositionInfoState(CharacterPositionInfoState restorer, ref Character.PositionInfo positionInfo)
 {
  positionInfo.cBezierSplineGO = GetBezierSplineGO(restorer.m_savedSplineReference);
  RestoreSplinePositionState(restorer.m_savedPosition, ref positionInfo.sPosition);
 }
 
 /// <summary>
 /// As in the other disturbed-event restores below, the target comes from a saved ID, and an ID
 /// that is no longer registered gives a null target.
 /// </summary>
 public static void RestoreDisturbedEventState(DisturbedEventState restorer, ref Slig.DisturbedEventData disturbedEvent)
 {
  disturbedEvent.cTarget = GetTransform(restorer.m_savedTransformReference);
  disturbedEvent.eEventHeardRange = restorer.m_savedEventHeardRange;
  disturbedEvent.eEvent = restorer.m_savedEvent;
  disturbedEvent.eWord = restorer.m_savedWord;
 }
 
 /// <summary>
 /// Restores the target and the word that was spoken.
 /// </summary>
 public static void RestoreDisturbedEventInfoState(DisturbedEventInfoState restorer, ref MudokonSlave.DisturbedEventInfo disturbedEventInfo)
 {
  disturbedEventInfo.cTarget = GetTransform(restorer.m_savedTarget);
  disturbedEventInfo.eWordSpoken = restorer.m_savedWordSpoken;
 }
 
 /// <summary>
 /// Restores the target and the event that was heard.
 /// </summary>
 public static void RestoreScrabDisturbedEventDataState(ScrabDisturbedEventDataState restorer, ref Scrab.DisturbedEventData disturbedEventData)
 {
  disturbedEventData.cTarget = GetTransform(restorer.m_savedTarget);
  disturbedEventData.eEventEarEvent = restorer.m_savedEventEarEvent;
 }
 
 /// <summary>
 /// Only the target is saved for this event type.
 /// </summary>
 public static void RestoreParamiteDisturbedEventDataState(ParamiteDisturbedEventDataState restorer, ref Paramite.DisturbedEventData disturbedEventData)
 {
  disturbedEventData.cTarget = GetTransform(restorer.m_savedTarget);
 }
 
 /// <summary>
 /// Restores target, heard range and event.
 /// </summary>
 public static void RestoreSlogDisturbedEventDataState(SlogDisturbedEventDataState restorer, ref Slog.DisturbedEventData disturbedEventData)
 {
  disturbedEventData.cTarget = GetTransform(restorer.m_savedTarget);
  disturbedEventData.eEventHeardRange = restorer.m_savedEventHeardRange;
  disturbedEventData.eEvent = restorer.m_SavedEvent;
 }
 
 /// <summary>
 /// Only the attack target is saved, as an ID.
 /// </summary>
 public static void RestoreSlogAttackTargetDataState(SlogAttackTargetDataState restorer, ref Slog.AttackTargetData attackTargetData)
 {
  attackTargetData.cTarget = GetTransform(restorer.m_savedTarget);
 }
 
 /// <summary>
 /// Copies the saved trajectory values back, including its progress time and whether it moves the
 /// transform.
 /// </summary>
 public static void RestoreBallisticState(BallisticState restorer, ref Ballistic ballistic)
 {
  ballistic.StartPosition = restorer.m_savedStartPosition;
  ballistic.FinishPosition = restorer.m_savedFinishPosition;
  ballistic.m_startVelocity = restorer.m_savedStartVelocity;
  ballistic.Gravity = restorer.m_savedGravity;
  ballistic.Duration = restorer.m_savedDuration;
  ballistic.HorizontalSpeed = restorer.m_savedHorizontalSpeed;
  ballistic.VerticalSpeed = restorer.m_savedVerticalSpeed;
  ballistic.PeakHeight = restorer.m_savedPeakHeight;
  ballistic.m_time = restorer.m_savedTime;
  ballistic.m_bUpdateTransform = restorer.m_savedUpdateTransform;
 }
 
 /// <summary>
 /// Restores lift movement state. The in-range trigger list is rebuilt from saved parent IDs, each
 /// expanding into up to two hoist triggers. Both spline positions are restored in place.
 /// </summary>
 public static void RestoreLiftControllerState(LiftControllerState restorer, ref LiftController liftController)
 {
  liftController.m_fStartMovingDistance = restorer.m_savedStartMovingDistance;
  liftController.m_lstElevatorJumpPadDisablesInRange = GetJumpPadDisableList(restorer.m_savedElevatorJumpPadDisablesInRange);
  liftController.m_bSummoned = restorer.m_savedSummoned;
  liftController.m_bSnappingToStation = restorer.m_savedSnappingToStation;
  liftController.m_level = restorer.m_savedLevel;
  liftController.m_destinationLevel = restorer.m_savedDestinationLevel;
  RestoreSplinePositionState(restorer.m_savedDestinationPosition, ref liftController.m_destinationPosition);
  liftController.m_moving = restorer.m_savedMoving;
  liftController.m_oldPositionSpeed = restorer.m_savedOldPositionSpeed;
  RestoreSplinePositionState(restorer.m_savedPosition, ref liftController.m_position);
 }
 
 /// <summary>
 /// The sender is resolved from its saved ID, and an unregistered ID gives a null sender.
 /// </summary>
 public static void RestoreGamespeakEventHeardData(GamespeakEventHeardDataState restorer, ref Character.GamespeakEventHeardData cGamespeakEventHeardData)
 {
  cGamespeakEventHeardData.m_cSender = GetTransform(restorer.m_nSender);
  cGamespeakEventHeardData.m_eEvent = restorer.m_eEvent;
 }
 
 /// <summary>
 /// Restores the spline-level t and distance, and the nested per-curve position.
 /// </summary>
 public static void RestoreSplinePositionState(SplinePositionState restorer, ref BezierSplineGO.Position splinePosition)
 {
  splinePosition.m_t = restorer.m_savedT;
  RestoreSplineCurvePositionState(restorer.m_savedCurvePosition, ref splinePosition.m_curvePosition);
  splinePosition.m_distanceFromStart = restorer.m_savedDistanceFromStart;
 }
 
 /// <summary>
 /// Restores the curve index within the spline along with t and distance on that curve.
 /// </summary>
 public static void RestoreSplineCurvePositionState(SplineCurvePositionState restorer, ref BezierSplineGO.BezierCurveGO.Position splineCurvePosition)
 {
  splineCurvePosition.m_t = restorer.m_savedT;
  splineCurvePosition.m_index = restorer.m_savedIndex;
  splineCurvePosition.m_distanceFromStart = restorer.m_savedDistanceFromStart;
 }
 
 /// <summary>
 /// Honey and its spline are resolved separately from their saved IDs.
 /// </summary>
 public static void RestoreElumHoneyInfoState(ElumHoneyInfoState restorer, ref Elum.HoneyInfo honeyInfo)
 {
  honeyInfo.cHoney = GetHoney(restorer.m_savedHoneyReference);
  honeyInfo.cHoneySpline = GetBezierSplineGO(restorer.m_savedHoneySplineReference);
  // The spline controller is read from the honey object itself. When the honey doesn't resolve,
  // cHoneySplineController keeps its previous value.
  if (honeyInfo.cHoney != null)
  {
   honeyInfo.cHoneySplineController = honeyInfo.cHoney.GetComponent<BezierSplineGOController>();
  }
 }
 
 /// <summary>
 /// Only the bees reference is saved; an unregistered ID gives null.
 /// </summary>
 public static void RestoreElumBeesInfoState(ElumBeesInfoState restorer, ref Elum.BeesInfo beesInfo)
 {
  beesInfo.cBees = GetBees(restorer.m_savedBeesReference);
 }
 
 /// <summary>
 /// Restores target and spoken word from the saved state.
 /// </summary>
 public static void RestoreElumDisturbedEventState(ElumDisturbedEventDataState cRestorer, ref Elum.DisturbedEventData sDisturbedEventData)
 {
  sDisturbedEventData.m_cTarget = GetTransform(cRestorer.m_savedTarget);
  sDisturbedEventData.m_eWordSpoken = cRestorer.m_savedWordSpoken;
 }
 
 /// <summary>
 /// Restores time and radius, then the orb's particle system in place.
 /// </summary>
 public static void RestorePortalOrbState(PortalOrbState restorer, ref PortalOrb portalOrb)
 {
  portalOrb.m_time = restorer.m_savedTime;
  portalOrb.m_radius = restorer.m_savedRadius;
  RestoreParticleSystemState(restorer.m_savedParticleSystemState, ref portalOrb.m_particleSystem);
 }

 /// <summary>
 /// Rebuilds the ring's birds from saved IDs and puts each back into the circling state. Ring
 /// settings are restored, and the bird loop sound is started or stopped to match the active flag.
 /// </summary>
 public static void RestoreAbeChantBirdRingState(AbeChantBirdRingState restorer, ref ChantBirdRingContoller chantBirdRingContoller)
 {
  chantBirdRingContoller.transform.position = restorer.m_vecPosition;
  chantBirdRingContoller.m_radius = restorer.m_fSavedRadius;
  chantBirdRingContoller.m_heightVariance = restorer.m_fSavedHeightVariance;
  chantBirdRingContoller.m_speed = restorer.m_fSavedSpeed;
  chantBirdRingContoller.m_numSineWaves = restorer.m_nSavedNumSineWaves;
  chantBirdRingContoller.m_birds = GetChantBirdList(restorer.m_savedBirdReferences);
  // Runs after m_birds is replaced, so every resolved bird in the new list restarts its state
  // machine in the circling state.
  for (int i = 0; i < chantBirdRingContoller.m_birds.Count; i++)
  {
    chantBirdRingContoller.m_birds[i].ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdCircling);   
  }
  // The bird count is restored from its own saved value, not from the size of the rebuilt list.
  chantBirdRingContoller.m_numBirds = restorer.m_savedNumBirds;
  chantBirdRingContoller.m_spinAngle = restorer.m_savedSpinAngle;
  chantBirdRingContoller.m_localPosition = restorer.m_savedLocalPosition;
  chantBirdRingContoller.m_idlePosition = restorer.m_savedIdlePosition;
  chantBirdRingContoller.m_idleRadius = restorer.m_savedIdleRadius;
  chantBirdRingContoller.m_timerForTransition = restorer.m_savedTimerForTransition;
  chantBirdRingContoller.m_numBirdsAngle = restorer.m_savedNumBirdsAngle;
  chantBirdRingContoller.m_isActive = restorer.m_savedIsActive;
  
  chantBirdRingContoller.m_isEnding = restorer.m_savedIsEnding;
  chantBirdRingContoller.m_isTransitioning = restorer.m_savedIsTransitioning;
  // Posts a start or a stop event every time so the looping sound matches the restored active
  // flag, whatever was playing before.
  if (chantBirdRingContoller.m_isActive)
  {
   AkSoundEngine.PostEvent("Play_abe_health_birds_loop", chantBirdRingContoller.gameObject);
  }
  else
  {
   AkSoundEngine.PostEvent("Stop_abe_health_birds_loop", chantBirdRingContoller.gameObject);
  }
 }

 /// <summary>
 /// Restores swarm enable flags, motion values and per-drone state.
 /// </summary>
 public static void RestoreSwarmState(SwarmState restorer, ref Swarm swarm)
 {
  swarm.enabled = restorer.m_savedEnabled;
  // The renderer is optional; without one, only the swarm component's own enabled flag is
  // restored.
  if (swarm.m_cRenderer != null)
  {
   swarm.m_cRenderer.enabled = restorer.m_bSavedRendererEnabled;
  }
  swarm.m_droneAngularSpeed = restorer.m_savedDroneAngularSpeed;
  swarm.transform.position = restorer.m_savedPosition;
  swarm.m_oldPosition = restorer.m_savedOldPosition;
  // Drone states are applied by index, so the swarm must have at least as many drones as were
  // saved.
  for (int i = 0; i < restorer.m_savedDroneStates.Count; i++)
  {
   Swarm.Drone cDrone = swarm.m_drones[i];
   RestoreSwarmDroneState(restorer.m_savedDroneStates[i], ref cDrone);
  }
 }

 /// <summary>
 /// Restores the drone's update time, drift velocity, landing flag and landing position.
 /// </summary>
 public static void RestoreSwarmDroneState(SwarmDroneState restorer, ref Swarm.Drone drone)
 {
  drone.m_updateTime = restorer.m_savedUpdateTime;
  drone.m_driftVelocity = restorer.m_savedDriftVelocity;
  drone.m_land = restorer.m_savedLand;
  drone.m_landPosition = restorer.m_savedLandPosition;
 }

 /// <summary>
 /// The spline is resolved from its saved ID, and the position on it is then restored in place; the
 /// remaining settings are copied directly.
 /// </summary>
 public static void RestoreRepeatControllerState(RepeatControllerState restorer, ref RepeatController repeatController)
 {
  repeatController.Mode = restorer.m_savedMode;
  repeatController.Spline = GetBezierSplineGO(restorer.m_savedSplineReference);
  RestoreSplinePositionState(restorer.m_savedPositionState, ref repeatController.m_position);
  repeatController.Speed = restorer.m_savedSpeed;
  repeatController.LoopTriggered = restorer.m_savedLoopTriggered;
  repeatController.Enabled = restorer.m_savedEnabled;
  repeatController.AttachToStart = restorer.m_savedAttachToStart;
  repeatController.AlignNormal = restorer.m_savedAlignNormal;
  repeatController.Delay = restorer.m_savedDelay;
  repeatController.m_time = restorer.m_savedTime;
 }

 /// <summary>
 /// Saved rotations map by index onto the objects to rotate, so the list order and count must match
 /// the save.
 /// </summary>
 public static void RestoreRotatorState(RotatorState restorer, ref Rotator rotator)
 {
  for (int i = 0; i < restorer.m_savedRotations.Count; i++)
  {
   rotator.m_acObjectsToRotate[i].rotation = restorer.m_savedRotations[i];
  }
  rotator.m_fRotationMultiplier = restorer.m_savedRotationMultiplier;
 }

 /// <summary>
 /// Restores the timers and flags of the death sequence. The spawned particle effect is rebuilt
 /// when one was saved.
 /// </summary>
 public static void RestoreDeathPlaneEventState(DeathPlaneEventState restorer, ref DeathPlaneEvent deathPlaneEvent)
 {
  RestoreTimerState(restorer.m_savedCameraShakeDelayTimerState, ref deathPlaneEvent.m_cCameraShakeDelayTimer);
  deathPlaneEvent.m_bShakeHappened = restorer.m_savedShakeHappened;
  RestoreTimerState(restorer.m_savedDeathParticleEffectTimerState, ref deathPlaneEvent.m_cDeathParticleEffectTimer);
  // The spawn location has to be restored before the block below, because a newly made particle
  // object is placed there.
  deathPlaneEvent.m_vecParticleSpawnLocation = restorer.m_savedParticleSpawnLocation;
  // A null saved state means no particle effect was saved, and any existing spawned particle is
  // left untouched.
  if (restorer.m_savedSpawnedDeathParticleState != null)
  {
   if (deathPlaneEvent.m_cSpawnedDeathParticle != null)
   {
    ParticleSystem cRestoreParticleSystem = deathPlaneEvent.m_cSpawnedDeathParticle.GetComponent<ParticleSystem>();
    RestoreParticleSystemState(restorer.m_savedSpawnedDeathParticleState, ref cRestoreParticleSystem);   
   }
   else
   {
    // When the saved effect existed but the live one doesn't, a new instance is made from the
    // prefab. Its particles are then overwritten with the saved state.
    deathPlaneEvent.m_cSpawnedDeathParticle = (GameObject)Object.Instantiate(deathPlaneEvent.m_cDeathParticleEffectPrefab, deathPlaneEvent.m_vecParticleSpawnLocation, Quaternion.identity);
    ParticleSystem cRestoreParticleSystem = deathPlaneEvent.m_cSpawnedDeathParticle.GetComponent<ParticleSystem>();
    RestoreParticleSystemState(restorer.m_savedSpawnedDeathParticleState, ref cRestoreParticleSystem);
    
   }
  }
  deathPlaneEvent.m_bWillSpawnParticles = restorer.m_savedWillSpawnParticles;
  deathPlaneEvent.m_bParticlesSpawned = restorer.m_savedParticlesSpawned;
  RestoreTimerState(restorer.m_savedResetGameTimerState, ref deathPlaneEvent.m_cResetGameTimer);
  deathPlaneEvent.m_bDeathPlaneEventStarted = restorer.m_savedDeathPlaneEventStarted;
 }
 
 /// <summary>
 /// Copies the saved settings and progress back. It refills the zap target queue and, when the
 /// timer is not counting down, creates the zap from the restored values.
 /// </summary>
 public static void RestoreShrykullState(ShrykullState restorer, ref Shrykull cShrykull)
 {
  cShrykull.enabled = restorer.m_bSavedEnabled;
  cShrykull.internalCount = restorer.m_nSavedInternalCount;
  cShrykull.externalCount = restorer.m_nSavedExternalCount;
  cShrykull.buildupDuration = restorer.m_fSavedBuildupDuration;
  cShrykull.zapRange = restorer.m_fSavedZapRange;
  cShrykull.m_zapDelays = restorer.m_fSavedZapDelays;
  cShrykull.m_hasFinished = restorer.m_bSavedHasFinished;
  RestoreTimerState(restorer.m_cSavedTimer, ref cShrykull.m_timer);
  cShrykull.m_fHitZappableWeight = restorer.m_fSavedHitZappableWeight;
  cShrykull.m_fZappableArcRange = restorer.m_fSavedZappableArcRange;
  List<Zappable> lstSavedZapTargets = GetZappableList(restorer.m_lstSavedZapTagetReferences);
  // The queue is cleared and refilled in saved order, so targets are dequeued in the same sequence
  // as before the save.
  cShrykull.m_zapTargets.Clear();
  for (int i = 0; i < lstSavedZapTargets.Count; ++i)
  {
   cShrykull.m_zapTargets.Enqueue(lstSavedZapTargets[i]);
  }
  cShrykull.m_hasZapped = restorer.m_bSavedHasZapped;
  cShrykull.m_cBigZapColour = restorer.m_cSavedBigZapColour;
  cShrykull.m_fBigZapDuration = restorer.m_fSavedBigZapDuration;
  cShrykull.m_nBigZapsPerAttack = restorer.m_nSavedBigZapsPerAttack;
  cShrykull.m_shrykullTime = restorer.m_fSavedShrykullTime;
  cShrykull.m_timerCountingDown = restorer.m_bSavedTimerCountingDown;
  cShrykull.m_zapTime = restorer.m_fSavedZapTime;
  cShrykull.m_quatInitialRotation = restorer.m_quatSavedInitialRotation;
  
  // Runs after every field above is restored, so CreateZap works from the loaded state.
  if(!cShrykull.m_timerCountingDown)
  {
   cShrykull.CreateZap();
  }
 }
 
 /// <summary>
 /// Returns the registered object for an ID, or null for unregistered IDs such as 0 and -1.
 /// </summary>
 public static GameObject GetGameObject(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   return m_gameObjectLookUp[Reference]; 
  }
  
  return null;
 }
 
 /// <summary>
 /// Returns null when the ID is not registered or its stored object compares equal to null.
 /// </summary>
 public static Transform GetTransform(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return  obj.GetComponent<Transform>();
   }
  }

  return null;
 }
 
 /// <summary>
 /// Counterpart to GetIKTransformReference. A PickUp resolves to its own transform, a Lever to its
 /// hand IK transform and a Hatch to its hatch IK transform, checked in that order. Anything else,
 /// or an unregistered ID, gives null.
 /// </summary>
 public static Transform GetIKTransform(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj.GetComponent<PickUp>() != null)
   {
    return  obj.GetComponent<Transform>();
   }
   else if (obj.GetComponent<Lever>() != null)
   {
    return  obj.GetComponent<Lever>().m_cHandIK;
   }
   else if (obj.GetComponent<Hatch>() != null)
   {
    return  obj.GetComponent<Hatch>().m_cHatchIK;
   }
  }

  return null;
 }
 
 /// <summary>
 /// IDs not in the lookup are skipped. A registered ID whose stored object compares equal to null,
 /// such as a destroyed object, makes the whole call return null. For [5, 9, 12] with 9
 /// unregistered, the list holds two transforms; if 12's object were destroyed, the result would be
 /// null.
 /// </summary>
 public static List<Transform> GetTransformList(List<int> References)
 {
  List<Transform> objRefernces = new List<Transform>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     objRefernces.Add(obj.GetComponent<Transform>());
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }

 /// <summary>
 /// Same skip and null rules as GetTransformList. A resolved object without a Zappable adds a null
 /// entry.
 /// </summary>
 public static List<Zappable> GetZappableList(List<int> References)
 {
  List<Zappable> objRefernces = new List<Zappable>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     objRefernces.Add(obj.GetComponent<Zappable>());
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }
 
 /// <summary>
 /// Same rules for ToggleMine; objects without the component add null entries.
 /// </summary>
 public static List<ToggleMine> GetToggleMineList(List<int> References)
 {
  List<ToggleMine> objRefernces = new List<ToggleMine>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     objRefernces.Add(obj.GetComponent<ToggleMine>());
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }
 
 /// <summary>
 /// Each ID names a JumpPad object and expands into its left hoist trigger's ElevatorJumpPadDisable
 /// and then its right one, skipping a missing side. Two IDs whose pads both have both triggers
 /// give four entries.
 /// </summary>
 public static List<ElevatorJumpPadDisable> GetJumpPadDisableList(List<int> References)
 {
  List<ElevatorJumpPadDisable> objRefernces = new List<ElevatorJumpPadDisable>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     JumpPad cJumpPad = obj.GetComponent<JumpPad>();
     if (cJumpPad.LeftHoistTrigger != null)
     {
      objRefernces.Add(cJumpPad.LeftHoistTrigger.GetComponent<ElevatorJumpPadDisable>());
     }
     if (cJumpPad.RightHoistTrigger != null)
	 {
      objRefernces.Add(cJumpPad.RightHoistTrigger.GetComponent<ElevatorJumpPadDisable>());
     }
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }

 /// <summary>
 /// Like every single-object getter below, this returns null for an unregistered ID or a null
 /// stored object, and otherwise whatever GetComponent finds.
 /// </summary>
 public static JumpPad GetJumpPad(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return  obj.GetComponent<JumpPad>();
   }
  }

  return null;
 }
 
 /// <summary>
 /// Used by the spline, honey and repeat-controller restores to turn saved IDs back into splines.
 /// </summary>
 public static BezierSplineGO GetBezierSplineGO(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<BezierSplineGO>();
   }
  }
  
  return null;
 }
 
 public static ShadowZone GetShadowZone(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<ShadowZone>();
   }
  }
  
  return null;
 }
 
 /// <summary>
 /// Returns the Lever on the registered object, or null.
 /// </summary>
 public static Lever GetLever(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Lever>();
   }
  }
  
  return null;
 }
 
 public static RingPull GetRingPull(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<RingPull>();
   }
  }
  
  return null;
 }
 
 /// <summary>
 /// Returns the Hatch on the registered object, or null.
 /// </summary>
 public static Hatch GetHatch(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Hatch>();
   }
  }
  
  return null;
 }
 
 public static PickUp GetPickUp(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<PickUp>();
   }
  }
  
  return null;
 }
 
 public static Well GetWell(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Well>();
   }
  }
  
  return null;
 }
 
 public static Slog GetSlog(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Slog>();
   }
  }
  
  return null;
 }
 
 public static SlogKennel GetSlogKennel(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<SlogKennel>();
   }
  }
  
  return null;
 }

 /// <summary>
 /// Same skip and null rules as GetTransformList, adding the Slog component of each resolved
 /// object.
 /// </summary>
 public static List<Slog> GetSlogList(List<int> References)
 {
  List<Slog> objRefernces = new List<Slog>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     objRefernces.Add(obj.GetComponent<Slog>());
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }
 
 public static Character GetCharacter(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Character>();
   }
  }
  
  return null;
 }
 
 /// <summary>
 /// Same rules, adding each resolved object's Character component.
 /// </summary>
 public static List<Character> GetCharacterList(List<int> References)
 {
  List<Character> objRefernces = new List<Character>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     objRefernces.Add(obj.GetComponent<Character>());
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }
 
 public static Door GetDoor(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Door>();
   }
  }
  
  return null;
 }
 
 public static SidewaysDoor GetSidewaysDoor(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<SidewaysDoor>();
   }
  }
  
  return null;
 }
 
 public static Portal GetPortal(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Portal>();
   }
  }
  
  return null;
 }
 
 public static CargoElevator GetCargoElevator(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<CargoElevator>();
   }
  }
  
  return null;
 }
 
 public static Elevator GetElevator(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Elevator>();
   }
  }
  
  return null;
 }
 
 public static Slig GetSlig(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Slig>();
   }
  }
  
  return null;
 }
 
 public static Bees GetBees(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Bees>();
   }
  }
  
  return null;
 }
 
 public static Honey GetHoney(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<Honey>();
   }
  }
  
  return null;
 }
 
 public static AbeElum GetAbeElum(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<AbeElum>();
   }
  }
  
  return null;
 }
 
 public static CameraVolume GetCameraVolume(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<CameraVolume>();
   }
  }
  
  return null;
 }
 
 public static ChimeBells GetChimeBells(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<ChimeBells>();
   }
  }
  
  return null;
 }

 /// <summary>
 /// Same rules, adding each resolved object's ChimeBellsSpirit.
 /// </summary>
 public static List<ChimeBellsSpirit> GetChimeBellsSpiritList(List<int> References)
 {
  List<ChimeBellsSpirit> objRefernces = new List<ChimeBellsSpirit>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     objRefernces.Add(obj.GetComponent<ChimeBellsSpirit>());
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }
 
 /// <summary>
 /// Same rules. A list of null is possible, which RestoreAbeChantBirdRingState assigns straight to
 /// the ring.
 /// </summary>
 public static List<ChantBird> GetChantBirdList(List<int> References)
 {
  List<ChantBird> objRefernces = new List<ChantBird>(); 
  foreach (int iReference in References)
  {
   if (m_gameObjectLookUp.ContainsKey(iReference))
   {
    GameObject obj = GetGameObject(iReference);
    
    if (obj != null)
    {
     objRefernces.Add(obj.GetComponent<ChantBird>());
    }
    else
    {
     return null;
    }
   }
  }
  
  return objRefernces;
 }
 
 public static CheckPointBase GetCheckPointBase(int Reference)
 {
  if (m_gameObjectLookUp.ContainsKey(Reference))
  {
   GameObject obj = GetGameObject(Reference);
   
   if (obj != null)
   {
    return obj.GetComponent<CheckPointBase>();
   }
  }
  
  return null;
 }
 
 
 /// <summary>
 /// Draws random IDs until it finds one not in the lookup. UnityEngine.Random.Range with int bounds
 /// excludes the upper bound, so results fall between 1 and 99999 and are never 0 or -1. The ID is
 /// not registered here; it enters the lookup once a Savable's ID setter is given it.
 /// </summary>
 public static int generateNewSaveID()
 {
  int randomNumber;
  do
  {
   randomNumber = UnityEngine.Random.Range(1, 100000);
  } while (m_gameObjectLookUp.ContainsKey(randomNumber));
  return randomNumber;
 }
}
