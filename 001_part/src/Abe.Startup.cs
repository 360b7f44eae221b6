/*
 * Sets up the player character once Unity calls Start. It first reads one animator value and
 * enables the character controller. It turns collision back on between the player and trigger
 * layers, widens the mount range and builds a reusable death message. Two tables follow: one maps
 * animator state hashes to logical states, and one binds each logical state to its enter, execute
 * and exit handlers. The second table is stored on the object and handed to Init together with a
 * starting state picked from m_eInitialState. Shared setup then resets pickups, finds the bird
 * ring and throw arc renderer, resets the scar texture and ammo counters, and runs base.Start.
 * Order matters throughout: the tables come before Init, Init comes before Ground, this class's
 * setup comes before base.Start, and the hat material is adjusted last.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections;

public partial class Abe : ControllableCharacter, AIMessageDamage						// <<< Script is a derived class from Character and inherits its functionality
{
	/* *********************** STARTING CHECK BLOCK ********************
	 * 
	 * Startup code is split amongst: Abe, ControllableCharacter and Character
	 * 
	 * *************************************************************** */
	public override void Start()															// <<< Custom Start() function. It overrides the base version.
	{		
		// Optimisation
		m_fSneakModifierAnimator = Animator.GetFloat( "fSneakModifier" );
		// The character controller has to be enabled before Init and Ground below move or place
		// the character.
		EnableCharacterController();
		
		// Passing false turns collision back on between the player layer and the trigger layer, in
		// case another script disabled it earlier.
		Physics.IgnoreLayerCollision(PhysicsMasks.PlayerLayer, PhysicsMasks.TriggerLayer, false );

		// Adds one unit to the inherited mount range. It is added, not assigned, so an inspector
		// value of 3 becomes 4, and it must run only once per Start.
		m_fMountElumRange += 1.0f; // Increase as the main character commands other creatures from a larger distance by default

		// Death message built once here and reused. The type list names the creatures Slig, Scrab
		// and Bees that it concerns; adding a creature type means extending this list.
		m_cDeathMessage = new AbeMessage(AbeMessage.Types.Death, transform, false, new List<Type>() { typeof(Slig), typeof(Scrab), typeof(Bees) } );
		
        // Maps animator state hashes to behaviour states, so the current animator state can be
        // resolved to the logical state it belongs to. Many hashes share one target: left and
        // right variants, standing and crouched Gamespeak, and the idle poses after each death all
        // collapse to one state. The collection initializer calls Add, so if two hash fields ever
        // hold the same value Start throws ArgumentException at this point.
        m_dictStateHashes = new Dictionary<int, JAWStateMachine.SMStates>()
        {
            //(hash taken from animator) --  animator name          function name \/
			//-----------------------------------------------------------------
            { m_nIdleState, JAWStateMachine.SMStates.AbeIdle },
            { m_nIdleSneakState, JAWStateMachine.SMStates.AbeIdle }, // <<< some interesting design issues to consider with using the idle state to represent other idles
            { m_nAimIdleState, JAWStateMachine.SMStates.AbeStoodAimIdle },
            { m_nAimState, JAWStateMachine.SMStates.AbeStoodAim },
            { m_nStoodThrowState, JAWStateMachine.SMStates.AbeStoodThrow },
			
            { m_nTeeterState, JAWStateMachine.SMStates.AbeTeeter },
            { m_nTurnState, JAWStateMachine.SMStates.AbeTurn },
			{ m_nSneakTurnState, JAWStateMachine.SMStates.AbeSneakTurn },
            { m_nMovementState, JAWStateMachine.SMStates.AbeMovement },
            { m_nPushWallState, JAWStateMachine.SMStates.AbePushWall },
            { m_nHitWallState, JAWStateMachine.SMStates.AbeHitWall },
            { m_nHitWallFallState, JAWStateMachine.SMStates.AbeHitWall },
            { m_nHitWallGetUpState, JAWStateMachine.SMStates.AbeHitWall },
			{ m_nZapState, JAWStateMachine.SMStates.AbeZap },
            { m_nRollBoostState, JAWStateMachine.SMStates.AbeRollBoost },
            { m_nSkidStartState, JAWStateMachine.SMStates.AbeSkidStart },
            { m_nSkidStartLeftState, JAWStateMachine.SMStates.AbeSkidStart },
			{ m_nSkidTurnState, JAWStateMachine.SMStates.AbeSkidTurn }, 
			{ m_nSkidTurnLeftState, JAWStateMachine.SMStates.AbeSkidTurn}, 
			{ m_nSkidStopState, JAWStateMachine.SMStates.AbeSkidStop }, 
            { m_nSkidStopLeftState, JAWStateMachine.SMStates.AbeSkidStop }, 
			{ m_nSkidStopLeapState, JAWStateMachine.SMStates.AbeSkidStopLeap },
            { m_nSkidStopLeapLeftState, JAWStateMachine.SMStates.AbeSkidStopLeap },
            { m_nLeapHangRightState, JAWStateMachine.SMStates.AbeLeapHang },
            { m_nLeapHangLeftState, JAWStateMachine.SMStates.AbeLeapHang },
            { m_nLeapHangUpperRightState, JAWStateMachine.SMStates.AbeLeapHangUpper },
            { m_nLeapHangUpperLeftState, JAWStateMachine.SMStates.AbeLeapHangUpper },
            { m_nLeapHangLowerRightState, JAWStateMachine.SMStates.AbeLeapHangLower },
            { m_nLeapHangLowerLeftState, JAWStateMachine.SMStates.AbeLeapHangLower },
            { m_nHangState, JAWStateMachine.SMStates.AbeHang },
            { m_nHoistState, JAWStateMachine.SMStates.AbeHoist },
			{ m_nJumpHangState, JAWStateMachine.SMStates.AbeJumpHang },
			{ m_nHopHangState, JAWStateMachine.SMStates.AbeHopHang },
			{ m_nHopHangLowerState, JAWStateMachine.SMStates.AbeHopHangLower },
			{ m_nClimbDownState, JAWStateMachine.SMStates.AbeClimbDown },
			{ m_nFallHangState, JAWStateMachine.SMStates.AbeFallHang },
			{ m_nLeapRightState, JAWStateMachine.SMStates.AbeLeap },
            { m_nLeapLeftState, JAWStateMachine.SMStates.AbeLeap },
			{ m_nJumpState, JAWStateMachine.SMStates.AbeJump },
			{ m_nHopState, JAWStateMachine.SMStates.AbeHop },
			{ m_nHopFallState, JAWStateMachine.SMStates.AbeHopFall }, 
			{ m_nFallState, JAWStateMachine.SMStates.AbeFall },           
            { m_nLeapFallRightState, JAWStateMachine.SMStates.AbeLeapFall },
            { m_nLeapFallLeftState, JAWStateMachine.SMStates.AbeLeapFall },
			{ m_nLandStartState, JAWStateMachine.SMStates.AbeLandStart }, 
            { m_nLandRunState, JAWStateMachine.SMStates.AbeLandRun },
            { m_nLandState, JAWStateMachine.SMStates.AbeLand }, 
			{ m_nLandDamageState, JAWStateMachine.SMStates.AbeLandDamage }, 
			{ m_nLandDamageIdleState, JAWStateMachine.SMStates.AbeLandDamage }, 
			{ m_nLandDamageGetUpState, JAWStateMachine.SMStates.AbeLandDamage }, 
			{ m_nToCrouchState, JAWStateMachine.SMStates.AbeToCrouched }, 
			{ m_nCrouchedState, JAWStateMachine.SMStates.AbeCrouched}, 
			{ m_nRollState, JAWStateMachine.SMStates.AbeRoll }, 
			{ m_nCrouchedTurnState, JAWStateMachine.SMStates.AbeCrouchedTurn }, 
			{ m_nCrouchHopState, JAWStateMachine.SMStates.AbeCrouchHop },
			{ m_nCrouchHopReverseState, JAWStateMachine.SMStates.AbeCrouchHopReverse }, 
            { m_nCrouchAimState, JAWStateMachine.SMStates.AbeCrouchAim }, 
 			{ m_nCrouchThrowState, JAWStateMachine.SMStates.AbeCrouchThrow },
			{ m_nPickUpState, JAWStateMachine.SMStates.AbePickUp }, 
 			{ m_nMineInteractionState, JAWStateMachine.SMStates.AbeMineInteraction },
			{ m_nRollLeapState, JAWStateMachine.SMStates.AbeRollLeap }, 
            { m_nRollToRunState, JAWStateMachine.SMStates.AbeRollRun }, 
			{ m_nFromCrouchState, JAWStateMachine.SMStates.AbeFromCrouched }, 
             { m_nToButtonLeftState, JAWStateMachine.SMStates.AbeToElectricElevatorLeft }, 
            { m_nToButtonRightState, JAWStateMachine.SMStates.AbeToElectricElevatorRight }, 
            { m_nButtonIdleState, JAWStateMachine.SMStates.AbeElectricElevator }, 
            { m_nFromButtonLeftState, JAWStateMachine.SMStates.AbeFromElectricElevatorLeft },
            { m_nFromButtonRightState, JAWStateMachine.SMStates.AbeFromElectricElevatorRight }, 
			{ m_nLeverLeftState, JAWStateMachine.SMStates.AbeLeverLeft }, 
			{ m_nLeverRightState, JAWStateMachine.SMStates.AbeLeverRight }, 
			{ m_nToPulleyLeftState, JAWStateMachine.SMStates.AbeToPulleyElevatorLeft }, 
			{ m_nToPulleyRightState, JAWStateMachine.SMStates.AbeToPulleyElevatorRight }, 
            { m_nPulleyIdleLeftState, JAWStateMachine.SMStates.AbePulleyElevator }, 
            { m_nPulleyIdleRightState, JAWStateMachine.SMStates.AbePulleyElevator }, 
			{ m_nPulleyUpState, JAWStateMachine.SMStates.AbePulleyElevator }, 
			{ m_nPulleyDownState, JAWStateMachine.SMStates.AbePulleyElevator }, 
			{ m_nFromPulleyLeftState, JAWStateMachine.SMStates.AbeFromPulleyElevatorLeft }, 
			{ m_nFromPulleyRightState, JAWStateMachine.SMStates.AbeFromPulleyElevatorRight }, 
			{ m_nWellEnterLeftState, JAWStateMachine.SMStates.AbeEnterWell }, 
            { m_nWellEnterRightState, JAWStateMachine.SMStates.AbeEnterWell }, 
            { m_nWellExitLeftState, JAWStateMachine.SMStates.AbeExitWell }, 
			{ m_nWellExitRightState, JAWStateMachine.SMStates.AbeExitWell }, 
			{ m_nWellBallisticState, JAWStateMachine.SMStates.AbeWellBallistic }, 
			{ m_nRingPullState, JAWStateMachine.SMStates.AbeRingPull }, 
            { m_nToDoorLeftState, JAWStateMachine.SMStates.AbeToDoorLeft }, 
            { m_nToDoorRightState, JAWStateMachine.SMStates.AbeToDoorRight }, 
            { m_nFromDoorLeftState, JAWStateMachine.SMStates.AbeFromDoorLeft }, 
            { m_nFromDoorRightState, JAWStateMachine.SMStates.AbeFromDoorRight },      
			{ m_nHatchLeftState, JAWStateMachine.SMStates.AbeHatchLeft }, 
			{ m_nHatchRightState, JAWStateMachine.SMStates.AbeHatchRight }, 
			{ m_nDunoLeftState, JAWStateMachine.SMStates.AbeStoodNoAmmo }, 
			{ m_nDunoRightState, JAWStateMachine.SMStates.AbeStoodNoAmmo }, 
			{ m_nHelloState, JAWStateMachine.SMStates.AbeGamespeakHello }, 
            { m_nFollowMeState, JAWStateMachine.SMStates.AbeGamespeakFollowMe }, 
            { m_nWaitState, JAWStateMachine.SMStates.AbeGamespeakWait }, 
            { m_nAngryState, JAWStateMachine.SMStates.AbeGamespeakAngry }, 
            { m_nWhistle1State, JAWStateMachine.SMStates.AbeGamespeakWhistle1 }, 
            { m_nWhistle2State, JAWStateMachine.SMStates.AbeGamespeakWhistle2 }, 
			{ m_nAllOYaState, JAWStateMachine.SMStates.AbeGamespeakHello },  
			{ m_nFartState, JAWStateMachine.SMStates.AbeGamespeakFart }, 
            { m_nFartPuzzleState, JAWStateMachine.SMStates.AbeGamespeakFartPuzzle },
			{ m_nLaughState, JAWStateMachine.SMStates.AbeGamespeakLaugh }, 
           	{ m_nChantState, JAWStateMachine.SMStates.AbeChant }, 
            { m_nDunoLeftCrouchState, JAWStateMachine.SMStates.AbeStoodNoAmmo }, 
            { m_nDunoRightCrouchState, JAWStateMachine.SMStates.AbeStoodNoAmmo }, 
            { m_nHelloCrouchState, JAWStateMachine.SMStates.AbeGamespeakHello }, 
			{ m_nFollowMeCrouchState, JAWStateMachine.SMStates.AbeGamespeakFollowMe }, 
            { m_nWaitCrouchState, JAWStateMachine.SMStates.AbeGamespeakWait }, 
            { m_nAngryCrouchState, JAWStateMachine.SMStates.AbeGamespeakAngry }, 
			{ m_nWhistle1CrouchState, JAWStateMachine.SMStates.AbeGamespeakWhistle1 }, 
            { m_nWhistle2CrouchState, JAWStateMachine.SMStates.AbeGamespeakWhistle2 }, 
			{ m_nAllOYaCrouchState, JAWStateMachine.SMStates.AbeGamespeakHello },  
			{ m_nFartCrouchState, JAWStateMachine.SMStates.AbeGamespeakFart }, 
			{ m_nFartPuzzleCrouchState, JAWStateMachine.SMStates.AbeGamespeakFartPuzzleCrouch }, 
            { m_nLaughCrouchState, JAWStateMachine.SMStates.AbeGamespeakLaugh }, 
			{ m_nToShrykullRightState, JAWStateMachine.SMStates.AbeShrykull }, 
            { m_nToShrykullLeftState, JAWStateMachine.SMStates.AbeShrykull }, 
            { m_nFromShrykullRightState, JAWStateMachine.SMStates.AbeShrykull }, 
            { m_nFromShrykullLeftState, JAWStateMachine.SMStates.AbeShrykull }, 
			{ m_nFallFloorState, JAWStateMachine.SMStates.AbeDeathFallFloor },
			{ m_nFallFloorIdleState, JAWStateMachine.SMStates.AbeDeathIdle },
			{ m_nShotFrontState, JAWStateMachine.SMStates.AbeDeathShotFront },
			{ m_nShotBackState, JAWStateMachine.SMStates.AbeDeathShotBack },
            { m_nShotFrontIdleState, JAWStateMachine.SMStates.AbeDeathIdle },
            { m_nShotBackIdleState, JAWStateMachine.SMStates.AbeDeathIdle },
			{ m_nScrabFrontState, JAWStateMachine.SMStates.AbeDeathScrabFront }, 
            { m_nScrabBackState, JAWStateMachine.SMStates.AbeDeathScrabBack },
			{ m_nScrabFrontIdleState, JAWStateMachine.SMStates.AbeDeathIdle }, 
            { m_nScrabBackIdleState, JAWStateMachine.SMStates.AbeDeathIdle },
			{ m_nChokeState, JAWStateMachine.SMStates.AbeDeathGas },
			{ m_nChokeIdleState, JAWStateMachine.SMStates.AbeDeathIdle },

			{ m_nDeathZapState, JAWStateMachine.SMStates.AbeDeathZap },
            { m_nSlingShotFallState, JAWStateMachine.SMStates.AbeSlingShotDeath },
            { m_nSlingShotStandState, JAWStateMachine.SMStates.AbeSlingShotDeath },
            { m_nSlingShotFallFrontState, JAWStateMachine.SMStates.AbeSlingShotDeath },
            { m_nSlingShotStandFrontState, JAWStateMachine.SMStates.AbeSlingShotDeath },
            { m_nExplosionFallForward, JAWStateMachine.SMStates.AbeExplosionFallForward }, 
			{ m_nExplosionFallBackward, JAWStateMachine.SMStates.AbeExplosionFallBackward}, 
            { m_nExplosionStandForward, JAWStateMachine.SMStates.AbeExplosionFallForward},
            { m_nExplosionStandBackward, JAWStateMachine.SMStates.AbeExplosionFallBackward},
        }; 
		
		// Behaviour table: every state the machine can enter needs exactly one entry here with its
		// enter, execute and exit handlers. Several states (AbeTurnToAction, AbeRollStop,
		// AbeDeathRagdoll, the cargo elevator and story stone states) have no animator hash in the
		// table above, so they are reached only by code requesting them. The custom comparer is
		// passed so enum keys are compared through it rather than the default equality comparer,
		// which can box enum keys on older Mono runtimes. A duplicated state in this initializer
		// throws ArgumentException from Add.
		var sm = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance)
        {
        	{ JAWStateMachine.SMStates.AbeIdle,              new JAWState(IdleEnter, IdleExecute, IdleExit) },
        	{ JAWStateMachine.SMStates.AbeTeeter,            new JAWState(TeeterEnter, TeeterExecute, TeeterExit) },
        	{ JAWStateMachine.SMStates.AbeMovement,          new JAWState(MovementEnter,MovementExecute,MovementExit)},
       		{ JAWStateMachine.SMStates.AbeTurn,              new JAWState(TurnEnter, TurnExecute, TurnExit) },
			{ JAWStateMachine.SMStates.AbeSneakTurn,         new JAWState(SneakTurnEnter, SneakTurnExecute, SneakTurnExit) },
       		{ JAWStateMachine.SMStates.AbeTurnToAction,      new JAWState(TurnToActionEnter, TurnToActionExecute, TurnToActionExit) },
        	{ JAWStateMachine.SMStates.AbeToCrouched,        new JAWState(ToCrouchedEnter, ToCrouchedExecute, ToCrouchedExit) },
        	{ JAWStateMachine.SMStates.AbeFromCrouched,      new JAWState(FromCrouchedEnter, FromCrouchedExecute, FromCrouchedExit) },
			{ JAWStateMachine.SMStates.AbeCrouched,          new JAWState(CrouchedEnter, CrouchedExecute, CrouchedExit)},
			{ JAWStateMachine.SMStates.AbeCrouchedTurn,      new JAWState(CrouchedTurnEnter, CrouchedTurnExecute, CrouchedTurnExit) },
			{ JAWStateMachine.SMStates.AbeCrouchHop,         new JAWState(CrouchHopEnter, CrouchHopExecute, CrouchHopExit) },
			{ JAWStateMachine.SMStates.AbeCrouchHopReverse,  new JAWState(CrouchShuffleMineEnter, CrouchShuffleMineExecute, CrouchShuffleMineExit) },
  			{ JAWStateMachine.SMStates.AbeCrouchHopStop,       new JAWState(CrouchHopStopEnter, CrouchHopStopExecute, CrouchHopStopExit) },
           	{ JAWStateMachine.SMStates.AbeHitWall,           new JAWState(HitWallEnter, HitWallExecute, HitWallExit) },
			{ JAWStateMachine.SMStates.AbePushWall,          new JAWState(PushWallEnter, PushWallExecute, PushWallExit) },
        	{ JAWStateMachine.SMStates.AbeRoll,              new JAWState(RollEnter, RollExecute, RollExit) },
			{ JAWStateMachine.SMStates.AbeRollBoost,         new JAWState(RollBoostEnter, RollBoostExecute, RollBoostExit) },
			{ JAWStateMachine.SMStates.AbeRollStop,          new JAWState(RollStopEnter, RollStopExecute, RollStopExit) },
        	{ JAWStateMachine.SMStates.AbeRollRun,           new JAWState(RollRunEnter, RollRunExecute, RollRunExit) },
			{ JAWStateMachine.SMStates.AbeRunRoll,           new JAWState(RunRollEnter, RunRollExecute, RunRollExit) },
			{ JAWStateMachine.SMStates.AbeRollLeap,          new JAWState(RollLeapEnter, RollLeapExecute, RollLeapExit) },
			{ JAWStateMachine.SMStates.AbeSkidStart,         new JAWState(SkidStartEnter, SkidStartExecute, SkidStartExit) },
 			{ JAWStateMachine.SMStates.AbeSkidStop,          new JAWState(SkidStopEnter, SkidStopExecute, SkidStopExit) },
			{ JAWStateMachine.SMStates.AbeSkidStopLeap,      new JAWState(SkidStopLeapEnter, SkidStopLeapExecute, SkidStopLeapExit) },
			{ JAWStateMachine.SMStates.AbeSkidTurn,          new JAWState(SkidTurnEnter, SkidTurnExecute, SkidTurnExit) },
       		{ JAWStateMachine.SMStates.AbeFall,              new JAWState(FallEnter, FallExecute, FallExit) }, 
			{ JAWStateMachine.SMStates.AbeLand,              new JAWState(LandEnter, LandExecute, LandExit) },
			{ JAWStateMachine.SMStates.AbeLandRun,           new JAWState(LandRunEnter, LandRunExecute, LandRunExit) },
			{ JAWStateMachine.SMStates.AbeLandStart,         new JAWState(LandStartEnter, LandStartExecute, LandStartExit) },
			{ JAWStateMachine.SMStates.AbeLandDamage,        new JAWState(LandDamageEnter, LandDamageExecute, LandDamageExit) },
        	{ JAWStateMachine.SMStates.AbeClimbDown,         new JAWState(ClimbDownEnter, ClimbDownExecute, ClimbDownExit) },
       		{ JAWStateMachine.SMStates.AbeFallHang,          new JAWState(FallHangEnter, FallHangExecute, FallHangExit) },
        	{ JAWStateMachine.SMStates.AbeHang,              new JAWState(HangEnter, HangExecute, HangExit) },
			{ JAWStateMachine.SMStates.AbeHoist,             new JAWState(HoistEnter, HoistExecute, HoistExit) },
			{ JAWStateMachine.SMStates.AbeHop,               new JAWState(HopEnter, HopExecute, HopExit) },
			{ JAWStateMachine.SMStates.AbeHopFall,           new JAWState(HopFallEnter, HopFallExecute, HopFallExit) },
			{ JAWStateMachine.SMStates.AbeHopHang,           new JAWState(HopHangEnter, HopHangExecute, HopHangExit) },
			{ JAWStateMachine.SMStates.AbeHopHangLower,      new JAWState(HopHangLowerEnter, HopHangLowerExecute, HopHangLowerExit) },
			{ JAWStateMachine.SMStates.AbeJump,              new JAWState(JumpEnter, JumpExecute, JumpExit) },
			{ JAWStateMachine.SMStates.AbeJumpHang,          new JAWState(JumpHangEnter, JumpHangExecute, JumpHangExit) },
			{ JAWStateMachine.SMStates.AbeLeap,              new JAWState(LeapEnter, LeapExecute, LeapExit) },
			{ JAWStateMachine.SMStates.AbeLeapFall,          new JAWState(LeapFallEnter, LeapFallExecute, LeapFallExit) },
			{ JAWStateMachine.SMStates.AbeLeapHang,          new JAWState(LeapHangEnter, LeapHangExecute, LeapHangExit) },
			{ JAWStateMachine.SMStates.AbeLeapHangLower,     new JAWState(LeapHangLowerEnter, LeapHangLowerExecute, LeapHangLowerExit) },
			{ JAWStateMachine.SMStates.AbeLeapHangUpper,     new JAWState(LeapHangUpperEnter, LeapHangUpperExecute, LeapHangUpperExit) },			
			{ JAWStateMachine.SMStates.AbeFromDoor,               new JAWState(_FromDoorEnter, _FromDoorExecute, _FromDoorExit) },
			{ JAWStateMachine.SMStates.AbeFromDoorLeft,           new JAWState(FromDoorLeftEnter, FromDoorLeftExecute, FromDoorLeftExit) },
			{ JAWStateMachine.SMStates.AbeFromDoorRight,          new JAWState(FromDoorRightEnter, FromDoorRightExecute, FromDoorRightExit) },
			{ JAWStateMachine.SMStates.AbeToDoor,                 new JAWState(ToDoorEnter, ToDoorExecute, ToDoorExit) },
			{ JAWStateMachine.SMStates.AbeToDoorLeft,             new JAWState(ToDoorLeftEnter, ToDoorLeftExecute, ToDoorLeftExit) },
			{ JAWStateMachine.SMStates.AbeToDoorRight,            new JAWState(ToDoorRightEnter, ToDoorRightExecute, ToDoorRightExit) },
			{ JAWStateMachine.SMStates.AbeFromSidewaysDoor,       new JAWState(FromSidewaysDoorEnter, FromSidewaysDoorExecute, FromSidewaysDoorExit) },
			{ JAWStateMachine.SMStates.AbeToElectricElevatorLeft,   new JAWState(ToElectricElevatorLeftEnter, ToElectricElevatorLeftExecute, ToElectricElevatorLeftExit) },
            { JAWStateMachine.SMStates.AbeToElectricElevatorRight,  new JAWState(ToElectricElevatorRightEnter, ToElectricElevatorRightExecute, ToElectricElevatorRightExit) },
            { JAWStateMachine.SMStates.AbeElectricElevator,         new JAWState(ElectricElevatorEnter, ElectricElevatorExecute, ElectricElevatorExit) },
            { JAWStateMachine.SMStates.AbeFromElectricElevatorLeft, new JAWState(FromElectricElevatorLeftEnter, FromElectricElevatorLeftExecute, FromElectricElevatorLeftExit) },
            { JAWStateMachine.SMStates.AbeFromElectricElevatorRight,new JAWState(FromElectricElevatorRightEnter, FromElectricElevatorRightExecute, FromElectricElevatorRightExit) },
            { JAWStateMachine.SMStates.AbeToPulleyElevatorLeft,     new JAWState(ToPulleyElevatorLeftEnter, ToPulleyElevatorLeftExecute, ToPulleyElevatorLeftExit) },
			{ JAWStateMachine.SMStates.AbeToPulleyElevatorRight,    new JAWState(ToPulleyElevatorRightEnter, ToPulleyElevatorRightExecute, ToPulleyElevatorRightExit) },
			{ JAWStateMachine.SMStates.AbePulleyElevator,           new JAWState(PulleyElevatorEnter, PulleyElevatorExecute, PulleyElevatorExit) },
			{ JAWStateMachine.SMStates.AbeFromPulleyElevatorLeft,   new JAWState(FromPulleyElevatorLeftEnter, FromPulleyElevatorLeftExecute, FromPulleyElevatorLeftExit) },
			{ JAWStateMachine.SMStates.AbeFromPulleyElevatorRight,  new JAWState(FromPulleyElevatorRightEnter, FromPulleyElevatorRightExecute, FromPulleyElevatorRightExit) },
			{ JAWStateMachine.SMStates.AbeToCargoElevatorLeft,      new JAWState(ToCargoElevatorLeftEnter, ToCargoElevatorLeftExecute, ToCargoElevatorLeftExit) },
            { JAWStateMachine.SMStates.AbeToCargoElevatorRight,     new JAWState(ToCargoElevatorRightEnter, ToCargoElevatorRightExecute, ToCargoElevatorRightExit) },
     		{ JAWStateMachine.SMStates.AbeCargoElevatorExit,        new JAWState(CargoElevatorExitEnter, CargoElevatorExitExecute, CargoElevatorExitExit) },
			{ JAWStateMachine.SMStates.AbeCargoElevatorReturn,      new JAWState(CargoElevatorReturnEnter, CargoElevatorReturnExecute, CargoElevatorReturnExit) },
			{ JAWStateMachine.SMStates.AbeFromCargoElevatorLeft,    new JAWState(FromCargoElevatorLeftEnter, FromCargoElevatorLeftExecute, FromCargoElevatorLeftExit) },
			{ JAWStateMachine.SMStates.AbeFromCargoElevatorRight,   new JAWState(FromCargoElevatorRightEnter, FromCargoElevatorRightExecute, FromCargoElevatorRightExit) },
	        { JAWStateMachine.SMStates.AbeChant,                    new JAWState(ChantEnter, ChantExecute, ChantExit) },
			{ JAWStateMachine.SMStates.AbeChantStop,                new JAWState(ChantStopEnter, ChantStopExecute, ChantStopExit) },
			{ JAWStateMachine.SMStates.AbeChantIdle,                new JAWState(ChantIdleEnter, ChantIdleExecute, ChantIdleExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeak,                new JAWState(GamespeakEnter, GamespeakExecute, GamespeakExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakAllOYa,          new JAWState(GamespeakAllOYAEnter, GamespeakAllOYaExecute, GamespeakAllOYaExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakAngry,           new JAWState(GamespeakAngryEnter, GamespeakAngryExecute, GamespeakAngryExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakFart,            new JAWState(GamespeakFartEnter, GamespeakFartExecute, GamespeakFartExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakFartPuzzle,      new JAWState(GamespeakFartPuzzleEnter, GamespeakFartPuzzleExecute, GamespeakFartPuzzleExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakFollowMe,        new JAWState(GamespeakFollowMeEnter, GamespeakFollowMeExecute, GamespeakFollowMeExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakHello,           new JAWState(GamespeakHelloEnter, GamespeakHelloExecute, GamespeakHelloExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakLaugh,           new JAWState(GamespeakLaughEnter, GamespeakLaughExecute, GamespeakLaughExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakWait,            new JAWState(GamespeakWaitEnter, GamespeakWaitExecute, GamespeakWaitExit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakWhistle1,        new JAWState(GamespeakWhistle1Enter, GamespeakWhistle1Execute, GamespeakWhistle1Exit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakWhistle2,        new JAWState(GamespeakWhistle2Enter, GamespeakWhistle2Execute, GamespeakWhistle2Exit) },
        	{ JAWStateMachine.SMStates.AbeGamespeakCrouch,          new JAWState(GamespeakCrouchEnter, GamespeakCrouchExecute, GamespeakCrouchExit) },
            { JAWStateMachine.SMStates.AbeGamespeakAllOYaCrouch,    new JAWState(GamespeakAllOYACrouchEnter, GamespeakAllOYaCrouchExecute, GamespeakAllOYaCrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakAngryCrouch,     new JAWState(GamespeakAngryCrouchEnter, GamespeakAngryCrouchExecute, GamespeakAngryCrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakFartCrouch,      new JAWState(GamespeakFartCrouchEnter, GamespeakFartCrouchExecute, GamespeakFartCrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakFollowMeCrouch,  new JAWState(GamespeakFollowMeCrouchEnter, GamespeakFollowMeCrouchExecute, GamespeakFollowMeCrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakHelloCrouch,     new JAWState(GamespeakHelloCrouchEnter, GamespeakHelloCrouchExecute, GamespeakHelloCrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakLaughCrouch,     new JAWState(GamespeakLaughCrouchEnter, GamespeakLaughCrouchExecute, GamespeakLaughCrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakWaitCrouch,      new JAWState(GamespeakWaitCrouchEnter, GamespeakWaitCrouchExecute, GamespeakWaitCrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakWhistle1Crouch,  new JAWState(GamespeakWhistle1CrouchEnter, GamespeakWhistle1CrouchExecute, GamespeakWhistle1CrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakWhistle2Crouch,  new JAWState(GamespeakWhistle2CrouchEnter, GamespeakWhistle2CrouchExecute, GamespeakWhistle2CrouchExit)},
			{ JAWStateMachine.SMStates.AbeGamespeakFartPuzzleCrouch,new JAWState(GamespeakFartPuzzleCrouchEnter, GamespeakFartPuzzleCrouchExecute, GamespeakFartPuzzleCrouchExit)},
			{ JAWStateMachine.SMStates.AbePossession,               new JAWState(PossessionEnter, PossessionExecute, PossessionExit) },
			{ JAWStateMachine.SMStates.AbePossessionChimeBell,      new JAWState(PossessionChimeBellEnter, PossessionChimeBellExecute, PossessionChimeBellExit) },
			{ JAWStateMachine.SMStates.AbeDepossession,             new JAWState(DepossessionEnter, DepossessionExecute, DepossessionExit) },
			{ JAWStateMachine.SMStates.AbeLeverLeft,                new JAWState(LeverLeftEnter, LeverLeftExecute, LeverLeftExit) },
			{ JAWStateMachine.SMStates.AbeLeverRight,               new JAWState(LeverRightEnter, LeverRightExecute, LeverRightExit) },
			{ JAWStateMachine.SMStates.AbeRingPull,                 new JAWState(RingPullEnter, RingPullExecute, RingPullExit) },
			{ JAWStateMachine.SMStates.AbeZap,                      new JAWState(ZapEnter, ZapExecute, ZapExit) },
			{ JAWStateMachine.SMStates.AbeCrouchNoAmmo,             new JAWState(CrouchNoAmmoEnter, CrouchNoAmmoExecute, CrouchNoAmmoExit) },
			{ JAWStateMachine.SMStates.AbeCrouchAimStop,            new JAWState(CrouchAimStopEnter, CrouchAimStopExecute, CrouchAimStopExit) },
			{ JAWStateMachine.SMStates.AbeCrouchAim,                new JAWState(CrouchAimEnter, CrouchAimExecute, CrouchAimExit) },			
			{ JAWStateMachine.SMStates.AbeCrouchAimIdle,            new JAWState(CrouchAimIdleEnter, CrouchAimIdleExecute, CrouchAimIdleExit) },
			{ JAWStateMachine.SMStates.AbeCrouchThrow,              new JAWState(CrouchThrowEnter, CrouchThrowExecute, CrouchThrowExit) },
			{ JAWStateMachine.SMStates.AbeMineInteraction,          new JAWState(MineInteractionEnter, MineInteractionExecute, MineInteractionExit) },
			{ JAWStateMachine.SMStates.AbePickUp,                   new JAWState(PickUpEnter, PickUpExecute, PickUpExit) },	
			{ JAWStateMachine.SMStates.AbeStoodNoAmmo,              new JAWState(StoodNoAmmoEnter, StoodNoAmmoExecute, StoodNoAmmoExit) },
			{ JAWStateMachine.SMStates.AbeStoodAim,                 new JAWState(AimEnter, AimExecute, AimExit) },			
			{ JAWStateMachine.SMStates.AbeStoodAimIdle,             new JAWState(AimIdleEnter, AimIdleExecute, AimIdleExit) },
			{ JAWStateMachine.SMStates.AbeStoodThrow,               new JAWState(StoodThrowEnter, StoodThrowExecute, StoodThrowExit) },
			{ JAWStateMachine.SMStates.AbeDeathBees,                new JAWState(DeathBeesEnter, DeathBeesExecute, DeathBeesExit) },
			{ JAWStateMachine.SMStates.AbeDeathExplosion,           new JAWState(DeathExplosionEnter, DeathExplosionExecute, DeathExplosionExit) },			
			{ JAWStateMachine.SMStates.AbeDeathFallFloor,           new JAWState(DeathFallFloorEnter, DeathFallFloorExecute, DeathFallFloorExit) },			
			{ JAWStateMachine.SMStates.AbeDeathGrinder,             new JAWState(DeathGrinderEnter, DeathGrinderExecute, DeathGrinderExit) },			
			{ JAWStateMachine.SMStates.AbeDeathScrabFront,          new JAWState(DeathScrabFrontEnter, DeathScrabFrontExecute, DeathScrabFrontExit) },			
			{ JAWStateMachine.SMStates.AbeDeathScrabBack,           new JAWState(DeathScrabBackEnter, DeathScrabBackExecute, DeathScrabBackExit) },
			{ JAWStateMachine.SMStates.AbeDeathShotFront,           new JAWState(DeathShotFrontEnter, DeathShotFrontExecute, DeathShotFrontExit) },
			{ JAWStateMachine.SMStates.AbeDeathShotBack,            new JAWState(DeathShotBackEnter, DeathShotBackExecute, DeathShotBackExit) },
			{ JAWStateMachine.SMStates.AbeDeathZap,                 new JAWState(DeathZapEnter, DeathZapExecute, DeathZapExit) },
			{ JAWStateMachine.SMStates.AbeDeathGas,                 new JAWState(DeathGasEnter, DeathGasExecute, DeathGasExit) },
			{ JAWStateMachine.SMStates.AbeDeathIdle,                new JAWState(DeathIdleEnter, DeathIdleExecute, DeathIdleExit) },
			{ JAWStateMachine.SMStates.AbeDeathRagdoll,             new JAWState(DeathRagdollEnter, DeathRagdollExecute, DeathRagdollExit) },	
            { JAWStateMachine.SMStates.AbeToStoryStone,             new JAWState(ToStoryStoneEnter, ToStoryStoneExecute, ToStoryStoneExit) },
			{ JAWStateMachine.SMStates.AbeToStoryStoneLeft,         new JAWState(ToStoryStoneLeftEnter, ToStoryStoneLeftExecute, ToStoryStoneLeftExit) },
			{ JAWStateMachine.SMStates.AbeToStoryStoneRight,        new JAWState(ToStoryStoneRightEnter, ToStoryStoneRightExecute, ToStoryStoneRightExit) },
			{ JAWStateMachine.SMStates.AbeStoryStoneIdle,           new JAWState(StoryStoneIdleEnter, StoryStoneIdleExecute, StoryStoneIdleExit) },
			{ JAWStateMachine.SMStates.AbeFromStoryStoneLeft,       new JAWState(FromStoryStoneLeftEnter, FromStoryStoneLeftExecute, FromStoryStoneLeftExit) },
			{ JAWStateMachine.SMStates.AbeFromStoryStoneRight,      new JAWState(FromStoryStoneRightEnter, FromStoryStoneRightExecute, FromStoryStoneRightExit) },
			{ JAWStateMachine.SMStates.AbeFallEnterWell,            new JAWState(FallEnterWellEnter, FallEnterWellExecute, FallEnterWellExit) },
			{ JAWStateMachine.SMStates.AbeEnterWell,                new JAWState(EnterWellEnter, EnterWellExecute, EnterWellExit) },
			{ JAWStateMachine.SMStates.AbeExitWell,                 new JAWState(ExitWellEnter, ExitWellExecute, ExitWellExit) },
			{ JAWStateMachine.SMStates.AbeWellBallistic,            new JAWState(WellBallisticEnter, WellBallisticExecute, WellBallisticExit) },			
			{ JAWStateMachine.SMStates.AbeWellBallisticToPlatform,  new JAWState(WellBallisticToPlatformEnter, WellBallisticToPlatformExecute, WellBallisticToPlatformExit) },			
			{ JAWStateMachine.SMStates.AbeFromPortal,               new JAWState(FromPortalEnter, FromPortalExecute, FromPortalExit) },
			{ JAWStateMachine.SMStates.AbePostPossession,            new JAWState(PostPossessionEnter, PostPossessionExecute, PostPossessionExit) },
			{ JAWStateMachine.SMStates.AbePostPossessionChimeBell,    new JAWState(PostPossessionChimeBellEnter, PostPossessionChimeBellExecute, PostPossessionChimeBellExit) },
			{ JAWStateMachine.SMStates.AbeStartShrykullChant,       new JAWState(AbeStartShrykullChantEnter, AbeStartShrykullChantExecute, AbeStartShrykullChantExit) },
			{ JAWStateMachine.SMStates.AbeShrykull,                 new JAWState(AbeShrykullEnter, AbeShrykullExecute, AbeShrykullExit) },
			{ JAWStateMachine.SMStates.AbeFinishShrykullChant,      new JAWState(AbeFinishShrykullChantEnter, AbeFinishShrykullChantExecute, AbeFinishShrykullChantExit) },
			{ JAWStateMachine.SMStates.AbeSlingShotHit,      		new JAWState(SlingShotHitEnter, SlingShotHitExecute, SlingShotHitExit) },
			{ JAWStateMachine.SMStates.AbeSlingShotDeath,   		new JAWState(SlingShotDeathEnter, SlingShotDeathExecute, SlingShotDeathExit) },
			{ JAWStateMachine.SMStates.AbeHatchLeft,                new JAWState(HatchLeftEnter, HatchLeftExecute, HatchLeftExit) },
			{ JAWStateMachine.SMStates.AbeHatchRight,             	new JAWState(HatchRightEnter, HatchRightExecute, HatchRightExit) },
			{ JAWStateMachine.SMStates.AbeExplosionFallForward,     new JAWState(ExplosionFallForwardEnter, ExplosionFallForwardExecute, ExplosionFallForwardExit) },
			{ JAWStateMachine.SMStates.AbeExplosionFallBackward,    new JAWState(ExplosionFallBackwardEnter, ExplosionFallBackwardExecute, ExplosionFallBackwardExit) },
			{ JAWStateMachine.SMStates.AbeButtonTo,					new JAWState(ButtonToEnter, ButtonToExecute, ButtonToExit) },
			{ JAWStateMachine.SMStates.AbeButtonFrom,               new JAWState(ButtonFromEnter, ButtonFromExecute, ButtonFromExit) },
			{ JAWStateMachine.SMStates.AbeTrip,                     new JAWState(TripEnter, TripExecute, TripExit) },
			{ JAWStateMachine.SMStates.AbeRespawnStart,             new JAWState(RespawnStartEnter, RespawnStartExecute, RespawnStartExit) },
			{ JAWStateMachine.SMStates.AbeDeathZapGib,              new JAWState(DeathZapGibEnter, DeathZapGibExecute, DeathZapGibExit) },
			{ JAWStateMachine.SMStates.AbeParamiteCorneredHitFront, new JAWState(ParamiteCorneredHitFrontEnter, ParamiteCorneredHitFrontExecute, ParamiteCorneredHitFrontExit) },
			{ JAWStateMachine.SMStates.AbeParamiteCorneredHitBack,  new JAWState(ParamiteCorneredHitBackEnter, ParamiteCorneredHitBackExecute, ParamiteCorneredHitBackExit) },
			{ JAWStateMachine.SMStates.AbeMount,                    new JAWState(MountEnter, MountExecute, MountExit) },
			{ JAWStateMachine.SMStates.AbeDismount,                 new JAWState(DismountEnter, DismountExecute, DismountExit) },
			{ JAWStateMachine.SMStates.AbeEmpty,                    new JAWState(EmptyEnter, EmptyExecute, EmptyExit) },
			{ JAWStateMachine.SMStates.AbeHitWallStart,             new JAWState(HitWallStartEnter, HitWallStartExecute, HitWallStartExit) },
			{ JAWStateMachine.SMStates.AbeHitWallFall,              new JAWState(HitWallFallEnter, HitWallFallExecute, HitWallFallExit) },
			{ JAWStateMachine.SMStates.AbeHitWallLand,              new JAWState(HitWallLandEnter, HitWallLandExecute, HitWallLandExit) },
			{ JAWStateMachine.SMStates.AbeCrouchedTurnToAction,     new JAWState(CrouchedTurnToActionEnter, CrouchedTurnToActionExecute, CrouchedTurnToActionExit) },
        };

		// Kept in a field because Init receives the same table and later state changes look states
		// up in it.
		m_dictStateMachine = sm;
        
		// The starting state comes from m_eInitialState. Only Idle and Fall are handled; for any
		// other value Init is not called here and the machine is left without a starting state.
		switch(m_eInitialState)
		{
		// Standing start: the machine is initialised in AbeIdle. The capsule offset, the Abe type
		// and the final true argument are the same as in the Fall branch. So the two branches
		// differ only in their first state, in the Ground call here and in the fall immunity flag
		// set there.
		case InitialStates.Idle:
			// Init must come after m_dictStateMachine is assigned, because it is handed the filled
			// table and the first state to enter.
			Init(m_dictStateMachine, JAWStateMachine.SMStates.AbeIdle, Types.Abe, m_fCapsuleCentreOffset, true);
            // Idle starts on the ground, so the character is grounded straight away. Without this
            // the first frames could treat it as airborne.
            Ground();
			// Leaving this branch skips the Fall case. m_bFallImmune is not written on this path,
			// so a standing start keeps whatever value the flag already held.
			break;
		// Airborne start: the character begins in AbeFall instead of standing. Start never clears
		// the immunity flag set in this branch, so it stays on after this method returns.
		case InitialStates.Fall:
			// Fall immunity is set before Init so it already holds when the fall state is entered.
			m_bFallImmune = true; // Can't control Abe in free fall so OK to make him immune for the duration of this state
			// No Ground() call here: the character begins in the fall state and lands through the
			// normal fall and land handling.
			Init(m_dictStateMachine, JAWStateMachine.SMStates.AbeFall, Types.Abe, m_fCapsuleCentreOffset, true);
			// Both branches end here, and an unmatched initial state also reaches this point.
			// Everything below runs whichever case was taken, so pickups, the renderer lookups,
			// the scar, the ammo and base.Start are set up even when no starting state was
			// entered.
			break;
		}
        
		// The pickup count starts at zero on every Start, whatever it held before.
		NumPickUps = 0;

        // May be null if no child has this component; code using the bird ring has to allow for
        // that.
        m_birdRingControl = GetComponentInChildren<ChantBirdRingContoller>();
		// The throw arc is drawn with the LineRenderer on this object; it is cleared at once so no
		// arc shows before aiming.
		m_cThrowArcRenderer = GetComponent<LineRenderer>();
		// Runs straight after the renderer lookup above and before the scar, ammo and base
		// start-up steps. If this object has no LineRenderer, GetComponent leaves
		// m_cThrowArcRenderer null before this call.
		ClearThrowArc();

		// Resets the scar texture with a null texture and the flag set to true, giving the
		// starting look.
		ChangeScarTexture(null, true);

		// Ammo counters are set up before base.Start so shared start-up sees their values.
		InitialiseAmmoCounters();

		// The base Start runs last, after the tables, initial state, throw arc and ammo counters
		// are set, so shared start-up in ControllableCharacter and Character sees this class fully
		// prepared. Moving it earlier changes which values that code finds.
		base.Start();

        // The hat is optional, so each step is checked for null before the material is touched.
        if(m_cScrubHat != null)
        {
			// The hat object may have no Renderer, in which case the renderer shortcut gives null
			// and the material step is skipped. The shader test is plain string equality, so it is
			// case-sensitive and must match the full name. A shader whose name carries a path
			// prefix or a different spelling does not match, and the luminance is left unset. The
			// value written is whatever fShadowLuminance holds after base.Start has run, because
			// this block comes after that call.
			if(m_cScrubHat.renderer!=null)
			{
				// Only a material with this exact shader name gets the luminance value; any other
				// shader is left alone, since the property may not exist on it.
				if(m_cScrubHat.renderer.material.shader.name=="BumpSpecProbed")
				{
					// Reading renderer.material gives this hat its own material instance, so the
					// value affects only this hat and not other objects sharing the asset.
					m_cScrubHat.renderer.material.SetFloat("_fShadowLuminance",fShadowLuminance);
				}
			}
        }		
	}	
}
