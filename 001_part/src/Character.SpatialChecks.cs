using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Character : JAWStateDriven
{
#region properties

    public bool TargetOnSameSplineType( Character cTarget )
    {
		if ( cTarget.SmartSplineController.BezierSplineGO != null )
        {
            if ( ( (this.SmartSplineController.BezierSplineGO.Type & BezierSplineGO.BezierSplineGOTypes.character) == BezierSplineGO.BezierSplineGOTypes.character &&
                   (cTarget.SmartSplineController.BezierSplineGO.Type & BezierSplineGO.BezierSplineGOTypes.character) == BezierSplineGO.BezierSplineGOTypes.character) ||
                 ( (this.SmartSplineController.BezierSplineGO.Type & BezierSplineGO.BezierSplineGOTypes.character) != BezierSplineGO.BezierSplineGOTypes.character &&
                   (cTarget.SmartSplineController.BezierSplineGO.Type & BezierSplineGO.BezierSplineGOTypes.character) != BezierSplineGO.BezierSplineGOTypes.character) )
            {
				 return true;
			}
		}
		
		return false;
    }
	
	public bool TargetOnHigherFloor( Character cTarget )
    {
		if ( ( (cTarget.SmartSplineController.BezierSplineGO) != null ) && ( (this.SmartSplineController.BezierSplineGO) != (cTarget.SmartSplineController.BezierSplineGO) ) ) // can't be on higher floor if on same floor ..
		{
			if ( (this.SmartSplineController.Position.y) < (cTarget.SmartSplineController.Position.y) ) // can't be on higher floor if lower down on screen ..
			{
            	return true;
			}
		}
		
		return false;
    }
	
	public bool TargetOnLowerFloor( Character cTarget )
    {
		if ( ( (cTarget.SmartSplineController.BezierSplineGO) != null ) && ( (this.SmartSplineController.BezierSplineGO) != (cTarget.SmartSplineController.BezierSplineGO) ) ) // can't be on lower floor if on same floor ..
		{
			if ( (this.SmartSplineController.Position.y) > (cTarget.SmartSplineController.Position.y) ) // can't be on lower floor if higher up on screen ..
			{
            	return true;
			}
		}
		
		return false;
    }
	
	public bool TargetOnSameFloor( Character cTarget )
    {
		if ( (cTarget.SmartSplineController.BezierSplineGO) != null )
        {
			if ( (this.SmartSplineController.BezierSplineGO) == (cTarget.SmartSplineController.BezierSplineGO) ) // always on same floor if on the same spline ..
			{
            	return true;
			}
			else
			{
				if ( Mathf.Abs( (this.SmartSplineController.Position.y) - (cTarget.SmartSplineController.Position.y) ) <= 0.15f ) // but maybe on the same floor anyway if on different splines ..
				{
            		return true;
				}
			}
		}

		return false;
    }
	
	public TargetFloor TargetFloorDifference( Character cTarget )
    {
		if ( (cTarget.SmartSplineController.BezierSplineGO) != null )
        {
			if ( (this.SmartSplineController.BezierSplineGO) == (cTarget.SmartSplineController.BezierSplineGO) ) // always on same floor if on the same spline ..
			{
            	return TargetFloor.TARGET_FLOOR_SAME;
			}
			else
			{
				float fPos = this.SmartSplineController.Position.y;
				float fTargetPos = cTarget.SmartSplineController.Position.y;
				float fDifference = Mathf.Abs( fPos - fTargetPos );

				if ( fDifference <= 0.15f ) // but maybe on the same floor anyway if on different splines ..
				{
            		return TargetFloor.TARGET_FLOOR_SAME;
				}

				if ( fPos < fTargetPos )
				{
					if ( (fDifference > (GameSettings.DistanceBetweenFloors-0.1f)) && (fDifference < (GameSettings.DistanceBetweenFloors+0.1f)) )
					{
						return TargetFloor.TARGET_FLOOR_ABOVE;
					}

					return TargetFloor.TARGET_FLOOR_HIGHER;					
				}
				else
				{
					return TargetFloor.TARGET_FLOOR_LOWER;					
				}
			}
		}

		return TargetFloor.TARGET_FLOOR_NOT_FOUND;		
    }
	
	public bool SplineOnSameFloor( BezierSplineGO cTargetSpline )
    {
		if ( (this.SmartSplineController.BezierSplineGO) != null )
		{
			if ( (this.SmartSplineController.BezierSplineGO) == cTargetSpline ) // always on same floor if on the same spline ..
			{
        		return true;
			}
			
			float fY = (this.SmartSplineController.BezierSplineGO.BezierCurveGOs[0].ControlPointPosition(0)).y;
			float fTargetY = cTargetSpline.BezierCurveGOs[0].ControlPointPosition(0).y;
			if ( Mathf.Abs( fY - fTargetY ) <= 0.1f )
			{
        		return true;
			}
		}
		
		return false;
    }
		
	public bool TargetOnFloorAbove( Character cTarget )
    {
		if ( ( (cTarget.SmartSplineController.BezierSplineGO) != null ) && ( (this.SmartSplineController.BezierSplineGO) != (cTarget.SmartSplineController.BezierSplineGO) ) ) // can't be on higher floor if on same floor ..
		{
			if ( (this.SmartSplineController.Position.y) < (cTarget.SmartSplineController.Position.y) ) // can't be on higher floor if lower down on screen ..
			{
				float fAbs = Mathf.Abs( (this.SmartSplineController.Position.y) - (cTarget.SmartSplineController.Position.y) );
				if ( (fAbs > (GameSettings.DistanceBetweenFloors-0.1f)) && (fAbs < (GameSettings.DistanceBetweenFloors+0.1f)) )
				{
            		return true;
				}
			}
		}
		
		return false;
    }

#endregion
	
#region functions
	
	/// <summary>
	/// Recomputes the on-screen, leaving-screen and near-screen flags from the camera viewport
	/// every call. It then may return early during a time-slice window, skipping the bounds-based
	/// flags below. Viewport coordinates run 0..1 across the visible screen, so values outside that
	/// range measure how many screen widths or heights away the character is.
	/// </summary>
	private void UpdateOnScreenFlags()
	{
		Camera cam = App.camera.camera;
		
		if ( (cam != null) && (CharacterController != null) )
		{
			// calculate visibility ..
			Vector3 vRadiusVector = cam.transform.right.normalized * CharacterController.radius; // - we only need radius vector in X-axis, because we don't bother checking the Y-axis, only X and ( Y for TopZ and BottomZ )
			// The top sample is offset by the radius towards camera-right and raised by the full
			// controller height. The bottom sample is offset by the radius towards camera-left.
			// Together they span the character's width and height in viewport space.
			Vector3 vTopZ = cam.WorldToViewportPoint(transform.position + vRadiusVector + (cam.transform.up.normalized * CharacterController.height));
			Vector3 vBottomZ = cam.WorldToViewportPoint(transform.position - vRadiusVector);
			
			// Overlap test: the character counts as on screen when any part of the span between
			// the bottom and top samples is inside 0..1 on both axes.
			m_bOnScreenFlag = (vBottomZ.x < 1f) && (vTopZ.x > 0.0f) && (vTopZ.y > 0.0f) && (vBottomZ.y < 1f);
			
			// m_bLeavingScreenFlag is used by Chase to slowdown ..
			m_bLeavingScreenFlag = (vBottomZ.x < 0.15f) && (!FacingRight) || (vTopZ.x > 0.85f) && (FacingRight) || (vTopZ.y > 1f) || (vBottomZ.y < 0f);
			
			// wider viewport margins ..
			m_bTimeSliceEffectsFarOffScreenFlag = (vBottomZ.x < 1f + TIME_SLICE_EFFECTS_FAR_OFF_SCREEN_OFFSETX) && (vTopZ.x > -TIME_SLICE_EFFECTS_FAR_OFF_SCREEN_OFFSETX) && (vTopZ.y > -TIME_SLICE_EFFECTS_FAR_OFF_SCREEN_OFFSETY) && (vBottomZ.y < 1f + TIME_SLICE_EFFECTS_FAR_OFF_SCREEN_OFFSETY);
			// Same overlap test widened by one screen in every direction (-1..2). This flag drives
			// the time-slice window below, so it switches on before the character becomes visible.
			m_bCloseToOnScreenFlag = (vBottomZ.x < 2f) && (vTopZ.x > -1f) && (vTopZ.y > -1f) && (vBottomZ.y < 2f);
		}
		else
		{
			// Without a camera or controller, every visibility flag reads false. The time-slice
			// logic below then treats the character as not near the screen.
			m_bOnScreenFlag = m_bLeavingScreenFlag = false;
			m_bCloseToOnScreenFlag = false;
		}	

		// .. only updated if m_bTimeSliceOnscreenUpdateEnable == true
		if ( m_bTimeSliceOnscreenUpdateEnable && (m_eType != Types.Abe) && (m_eType != Types.AbeElum) )
		{
			// The window is only re-armed when the near-screen flag changes. It is not re-armed on
			// every frame the flag stays the same.
			if ( m_bTimeSliceOnscreenUpdateFlag != m_bCloseToOnScreenFlag )
			{
				m_bTimeSliceOnscreenUpdateFlag = m_bCloseToOnScreenFlag; // m_bTimeSliceOnscreenUpdateFlag has changed, update animal ..

				// .. determine the m_bTimeSliceOnscreenUpdateTime from the distance to abe ..
				if ( m_bTimeSliceOnscreenUpdateFlag )
				{
					// Start the window at zero, or at a negative time for far-away characters,
					// which lengthens the window. The window ends once the timer passes 0.8 s.
					m_bTimeSliceOnscreenUpdateTime = 0f;
					float fSkipUpdateTime = Vector3.Distance( transform.position, App.abe.CentrePoint );
					// Distance is bucketed in steps of 8 units. For example, a distance of 30
					// gives n = 3, a start of -0.3 and a window of 1.1 s. Distances under 16 give
					// n <= 1, a start of 0 and a window of 0.8 s.
					int n = (int)(fSkipUpdateTime / TIME_SLICE_ONSCREEN_UPDATE_RANGE_INCREMENT_DIVISOR);
					if ( n > 8 ) 
					{
						// From a distance of 72 units up, the start is capped at -0.4, which gives
						// the longest window, 1.2 s.
						m_bTimeSliceOnscreenUpdateTime = -0.4f;
					}
					else if ( n > 1 )
					{
						m_bTimeSliceOnscreenUpdateTime = -((float)n*0.1f);
					}
				}

			}
		}

		// .. do not allow updates if visible onscreen ..
		if ( m_bTimeSliceOnscreenUpdateFlag )
		{
			// While the window is open, the method returns before the bounds checks. The
			// can-get-on-screen and far-off-screen freeze flags keep their previous values until
			// the window closes.
			m_bTimeSliceOnscreenUpdateTime += Time.deltaTime;
			if ( m_bTimeSliceOnscreenUpdateTime > TIME_SLICE_ONSCREEN_UPDATE_FAR_DELAY )
			{
				m_bTimeSliceOnscreenUpdateFlag = false;
			}
			else
			{
				return;
			}
		}
		
		// - allow GetOnScreen to be disabled, because GetOnScreen will force a re-locate of the animal should it step outside of the bounds of its last spline .. this can be bad because if the animal is on a paired background spline, then reverse direction whilst outside the screen will
		// inadvertantly cause it to re-locate to its pair spline, when the animal is not supposed to actually swap sides and be bounded by the other spline properties .. 
		// - thus, have to create a separate flag, m_bCanGetOnScreenFlag, that is disable-able, to be used when rendering the animal onto the camera ..			

		// new proper bounds getter ..
		Bounds b;
		// Only subclasses that override GetActiveBounds and return true get real bounds-based
		// flags. Otherwise the defaults further down are used.
		if ( GetActiveBounds(out b) )
		{
			m_bTimeSliceDetectActiveBounds = true;

			Vector3 u = cam.WorldToViewportPoint(b.center + b.extents);
			Vector3 d = cam.WorldToViewportPoint(b.center - b.extents);
			// Bounds overlap test with a quarter-screen margin (-0.25..1.25). This is slightly
			// looser than the plain on-screen test above.
			m_bCanGetOnScreenFlag = (d.x < 1.25f) && (u.x > -0.25f) && (u.y > -0.25f) && (d.y < 1.25f);
			
			bool bUpdateFreezeFlag = false;
			if ( m_bTimeSliceFarOffScreenFreezeEnable )
			{
				bool bLastTimeSliceFarOffScreenFreezeFlag = m_bTimeSliceFarOffScreenFreezeFlag;
				// "Far off screen" means at least two screen widths or heights beyond an edge (d >
				// 3 or u < -2).
				m_bTimeSliceFarOffScreenFreezeFlag = (d.x > 1f + TIME_SLICE_FAR_FREE_SCREEN_OFFSET) || (u.x < -TIME_SLICE_FAR_FREE_SCREEN_OFFSET) || (u.y < -TIME_SLICE_FAR_FREE_SCREEN_OFFSET) || (d.y > 1f + TIME_SLICE_FAR_FREE_SCREEN_OFFSET);
				
				if ( m_bTimeSliceFarOffScreenFreezeFlag )
				{
					// Counts consecutive far-off-screen evaluations. Any evaluation that is not
					// far off screen resets the count to zero.
					m_bTimeSliceFarOffScreenFreezeCount++;
				}
				else
				{
					m_bTimeSliceFarOffScreenFreezeCount = 0;
				}
		    } 
			else
			{
				m_bTimeSliceFarOffScreenFreezeFlag = false;
			}
		}
		else
		{
			// Without active bounds, the character is allowed onto the screen and is never treated
			// as frozen.
			m_bTimeSliceDetectActiveBounds = false;
			
			if ( m_bTimeSliceOnscreenUpdateEnable )
			{
				m_bTimeSliceOnscreenUpdateFlag = false; // if we cannot get active bounds, then there is no point in having frequent updates ..
			}
			
			// use defaults ..
			m_bCanGetOnScreenFlag = true;
			m_bTimeSliceFarOffScreenFreezeFlag = false;
			m_bTimeSliceFarOffScreenFreezeCount = 0;
		}
    }
	
	/// <summary>
	/// Base version reports no active bounds, with an empty Bounds value. Subclasses override this
	/// to return their own bounds and true.
	/// </summary>
	public virtual bool GetActiveBounds( out Bounds b )
	{
		// -- override in child classes ..
		b = new Bounds();
		return false;
	}
	
	protected void CrossfadeToState2RandomTime(int m_nStateHash)
	{
		// Crossfades over 0.1 on layer 0, starting the target state at a random normalised time in
		// 0..1. This desynchronises characters that play the same animation.
		Animator.CrossFade ( m_nStateHash, 0.1f, 0, UnityEngine.Random.Range(0f, 1f) );
	}
	
	//
	// elevator
	//
	
	// Made these functions to make the code a little easier to read.
	public bool WaitingOnElevator()
	{
		// Using but not yet riding the elevator.
		if(UsingElevator() && !RidingElevator())
			return true;
		return false;
	}
	
	public bool MovedOffOnElevator()
	{
		// Both using and riding the elevator.
		if(UsingElevator() && RidingElevator())
			return true;
		return false;
	}
	
	public bool LeftElevator()
	{
		// Neither using nor riding the elevator.
		if(!UsingElevator() && !RidingElevator())
			return true;
		return false;
	}
	
	
	
	//
	// zap death
	//
	
	protected void SetDeathZapPosition(Transform cKilledBy, bool bRagdollZapped = false)
	{
		// On a normal zap, the character keeps its own height and snaps to the killer's x and z. A
		// ragdoll zap takes the killer's full position, including its height.
		if(!bRagdollZapped)
		{
			// fix pos ..
			m_vecDeathZapPosition = new Vector3(cKilledBy.position.x, this.transform.position.y, cKilledBy.position.z);
		}
		else
		{
			// fix pos ..
			m_vecDeathZapPosition = new Vector3(cKilledBy.position.x, cKilledBy.position.y, cKilledBy.position.z);
		}
		
		// Requires the killer's parent to exist. The gate may come back null if that parent has no
		// ElectricGate component.
		m_cDeathZapElectricGate = cKilledBy.parent.GetComponent<ElectricGate>();
		transform.position = m_vecDeathZapPosition;
		// The transform was just moved, so the spline controller must search again to re-attach to
		// the spline at the new position.
		this.SmartSplineController.Search(true, true, false, false);
		
		// Stops animator root motion from moving the character away from the fixed zap position.
		ApplyAnimatorDelta = false;
	}
	
	// walk run and crebble
	
	protected bool SkiddingIsEnabled()
	{
		// basically, skidding is disabled if we havent achieved our initial boost ..
		if ( fMovementAnimator >= m_fEnableSkidSpeed )
		{
			// Skidding is allowed once the movement blend has reached m_fEnableSkidSpeed.
			return true;
		}
		
		return false;
	}
	
	protected bool HitWallIsEnabled()
	{
		// Hitting a wall only counts once the character has run at least m_fEnableHitWallDistance.
		if ( m_fDistanceMovedWhileRunning >= m_fEnableHitWallDistance )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks for a drop ahead in the facing direction and, for AbeElum or Slog, switches to their
	/// fall state. The check runs at most once until m_bJumpFallCheck is cleared elsewhere.
	/// </summary>
	public void CheckFall()
	{
		if ( m_bJumpFallCheck ) // fix for high speed moving platforms ..
		{
			return;
		}
		// The flag is set before any raycasting, so repeated calls in the same jump or fall do
		// nothing.
		m_bJumpFallCheck = true;
		
		// Rays start half the controller height above the feet and are cast the full height
		// downwards. That detects floor down to half a height below the feet.
		float fRaycastStartHeightOffset = m_cCharacterController.height * 0.5f;
		float fForwardDistanceOffset = m_cCharacterController.radius * 1f;
		if ( !FacingRight )
		{
			// The offset is negated when facing left, so the "right" sample below is always the
			// one ahead of the character.
			fForwardDistanceOffset = -fForwardDistanceOffset;
		}
		
		// - extend the distance we check to the foward based on our movement speed, allowing for twice the movespeed to heighten our chances of detecting ground below us (on target) ..
		fForwardDistanceOffset *= (fMovementAnimator*0.5f * TIME_SLICE_OFFSCREEN_WAIT + TIME_SLICE_OFFSCREEN_WAIT);
		
		// now we have a lateral offset distance, we need to calculate the current spline position offset by this distance ..
		float fDistanceOffsetLeft = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, -fForwardDistanceOffset).T;
		// Spline sample points are found by distance along the spline, not by world x, so they
		// follow curved paths.
		float fDistanceOffsetCentre = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, 0 ).T;
		float fDistanceOffsetRight = m_cSmartSplineController.BezierSplineGO.AddDistance(m_cSmartSplineController.m_position, fForwardDistanceOffset).T;

		// then get the 3 spline offset points we will check - left, centre, right ..		
        Vector3 vLeftEdge = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistanceOffsetLeft);
		// Only the height of each sample is replaced. Its x and z stay on the spline.
		vLeftEdge.y = transform.position.y + fRaycastStartHeightOffset;
		
        Vector3 vCentre = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistanceOffsetCentre);
		vCentre.y = transform.position.y + fRaycastStartHeightOffset;
		
        Vector3 vRightEdge = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistanceOffsetRight);
		vRightEdge.y = transform.position.y + fRaycastStartHeightOffset;		

		// now we can check ..
		RaycastHit hitInfoLeft = new RaycastHit();
		RaycastHit hitInfoCentre = new RaycastHit();
		RaycastHit hitInfoRight = new RaycastHit();
		int nMask = PhysicsMasks.FloorLayerMask;
		// Only floor-layer colliders count as ground.
		bool bLeft = Physics.Raycast(vLeftEdge, -Vector3.up, out hitInfoLeft, m_cCharacterController.height, nMask);
		bool bCentre = Physics.Raycast(vCentre, -Vector3.up, out hitInfoCentre, m_cCharacterController.height, nMask);
		bool bRight = Physics.Raycast(vRightEdge, -Vector3.up, out hitInfoRight, m_cCharacterController.height, nMask);

		// Resets the sample heights to foot level after casting. The hit results are already
		// stored.
		vLeftEdge.y = transform.position.y;
		vCentre.y = transform.position.y;
		vRightEdge.y = transform.position.y;

		// if we intersected, then no fall, not going to prove this now, but i think one of these cases is true:
		//  (a) we didnt intersect because we arent running on an appropriate surface type ..
		//  (b) we didnt intersect because we are about to "off board" and into a different spline zone ..
		if ( bRight == false )
		{
			// fall ..
			if ( this is AbeElum )
			{
				// fall ..
				ReInitStateMachine(SMStates.AbeElumFall);
			}
			else if ( this is Slog )
			{
				Slog cSlog = gameObject.GetComponent<Slog>();
				cSlog.m_bFallStraightDown = true;
				// The Slog is flagged to fall straight down before its state machine is reset into
				// the fall state.
				ReInitStateMachine(SMStates.SlogBrainlessFall);
			}
		}
		
		// .. otherwise, proceed as normal ..
	}

		// to mak eit easier to grab setters and getters - These are used for both rn and sneak
		private float GetAnimatorParameter(bool bAnimatorSpeedParameter)
		{
			// The flag selects which blend value is read. false selects fMovementAnimator and true
			// selects fSpeedAnimator.
			bool bIsSneak = true;
			bool bMovement = bAnimatorSpeedParameter;
			
			// -
			if(bMovement == false)
				return fMovementAnimator;
			else if(bMovement == bIsSneak)
				return fSpeedAnimator;
			else
				return -1;
		}
		/// <summary>
		/// Same selection as GetAnimatorParameter: false writes fMovementAnimator and true writes
		/// fSpeedAnimator.
		/// </summary>
		private void SetAnimatorParameter(bool bAnimatorSpeedParameter, float fValue)
		{
			bool bIsSneak = true;
			bool bMovement = bAnimatorSpeedParameter;
			
			// -
			if(bMovement == false)
				fMovementAnimator = fValue;
			else if (bMovement == bIsSneak)
				fSpeedAnimator = fValue;
			
		}
		
	/// <summary>
	/// Lowers the selected blend value at m_fMovementBlend per second, clamped so it never drops
	/// below fMovementMin. Call this every frame.
	/// </summary>
	protected void BlendFromRun( float fMovementMin = 0.0f, bool bAnimatorSpeedParameter = false)
	{
		float fMovementAnimator = GetAnimatorParameter(bAnimatorSpeedParameter);
		
		// smoothly blend between movement states ..
		fMovementAnimator -= m_fMovementBlend * Time.deltaTime;
		if ( fMovementAnimator < fMovementMin )
		{
			fMovementAnimator = fMovementMin;
		}
		
		SetAnimatorParameter(bAnimatorSpeedParameter, fMovementAnimator);
	}

	/// <summary>
	/// Raises the selected blend value at m_fMovementBlend per second, clamped at fMovementMax.
	/// </summary>
	protected void BlendToRun( float fMovementMax = 1.0f, bool bAnimatorSpeedParameter = false)
	{
		
		float fMovementAnimator = GetAnimatorParameter(bAnimatorSpeedParameter);
		
		// smoothly blend between movement states ..
		fMovementAnimator += m_fMovementBlend * Time.deltaTime;
		if ( fMovementAnimator > fMovementMax )
		{
			fMovementAnimator = fMovementMax;
		}
		
		SetAnimatorParameter(bAnimatorSpeedParameter, fMovementAnimator);
	}

	/// <summary>
	/// Lowers fMovementAnimator at the overdrive rate and never lets it go below the given maximum
	/// run value.
	/// </summary>
	protected void BlendFromOverdrive( float m_fMovementMax )
	{
		float fMovementAnimator = this.fMovementAnimator;
		
		// smoothly blend between movement states ..
		fMovementAnimator -= m_fMovementBlendOverdrive * Time.deltaTime;
		if ( fMovementAnimator < m_fMovementMax )
		{
			fMovementAnimator = m_fMovementMax;
		}
		
		this.fMovementAnimator = fMovementAnimator;
	}

	/// <summary>
	/// Raises fMovementAnimator at the overdrive rate, clamped at fMovementOverdrive.
	/// </summary>
	protected void BlendToOverdrive( float fMovementOverdrive )
	{
		float fMovementAnimator = this.fMovementAnimator;
		
		// smoothly blend between movement states ..
		fMovementAnimator += m_fMovementBlendOverdrive * Time.deltaTime;
		if ( fMovementAnimator > fMovementOverdrive )
		{
			fMovementAnimator = fMovementOverdrive;
		}
			
		this.fMovementAnimator = fMovementAnimator;
	}
	
	// - blend the sneak modifier ..		
	protected void BlendFromSneak( float fSneakModifierMax = 1.0f )
	{
		float fMovementAnimator = this.fSneakModifierAnimator;
				
		// smoothly blend between movement states ..
		fMovementAnimator += m_fMovementBlend * Time.deltaTime;
		if ( fMovementAnimator > fSneakModifierMax )
		{
			fMovementAnimator = fSneakModifierMax;
		}
		
		this.fSneakModifierAnimator = fMovementAnimator;
	}
	
	/// <summary>
	/// Entering sneak lowers the sneak modifier towards fSneakModifierMin, at the same rate as the
	/// walk and run blends.
	/// </summary>
	protected void BlendToSneak( float fSneakModifierMin = 0.0f )
	{
		float fMovementAnimator = this.m_fSneakModifierAnimator;
		
		// smoothly blend between movement states ..
		fMovementAnimator -= m_fMovementBlend * Time.deltaTime;
		if ( fMovementAnimator < fSneakModifierMin )
		{
			fMovementAnimator = fSneakModifierMin;
		}
		
		this.fSneakModifierAnimator = fMovementAnimator;
	}
	
	/// <summary>
	/// Run speed is reached at the fraction m_fRunThreshold of fMovementMax. For example, a
	/// threshold of 0.9 with a maximum of 2 gives run speed at 1.8.
	/// </summary>
	protected bool AtRunSpeed( float fMovementMax = 1.0f )
	{
		// .. approaching maximum ground speed ..
		if ( fMovementAnimator >= (fMovementMax * m_fRunThreshold) )
		{
			return true;
		}
		
		return false;
	}
	
	// - COLLIDER CHECK ..
	protected List<Collider> TransformWithinColliderBounds( List<Collider> lstColliders )
	{
		List<Collider> lstValids = new List<Collider>();
		
		// cycle through colliders ..
		for ( int i = 0; i < lstColliders.Count; i++ )
		{
			// .. check if the character is within the bounds of the collider ..
			if ( lstColliders[i].bounds.Intersects(m_cCharacterController.bounds) )
			{
				// .. if within, add the list to the collider ..
				lstValids.Add(lstColliders[i]);
			}
		}
		
		
		return lstValids;
	}
	
	// - GROUNDED ..
	public void Ground()
	{
		RaycastHit hitInfo = new RaycastHit();
		Vector3 vecRaycastStart = transform.position;
		vecRaycastStart.y += m_cCharacterController.height;		
		int nMask = PhysicsMasks.FloorLayerMask;
		
		if ( Physics.Raycast(vecRaycastStart, -Vector3.up, out hitInfo, Mathf.Infinity, nMask) )
		{
			// The 0.01 raise keeps the feet just above the hit surface.
			transform.position = new Vector3( transform.position.x, hitInfo.point.y + 0.01f /* tiny raise fix */, transform.position.z );
			m_bOnGround = true;
		}
	}
	
        public bool IsRunning { get { return m_bRunning; } }

        public bool IsSneaking { get { return m_bSneaking; } }

        public bool IsCrouching { get { return m_bCrouching; } }

        /// <summary>
        /// Walking is the state where none of the running, sneaking or crouching flags is set.
        /// </summary>
        public bool IsWalking
        {
            get
            {
                if ( !m_bRunning && !m_bSneaking && !m_bCrouching )
                {
                    return true;
                }
                
                return false;
            }
        }
	
		// m_fForwardRunMultiplier / 4 is the minimum requirement for being close enough to the ground, as this animator speed will be low enough to slide on the ground on this surface for 0.0625 seconds ..
		// at design, height was 0.95, so InitialFallVelocity = (-9.80665 * 0.25)
		protected float InitialFallVelocity { get { return ( GameSettings.getInstance().m_CharacterGravity * 0.25f ); } }

	        /// <summary>
	        /// Middle of the controller's height above the transform position, which sits at the
	        /// feet.
	        /// </summary>
	        public override Vector3 CentrePoint { get { return new Vector3( transform.position.x, transform.position.y + (m_cCharacterController.height * 0.5f), transform.position.z ); } }
	        /// <summary>
	        /// While a ragdoll is attached, the ragdoll's spline controller is checked instead of
	        /// the character's own.
	        /// </summary>
	        public override bool HasValidSplineController
		{
			get
			{
				// HOTFIX - temp fix for saving / loading KAK - could not find spline controller because he was dying and ended up collapsing into ground in ragdoll mode ..
				
				if ( m_cCharacterRagdoll )
				{
					return m_cCharacterRagdoll.m_cSmartSplineController != null && m_cCharacterRagdoll.m_cSmartSplineController.BezierSplineGO != null;
				}
				
				return m_cSmartSplineController != null && m_cSmartSplineController.BezierSplineGO != null;
			}
		}

    #endregion
	
	#region utility

		/// <summary>
		/// Only checks straight up from the feet for floor or wall within the desired height.
		/// </summary>
		protected bool CanFit( float fDesiredCapsuleHeight )
		{
			// Floor and wall layers together.
			int layermask = PhysicsMasks.CombinePhysicsMasks(new int[] { PhysicsMasks.FloorLayerMask, PhysicsMasks.WallLayerMask });
			if ( Physics.Raycast(transform.position, Vector3.up, fDesiredCapsuleHeight, layermask) )
			{
				return false;
			}
			return true;
		}
		
        /// <summary>
        /// Checks for headroom above, then looks fDistance along the spline in the facing direction
        /// for space at the desired head height.
        /// </summary>
        protected bool CanFit( float fDesiredCapsuleHeight, float fDistance )
        {
		    // which colliders do we care about colliding with ?
		    int layermask = PhysicsMasks.CombinePhysicsMasks(new int[]{PhysicsMasks.FloorLayerMask, PhysicsMasks.WallLayerMask});
		
		    // from roots to head (abe height), is there anything overhead that would stop us from increase our height ..
		    // from halfway to our desired head height, do raycasts to calculate if theres enough space to increase our lateral width (manually calculated until this functionality is wrapped in moto), if so, we can activate ...
		    if ( Physics.Raycast( transform.position, Vector3.up, fDesiredCapsuleHeight, layermask) )
		    {
			    return false;
		    }
		
		    Vector3 vecBaseHeightOffset = transform.position;
		    vecBaseHeightOffset.y += fDesiredCapsuleHeight;
		    // The direction points from the feet to a point on the spline, so it follows the
		    // spline's curve instead of the transform's forward.
		    Vector3 vecForwardTowardsPoint = Vector3.zero;
			if ( FacingRight )
			{
				vecForwardTowardsPoint = m_cSmartSplineController.CalculatePointAlongSpline(fDistance) - transform.position;
			}
			else
			{
				vecForwardTowardsPoint = m_cSmartSplineController.CalculatePointAlongSpline(-fDistance) - transform.position;
			}
			
			// The forward ray is cast from the desired head height. If it is clear, the character
			// fits.
			if ( Physics.Raycast( vecBaseHeightOffset, vecForwardTowardsPoint, fDistance, layermask) )
			{
				// from our roots and slightly forward towards the front most point of the BezierSplineGO, is there a floor or wall that is a close incline ? is there anything close in front of us, should there be 
				// then we cannot become taller ...
				vecBaseHeightOffset = transform.position;
				// When blocked at head height, the same direction is tested again from half the
				// current height. Being blocked there as well returns true, and being clear there
				// returns false.
				vecBaseHeightOffset.y += m_cCharacterController.height * 0.5f;
				if ( Physics.Raycast( vecBaseHeightOffset, vecForwardTowardsPoint, fDistance, layermask) )
				{
					return true;
				}
				
				return false;
			}
		
            return true;
        }

        /// <summary>
        /// Initialisation from enter, execute and exit callbacks. Type, height offset and the
        /// spline bounds are set up before the state machine init, so the states can use them.
        /// </summary>
        protected void Init(System.Action cEnter, System.Action cExecute, System.Action cExit, Types eType, float fHeightOffset, bool bLockRotationToSpline = true)
        {
			// store ..
			m_fHeightOffset = fHeightOffset;
			m_eType = eType;
			
			// init freee flall position for riding off platforms ..
			m_vecFreefallPosition = new Vector3(); // why not have freefall initially disable by not assigning a position to begin with ..

			// initialise really early ..
			InitSmartSplineControllerAABB();
			// Characters without a spline controller skip the spline search.
			if ( m_cSmartSplineController != null ) // convo2 curtain does not need this ..
	            		m_cSmartSplineController.Search(true, true, bLockRotationToSpline,false);

            		Init(cEnter, cExecute, cExit);
			
			// store ..
			if ( m_cCharacterController != null )
			{
				// Keeps the controller's initial size so it can be restored after resizing.
				m_fHeight = m_cCharacterController.height;
				m_fRadius = m_cCharacterController.radius;
			}
        }
		
        /// <summary>
        /// Same as above, but builds the state machine from a state dictionary. The component
        /// references are cached here first.
        /// </summary>
        protected void Init(Dictionary<SMStates, JAWState> dictStates, SMStates eInitialState, Types eType, float fHeightOffset = 0.0f, bool bLockRotationToSpline = true)
        {
            // store ..
            m_fHeightOffset = fHeightOffset;
            m_eType = eType;

            // cache ..
            m_cCharacterController = GetComponent<CharacterController>();
            m_acSkinnedMeshRenderer = GetComponentsInChildren<SkinnedMeshRenderer>();
            m_acRenderers = GetComponentsInChildren<Renderer>();

            // init freee flall position for riding off platforms ..
            m_vecFreefallPosition = new Vector3(); // why not have freefall initially disable by not assigning a position to begin with ..

            // initialise really early ..
            m_cSmartSplineController = GetComponent<SmartSplineController>();
			InitSmartSplineControllerAABB();
			if ( m_cSmartSplineController != null ) // convo2 curtain does not need this ..
		           	m_cSmartSplineController.Search(true, true, bLockRotationToSpline,false);

            Init(dictStates, eInitialState);
			
			// store ..
			if ( m_cCharacterController != null )
			{
				m_fHeight = m_cCharacterController.height;
				m_fRadius = m_cCharacterController.radius;
			}
        }
		
		/// <summary>
		/// Sets up the spline bounds and updates them immediately from the controller bounds.
		/// </summary>
		private void InitSmartSplineControllerAABB()
		{
			// - this wraps all of the calls to abstract initialisation of SmartSplineController's axis-aligned-bounding-box from instantiation and forced re-initialisation ..		
			if ( m_cSmartSplineController == null ) // convo2 curtain does not need this ..
				return;
			m_cSmartSplineController.InitAABB();
			
			// - force an initial update ..
			UpdateSmartSplineControllerAABB();
		}
		
		private void UpdateSmartSplineControllerAABB()
		{
			// - check if within capsule first, then perform spline bounds checks ..
			m_cSmartSplineController.ResetAABB( m_cCharacterController.bounds ); // needs this because we only consider the portion of the spline within which we are currently located - can be expanded on ..
		}
		
		/// <summary>
		/// True only when the position lies strictly in front of the transform (positive dot
		/// product). A position exactly level with it, or the character's own position, gives
		/// false.
		/// </summary>
		public bool IsFacing(Vector3 vecPosition)
		{
			// habasically, this should always return true - because the players are always in exactly the same forward facing manner as the spline ..?
			Vector3 vecTowardsPlayerFromCharacter = (vecPosition - transform.position).normalized;
			float fDot = Vector3.Dot ( vecTowardsPlayerFromCharacter, transform.forward );
			
			// cannot be facing at all if the dot calculation return negative - we are already by definition at a forward facing direction of 1, so will either be 0 or positive (0 - 1) for being facing or not facing the target position ..
			if ( fDot > 0.0f )
			{
				return true;
			}
			
			return false;
		}
		
        public bool IsFacing(Transform cTransform)
        {
			// A null transform gives false.
			if ( cTransform != null )
			{
				// habasically, this should always return true - because the players are always in exactly the same forward facing manner as the spline ..
				Vector3 vecTowardsPlayerFromCharacter = (cTransform.position - transform.position).normalized;
				if ( Vector3.Dot ( vecTowardsPlayerFromCharacter, transform.forward ) > 0.0f )
				{
					return true;
				}
			}
			
            return false;
        }
		
        protected bool WithinRangeOnSpline(SmartSplineController cTargetPlayerController, float fRangeMin, float fRangeMax)
        {
			// DistanceFromStart values can only be compared on the same spline. Different splines
			// give false.
			if ( this.SmartSplineController.BezierSplineGO == cTargetPlayerController.BezierSplineGO ) // easy elminiation of some cases - optimisation, because if they are not on the same spline then local T values mean nothing anyway ..
			{
		            float fDifference = Mathf.Abs( this.SmartSplineController.m_position.DistanceFromStart - cTargetPlayerController.m_position.DistanceFromStart );
		
		            // Both range ends are inclusive.
		            if ( fDifference >= fRangeMin && fDifference <= fRangeMax )
		            {
		                return true;
		            }
			}
			
            return false;
        }

        public bool PlayerOnSameLayer()
        {
            BezierSplineGO cPlayerSplineGO = App.getInstance().m_Abe.GetComponent<SmartSplineController>().BezierSplineGO;
            // Reads the player's spline through App, which requires this character's spline to be
            // non-null once its controller exists.
            if ( cPlayerSplineGO != null && m_cSmartSplineController != null && m_cSmartSplineController.BezierSplineGO.BackgroundLayer == cPlayerSplineGO.BackgroundLayer )
            {
                return true;
            }

            return false;
        }

        public bool OnSameLayer(Transform cTransform)
        {
            // The target must carry a BezierSplineGOController, otherwise the result is false.
            BezierSplineGOController cBezierSplineGOController = cTransform.GetComponent<BezierSplineGOController>();
            if ( cBezierSplineGOController != null )
            {
                BezierSplineGO cTargetSplineGO = cTransform.GetComponent<BezierSplineGOController>().BezierSplineGO;
                if ( cTargetSplineGO != null && m_cSmartSplineController.BezierSplineGO != null && cTargetSplineGO.BackgroundLayer == m_cSmartSplineController.BezierSplineGO.BackgroundLayer )
                {
                    return true;
                }
            }

            return false;
        }
		
        protected bool PlayerOnSameFloor()
        {
			// hack temp
			Transform cTransform = App.Player.transform;
			
			// Signed difference. A player any distance below counts as "same floor", and a player
			// above must be less than a floor spacing minus the tolerance higher.
			float fDifference = (cTransform.position.y - transform.position.y);
			if ( fDifference < (GameSettings.DistanceBetweenFloors-m_fFloorTolerance) )
            		{
                		return true;
            		}

            		return false;
        	}

	    /// <summary>
	    /// Casts down from both characters up to one floor spacing and compares the floor heights
	    /// hit. Both rays must hit, and the heights must be within m_fFloorTolerance of each other.
	    /// </summary>
	    public virtual bool OnSameFloor(Transform cTransform)
	    {
		    if ( cTransform != null )
		    {
				int nMask = PhysicsMasks.FloorLayerMask;
			
				// .. check if player is stood on the ground ! ..
				RaycastHit hitInfoLocal = new RaycastHit();
				Vector3 vecCharacterControllerHalfway = transform.position;
				if ( m_bOnGround ) // if the source is on the ground, the raycast position should be adjusted to make sure we are actually touching the floor ourselves ! - fix z-target-through issue ..
					vecCharacterControllerHalfway.y += m_cCharacterController.height * 0.5f;			
				if ( Physics.Raycast(vecCharacterControllerHalfway, -Vector3.up, out hitInfoLocal, GameSettings.DistanceBetweenFloors, nMask) )
				{
					// .. check if player is stood on the ground ! ..
					RaycastHit hitInfoTarget = new RaycastHit();
					Vector3 vecTargetPosition = cTransform.position;
					if ( (cTransform.GetComponent<Character>() != null) && cTransform.GetComponent<Character>().m_bOnGround ) // if the target is already on the ground, the offset in height must be in effect - fix for clipping into a wall if target is two-floors above ..
						vecTargetPosition.y += cTransform.GetComponent<CharacterController>().height * 0.5f;					
					if ( Physics.Raycast(vecTargetPosition, -Vector3.up, out hitInfoTarget, GameSettings.DistanceBetweenFloors, nMask) )
					{
						// Compares the hit points, not the transforms, so characters in mid-air
						// resolve to the floor below them.
						if ( Mathf.Abs( hitInfoLocal.point.y - hitInfoTarget.point.y) <= m_fFloorTolerance )
						{
							return true;
						}
					}
				}
			}
			
			return false;
	    }

        public bool IsAbove(Transform cTransform)
        {
            // Above by more than the tolerance.
            if ( (transform.position.y + m_fFloorTolerance) < cTransform.position.y )
            {
                return true;
            }

            return false;
        }
		
        public bool IsAboveOnSameFloor(Transform cTransform)
        {
			// The target's y must exceed this character's y minus the tolerance. The gap must also
			// be under one floor spacing.
			if ( (transform.position.y - m_fFloorTolerance) < cTransform.position.y )
			{
				if ( Mathf.Abs(transform.position.y - cTransform.position.y) < GameSettings.DistanceBetweenFloors )
				{
		            	return true;
				}
			}

            return false;
        }

        /// <summary>
        /// The target must be higher. It passes if the floor raycasts find the two floors within
        /// one spacing plus the tolerance, or if the raw height gap exceeds one spacing minus the
        /// tolerance.
        /// </summary>
        public bool OnFloorAbove(Transform cTransform)
        {
            if ( transform.position.y < cTransform.position.y )
            {
                    if ( !(OnSameFloor( cTransform)) ) // if this passes, then no need to bother doing further checks so return false
                    {
                        int nMask = PhysicsMasks.FloorLayerMask;

                        // .. check if player is stood on the ground ! ..
                        RaycastHit hitInfoLocal = new RaycastHit();
                        Vector3 vecCharacterControllerHalfway = transform.position;
                        if ( m_bOnGround ) // if the source is on the ground, the raycast position should be adjusted to make sure we are actually touching the floor ourselves ! - fix z-target-through issue ..
                            vecCharacterControllerHalfway.y += m_cCharacterController.height * 0.5f;
                        if ( Physics.Raycast( vecCharacterControllerHalfway, -Vector3.up, out hitInfoLocal, GameSettings.DistanceBetweenFloors, nMask ) )
                        {
                                // .. check if player is stood on the ground ! ..
                                RaycastHit hitInfoTarget = new RaycastHit();
                                Vector3 vecTargetPosition = cTransform.position;
                                // Unlike OnSameFloor, this requires the target to carry a
                                // Character component.
                                if ( cTransform.GetComponent<Character>().m_bOnGround ) // if the target is already on the ground, the offset in height must be in effect - fix for clipping into a wall if target is two-floors above ..
                                    vecTargetPosition.y += cTransform.GetComponent<CharacterController>().height * 0.5f;
                                if ( Physics.Raycast(vecTargetPosition, -Vector3.up, out hitInfoTarget, GameSettings.DistanceBetweenFloors, nMask) )
                                {
                                        if ( Mathf.Abs( hitInfoLocal.point.y - hitInfoTarget.point.y) <= ( m_fFloorTolerance + GameSettings.DistanceBetweenFloors ) )
                                        {
                                                return true;
                                        }
                                }
                        }
                    }
                     
                    if ( Mathf.Abs(transform.position.y - cTransform.position.y) > GameSettings.DistanceBetweenFloors - m_fFloorTolerance )
                    {
                        return true;
                    }
            }
			
            return false;
        }

        /// <summary>
        /// Counts floors up with a tolerance shift. For example, with a spacing of 3, a tolerance
        /// of 0.2 and nFloorsUp = 1, the target must be between 2.8 and 5.8 higher.
        /// </summary>
        protected bool OnDifferentFloor(Transform cTransform, int nFloorsUp)
        {
            float fDifference = cTransform.position.y - transform.position.y;
            if ( fDifference < (GameSettings.DistanceBetweenFloors * (nFloorsUp + 1)) - m_fFloorTolerance && fDifference > (GameSettings.DistanceBetweenFloors * nFloorsUp) - m_fFloorTolerance )
            {
                return true;
            }

            return false;
        }
		
        protected void ResizeCharacterController(float fHeight, Vector3 vecCentre)
        {
            // Characters without a character controller ignore resizing.
            if ( m_cCharacterController != null ) // some characters dont have character controllers (convo2 curtain) ..
            {
                m_cCharacterController.height = fHeight;
                m_cCharacterController.center = vecCentre;
            }
        }

        protected void ResizeCharacterController(float fHeight, float fRadius, Vector3 vecCentre)
        {
            if (m_cCharacterController != null) // some characters dont have character controllers (convo2 curtain) ..
            {
                m_cCharacterController.height = fHeight;
                m_cCharacterController.radius = fRadius;
                m_cCharacterController.center = vecCentre;
            }
        }

        /// <summary>
        /// True when the along-spline gap to the target shrank since last frame. Both characters
        /// must be on the same spline.
        /// </summary>
        public bool IsApproaching(Transform cTarget)
        {
            Character cTargetPlayerController = cTarget.GetComponent<Character>();
            if ( cTargetPlayerController != null )
            {
                if (this.SmartSplineController.BezierSplineGO == cTargetPlayerController.SmartSplineController.BezierSplineGO) // easy elminiation of some cases - optimisation, because if they are not on the same spline then local T values mean nothing anyway ..
                {
                    float fDifference = Mathf.Abs( this.SmartSplineController.m_position.DistanceFromStart - cTargetPlayerController.SmartSplineController.m_position.DistanceFromStart );
                    
                    float fDifferenceLastFrame = Mathf.Abs( m_sPositionInfoLastFrame.sPosition.DistanceFromStart - cTargetPlayerController.m_sPositionInfoLastFrame.sPosition.DistanceFromStart );
                    
                    if ( fDifference < fDifferenceLastFrame )
                    {
                        return true;
                    }
                }
            }
			
            return false;
        }
		
        protected bool IsApproachingAndWithinRange(Transform cTarget, float fRange)
		{
			if ( IsApproaching(cTarget) )
			{
                    Character cTargetPlayerController = cTarget.GetComponent<Character>();			
                    // The target component is known to exist here, because IsApproaching only
                    // returns true after finding it.
                    float fDifference = Mathf.Abs( this.SmartSplineController.m_position.DistanceFromStart - cTargetPlayerController.SmartSplineController.m_position.DistanceFromStart );

                    if ( fDifference < fRange )
                    {
                        return true;
                    }
            }
			
			return false;
		}
		
        protected bool PlayerInRange(float fRange)
        {
            // obtain the player transform ..
            Transform cPlayerTransform = App.Player.transform;

            // calculate the difference between the player and the animal - test the length is less than the range, when squared
            float fDifference = (cPlayerTransform.transform.position - transform.position).sqrMagnitude;
            // Squared lengths avoid a square root. Exactly at the range counts as in range.
            if ( fDifference > (fRange * fRange) )
            {
                return false;
            }

            return true;
        }

        protected bool FollowTargetOutOfRange( float fRange )
        {
                // ignore the height difference, then test the squared distance against the squared range ..
                Vector3 vecFollowTargetPosition = new Vector3( m_cFollowTarget.position.x, transform.position.y, m_cFollowTarget.position.z );
                if ( (transform.position - vecFollowTargetPosition).sqrMagnitude > ( fRange * fRange ) )
                {
                    return true;
                }

            return false;
        }

    #endregion
}
