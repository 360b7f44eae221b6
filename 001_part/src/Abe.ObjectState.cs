/*
 * Holds part of Abe's state and behaviour: a set of scar materials chosen by a global skin
 * setting, the animator trigger list, interaction bit flags and initial states, the update and
 * exit steps of the well launch that carries Abe to a platform, and AbeObjectState, the snapshot
 * of Abe's fields that is cloned and streamed. WellBallisticToPlatformExecute turns Abe each frame
 * while the Ballistic component still exists, then switches the state machine to AbeLandStart.
 * WellBallisticToPlatformExit restores spline search, gravity, collisions, damage and visuals.
 * AbeObjectState copies itself field by field and streams its fields in a fixed order, with a
 * version number first and its base class's fields last.
 */
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage 
{
    /// <summary>
    /// Serializable so the eight materials can be assigned in the Unity inspector. Each getter
    /// rereads GlobalSettings on every call and returns the Scrub variant when
    /// m_bUsingPreorderDLCSkin is set, otherwise the plain one, so a caller that keeps the returned
    /// material will not follow a later change of the setting.
    /// </summary>
    [System.Serializable]
    public class ScarMaterials
    {

        public Material m_noScarMaterial;
        public Material m_paraScarMaterial;
        public Material m_scrabScarMaterial;
        public Material m_bothScarMaterial;

        /// <summary>
        /// Scrub set, paired one to one with the plain set above and returned only while the skin
        /// setting is on.
        /// </summary>
        public Material m_noScarMaterialScrub;
        public Material m_paraScarMaterialScrub;
        public Material m_scrabScarMaterialScrub;
        public Material m_bothScarMaterialScrub;


        public Material GetNoScarMat()
        {
            // The same setting test appears in all four getters; only the returned pair of
            // materials differs.
            if ( GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin )
            {
                return this.m_noScarMaterialScrub;
            }
            else
            {
                return this.m_noScarMaterial;
            }
        }

        public Material GetParaScarMat()
        {
            if (GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin)
            {
                return this.m_paraScarMaterialScrub;
            }
            else
            {
                return this.m_paraScarMaterial;
            }
        }

        public Material GetScrabScarMat()
        {
            if (GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin)
            {
                return this.m_scrabScarMaterialScrub;
            }
            else
            {
                return this.m_scrabScarMaterial;
            }
        }

        public Material GetBothScarMat()
        {
            if (GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin)
            {
                return this.m_bothScarMaterialScrub;
            }
            else
            {
                return this.m_bothScarMaterial;
            }
        }
    }


    /// <summary>
    /// None is 0 and the named flags run from 1 to 118 without gaps, so a flag's value can index an
    /// array of NumItems elements.
    /// </summary>
    public enum AnimatorFlag
    {
        None = 0,
        tIdle = 1,
        tIdleSneak = 2,
        tMovement = 3,
        tTurn = 4,
        tSneakTurn = 5,
        tToCrouch = 6,
        tCrouchedTurn = 7,
        tFromCrouch = 8,
        tHitWall = 9,
        tPushWall = 10,
        tPushWallStop = 11,
        tToRoll = 12,
        tRollBoost = 13,
        tFromRoll = 14,
        tRollToRun = 15,
        tRunToRoll = 16,
        tRollLeap = 17,
        tSkidStart = 18,
        tSkidStop = 19,
        tSkidStopLeap = 20,
        tSkidTurn = 21,
        tCrouchHop = 22,
        tCrouchHopReverse = 23,
        tCrouchHopStop = 24,
        tClimbDown = 25,
        tFall = 26,
        tFallHang = 27,
        tHoist = 28,
        tHop = 29,
        tHopFall = 30,
        tHopHang = 31,
        tHopHangLower = 32,
        tJump = 33,
        tJumpHang = 34,
        tLand = 35,
        tLandRun = 36,
        tLandStart = 37,
        tLandDamage = 38,
        tDeathFallFloor = 39,
        tDeathScrabBack = 40,
        tDeathScrabFront = 41,
        tDeathShotBack = 42,
        tDeathShotFront = 43,
        tDeathChoke = 44,
        tDeathZap = 45,
        tFromDoorLeft = 46,
        tFromDoorRight = 47,
        tToDoorLeft = 48,
        tToDoorRight = 49,
        tFromButtonLeft = 50,
        tFromButtonRight = 51,
        tToButtonLeft = 52,
        tToButtonRight = 53,
        tFromPulleyLeft = 54,
        tFromPulleyRight = 55,
        tToPulleyLeft = 56,
        tToPulleyRight = 57,
        tChant = 58,
        tChantStop = 59,
        tDepossession = 60,
        tHello = 61,
        tAllOYa = 62,
        tAngry = 63,
        tFart = 64,
        tFartPuzzle = 65,
        tFollowMe = 66,
        tLaugh = 67,
        tWait = 68,
        tWhistle1 = 69,
        tWhistle2 = 70,
        tHelloCrouch = 71,
        tAllOYaCrouch = 72,
        tAngryCrouch = 73,
        tFartCrouch = 74,
        tFollowMeCrouch = 75,
        tLaughCrouch = 76,
        tWaitCrouch = 77,
        tWhistle1Crouch = 78,
        tWhistle2Crouch = 79,
        tStoodDunoLeft = 80,
        tStoodDunoRight = 81,
        tCrouchDunoLeft = 82,
        tCrouchDunoRight = 83,
        tLeverLeft = 84,
        tLeverRight = 85,
        tRingPull = 86,
        tExplosionForward = 87,
        tExplosionBackward = 88,
        tZap = 89,
        tWellEnterLeft = 90,
        tWellEnterRight = 91,
        tWellExitLeft = 92,
        tWellExitRight = 93,
        tWellBallistic = 94,
        tWellBallisticRoll = 95,
        tCrouchThrow = 96,
        tMineInteraction = 97,
        tPickUp = 98,
        tSlingShotHit = 99,
        tSlingShotHitBack = 100,
        tTrip = 101,
        bAim = 102,
        bAimIdle = 103,
        tThrow = 104,
        tAim = 105,
        tAimStop = 106,
        tDismountLeft = 107,
        tDismountRight = 108,
        tMountLeft = 109,
        tMountRight = 110,
        tStartShrykullRight = 111,
        tEndShrykullRight = 112,
        tStartShrykullLeft = 113,
        tEndShrykullLeft = 114,
        tHatchLeft = 115,
        tHatchRight = 116,
        tTeeter = 117,
        tFromSidewaysDoor = 118,
        /// <summary>
        /// NumItems, 119, follows the last flag and equals the number of entries including None.
        /// </summary>
        NumItems //119
    }

    /// <summary>
    /// Each member is a distinct power of two, so several combine in one int with bitwise OR and
    /// are tested with AND: Door | Well is 32 + 64 = 96, and 96 &amp; Lever is 0.
    /// </summary>
    private enum InteractMask
    {
        Mine = 1,
        Hatch = 2,
        CargoElevator = 4,
        Lever = 8,
        Dispenser = 16,
        Door = 32,
        Well = 64,
        RingPull = 128,
        Elevator = 256,
        Elum = 512,
        Directory = 1024,
        Pickup = 2048
    }

    public enum InitialStates
    {
        Idle,
        Fall
    };


    ///////////////////////////////////////
    //
    //UPDATES
    //
    //////////////////////////////////////

    private void WellBallisticToPlatformExecute()
    {
        // While animator layer 0 is blending between states, m_time is not advanced, so the turn
        // waits for the transition to finish instead of progressing during it.
        if (m_cAnimator.IsInTransition(0))
            return;
        // m_time accumulates across frames and, divided by m_length, gives the turn fraction;
        // Mathf.LerpAngle clamps that fraction to 0..1, so once m_time passes m_length the angle
        // holds at its end value.
        m_time += Time.deltaTime;

        if (m_wellInteract.RotateLeft)
        {
            // Turning left lerps toward the negated end angle. The result is applied as an offset
            // from startYAngle, with x and z kept from startRotation: with startYAngle 0,
            // endYAngle 90 and a fraction of 0.5, y becomes -45 here and 45 in the other branch.
            float yAngle = Mathf.LerpAngle(startYAngle, (-endYAngle), m_time / m_length);
            
            transform.eulerAngles = new Vector3(startRotation.x, (yAngle - startYAngle), startRotation.z);
        }
        else
        {
            float yAngle = Mathf.LerpAngle(startYAngle, endYAngle, m_time / m_length);
           
            transform.eulerAngles = new Vector3(startRotation.x, (yAngle - startYAngle), startRotation.z);
        }

        //If the ballistic is destroyed means we arrived at the platform
        if (GetComponent<Ballistic>() == null)
        {
            //Go to the next state
            SetState(JAWStateMachine.SMStates.AbeLandStart, false);

        }
    }

    /// <summary>
    /// Undoes the launch settings once Abe leaves the well flight, restoring movement, physics,
    /// damage and visuals in a fixed order.
    /// </summary>
    void WellBallisticToPlatformExit()
    {
        // Spline searching and gravity come back first, then off-spline positioning and rotation
        // are switched off so placement goes through the spline controller again.
        SmartSplineController.Search(true, false, false, true);
        GravityEnabled = true;

        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;


        // Abe can take damage again once he has landed.
        m_invulnerable = false;

        // After a fall into a well, that well's saved On state is put back; m_savedWell is used
        // when set, with m_wellInteract as the fallback. Both the fall flag and m_savedWell are
        // cleared afterwards either way, so a later exit without a fall leaves the well untouched.
        if (m_fallenIntoWell)
        {
            (m_savedWell != null ? m_savedWell : m_wellInteract).On = m_savedWellState;
        }

        m_fallenIntoWell = false;
        m_savedWell = null;
        // Wwise events posted on Abe's game object: the landing sound plays and the wind loop is
        // stopped.
        AkSoundEngine.PostEvent("Play_wells_end_land", gameObject);
        AkSoundEngine.PostEvent("Stop_wells_wind_loop", gameObject);

        // All three ignore flags are cleared before SetPhysicsCollisions is called, so that call
        // sees them all false.
        m_bIgnoreFloorCollisions = false;
        m_bIgnoreWallCollisions = false;
        m_bIgnoreTriggerCollisions = false;

        SetPhysicsCollisions();

        // Abe is no longer marked as using a transport, and the spirit ring and shadow are shown
        // and enabled.
        m_bUsingTransport = false;

        this.ShowSpiritRing();

        this.EnableShadow();

    }

    /// <summary>
    /// Snapshot of Abe's state for saving and restoring. Fields tied to scene objects (hatch, mine,
    /// door, well, pickup, portal and others) are stored as ints rather than object references.
    /// BallisticState, TimerState, AbeChantBirdRingState and ParticleSystemState values go through
    /// dedicated SaveLoadSystem helpers in IO.
    /// </summary>
    public class AbeObjectState : ControllableCharacterObjectState
    {
        /// <summary>
        /// Stream format version written first by IO; data at version 0 carries no
        /// m_bSavedUsingHatch.
        /// </summary>
        const int nVersion = 1;
        public bool m_checkpointRestore = false;

        public int m_savedNumPickUps;

        public bool m_savedWillHang;

        public int m_nSavedWillHangStartSpline;

        public int m_savedHatch;
        public bool m_bSavedUsingHatch;

        public int m_savedMine;

        public int m_savedDoor;
        public int m_savedNewDoorReference;

        public int m_savedRingPull;
        public int m_savedCurrentRingPull;

        public int m_savedDispenser;

        public int m_savedPickUp;

        public int m_savedSidewaysDoorReference;
        public bool m_savedAnimSidewaysDoor;

        public bool m_savedEnteringPortal;

        public int m_savedWellFocus;
        public int m_savedWellFallFocus;
        public int m_savedWellInteract;
        public Vector3 m_savedWellReturnLocation;
        public bool m_savedIntialWellFacingRight;
        public BallisticState m_savedBallistic;
        public TimerState m_cSavedBalisticWellExitTimer;

        public bool m_savedInvulnerable;

        public bool m_savedButtonRight;
        public bool m_savedStartedRight;

        public bool m_savedFartMessageSent;

        public bool m_savedMovementLocked;

        public int m_savedPhase;
        public float m_savedTime;
        public float m_savedLength;
        public Vector3 savedSplineTangent;
        public float savedStartYAngle;
        public float savedEndYAngle;
        /// <summary>
        /// A Vector3 distinct from m_savedStartRotation below, which is a separate Quaternion
        /// field.
        /// </summary>
        public Vector3 savedStartRotation;

        public float m_savedFallTimer;
        public float m_savedFallTime;
        public Quaternion m_savedStartRotation;
        public Vector3 m_savedStartPosition;

        public bool m_savedSavedWellState;
        public bool m_savedFallenIntoWell;

        public bool m_savedThrowCanceled;
        public Vector3 m_savedThrowPosition;

        // limit character from throwing more than one pick up from animation
        public bool m_bSavedCanDropPickUp;

        public bool m_savedInitialFall;

        public bool m_savedRespawning;

        public bool m_savedHasShrykull;
        public int m_savedShrykull;
        public int m_savedShrykullCharges;

        public bool m_savedIgnoreFloorCollisions;
        public bool m_savedIgnoreWallCollisions;
        public bool m_savedIgnoreTriggerCollisions;

        public int m_savedAbeElumReference;

        public Vector3 m_savedSlingShotTargetMatchPos;

        public int m_savedPickupReference;

        public bool m_savedHasChantParticles;

        public AbeChantBirdRingState m_savedChantBirdRing;

        public bool m_savedRepeatLeap;

        public bool m_savedCrossfadeOppositeFoot;

        public bool m_savedRollAfterLeap;

        public float m_savedAnimatorMovement;
        public float m_savedAnimatorSneakModifier;
        public float m_savedAnimatorThrowAngle;

        public bool m_savedSneakToggled;

        public float m_savedMountBlend;

        public bool m_bSavedSaveCheckpointWhenExitingPortal;

        public TimerState m_cSavedShrykullCountPulseTimer;

        public bool m_bSavedUsingTransport;

        public bool m_bSavedKnockedBackByScrab;

        public bool m_bSavedIsShrykull;

        public bool m_bSavedIsChanting;

        public int m_cSavedPortal;

        public int m_nSavedIgnoredCollider;

        public bool m_bSavedMustReleaseSneakHold;

        public bool m_bSavedRespawnTriggered;
        public ParticleSystemState m_cSavedRespawnParticleSystemState;
        public int m_nSavedRespawnAccumulate;

        /// <summary>
        /// Leaves every field at its default value (false, 0 or a zero vector).
        /// </summary>
        public AbeObjectState()
        {
        }

        /// <summary>
        /// Used by Clone: the base part is copied first, then each field of this class is assigned
        /// from the source. Value-type fields are duplicated; the other fields are assigned as they
        /// are.
        /// </summary>
        public AbeObjectState(AbeObjectState state)
            : base(state)
        {
            this.m_checkpointRestore = state.m_checkpointRestore;
            this.m_savedNumPickUps = state.m_savedNumPickUps;
            
            m_savedWillHang = state.m_savedWillHang;
            m_nSavedWillHangStartSpline = state.m_nSavedWillHangStartSpline;
            m_savedHatch = state.m_savedHatch;
            m_savedMine = state.m_savedMine;
            m_bSavedUsingHatch = state.m_bSavedUsingHatch;

            m_savedDoor = state.m_savedDoor; 
            
            m_savedNewDoorReference = state.m_savedNewDoorReference; 
            m_savedRingPull = state.m_savedRingPull;
            m_savedCurrentRingPull = state.m_savedCurrentRingPull;
            m_savedDispenser = state.m_savedDispenser;
            m_savedPickUp = state.m_savedPickUp;
            
            m_savedSidewaysDoorReference = state.m_savedSidewaysDoorReference;
            m_savedAnimSidewaysDoor = state.m_savedAnimSidewaysDoor;

            m_nSavedIgnoredCollider = state.m_nSavedIgnoredCollider;
            
            m_savedEnteringPortal = state.m_savedEnteringPortal; 
            // m_savedPostPossessionWaitTime is not declared in this class; it is inherited and
            // copied here alongside Abe's own fields.
            m_savedPostPossessionWaitTime = state.m_savedPostPossessionWaitTime;
            
            m_savedWellFocus = state.m_savedWellFocus; 
            m_savedWellFallFocus = state.m_savedWellFallFocus; 
            m_savedWellInteract = state.m_savedWellInteract; 
            m_savedWellReturnLocation = state.m_savedWellReturnLocation;
            m_savedIntialWellFacingRight = state.m_savedIntialWellFacingRight;
            m_savedBallistic = state.m_savedBallistic;
            m_cSavedBalisticWellExitTimer = state.m_cSavedBalisticWellExitTimer;

            m_savedInvulnerable = state.m_savedInvulnerable;

            m_savedButtonRight = state.m_savedButtonRight;
            m_savedStartedRight = state.m_savedStartedRight;

            m_savedFartMessageSent = state.m_savedFartMessageSent;

            m_savedMovementLocked = state.m_savedMovementLocked;

            m_savedPhase = state.m_savedPhase;
            m_savedTime = state.m_savedTime;
            m_savedLength = state.m_savedLength;
            savedSplineTangent = state.savedSplineTangent;
            savedStartYAngle = state.savedStartYAngle;
            savedEndYAngle = state.savedEndYAngle;
            savedStartRotation = state.savedStartRotation;

            m_savedFallTimer = state.m_savedFallTimer;
            m_savedFallTime = state.m_savedFallTime;
            m_savedStartRotation = state.m_savedStartRotation;
            m_savedStartPosition = state.m_savedStartPosition;

            m_savedSavedWellState = state.m_savedSavedWellState;
            m_savedFallenIntoWell = state.m_savedFallenIntoWell;

            m_savedThrowCanceled = state.m_savedThrowCanceled;
            m_savedThrowPosition = state.m_savedThrowPosition;
            m_bSavedCanDropPickUp = state.m_bSavedCanDropPickUp;

            m_savedInitialFall = state.m_savedInitialFall;

            m_savedRespawning = state.m_savedRespawning;

            m_savedHasShrykull = state.m_savedHasShrykull;
            m_savedShrykull = state.m_savedShrykull;
            m_savedShrykullCharges = state.m_savedShrykullCharges;

            m_savedIgnoreFloorCollisions = state.m_savedIgnoreFloorCollisions;
            m_savedIgnoreWallCollisions = state.m_savedIgnoreWallCollisions;
            m_savedIgnoreTriggerCollisions = state.m_savedIgnoreTriggerCollisions;

            m_savedAbeElumReference = state.m_savedAbeElumReference;

            m_savedSlingShotTargetMatchPos = state.m_savedSlingShotTargetMatchPos;

            m_savedPickupReference = state.m_savedPickupReference;

            m_savedHasChantParticles = state.m_savedHasChantParticles;

            m_savedChantBirdRing = state.m_savedChantBirdRing;

            m_savedRepeatLeap = state.m_savedRepeatLeap;

            m_savedCrossfadeOppositeFoot = state.m_savedCrossfadeOppositeFoot;

            m_savedRollAfterLeap = state.m_savedRollAfterLeap;

            m_savedAnimatorMovement = state.m_savedAnimatorMovement;
            m_savedAnimatorSneakModifier = state.m_savedAnimatorSneakModifier;
            m_savedAnimatorThrowAngle = state.m_savedAnimatorThrowAngle;

            m_savedSneakToggled = state.m_savedSneakToggled;

            m_savedMountBlend = state.m_savedMountBlend;

            m_bSavedSaveCheckpointWhenExitingPortal = state.m_bSavedSaveCheckpointWhenExitingPortal;

            m_cSavedShrykullCountPulseTimer = state.m_cSavedShrykullCountPulseTimer;

            m_bSavedUsingTransport = state.m_bSavedUsingTransport;

            m_bSavedKnockedBackByScrab = state.m_bSavedKnockedBackByScrab;

            m_bSavedIsShrykull = state.m_bSavedIsShrykull;

            m_bSavedIsChanting = state.m_bSavedIsChanting;

            m_cSavedPortal = state.m_cSavedPortal;

            m_bSavedMustReleaseSneakHold = state.m_bSavedMustReleaseSneakHold;

            m_bSavedRespawnTriggered = state.m_bSavedRespawnTriggered;
            m_cSavedRespawnParticleSystemState = state.m_cSavedRespawnParticleSystemState;
            m_nSavedRespawnAccumulate = state.m_nSavedRespawnAccumulate;
        }

        /// <summary>
        /// Goes through the copy constructor, so the clone keeps the derived type and all of Abe's
        /// fields rather than only the base ones.
        /// </summary>
        public override ScriptedObjectState Clone()
        {
            return new AbeObjectState(this);
        }

        /// <summary>
        /// Passes each field to IOStream.IO by reference in a fixed order, so this order is the
        /// layout of the saved data and reordering fields changes it.
        /// </summary>
        public override void IO()
        {
            // A local copy of the version goes through the stream, so after this call it holds the
            // value the check below tests.
            int nVersionTemp = nVersion;
            IOStream.IO(ref nVersionTemp);


            IOStream.IO(ref m_checkpointRestore);
            IOStream.IO(ref m_savedNumPickUps);       
            IOStream.IO(ref m_savedWillHang);
            IOStream.IO(ref m_nSavedWillHangStartSpline);
            IOStream.IO(ref m_savedHatch);
            IOStream.IO(ref m_savedMine);

            // The hatch flag exists only from version 1; older data skips it and the field keeps
            // its current value, false on a new instance.
            if (nVersionTemp >= 1)
            {
                IOStream.IO(ref m_bSavedUsingHatch);
            }

            IOStream.IO(ref m_savedDoor);

            IOStream.IO(ref m_savedNewDoorReference);
            IOStream.IO(ref m_savedRingPull);
            IOStream.IO(ref m_savedCurrentRingPull);
            IOStream.IO(ref m_savedDispenser);
            IOStream.IO(ref m_savedPickUp);
            IOStream.IO(ref m_savedSidewaysDoorReference);
            IOStream.IO(ref m_savedAnimSidewaysDoor);

            IOStream.IO(ref m_savedEnteringPortal);
            IOStream.IO(ref m_savedWellFocus);
            IOStream.IO(ref m_savedWellFallFocus);
            IOStream.IO(ref m_savedWellInteract);
            IOStream.IO(ref m_savedWellReturnLocation);
            IOStream.IO(ref m_savedIntialWellFacingRight);
            // Composite states use SaveLoadSystem helpers instead of IOStream.IO but sit in the
            // same sequence as the plain fields.
            App.SaveLoadSystem.IOBallisticState(ref m_savedBallistic);
            App.SaveLoadSystem.IOTimerState(ref m_cSavedBalisticWellExitTimer);
            IOStream.IO(ref m_savedInvulnerable);

            IOStream.IO(ref m_savedButtonRight);
            IOStream.IO(ref m_savedStartedRight);

            IOStream.IO(ref m_savedFartMessageSent);

            IOStream.IO(ref m_savedMovementLocked);

            IOStream.IO(ref m_savedPhase);
            IOStream.IO(ref m_savedTime);
            IOStream.IO(ref m_savedLength);
            IOStream.IO(ref savedSplineTangent);
            IOStream.IO(ref savedStartYAngle);
            IOStream.IO(ref savedEndYAngle);
            IOStream.IO(ref savedStartRotation);

            IOStream.IO(ref this.m_savedFallTimer);
            IOStream.IO(ref this.m_savedFallTime);
            IOStream.IO(ref this.m_savedStartRotation);
            IOStream.IO(ref this.m_savedStartPosition);

            IOStream.IO(ref this.m_savedSavedWellState);
            IOStream.IO(ref this.m_savedFallenIntoWell);

            IOStream.IO(ref this.m_savedThrowCanceled);
            IOStream.IO(ref this.m_savedThrowPosition);
            IOStream.IO(ref this.m_bSavedCanDropPickUp);

            IOStream.IO(ref this.m_savedInitialFall);

            IOStream.IO( ref this.m_savedRespawning );

            IOStream.IO(ref this.m_savedHasShrykull);
            IOStream.IO(ref this.m_savedShrykull);
            IOStream.IO(ref this.m_savedShrykullCharges);

            IOStream.IO(ref m_savedIgnoreFloorCollisions);
            IOStream.IO(ref m_savedIgnoreWallCollisions);
            IOStream.IO(ref m_savedIgnoreTriggerCollisions);

            IOStream.IO(ref m_savedAbeElumReference);

            IOStream.IO(ref m_savedSlingShotTargetMatchPos);

            IOStream.IO(ref m_savedPickupReference);

            IOStream.IO(ref m_savedHasChantParticles);

            App.SaveLoadSystem.IOAbeChantBirdRingState(ref m_savedChantBirdRing);

            IOStream.IO(ref m_savedRepeatLeap);

            IOStream.IO(ref m_savedCrossfadeOppositeFoot);
            
            IOStream.IO(ref m_savedRollAfterLeap);

            IOStream.IO(ref m_savedAnimatorMovement);
            IOStream.IO(ref m_savedAnimatorSneakModifier);
            IOStream.IO(ref m_savedAnimatorThrowAngle);

            IOStream.IO(ref m_savedSneakToggled);

            IOStream.IO(ref m_savedMountBlend);

            IOStream.IO(ref m_bSavedSaveCheckpointWhenExitingPortal);

            App.SaveLoadSystem.IOTimerState(ref m_cSavedShrykullCountPulseTimer);
            IOStream.IO(ref m_bSavedUsingTransport);

            IOStream.IO(ref m_bSavedKnockedBackByScrab);

            IOStream.IO(ref m_bSavedIsShrykull);

            IOStream.IO(ref m_bSavedIsChanting);

            IOStream.IO(ref m_cSavedPortal);

            IOStream.IO(ref m_nSavedIgnoredCollider);

            IOStream.IO(ref m_bSavedMustReleaseSneakHold);

            IOStream.IO(ref m_bSavedRespawnTriggered);
            App.SaveLoadSystem.IOParticleSystemState(ref m_cSavedRespawnParticleSystemState);
            IOStream.IO(ref m_nSavedRespawnAccumulate);

            // Base fields are streamed after all of Abe's, so they come last in the data.
            base.IO();
        }

        /// <summary>
        /// Identifies this snapshot type to the SaveLoad system.
        /// </summary>
        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.AbeObjectState;
        }
    }

}
