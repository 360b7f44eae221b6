using UnityEngine;
using System.Collections.Generic;

public partial class Character : JAWStateDriven
{
	/// <summary>
	/// Bundles a follower's Transform with a distance value and the spline it relates to; the
	/// constructor sets all three fields together.
	/// </summary>
	private struct FollowerData
	{
	    public float m_fDistance;
		public Transform m_cFollower;
		public BezierSplineGO m_cBezierSplineGO;

		public FollowerData(Transform cFollower, float fDistance, BezierSplineGO cBezierSplineGO)
		{
			m_fDistance = fDistance;
			m_cFollower = cFollower;
			m_cBezierSplineGO = cBezierSplineGO;
		}
	}

	/// <summary>
	/// Equality comparer for States that compares the values directly and hashes them by their
	/// underlying integer; the static Instance lets every collection that needs it share one
	/// comparer object.
	/// </summary>
	private class MyStatesComparer : IEqualityComparer<States>
	{
		public static readonly MyStatesComparer Instance = new MyStatesComparer();

		public bool Equals( States x, States y )
		{
			return x == y;
		}
		public int GetHashCode( States obj )
		{
			// Equal states cast to the same integer, so equal values always produce equal hashes,
			// as Equals requires.
			return (int)obj;
		}
	}

	/// <summary>
	/// Pairs the Transform that sent a gamespeak event with the event value that was heard.
	/// </summary>
	public class GamespeakEventHeardData
	{
		public Transform m_cSender;
		public EventEar.Event m_eEvent;
		public GamespeakEventHeardData(Transform cSender, EventEar.Event eEvent)
		{
			m_cSender = cSender;
			m_eEvent = eEvent;
		}
	}

	public partial class CharacterObjectState : StateDrivenObjectState
	{
		private const int nVersion = 0;
		public States m_savedState;
		public int m_savedFollowTarget;
		public int m_savedLookAtTarget;
		public float m_savedDistanceMovedWhileRunning;
		public float m_savedFreefallTime;
		public float m_savedAirResistanceTime;
		public float m_savedInitialVelocity;
		public Vector3 m_savedFreefallPosition;
		public Vector3 m_savedAirResistancePosition;
		public float m_savedFreefallDistance;
		public float m_savedFreefallDistanceTotal;
		public float m_savedFreefallDistanceTotalLastFall;
		public Vector3 m_savedFallForwardVelocity;
		public float m_savedMotionSpeed;
		public Vector3 m_savedMotionVelocity;
		public float m_savedLastShadowLuminance;
		public float m_savedShadowLuminance;
		public int m_savedHealth;
		public List<int> m_savedIgnoreDamageFrom;
		public Foot m_savedFootDown;
		public Hand m_savedHandUp;
		public bool m_savedFalling;
		public bool m_savedHitSides;
		public bool m_savedHitAbove;
		public bool m_savedHitBelow;
		public CollisionMaterial.eMaterialType m_savedCurrentFloorMaterial;
		public bool m_savedBeesAttacking;
		public int m_savedPatrolZoneSpline;
		public int m_savedInitialSpline;
		public SplinePositionState m_savedInitialSplinePosition;
		public bool m_savedInitialFacingRight;
		public Vector3 m_savedStartPositionCharacter;
		public int m_savedJumpPad;
		public JumpPadEdge m_savedJumpPadEdge;
		public int m_savedCurDoorReference;
		public List<int> m_savedFollowers;
		public int m_savedLowerPatrolZoneMarkerIndex;
		public int m_savedHigherPatrolZoneMarkerIndex;
		public bool m_savedHidden;
		public bool m_savedPauseAnimator;
		public bool m_savedRunning;
		public bool m_savedSneaking;
		public bool m_savedCrouching;
		public Vector3[] m_savedCharacterControllerVelocities;
		public bool m_savedOnGround;
		public int m_savedElevatorReference;
		public int m_savedCargoElevatorReference;
		public bool m_bSavedFacingRight;
		public bool m_savedPositioningOffSpline;
		public bool m_savedRotatingOffSpline;
		public bool m_savedGravityEnabled;
		public bool m_savedIKPositionLeftHandEnabled;
		public bool m_savedIKPositionRightHandEnabled;
		public bool m_savedIKPositionLeftFootEnabled;
		public bool m_savedIKPositionRightFootEnabled;
		public bool m_savedIKRotationLeftHandEnabled;
		public bool m_savedIKRotationRightHandEnabled;
		public bool m_savedIKRotationLeftFootEnabled;
		public bool m_savedIKRotationRightFootEnabled;
		public float m_savedIKPositionWeightLeftHand;
		public float m_savedIKPositionWeightRightHand;
		public float m_savedIKPositionWeightLeftFoot;
		public float m_savedIKPositionWeightRightFoot;
		public float m_savedIKRotationWeightLeftHand;
		public float m_savedIKRotationWeightRightHand;
		public float m_savedIKRotationWeightLeftFoot;
		public float m_savedIKRotationWeightRightFoot;
		public int m_savedIKGoalLeftHandRefernce;
		public int m_savedIKGoalRightHandRefernce;
		public int m_savedIKGoalLeftFootRefernce;
		public int m_savedIKGoalRightFootRefernce;
		public bool m_savedIKEnabled;
		public float m_savedIKOnWeightIncrement;
		public float m_savedIKOffWeightIncrement;
		public float m_savedIKWeight;
		public float m_savedIKOnNormalisedTime;
		public float m_savedIKOffNormalisedTime;
		public float m_savedIKOnBlendStartNormalisedTime;
		public float m_savedIKOffBlendFinishNormalisedTime;
		public float m_savedIKNormalisedTime;
		public int m_savedIKTargetState;
		public int m_savedSplineReference;
		public SplinePositionState m_savedSplinePositionState;
		public bool m_savedInCover;
		public bool m_savedInShadow;
		public bool m_savedCanKill;
		public bool m_savedResizeCharacterControllerSizeFromCurve;
		public int m_savedConnectingDoorReference;
		public Vector3 m_savedAverageVelocity;
		public CharacterPositionInfoState m_savedPositionInfoLastFrameState;
		public Vector3 m_savedPortalEnterPosition;
		public CharacterControllerState m_savedCharacterControllerState;
		public float m_savedAnimatorSpeed;
		public PositionInFollowerList m_savedPositionInFollowerList;
		public bool m_savedDeactivateWhenOffScreen;
		public bool m_savedAtInitialPosition;
		public DeathPlaneEventState m_savedDeathPlaneEffectState;
		public bool m_savedJAWMatchActive;
		public JAWMatchTarget m_savedJAWMatchTarget;
		public Vector3 m_savedTargetPosition;
		public int m_nSavedShadowZoneReference;
		public bool m_bSavedJAWTMActive;
		public float m_fSavedJAWTMScale;
		public bool m_bSavedWillFall;
		/// <summary>
		/// Nullable, so the saved state can record that no rotation is present as well as holding
		/// an actual rotation.
		/// </summary>
		public Quaternion? m_quatSavedGenerateBloodSplatterWithRoation;
		public Vector3? m_vecSavedImpusleToApplyToRagdoll;
		public bool m_bSavedCharacterIsRagdoll;
		public Vector3 m_vecSavedRagdollPosition;
		public Quaternion m_quatSavedRagdollRotation;
		public CharacterRagdollState m_cSavedCharacterRagdollState;
		public bool m_bSavedFellThroughTrapdoor;
		public bool m_bSavedCanBeShotBySlig;
		public bool m_bSavedDiedFromDeathPlane;
		public bool m_bSavedRagdollZapped;
		public Vector3 m_vecSavedColliderHitWallPoint;
		public int m_nSavedLiftHitTransform;
		public bool m_bSavedMustBeDeadToRagdoll;
		public bool m_bSavedJumpFallCheck;
		public Vector3 m_vecSavedLastLiftPosition;
		public bool m_bSavedSplineBoundSearchEnabled;
		public int m_nSavedDeathZapElectricGateTransform;
	}
	
	/// <summary>
	/// Returns true at the first hazard (electric gate, proximity mine, open trapdoor, grinder,
	/// checked in that order) whose obstacle-check point is on the character's current spline, lies
	/// within that hazard type's range plus fExtraDisplacement, and is faced by the character;
	/// fDistance then holds that distance, so the first match wins rather than the nearest.
	/// Example: character at 10, enabled gate controller at 12.5, gate range 3, no extra
	/// displacement: 2.5 &lt;= 3, and if IsFacing passes the method returns true with fDistance
	/// 2.5.
	/// </summary>
	public bool CheckForObstacle(out float fDistance, float fExtraDisplacement = 0.0f)
	{
		// Distance along the spline is only comparable between points on the same BezierSplineGO,
		// which is why every hazard below is first filtered by spline.
		float fCurrentDistance = SmartSplineController.m_position.DistanceFromStart;
		
		for (int i=0; i<ElectricGate.m_lstElectricGates.Count; i++)
		{
			ElectricGate cElectricGate = ElectricGate.m_lstElectricGates[i];
			if (cElectricGate.Enabled && cElectricGate.m_cObstacleCheckController != null && cElectricGate.m_cObstacleCheckController.BezierSplineGO == SmartSplineController.BezierSplineGO)
			{
				// Abs counts a hazard ahead or behind alike; IsFacing is what rules out the ones
				// behind.
				fDistance = Mathf.Abs(cElectricGate.m_cObstacleCheckController.m_position.DistanceFromStart - fCurrentDistance);
				
				if (fDistance <= m_fObstacleCheckRangeElectricGate + fExtraDisplacement && IsFacing(cElectricGate.transform.position))
				{
					return true;
				}
			}
		}
		
		for (int i=0; i<ProximityMine.m_lstProximityMines.Count; i++)
		{
			ProximityMine cProximityMine = ProximityMine.m_lstProximityMines[i];
			if (cProximityMine.Active && cProximityMine.m_cObstacleCheckController != null && cProximityMine.m_cObstacleCheckController.BezierSplineGO == SmartSplineController.BezierSplineGO)
			{
				fDistance = Mathf.Abs(cProximityMine.m_cObstacleCheckController.m_position.DistanceFromStart - fCurrentDistance);
				
				if (fDistance <= m_fObstacleCheckRangeProximityMine + fExtraDisplacement && IsFacing(cProximityMine.transform.position))
				{
					return true;
				}
			}
		}
	
		// Only open trapdoors count. The left marker matters only when the character is at or
		// before it along the spline, the right marker only when at or beyond it. Example: left
		// marker at 20, character at 18 gives distance 2; a character at 21 skips the left marker.
		for (int i=0; i<Trapdoor.m_lstTrapdoors.Count; i++)
		{
			Trapdoor cTrapdoor = Trapdoor.m_lstTrapdoors[i];
			if (cTrapdoor.m_bOpen)
			{
				if (cTrapdoor.m_cObstacleCheckMarkerLeft != null && SmartSplineController.BezierSplineGO == cTrapdoor.m_cObstacleCheckMarkerLeft.BezierSplineGO)
				{
					float fPos = cTrapdoor.m_cObstacleCheckMarkerLeft.m_position.DistanceFromStart;
					if (fCurrentDistance <= fPos)
					{
						fDistance = Mathf.Abs(fCurrentDistance - fPos);

						if (fDistance <= m_fObstacleCheckRangeTrapdoor + fExtraDisplacement && IsFacing(cTrapdoor.m_cObstacleCheckMarkerLeft.Position))
						{
							return true;
						}
					}
				}
				
				if (cTrapdoor.m_cObstacleCheckMarkerRight != null && SmartSplineController.BezierSplineGO == cTrapdoor.m_cObstacleCheckMarkerRight.BezierSplineGO)
				{
					float fPos = cTrapdoor.m_cObstacleCheckMarkerRight.m_position.DistanceFromStart;
					if (fCurrentDistance >= fPos)
					{
						fDistance = Mathf.Abs(fCurrentDistance - fPos);
						
						if (fDistance <= m_fObstacleCheckRangeTrapdoor + fExtraDisplacement && IsFacing(cTrapdoor.m_cObstacleCheckMarkerRight.Position))
						{
							return true;
						}
					}
				}
			}
		}
		
		for (int i=0; i<Grinder.m_lstGrinders.Count; i++)
		{
			Grinder cGrinder = Grinder.m_lstGrinders[i];
			// A slow grinder counts as a hazard only while its slow speed is above zero.
			if (cGrinder.State != Grinder.GrinderState.Slow || cGrinder.SlowSpeed > 0.0f)
			{
				// Grinders have no Enabled or Active test here; the state condition above is their
				// only filter before the spline and range checks.
				if (cGrinder.m_cObstacleCheckController != null && SmartSplineController.BezierSplineGO == cGrinder.m_cObstacleCheckController.BezierSplineGO)
				{
					fDistance = Mathf.Abs(fCurrentDistance - cGrinder.m_cObstacleCheckController.m_position.DistanceFromStart);
					
					if (fDistance <= m_fObstacleCheckRangeGrinder + fExtraDisplacement && IsFacing(cGrinder.transform.position))
					{
						return true;
					}
				}
			}
		}
	
		// An out parameter must be assigned on every path; Infinity makes "no hazard" compare as
		// farther than any range.
		fDistance = Mathf.Infinity;
		return false;
	}
	
	/// <summary>
	/// Casts down from pos for fRayLength against the jump pad layer. Facing right needs the pad's
	/// left edge to allow hang-hoist, facing left needs the right edge; on success it records the
	/// edge and its position as the hand match target, then enters the given state. It returns
	/// false on no hit, or when the chosen edge does not allow hanging. A hit with no JumpPad
	/// component reports characterError and also returns false.
	/// </summary>
	public bool SetJumpFromJumpPad(Vector3 pos, float fRayLength, JAWStateMachine.SMStates state)
	{
		RaycastHit hit;
		
		if( Physics.Raycast(pos, -Vector3.up, out hit, fRayLength, PhysicsMasks.JumpPadLayerMask) )
		{
			JumpPad = hit.collider.GetComponent<JumpPad>();
			if(JumpPad != null)
			{
				if(FacingRight)
				{
					if(JumpPad.CanHangHoistLeft)
					{
						m_eJumpPadEdge = JumpPadEdge.Left;
						m_vecMatchTargetHandPosition = JumpPad.LeftEdge.position;
						SetState(state);
						return true;
					}
				}
				else
				{
					if(JumpPad.CanHangHoistRight)
					{
						m_eJumpPadEdge = JumpPadEdge.Right;
						m_vecMatchTargetHandPosition = JumpPad.RightEdge.position;
						SetState(state);
						return true;
					}
				}
			}
			else
				characterError();
		}
		return false;
	}

	/// <summary>
	/// Treats the collider's transform as a platform centred on its position, localScale.x wide
	/// along its right axis, and picks the end the character faces. Edge is the character position
	/// moved along that axis to the end, so height and depth stay the character's own. Example:
	/// platform at origin, scale x 4, right +X, character at (1,2,0) facing +X: nRight (2,0,0),
	/// fDot 1, Edge (2,2,0).
	/// </summary>
	public void GetPlatformEdge(Collider collider, out Vector3 Edge)
	{
		Vector3 scale = collider.transform.localScale;
		Vector3 right = collider.transform.right;
		Vector3 platformMiddlePosition = collider.transform.position;
		Vector3 nLeft = scale.x * 0.5f * -right + platformMiddlePosition;
		Vector3 nRight = scale.x * 0.5f * right + platformMiddlePosition;

		float fDot;
		if(Vector3.Dot(transform.forward, right) >= 0f)
			fDot = Vector3.Dot(nRight - transform.position, right);
		else
			fDot = Vector3.Dot(nLeft - transform.position, right);
		
		Edge = transform.position + right * fDot;
	}

	/// <summary>
	/// Must run before CheckSameFloorLevel: it sets fJumpDistance (negated when facing left),
	/// fJumpAdjustment and the unadjusted landing hit fields that method reads.
	/// </summary>
	public void CalculateJumpPositions(float distance)
	{
		fJumpDistance = distance;

		float fCharacterHalfHeight = m_cCharacterController.height * 0.5f;
		float lt;
		float mt;
		float rt;
		
		// Check where the character would land horizontally to
		// the spline currently if he was a single point in space.

		// Then left and right by his radius.

		// This should give left, mid and right positions around
		// where character will land when falling.
		// Then check those against the static level.

		float fXOffset = m_cCharacterController.radius * 1.1f;		// the 1.1f is to make sure they only touch ledges
		// will touch both ledges if a small gap between them
		if(!FacingRight)
			fXOffset = -fXOffset;

		// fXOffset is already signed by facing, so lt is one offset behind the character in its
		// facing direction, mt is at the character and rt is one offset ahead.
		lt = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, -fXOffset).T;
		mt = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, 0.0f).T;
		rt = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, fXOffset).T;

		Vector3 vecFallLeftPoint = m_cSmartSplineController.BezierSplineGO.CalculatePoint(lt);
		// Each ray starts half the controller height above the transform's y and is one full
		// height long, so it finds floor from there down to half a height below the transform's y.
		vecFallLeftPoint.y = transform.position.y + fCharacterHalfHeight;

		Vector3 vecFallMidPoint = m_cSmartSplineController.BezierSplineGO.CalculatePoint(mt);
		vecFallMidPoint.y = transform.position.y + fCharacterHalfHeight;

		Vector3 vecFallRightPoint = m_cSmartSplineController.BezierSplineGO.CalculatePoint(rt);
		vecFallRightPoint.y = transform.position.y + fCharacterHalfHeight;

		RaycastHit HitLeft;
		RaycastHit HitMid;
		RaycastHit HitRight;
		bool bTestLeft = Physics.Raycast(vecFallLeftPoint, -Vector3.up, out HitLeft, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
		bool bTestMid = Physics.Raycast(vecFallMidPoint, -Vector3.up, out HitMid, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
		bool bTestRight = Physics.Raycast(vecFallRightPoint, -Vector3.up, out HitRight, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);

		// Get height back.
		vecFallLeftPoint.y = transform.position.y;
		vecFallMidPoint.y = transform.position.y;
		vecFallRightPoint.y = transform.position.y;

		// Zero when floor is under the middle point. When the middle misses, the landing shifts
		// ahead by fXOffset if the rear point also misses, or back by fXOffset if the rear point
		// hits. Example: radius 0.5 gives an offset of 0.55; facing right with only the rear ray
		// hitting gives -0.55.
		fJumpAdjustment = 0.0f;
		if(!bTestMid)
		{
			if(!bTestLeft)
			{
				// characters gonna jump to the right
				fJumpAdjustment = fXOffset;
			}
			else
			{
				// jump to the left
				fJumpAdjustment = -fXOffset;
			}
		}

		// The sign makes AddDistance move in the facing direction; CheckSameFloorLevel relies on
		// it through Mathf.Sign.
		if(!FacingRight)
			fJumpDistance = -fJumpDistance;

		// The landing point ignores fJumpAdjustment; CheckSameFloorLevel prefers its hit point as
		// the root target when it found floor.
		float fLerp = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, fJumpDistance).T;
		vecLandUnadjustedPosition = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fLerp);
		vecLandUnadjustedPosition.y = transform.position.y + fCharacterHalfHeight;
		
		bLandUnadjustedHit = Physics.Raycast(vecLandUnadjustedPosition, -Vector3.up, out cLandUnadjustedHit, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
	}

	/// <summary>
	/// Samples the landing spot at fJumpDistance plus fJumpAdjustment and one spline unit either
	/// side; Mathf.Sign gives ±1, so the spacing does not grow with jump length. Example:
	/// fJumpDistance -3 with no adjustment gives back -2, mid -3, front -4, so back is always the
	/// nearer point. Priority is mid floor to JumpState, then front floor to a plain jump or
	/// jump-pad hang, then back floor to a fall toward the edge.
	/// </summary>
	public bool CheckSameFloorLevel(JAWStateMachine.SMStates JumpState, JAWStateMachine.SMStates FallState, JAWStateMachine.SMStates HangState)
	{
		float fCharacterHalfHeight = m_cCharacterController.height * 0.5f;
		float fLeftLand = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, fJumpDistance + fJumpAdjustment - Mathf.Sign(fJumpDistance)).T;
		float fMidLand = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, fJumpDistance + fJumpAdjustment).T;
		float fRightLand = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, fJumpDistance + fJumpAdjustment + Mathf.Sign(fJumpDistance)).T;

		Vector3 vecLandLeftPoint = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fLeftLand);
		vecLandLeftPoint.y = transform.position.y + fCharacterHalfHeight;

		Vector3 vecLandMidPoint = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fMidLand);
		vecLandMidPoint.y = transform.position.y + fCharacterHalfHeight;

		Vector3 vecLandRightPoint = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fRightLand);
		vecLandRightPoint.y = transform.position.y + fCharacterHalfHeight;

		RaycastHit Back;
		bLandBackHit = Physics.Raycast(vecLandLeftPoint, -Vector3.up, out Back, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
		
		RaycastHit LandUnder;
		RaycastHit LandFront;
		bool bIsHitF = Physics.Raycast(vecLandMidPoint, -Vector3.up, out LandUnder, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
		bool bIsHitR = Physics.Raycast(vecLandRightPoint, -Vector3.up, out LandFront, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);

		// Get back height back.
		vecLandLeftPoint.y = transform.position.y;
		vecLandMidPoint.y = transform.position.y;
		vecLandRightPoint.y = transform.position.y;

		if(bLandBackHit || bIsHitF || bIsHitR)
		{
			if(bIsHitF)
			{
				// The unadjusted hit from CalculateJumpPositions wins when it exists; otherwise
				// the floor point under the adjusted middle sample is used.
				if(bLandUnadjustedHit)
					m_vecMatchTargetRootPosition = cLandUnadjustedHit.point;
				else
					m_vecMatchTargetRootPosition = LandUnder.point;

				SetState(JumpState, true);
				return true;
			}
			else if(bIsHitR)
			{
				// Raised a full controller height above the transform's y; it becomes either the
				// jump target or the ray origin for the jump-pad search, whose ray of the same
				// length reaches back down to the transform's y.
				vecLandRightPoint.y = transform.position.y + m_cCharacterController.height;
				if(HangState == JumpState)	// no jump pads, just jump
				{
					m_vecMatchTargetRootPosition = vecLandRightPoint;
					SetState(JumpState);
					return true;
				}
				else
				{
					// If no usable pad edge is found, the else-if chain means the back-floor
					// branch is never tried and the method returns false.
					if(SetJumpFromJumpPad(vecLandRightPoint, m_cCharacterController.height, HangState))
					{
						return true;
					}
				}
			}
			else if(bLandBackHit)
			{
				Vector3 Edge;
				GetPlatformEdge(Back.collider, out Edge);
				// The target sits just past the platform edge by 1.1 times the radius along
				// forward, the same margin used for fXOffset.
				m_vecMatchTargetRootPosition = Edge + transform.forward * m_cCharacterController.radius * 1.1f;
				SetState(FallState);
				return true;
			}
		}		
		return false;
	}
	
	/// <summary>
	/// True only when CheckForEdge reports an edge within teeter range and a downward ray one
	/// radius behind the character, against its facing direction, still finds floor, so the
	/// character is at an edge with ground under its back.
	/// </summary>
	public bool CanTeeter()
	{
		if(CheckForEdge(m_fTeeterRange, false))
		{
			RaycastHit hit;
			
			Vector3 vecPoint = Vector3.zero;
			if (FacingRight)
			{
				vecPoint = SmartSplineController.CalculatePointAlongSpline(-m_cCharacterController.radius);
			}
			else
			{
				vecPoint = SmartSplineController.CalculatePointAlongSpline(+m_cCharacterController.radius);
			}
			vecPoint.y = transform.position.y + m_cCharacterController.height * 0.5f;
			
			if( Physics.Raycast(vecPoint, -Vector3.up, out hit, m_cCharacterController.height, PhysicsMasks.FloorLayerMask) )
			{
				return true;
			}
		}
		return false;
	}

	#region Pause
    /// <summary>
    /// The upper body control is paused before the base pause runs, and is skipped when absent.
    /// </summary>
    public override void PauseObject()
    {
        // pause the upper body rotation
        if(m_cUpperBodyControl != null)
            m_cUpperBodyControl.PauseUpperBodyControl();

        base.PauseObject();
    }

    public override void UnPauseObject()
    {
        // unpause the upper body rotation
        if (m_cUpperBodyControl != null)
            m_cUpperBodyControl.UnPauseUpperBodyControl();

        base.UnPauseObject();
    }

    /// <summary>
    /// Creates the pause state on demand and stores the animator's current speed in it before
    /// setting the speed to zero; UnPauseAnimationSpeed restores that stored value.
    /// </summary>
    public void PauseAnimationSpeed()
    {
		if (m_cUpperBodyControl != null)
			m_cUpperBodyControl.PauseUpperBodyControl();

		if (m_cPauseState == null)
			m_cPauseState = new StateDrivenPauseState();

		StateDrivenPauseState pauseState = m_cPauseState as StateDrivenPauseState;

		if (m_cAnimator != null)
		{
		    pauseState.m_fAnimatorSpeed = m_cAnimator.speed;
		    m_cAnimator.speed = 0.0f;
		}

    }

	public void UnPauseAnimationSpeed()
	{
		// A running animator, with nonzero speed, is treated as not paused and left untouched;
		// with no animator the method still resumes upper body control and clears the state.
		if (m_cAnimator != null && m_cAnimator.speed != 0.0f)
			return;

		if (m_cUpperBodyControl != null)
			m_cUpperBodyControl.UnPauseUpperBodyControl();

		if (m_cPauseState == null)
			m_cPauseState = new StateDrivenPauseState();

		StateDrivenPauseState pauseState = m_cPauseState as StateDrivenPauseState;

		if (m_cAnimator != null)
		{
			m_cAnimator.speed = pauseState.m_fAnimatorSpeed;
		}
		// Clearing the pause state makes the next PauseAnimationSpeed start from a fresh one.
		m_cPauseState = null;
	}
	#endregion pause

	/// <summary>
	/// Sphere overlap test on the straight-line distance: true only when it is strictly less than
	/// the controller radius plus radius. Example: radii 0.5 and 0.3 at a distance of exactly 0.8
	/// give false.
	/// </summary>
	public bool FastProximityTest(Vector3 pos, float radius)
	{
		if ((pos - transform.position).magnitude < m_cCharacterController.radius + radius)
		{
			return true;
		}

		return false;
	}
}
