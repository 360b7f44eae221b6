public partial class Character
{
	public partial class CharacterObjectState
	{
		/// <summary>
		/// Sets none of the saved fields itself, so each holds whatever its declaration gives it
		/// until IO or another caller assigns it. The base class is built through its own
		/// parameterless constructor.
		/// </summary>
		public CharacterObjectState() : base() { }

		/// <summary>
		/// Copy constructor used by Clone and by the subclasses; lists and state objects are shared
		/// with the source, not deep-copied.
		/// </summary>
		public CharacterObjectState(CharacterObjectState state) : base(state)
		{
			// One assignment follows for each field that IO streams, in the same order, after
			// base(state) has already copied the base-class fields. Order does not matter here,
			// unlike in IO, but the two lists must stay in step. A field streamed by IO but
			// missing here is dropped by Clone, and a field copied here but missing from IO
			// survives Clone but is lost by a save and load.
			m_savedState = state.m_savedState;
			m_savedFollowTarget = state.m_savedFollowTarget;
			m_savedLookAtTarget = state.m_savedLookAtTarget;
			m_savedDistanceMovedWhileRunning = state.m_savedDistanceMovedWhileRunning;
			m_savedFreefallTime = state.m_savedFreefallTime;
			m_savedAirResistanceTime = state.m_savedAirResistanceTime;
			m_savedInitialVelocity = state.m_savedInitialVelocity;
			m_savedFreefallPosition = state.m_savedFreefallPosition;
			m_savedAirResistancePosition = state.m_savedAirResistancePosition;
			m_savedFreefallDistance = state.m_savedFreefallDistance;
			m_savedFreefallDistanceTotal = state.m_savedFreefallDistanceTotal;
			m_savedFreefallDistanceTotalLastFall = state.m_savedFreefallDistanceTotalLastFall;
			m_savedFallForwardVelocity = state.m_savedFallForwardVelocity;
			m_savedMotionSpeed = state.m_savedMotionSpeed;
			m_savedMotionVelocity = state.m_savedMotionVelocity;
			m_savedLastShadowLuminance = state.m_savedLastShadowLuminance;
			m_savedShadowLuminance = state.m_savedShadowLuminance;
			m_savedHealth = state.m_savedHealth;
			m_savedIgnoreDamageFrom = state.m_savedIgnoreDamageFrom;
			m_savedFootDown = state.m_savedFootDown;
			m_savedHandUp = state.m_savedHandUp;
			m_savedFalling = state.m_savedFalling;
			m_savedHitSides = state.m_savedHitSides;
			m_savedHitAbove = state.m_savedHitAbove;
			m_savedHitBelow = state.m_savedHitBelow;
			m_savedCurrentFloorMaterial = state.m_savedCurrentFloorMaterial;
			m_savedBeesAttacking = state.m_savedBeesAttacking;
			m_savedPatrolZoneSpline = state.m_savedPatrolZoneSpline;
			m_savedInitialSpline = state.m_savedInitialSpline;
			// The initial spline position is one of the composite state objects. IO passes it to a
			// helper on App.SaveLoadSystem instead of IOStream, but here it is copied by plain
			// assignment like every other field.
			m_savedInitialSplinePosition = state.m_savedInitialSplinePosition;
			m_savedInitialFacingRight = state.m_savedInitialFacingRight;
			m_savedStartPositionCharacter = state.m_savedStartPositionCharacter;
			m_savedJumpPad = state.m_savedJumpPad;
			m_savedJumpPadEdge = state.m_savedJumpPadEdge;
			m_savedCurDoorReference = state.m_savedCurDoorReference;
			m_savedFollowers = state.m_savedFollowers;
			m_savedLowerPatrolZoneMarkerIndex = state.m_savedLowerPatrolZoneMarkerIndex;
			m_savedHigherPatrolZoneMarkerIndex = state.m_savedHigherPatrolZoneMarkerIndex;
			m_savedHidden = state.m_savedHidden;
			m_savedPauseAnimator = state.m_savedPauseAnimator;
			m_savedRunning = state.m_savedRunning;
			m_savedSneaking = state.m_savedSneaking;
			m_savedCrouching = state.m_savedCrouching;
			m_savedCharacterControllerVelocities = state.m_savedCharacterControllerVelocities;
			m_savedOnGround = state.m_savedOnGround;
			m_savedElevatorReference = state.m_savedElevatorReference;
			m_savedCargoElevatorReference = state.m_savedCargoElevatorReference;
			m_bSavedFacingRight = state.m_bSavedFacingRight;
			m_savedPositioningOffSpline = state.m_savedPositioningOffSpline;
			m_savedRotatingOffSpline = state.m_savedRotatingOffSpline;
			m_savedGravityEnabled = state.m_savedGravityEnabled;
			m_savedIKPositionLeftHandEnabled = state.m_savedIKPositionLeftHandEnabled;
			m_savedIKPositionRightHandEnabled = state.m_savedIKPositionRightHandEnabled;
			m_savedIKPositionLeftFootEnabled = state.m_savedIKPositionLeftFootEnabled;
			m_savedIKPositionRightFootEnabled = state.m_savedIKPositionRightFootEnabled;
			m_savedIKRotationLeftHandEnabled = state.m_savedIKRotationLeftHandEnabled;
			m_savedIKRotationRightHandEnabled = state.m_savedIKRotationRightHandEnabled;
			m_savedIKRotationLeftFootEnabled = state.m_savedIKRotationLeftFootEnabled;
			m_savedIKRotationRightFootEnabled = state.m_savedIKRotationRightFootEnabled;
			m_savedIKPositionWeightLeftHand = state.m_savedIKPositionWeightLeftHand;
			m_savedIKPositionWeightRightHand = state.m_savedIKPositionWeightRightHand;
			m_savedIKPositionWeightLeftFoot = state.m_savedIKPositionWeightLeftFoot;
			m_savedIKPositionWeightRightFoot = state.m_savedIKPositionWeightRightFoot;
			m_savedIKRotationWeightLeftHand = state.m_savedIKRotationWeightLeftHand;
			m_savedIKRotationWeightRightHand = state.m_savedIKRotationWeightRightHand;
			m_savedIKRotationWeightLeftFoot = state.m_savedIKRotationWeightLeftFoot;
			m_savedIKRotationWeightRightFoot = state.m_savedIKRotationWeightRightFoot;
			m_savedIKGoalLeftHandRefernce = state.m_savedIKGoalLeftHandRefernce;
			m_savedIKGoalRightHandRefernce = state.m_savedIKGoalRightHandRefernce;
			m_savedIKGoalLeftFootRefernce = state.m_savedIKGoalLeftFootRefernce;
			m_savedIKGoalRightFootRefernce = state.m_savedIKGoalRightFootRefernce;
			m_savedIKEnabled = state.m_savedIKEnabled;
			m_savedIKOnWeightIncrement = state.m_savedIKOnWeightIncrement;
			m_savedIKOffWeightIncrement = state.m_savedIKOffWeightIncrement;
			m_savedIKWeight = state.m_savedIKWeight;
			m_savedIKOnNormalisedTime = state.m_savedIKOnNormalisedTime;
			m_savedIKOffNormalisedTime = state.m_savedIKOffNormalisedTime;
			m_savedIKOnBlendStartNormalisedTime = state.m_savedIKOnBlendStartNormalisedTime;
			m_savedIKOffBlendFinishNormalisedTime = state.m_savedIKOffBlendFinishNormalisedTime;
			m_savedIKNormalisedTime = state.m_savedIKNormalisedTime;
			m_savedIKTargetState = state.m_savedIKTargetState;
			m_savedSplineReference = state.m_savedSplineReference;
			m_savedSplinePositionState = state.m_savedSplinePositionState;
			m_savedInCover = state.m_savedInCover;
			m_savedInShadow = state.m_savedInShadow;
			m_savedCanKill = state.m_savedCanKill;
			m_savedResizeCharacterControllerSizeFromCurve = state.m_savedResizeCharacterControllerSizeFromCurve;
			m_savedConnectingDoorReference = state.m_savedConnectingDoorReference;
			m_savedAverageVelocity = state.m_savedAverageVelocity;
			m_savedPositionInfoLastFrameState = state.m_savedPositionInfoLastFrameState;
			m_savedPortalEnterPosition = state.m_savedPortalEnterPosition;
			m_savedCharacterControllerState = state.m_savedCharacterControllerState;
			m_savedAnimatorSpeed = state.m_savedAnimatorSpeed;
			m_savedPositionInFollowerList = state.m_savedPositionInFollowerList;
			m_savedDeactivateWhenOffScreen = state.m_savedDeactivateWhenOffScreen;
			m_savedAtInitialPosition = state.m_savedAtInitialPosition;
			m_savedDeathPlaneEffectState = state.m_savedDeathPlaneEffectState;
			m_savedJAWMatchActive = state.m_savedJAWMatchActive;
			m_savedJAWMatchTarget = state.m_savedJAWMatchTarget;
			m_savedTargetPosition = state.m_savedTargetPosition;
			m_nSavedShadowZoneReference = state.m_nSavedShadowZoneReference;
			m_bSavedJAWTMActive = state.m_bSavedJAWTMActive;
			m_fSavedJAWTMScale = state.m_fSavedJAWTMScale;
			m_bSavedWillFall = state.m_bSavedWillFall;
			m_quatSavedGenerateBloodSplatterWithRoation = state.m_quatSavedGenerateBloodSplatterWithRoation;
			m_vecSavedImpusleToApplyToRagdoll = state.m_vecSavedImpusleToApplyToRagdoll;
			m_bSavedCharacterIsRagdoll = state.m_bSavedCharacterIsRagdoll;
			m_vecSavedRagdollPosition = state.m_vecSavedRagdollPosition;
			m_quatSavedRagdollRotation = state.m_quatSavedRagdollRotation;
			m_cSavedCharacterRagdollState = state.m_cSavedCharacterRagdollState;
			m_bSavedFellThroughTrapdoor = state.m_bSavedFellThroughTrapdoor;
			m_bSavedCanBeShotBySlig = state.m_bSavedCanBeShotBySlig;
			m_bSavedDiedFromDeathPlane = state.m_bSavedDiedFromDeathPlane;
			m_bSavedRagdollZapped = state.m_bSavedRagdollZapped;
			m_vecSavedColliderHitWallPoint = state.m_vecSavedColliderHitWallPoint;
			m_nSavedLiftHitTransform = state.m_nSavedLiftHitTransform;
			m_bSavedMustBeDeadToRagdoll = state.m_bSavedMustBeDeadToRagdoll;
			m_bSavedJumpFallCheck = state.m_bSavedJumpFallCheck;
			m_vecSavedLastLiftPosition = state.m_vecSavedLastLiftPosition;
			m_bSavedSplineBoundSearchEnabled = state.m_bSavedSplineBoundSearchEnabled;
			// This is the last field of this class, and IO also streams it last, just before
			// base.IO(). A new field added at the end of both lists keeps them aligned.
			m_nSavedDeathZapElectricGateTransform = state.m_nSavedDeathZapElectricGateTransform;
		}

		/// <summary>
		/// Goes through the copy constructor, so the result carries the same base and derived field
		/// values as this instance. The call always constructs a CharacterObjectState, so on a
		/// subclass instance that does not override Clone it returns an object of this class, not
		/// of the subclass.
		/// </summary>
		public override ScriptedObjectState Clone()
		{
			return new CharacterObjectState(this);
		}

		/// <summary>
		/// The same method reads and writes, so the field order here is the file format.
		/// </summary>
		public override void IO()
		{
			// nVersion is copied into a local and the local is passed by ref, so nothing the
			// stream does through that reference changes nVersion. Nothing below branches on the
			// value, so every field is streamed in the same fixed sequence whatever number was
			// stored.
			int version = nVersion;
			IOStream.IO(ref version);
			// Enum fields go through IOEnum with the enum type given explicitly: States here, and
			// Foot, Hand, the floor material type, JumpPadEdge, PositionInFollowerList and
			// JAWMatchTarget below. Other plain fields go through the IO call that matches their
			// type.
			IOStream.IOEnum<States>(ref m_savedState);
			IOStream.IO(ref m_savedFollowTarget);
			IOStream.IO(ref m_savedLookAtTarget);
			IOStream.IO(ref m_savedDistanceMovedWhileRunning);
			IOStream.IO(ref m_savedFreefallTime);
			IOStream.IO(ref m_savedAirResistanceTime);
			IOStream.IO(ref m_savedInitialVelocity);
			IOStream.IO(ref m_savedFreefallPosition);
			IOStream.IO(ref m_savedAirResistancePosition);
			IOStream.IO(ref m_savedFreefallDistance);
			IOStream.IO(ref m_savedFreefallDistanceTotal);
			IOStream.IO(ref m_savedFreefallDistanceTotalLastFall);
			IOStream.IO(ref m_savedFallForwardVelocity);
			IOStream.IO(ref m_savedMotionSpeed);
			IOStream.IO(ref m_savedMotionVelocity);
			IOStream.IO(ref m_savedLastShadowLuminance);
			IOStream.IO(ref m_savedShadowLuminance);
			IOStream.IO(ref m_savedHealth);
			IOStream.IO(ref m_savedIgnoreDamageFrom);
			IOStream.IOEnum<Foot>(ref m_savedFootDown);
			IOStream.IOEnum<Hand>(ref m_savedHandUp);
			IOStream.IO(ref m_savedFalling);
			IOStream.IO(ref m_savedHitSides);
			IOStream.IO(ref m_savedHitAbove);
			IOStream.IO(ref m_savedHitBelow);
			IOStream.IOEnum<CollisionMaterial.eMaterialType>(ref m_savedCurrentFloorMaterial);
			IOStream.IO(ref m_savedBeesAttacking);
			IOStream.IO(ref m_savedPatrolZoneSpline);
			IOStream.IO(ref m_savedInitialSpline);
			// Composite states are passed to helpers on App.SaveLoadSystem instead of IOStream.
			// These are the spline position here and again further down, then the position info,
			// character controller, death plane and ragdoll states. Each helper call has a fixed
			// place in the sequence, so moving one reorders it relative to its neighbours just as
			// moving a plain field would.
			App.SaveLoadSystem.IOSplinePositionState(ref m_savedInitialSplinePosition);
			IOStream.IO(ref m_savedInitialFacingRight);
			IOStream.IO(ref m_savedStartPositionCharacter);
			IOStream.IO(ref m_savedJumpPad);
			IOStream.IOEnum<JumpPadEdge>(ref m_savedJumpPadEdge);
			IOStream.IO(ref m_savedCurDoorReference);
			IOStream.IO(ref m_savedFollowers);
			IOStream.IO(ref m_savedLowerPatrolZoneMarkerIndex);
			IOStream.IO(ref m_savedHigherPatrolZoneMarkerIndex);
			IOStream.IO(ref m_savedHidden);
			IOStream.IO(ref m_savedPauseAnimator);
			IOStream.IO(ref m_savedRunning);
			IOStream.IO(ref m_savedSneaking);
			IOStream.IO(ref m_savedCrouching);
			IOStream.IO(ref m_savedCharacterControllerVelocities);
			IOStream.IO(ref m_savedOnGround);
			IOStream.IO(ref m_savedElevatorReference);
			IOStream.IO(ref m_savedCargoElevatorReference);
			IOStream.IO(ref m_bSavedFacingRight);
			IOStream.IO(ref m_savedPositioningOffSpline);
			IOStream.IO(ref m_savedRotatingOffSpline);
			IOStream.IO(ref m_savedGravityEnabled);
			// The IK block holds eight enabled flags, then eight weights, then four goal
			// references. In each group position comes before rotation, hands before feet, and
			// left before right, and the block ends with the enable flag, the blend increments,
			// the weight, the timings and the target state. Any field inserted above this point
			// moves all of these to new places in the saved data.
			IOStream.IO(ref m_savedIKPositionLeftHandEnabled);
			IOStream.IO(ref m_savedIKPositionRightHandEnabled);
			IOStream.IO(ref m_savedIKPositionLeftFootEnabled);
			IOStream.IO(ref m_savedIKPositionRightFootEnabled);
			IOStream.IO(ref m_savedIKRotationLeftHandEnabled);
			IOStream.IO(ref m_savedIKRotationRightHandEnabled);
			IOStream.IO(ref m_savedIKRotationLeftFootEnabled);
			IOStream.IO(ref m_savedIKRotationRightFootEnabled);
			IOStream.IO(ref m_savedIKPositionWeightLeftHand);
			IOStream.IO(ref m_savedIKPositionWeightRightHand);
			IOStream.IO(ref m_savedIKPositionWeightLeftFoot);
			IOStream.IO(ref m_savedIKPositionWeightRightFoot);
			IOStream.IO(ref m_savedIKRotationWeightLeftHand);
			IOStream.IO(ref m_savedIKRotationWeightRightHand);
			IOStream.IO(ref m_savedIKRotationWeightLeftFoot);
			IOStream.IO(ref m_savedIKRotationWeightRightFoot);
			IOStream.IO(ref m_savedIKGoalLeftHandRefernce);
			IOStream.IO(ref m_savedIKGoalRightHandRefernce);
			IOStream.IO(ref m_savedIKGoalLeftFootRefernce);
			IOStream.IO(ref m_savedIKGoalRightFootRefernce);
			IOStream.IO(ref m_savedIKEnabled);
			IOStream.IO(ref m_savedIKOnWeightIncrement);
			IOStream.IO(ref m_savedIKOffWeightIncrement);
			IOStream.IO(ref m_savedIKWeight);
			IOStream.IO(ref m_savedIKOnNormalisedTime);
			IOStream.IO(ref m_savedIKOffNormalisedTime);
			IOStream.IO(ref m_savedIKOnBlendStartNormalisedTime);
			IOStream.IO(ref m_savedIKOffBlendFinishNormalisedTime);
			IOStream.IO(ref m_savedIKNormalisedTime);
			IOStream.IO(ref m_savedIKTargetState);
			// The spline reference is streamed directly and its position state comes right after
			// through the helper. This is the same pairing used for the initial spline earlier in
			// the sequence.
			IOStream.IO(ref m_savedSplineReference);
			App.SaveLoadSystem.IOSplinePositionState(ref m_savedSplinePositionState);
			IOStream.IO(ref m_savedInCover);
			IOStream.IO(ref m_savedInShadow);
			IOStream.IO(ref m_savedCanKill);
			IOStream.IO(ref m_savedResizeCharacterControllerSizeFromCurve);
			IOStream.IO(ref m_savedConnectingDoorReference);
			IOStream.IO(ref m_savedAverageVelocity);
			App.SaveLoadSystem.IOCharacterPositionInfoState(ref m_savedPositionInfoLastFrameState);
			IOStream.IO(ref m_savedPortalEnterPosition);
			App.SaveLoadSystem.IOCharacterControllerState(ref m_savedCharacterControllerState);
			IOStream.IO(ref m_savedAnimatorSpeed);
			IOStream.IOEnum<PositionInFollowerList>(ref m_savedPositionInFollowerList);
			IOStream.IO(ref m_savedDeactivateWhenOffScreen);
			IOStream.IO(ref m_savedAtInitialPosition);
			App.SaveLoadSystem.IODeathPlaneEventState(ref m_savedDeathPlaneEffectState);
			IOStream.IO(ref m_savedJAWMatchActive);
			IOStream.IOEnum<JAWMatchTarget>(ref m_savedJAWMatchTarget);
			IOStream.IO(ref m_savedTargetPosition);
			IOStream.IO(ref m_nSavedShadowZoneReference);
			IOStream.IO(ref m_bSavedJAWTMActive);
			IOStream.IO(ref m_fSavedJAWTMScale);
			IOStream.IO(ref m_bSavedWillFall);
			IOStream.IO(ref m_quatSavedGenerateBloodSplatterWithRoation);
			IOStream.IO(ref m_vecSavedImpusleToApplyToRagdoll);
			IOStream.IO(ref m_bSavedCharacterIsRagdoll);
			IOStream.IO(ref m_vecSavedRagdollPosition);
			IOStream.IO(ref m_quatSavedRagdollRotation);
			App.SaveLoadSystem.IOCharacterRagdollState(ref m_cSavedCharacterRagdollState);
			IOStream.IO(ref m_bSavedFellThroughTrapdoor);
			IOStream.IO(ref m_bSavedCanBeShotBySlig);
			IOStream.IO(ref m_bSavedDiedFromDeathPlane);
			IOStream.IO(ref m_bSavedRagdollZapped);
			IOStream.IO(ref m_vecSavedColliderHitWallPoint);
			IOStream.IO(ref m_nSavedLiftHitTransform);
			IOStream.IO(ref m_bSavedMustBeDeadToRagdoll);
			IOStream.IO(ref m_bSavedJumpFallCheck);
			IOStream.IO(ref m_vecSavedLastLiftPosition);
			IOStream.IO(ref m_bSavedSplineBoundSearchEnabled);
			IOStream.IO(ref m_nSavedDeathZapElectricGateTransform);
			// Base-class fields come after all of this class's fields in the stream, the reverse
			// of the copy constructor, where base(state) copies them first. Only this order
			// decides the saved layout, so moving base.IO() would make data saved with the current
			// order read back into the wrong fields.
			base.IO();
		}

		/// <summary>
		/// Reports the CharacterObjectState entry of SaveLoad.ClassID. A subclass that does not
		/// override this method reports the same id as this class.
		/// </summary>
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.CharacterObjectState;
		}
	}
}
