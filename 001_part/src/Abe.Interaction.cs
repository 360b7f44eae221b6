using System;
using UnityEngine;
using static Savable;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
    private bool CheckUpperFloorHang ()
    {
        // Probes four points one to four spline units ahead of the facing direction for a floor
        // overhead; a jump pad edge that Abe can hoist onto becomes an upper-hang leap. The sign
        // is applied before fJumpAdjustment is added, so the adjustment is not mirrored when
        // facing left. For example, facing left gives offsets of -1, -2, -3 and -4, each plus
        // fJumpAdjustment.
        float fDirection = (FacingRight == true) ? 1.0f : -1.0f;
		// AddDistance moves along the current spline from m_position, and its T result is the
		// spline parameter that CalculatePoint turns into a world point below.
		float fDistance1 = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, (fDirection * 1.0f) + fJumpAdjustment).T;
		float fDistance2 = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, (fDirection * 2.0f) + fJumpAdjustment).T;
		float fDistance3 = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, (fDirection * 3.0f) + fJumpAdjustment).T;
		float fDistance4 = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, (fDirection * 4.0f) + fJumpAdjustment).T;
		
		// Each probe starts half the character height above the feet, so the 3-unit upward rays
		// reach at most 3.5 heights' worth of half-heights above the feet.
		float fHeight = m_cCharacterController.height * 0.5f;
		
		Vector3 vecStart1 = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance1);
        vecStart1.y = transform.position.y + fHeight;
        Vector3 vecStart2 = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance2);
        vecStart2.y = transform.position.y + fHeight;
        Vector3 vecStart3 = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance3);
        vecStart3.y = transform.position.y + fHeight;
        Vector3 vecStart4 = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance4);
        vecStart4.y = transform.position.y + fHeight;

        RaycastHit hitFloor1, hitFloor2, hitFloor3, hitFloor4;

        // The floor rays only report whether something on the floor layer is overhead; whether
        // that floor is a jump pad is checked separately with the jump pad mask.
        bool bHaveHitFloor = Physics.Raycast(vecStart1, Vector3.up, out hitFloor1, 3.0f, PhysicsMasks.FloorLayerMask);
        bool bHaveHitFloorForward = Physics.Raycast(vecStart2, Vector3.up, out hitFloor2, 3.0f, PhysicsMasks.FloorLayerMask);
        bool bHaveHitFloorForwardForward = Physics.Raycast(vecStart3, Vector3.up, out hitFloor3, 3.0f, PhysicsMasks.FloorLayerMask);
        bool bHaveHitFloorForwardForwardForward = Physics.Raycast(vecStart4, Vector3.up, out hitFloor4, 3.0f, PhysicsMasks.FloorLayerMask);
        
        // An upper hang is only tried when the first probe sees no floor overhead, meaning Abe is
        // under open space next to a ledge. The nearest forward probe that found floor is then the
        // one tested for a jump pad, in the order 2, 3, 4.
        if (!bHaveHitFloor)
        {
            RaycastHit hitJumpPad = new RaycastHit();
            bool bHaveHitJumpPad = false;
            if (bHaveHitFloorForward)
            {
                bHaveHitJumpPad = Physics.Raycast(vecStart2, Vector3.up, out hitJumpPad, 3.0f, PhysicsMasks.JumpPadLayerMask);
            }
            else if (bHaveHitFloorForwardForward)
            {
                bHaveHitJumpPad = Physics.Raycast(vecStart3, Vector3.up, out hitJumpPad, 3.0f, PhysicsMasks.JumpPadLayerMask);
            }
            else if (bHaveHitFloorForwardForwardForward)
            {
                bHaveHitJumpPad = Physics.Raycast(vecStart4, Vector3.up, out hitJumpPad, 3.0f, PhysicsMasks.JumpPadLayerMask);
            }
            if (bHaveHitJumpPad)
            {
				// JumpPad is overwritten even when the hit object has no JumpPad component, in
				// which case characterError is called and the leap is not set up.
				JumpPad = hitJumpPad.transform.GetComponent<JumpPad>();
				if (JumpPad != null)
				{
		            float jumpPadDistance = 0.0f;
		            // Facing right, Abe approaches the pad from its left side, so he grabs the
		            // left edge; facing left uses the right edge. A pad whose flag for that edge
		            // is false gives no hang.
		            if (FacingRight == true && JumpPad.CanHangHoistLeft)
		            {
		                Vector3 flattenedEdgePos = new Vector3(JumpPad.LeftEdge.position.x, transform.position.y, JumpPad.LeftEdge.position.z);
		                jumpPadDistance = Vector3.Distance(flattenedEdgePos, transform.position);
		                // The animator speed scales with horizontal distance to the edge, with
		                // height flattened out. Mathf.Lerp clamps its factor, so 0 units gives the
		                // max speed, 2 units is halfway, and 4 or more gives the min speed.
		                m_fAnimatorSpeed = Mathf.Lerp(m_fLeapHangUpperSpeedMax, m_fLeapHangUpperSpeedMin, jumpPadDistance/4.0f);
		                m_eJumpPadEdge = JumpPadEdge.Left;
		                m_vecMatchTargetHandPosition = JumpPad.LeftEdge.position;
		                SetState(JAWStateMachine.SMStates.AbeLeapHangUpper);
		                return true;
		            }
		            else if (FacingRight == false && JumpPad.CanHangHoistRight)
		            {
		                Vector3 flattenedEdgePos = new Vector3(JumpPad.RightEdge.position.x, transform.position.y, JumpPad.RightEdge.position.z);
		                jumpPadDistance = Vector3.Distance(flattenedEdgePos, transform.position);
		                m_fAnimatorSpeed = Mathf.Lerp(m_fLeapHangUpperSpeedMax, m_fLeapHangUpperSpeedMin, jumpPadDistance/4.0f);
		                m_eJumpPadEdge = JumpPadEdge.Right;
		                m_vecMatchTargetHandPosition = JumpPad.RightEdge.position;
		                SetState(JAWStateMachine.SMStates.AbeLeapHangUpper);
		                return true;
		            }
					}
					else
					{
						characterError();
						return false;
					}
                
            }
        }
        // Reached when there is floor directly overhead, no jump pad was hit, or the pad cannot be
        // hung from on the facing side.
        return false;
    }
	
	/// <summary>
	/// Casts one character height above the feet toward vecLandUnadjustedPosition. When a wall
	/// blocks the path, the root match target becomes that unadjusted landing point. Both callers
	/// run CalculateJumpPositions before this check.
	/// </summary>
	private bool JumpWallCheck()
	{
		// The direction is taken from the feet, not from the raised start, so the ray runs
		// parallel to the feet-to-landing line. It covers the same length as that line.
		Vector3 vecDir = vecLandUnadjustedPosition - transform.position;
		float fDist = Vector3.Distance(vecLandUnadjustedPosition, transform.position);

		Vector3 vecStart = transform.position;
        vecStart.y += m_cCharacterController.height;

        RaycastHit hitWall;
        if (Physics.Raycast(vecStart, vecDir, out hitWall, fDist, PhysicsMasks.WallLayerMask))
        {
			m_vecMatchTargetRootPosition = vecLandUnadjustedPosition;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Looks for a drop edge at fJumpDistance along the facing direction. The near point must have
	/// no floor within 3 units below and the point one unit further must have floor. That pattern
	/// hands the far point to SetJumpFromJumpPad with the given hang state.
	/// </summary>
	private bool CheckLowerFloorHang(float fJumpDistance, JAWStateMachine.SMStates state)
	{
        float fDistance1 = fJumpDistance;
        float fDistance2 = fJumpDistance + 1.0f;

        if (FacingRight == false)
        {
            // Only the distances are negated for facing left. fJumpAdjustment is added after the
            // flip, as in CheckUpperFloorHang.
            fDistance1 = -fDistance1;
            fDistance2 = -fDistance2;
        }

		fDistance1 = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, fDistance1 + fJumpAdjustment).T;
		fDistance2 = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, fDistance2 + fJumpAdjustment).T;

		Vector3 vecStart1 = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance1);
		Vector3 vecStart2 = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance2);
        // Both rays start one unit below the feet, so the floor Abe stands on is not detected.
        // Only ground lower than the current level counts.
        vecStart1.y = transform.position.y - 1.0f;
        vecStart2.y = transform.position.y - 1.0f;

        bool bHaveHitFloor = Physics.Raycast(vecStart1, -Vector3.up, 3.0f, PhysicsMasks.FloorLayerMask);
        bool bHaveHitFloorForward = Physics.Raycast(vecStart2, -Vector3.up, 3.0f, PhysicsMasks.FloorLayerMask);

        if (bHaveHitFloorForward == true && bHaveHitFloor == false)
        { 
        	// The result of SetJumpFromJumpPad decides success. A true result makes the whole
        	// check true, and false falls through to return false.
        	if (SetJumpFromJumpPad (vecStart2, 3.0f, state) == true)
			return true;
        }
		
		return false;
	}
	
	/// <summary>
	/// Tries the leap outcomes in a fixed priority: upper hang, wall, same-level landing or hang,
	/// lower hang, and finally a plain leap-fall. Each check is tried only if the earlier ones did
	/// not succeed.
	/// </summary>
	private bool DoLeap ()
	{
		// 4.0 sets up the jump positions used by JumpWallCheck and CheckSameFloorLevel below. The
		// lower-hang probe here uses its own distance of 5.0.
		CalculateJumpPositions(4.0f);

        // When the upper hang succeeds, CheckUpperFloorHang has already set AbeLeapHangUpper, yet
        // DoLeap returns false. The true results come only from the wall, same-level and
        // lower-hang outcomes.
        if (CheckUpperFloorHang() == true)
        {
            return false;
        }

        if (JumpWallCheck() == true)
        {
            SetState(JAWStateMachine.SMStates.AbeLeap);
            return true;
        }

        if (CheckSameFloorLevel(JAWStateMachine.SMStates.AbeLeap, JAWStateMachine.SMStates.AbeLeapFall, JAWStateMachine.SMStates.AbeLeapHang))
        {
            return true;
        }

        if (CheckLowerFloorHang(5.0f, JAWStateMachine.SMStates.AbeLeapHangLower) == true)
        {
            return true;
        }

		// The fallback landing target sits at 90% of fJumpDistance along the spline, kept at the
		// current height. For example, with fJumpDistance 4 and no adjustment, the target is 3.6
		// units ahead.
		float fDistance = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, (fJumpDistance * 0.9f) + fJumpAdjustment).T;
		Vector3 vecEnd = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance);
	    vecEnd.y = transform.position.y;
		m_vecMatchTargetRootPosition = vecEnd;
		SetState(JAWStateMachine.SMStates.AbeLeapFall);
		
		return false;
	}
	
	/// <summary>
	/// Same decision chain as DoLeap but without the upper-hang probe. It uses jump positions for
	/// 3.0, a lower-hang probe at 4.0, and the Hop states. It returns nothing, so callers cannot
	/// tell which outcome was chosen.
	/// </summary>
	private void DoHop ()
	{
		CalculateJumpPositions(3.0f);
		
		if (JumpWallCheck() == true)
		{
            SetState(JAWStateMachine.SMStates.AbeHop);
			return;
		}

		if (CheckSameFloorLevel(JAWStateMachine.SMStates.AbeHop, JAWStateMachine.SMStates.AbeHopFall, JAWStateMachine.SMStates.AbeHopHang))
		{
			return;
		}
		
		if (CheckLowerFloorHang(4.0f, JAWStateMachine.SMStates.AbeHopHangLower))
		{
		    return;
		}

		float fDistance = m_cSmartSplineController.BezierSplineGO.AddDistance (m_cSmartSplineController.m_position, (fJumpDistance * 0.9f) + fJumpAdjustment).T;
		Vector3 vecEnd = m_cSmartSplineController.BezierSplineGO.CalculatePoint(fDistance);
        vecEnd.y = transform.position.y;
		m_vecMatchTargetRootPosition = vecEnd;
		SetState(JAWStateMachine.SMStates.AbeHopFall);
	}
	
	/// <summary>
	/// Draws the throw arc with the closed-form ballistic position p0 + v·t + ½·g·t². Samples are
	/// one fixed timestep apart, so no error builds up between points. A ray is cast along each
	/// segment, and on the first hit the arc bounces and drawing stops.
	/// </summary>
	private void DrawThrowArc(int resolution, Vector3 initialVelocity, Vector3 initialPosition)
	{
        m_cThrowArcRenderer.enabled = true;
		
		Vector3 vecOldPos = initialPosition;
		float curTimeStep = Time.fixedDeltaTime;
        Vector3 vecVelocity = initialVelocity;
        Vector3 vecGravity = Physics.gravity;
		
		m_cThrowArcRenderer.SetVertexCount(resolution);
		
		for (int i = 0 ; i < resolution; i++) 
		{
            Vector3 vecNewPosition = initialPosition;

            // At i = 0 the time is zero, so the first vertex is exactly the release point and no
            // segment ray is cast.
            float curTime = curTimeStep * i;

            vecNewPosition += initialVelocity * curTime + 0.5f * vecGravity * Mathf.Pow(curTime, 2);

            if (i != 0)
            {
                Vector3 vecDistance = (vecNewPosition - vecOldPos);

                RaycastHit hit;
                if (Physics.Raycast (vecOldPos, vecDistance.normalized, out hit, vecDistance.magnitude, ThrowArcPhysicsMask))
                {
                    // The hit point becomes the new origin for the bounce segment. The vertex
                    // count is cut to i + 10: the hit vertex plus nine more along the reflection.
                    initialPosition = vecNewPosition = hit.point;     
                    m_cThrowArcRenderer.SetPosition(i, vecNewPosition);
                    m_cThrowArcRenderer.SetVertexCount(i + 10);

                    Vector3 vecReflectedDirection = Vector3.Reflect(vecDistance, hit.normal);
                    vecDistance = vecReflectedDirection.normalized;
                    // The bounce is drawn as ten evenly spaced points along the reflected
                    // direction, five timesteps apart each. With a 0.02 fixed timestep, that is
                    // 0.1 units per point and 0.9 units in total. Point j = 0 rewrites index i
                    // with the hit point itself.
                    for (int j = 0 ; j < 10 ; ++j)
                    {
                        vecNewPosition = initialPosition + ((vecDistance * curTimeStep * j)*5);
                        m_cThrowArcRenderer.SetPosition(j + i, vecNewPosition);
                    }
                    break;
                }
            }

            m_cThrowArcRenderer.SetPosition(i, vecNewPosition);
            vecOldPos = vecNewPosition;
		}
	}
	
	/// <summary>
	/// Undoes DrawThrowArc, which enables the renderer every time it draws.
	/// </summary>
	private void ClearThrowArc()
	{
		m_cThrowArcRenderer.SetVertexCount(0);
        m_cThrowArcRenderer.enabled = false;
	}
	
	/// <summary>
	/// Maps fThrowAngle onto a half circle in the local Y/Z plane, then scales it by power and
	/// converts it to world space. For example, 1 gives 0° (straight up), 0.5 gives 90° (local
	/// forward) and 0 gives 180° (straight down).
	/// </summary>
	private Vector3 GetThrowDirection(float power)
	{
		float angle = (1.0f - fThrowAngle) * 180.0f;
        angle = Mathf.Deg2Rad * angle;
        
        Vector3 throwDirection = new Vector3(0, Mathf.Cos(angle), Mathf.Sin(angle));
        throwDirection *= power;
		if (m_cSmartSplineController.FacingRight == false)
            throwDirection.x = -throwDirection.x;
        
        return transform.TransformDirection(throwDirection);
	}
	
	/// <summary>
	/// Destroy removes the object at the end of the frame. mPickUp itself is not cleared here.
	/// </summary>
	private void ClearProjectile()
	{
	    if (mPickUp != null)
	    {
	        Destroy(mPickUp.gameObject);
	    }
	}
	
	/// <summary>
	/// Loads both counters with their current totals and hides them. The Shrykull pulse timer
	/// starts only if at least one charge is held.
	/// </summary>
	public void InitialiseAmmoCounters()
	{
		m_cPickupAmmoCounter.SetCount(NumPickUps);
        m_cPickupAmmoCounter.gameObject.SetActive(false);
		m_cShrykullAmmoCounter.SetCount(m_nShrykullCharges);
        m_cShrykullAmmoCounter.gameObject.SetActive(false);
        if (m_nShrykullCharges > 0)
        {
            m_cShrykullCountPulseTimer.Start(m_fShrykullCountPulseTime);
        }
	}
	
	/// <summary>
	/// With zero pickups the counter stays hidden. Calling this while it is already shown refreshes
	/// it through EnableCount.
	/// </summary>
	private void ShowPickupAmmoCounter(bool disableAutomaticly = true)
	{
		if (NumPickUps != 0)
		{
			m_cPickupAmmoCounter.gameObject.SetActive(true);
			m_cPickupAmmoCounter.EnableCount(NumPickUps, disableAutomaticly);
		}
	}
	
	/// <summary>
	/// Only updates a counter that is already active, so this never makes a hidden counter appear.
	/// </summary>
	private void UpdatePickupAmmoCounter(bool disableAutomaticly = true)
	{
		if (m_cPickupAmmoCounter.gameObject.activeSelf)
		{
			m_cPickupAmmoCounter.UpdateCount(NumPickUps, disableAutomaticly);
		}
	}
	
	/// <summary>
	/// DisableCount is left to hide the counter in its own way. HidePickupAmmoCounterInstant
	/// instead deactivates the GameObject at once.
	/// </summary>
	private void HidePickupAmmoCounter()
	{
		if (m_cPickupAmmoCounter.gameObject.activeSelf)
		{
			m_cPickupAmmoCounter.DisableCount();
		}
	}

	private void HidePickupAmmoCounterInstant()
	{
		if (m_cPickupAmmoCounter.gameObject.activeSelf)
		{
            m_cPickupAmmoCounter.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The first follower's vocal response plays for every mudokon death, with no cooldown or
	/// visibility check. The music trigger and the 0.5 response trigger need an expired cooldown, a
	/// living Abe, no possessed target, and a mudokon that was on screen or fell into a death
	/// plane.
	/// </summary>
	public void MudDeath(MudokonSlave mud)
	{
		if (Followers.Count > 0)
		{
			AkSoundEngine.PostEvent("Play_vox_mudslave_death_response_mud", Followers[0].gameObject);
		}

		if (m_MudDeathResponseCooldown <= 0.0f && Dead == false && m_cPossessedTarget == null)
		{
			if (mud.IsCharacterControllerOnScreen || mud.m_bDiedFromDeathPlane)
			{
				m_MudDeathResponseTrigger = 0.5f;
				App.musicsystem.PostMusicTrigger("trigger_mudokon_death");
			}
		}
	}
	
	/// <summary>
	/// All registered sligs are scanned. An empty list counts as all dead, and the follower voice
	/// line plays only when no slig is left alive.
	/// </summary>
	public void SligDeath(Slig slig)
	{
        bool slagWohAllDead = true;
        for (int i=0; i<Slig.m_sligs.Count; ++i)
        {
            if (!Slig.m_sligs[i].Dead)
            {
                slagWohAllDead = false;
            }
        }
        if (slagWohAllDead && Followers.Count > 0)
        {
            AkSoundEngine.PostEvent("Play_vox_mudslave_death_response_slig", Followers[0].gameObject);
        }

        // Unlike MudDeath, this response is also suppressed while Abe is a Shrykull or chanting,
        // and it posts no music trigger.
        if (Dead == false && m_bIsShrykull == false && m_bIsChanting == false && m_SligDeathResponseCooldown <= 0.0f)
        {
            if (slig.IsCharacterControllerOnScreen || slig.m_bDiedFromDeathPlane)
            {
                m_SligDeathResponseTrigger = 0.5f;
            }
        }
	}
	
	/// <summary>
	/// Records the spline Abe is on when a hang above is planned. StoreState saves both this flag
	/// and this spline.
	/// </summary>
	private void WillHangAbove()
	{
		m_bWillHangAbove = true;
		m_cWillHangAboveStartSpline = SmartSplineController.BezierSplineGO;
	}
	
	private void ClearHangAbove()
	{
		m_bWillHangAbove = false;
		m_cWillHangAboveStartSpline = null;
	}
	
	/// <summary>
	/// Reports whether any interactable is in focus. It has the side effect of refreshing
	/// PickUpThis, which a later AbePickUp may rely on. Unlike CheckInteractables, it does not test
	/// whether the door is open or whether Abe is in range of Elum.
	/// </summary>
	public bool CanInteract()
	{
		bool bInteract = false;
		
		// Mines -------------------------------------------------------------------------------------------------------
        if (m_cMine != null)
			bInteract = true;
		if (m_cHatch != null)
			bInteract = true;
		if (m_cCargoElevator != null && m_cCargoElevator.m_bUsable)
			bInteract = true;
		if (m_cLever != null && m_cLever.CanBePulled)
			bInteract = true;
		if (m_cDispenser != null)
			bInteract = true;	
		if (m_cDoor != null)
			bInteract = true;
		if (m_cRingPull != null)
			bInteract = true;
		if (m_cElevator != null)
			bInteract = true;
		if (m_cElum != null && m_cElum.IsActiveInGameplay() && m_cElum.m_bMountable)
			bInteract = true;
		if (m_wellFocus != null)
			bInteract = true;
		if (m_cDirectoryStoryStone != null)
			bInteract = true;

        // Crouched, a pickup counts only while carrying fewer than the difficulty's maximum.
        // Standing, the automatic pickup counts only if its m_bCanBePickedUp flag is set.
        if (m_bCrouching == true)
        {
            PickUpThis = CheckForPickUps();
            if (PickUpThis != null && NumPickUps < m_cMaxNumPickups.GetDifficultyValue())
                bInteract = true;
        }
        else
        {
            PickUpThis = CheckForAutomaticPickUps();
            if (PickUpThis != null && PickUpThis.m_bCanBePickedUp)
                bInteract = true;
        }

        if (m_cRingPull != null)
        {
            bInteract = true;
        }
		
		return bInteract;
	}
	
	/// <summary>
	/// nMask is a set of InteractMask bits; only interactions whose bit is set are considered.
	/// Mine, Hatch, CargoElevator, Lever, Dispenser and Door form one else-if chain. RingPull,
	/// Elevator, Elum, Well, Directory and Pickup form a second chain. The second chain is reached
	/// when the first takes no branch or when the door is closed.
	/// </summary>
	private bool CheckInteractables(int nMask, bool bPressedOnly = false, bool bJumpInteraction = false)
	{
		if (InputManager.Interact())
        {
            // Mine handling builds a queue of states and starts it with NextState. The queue is
            // cleared first, so leftover queued actions never run before the mine sequence.
            if ((nMask & (int)InteractMask.Mine) == (int)InteractMask.Mine && m_cMine != null)
            {              
                // queue up any necessary actions
                ClearStateQueue();
                if(IsTooCloseToMine())
                {
                    if(!IsFacing(m_cMine.transform.position)) 
                    {
                        if(IsCrouching)
                            EnqueueState(JAWStateMachine.SMStates.AbeCrouchedTurnToAction);
                        else
                            EnqueueState(JAWStateMachine.SMStates.AbeTurnToAction);
                    }
                }
                else
                {
                    // to far away to action
                    if(!IsFacing(m_cMine.transform.position)) 
                    {
                        // When Abe is out of reach and facing away, the call fails with the state
                        // queue already emptied.
                        return false;
                    }
                }
                
                if(m_bCrouching)
                {
                    // Too close while crouched, Abe hops back first. An enabled ToggleMine then
                    // only returns him to crouched, while other mines get the interaction.
                    if(IsTooCloseToMine())
                    {
                        EnqueueState(JAWStateMachine.SMStates.AbeCrouchHopReverse);
                        ToggleMine toggleMine = m_cMine.GetComponent<ToggleMine>();
                        if(toggleMine == null)
                        {
                            EnqueueState(JAWStateMachine.SMStates.AbeMineInteraction);
                        }
                        else
                        {
                            if(toggleMine.IsEnabled)
                                EnqueueState(JAWStateMachine.SMStates.AbeCrouched);
                            else
                                EnqueueState(JAWStateMachine.SMStates.AbeMineInteraction);
                        }
                    }
                    else
                    {
                        EnqueueState(JAWStateMachine.SMStates.AbeMineInteraction);
                    }
                }
                else
                {
                    // Standing, Abe crouches first and hops back if too close. An enabled
                    // ToggleMine queues no interaction after that.
                    EnqueueState(JAWStateMachine.SMStates.AbeToCrouched);
                    if(IsTooCloseToMine())
                    {
                        EnqueueState(JAWStateMachine.SMStates.AbeCrouchHopReverse);
                    }   
                    ToggleMine toggleMine = m_cMine.GetComponent<ToggleMine>(); 
                    if(toggleMine == null)
                    {
                        EnqueueState(JAWStateMachine.SMStates.AbeMineInteraction);
                    }
                    else
                    {
                        if(!toggleMine.IsEnabled)
                            EnqueueState(JAWStateMachine.SMStates.AbeMineInteraction);
                    }
                }
                
                NextState();
				return true;
			}
            else if ((nMask & (int)InteractMask.Hatch) == (int)InteractMask.Hatch && m_cHatch != null)
            {
                if(IsFacing(m_cHatch.m_cHatchTarget))
                {
					if (FacingRight)
					{
                    	SetState(JAWStateMachine.SMStates.AbeHatchRight);
					}
					else
					{
                    	SetState(JAWStateMachine.SMStates.AbeHatchLeft);
					}
                }
                else
                {
					// After the turn Abe faces the other way, so the opposite-side hatch state is
					// queued. A right-facing Abe ends up using AbeHatchLeft.
					SetState(JAWStateMachine.SMStates.AbeTurn);
					if (FacingRight == true)
					{
						EnqueueState(JAWStateMachine.SMStates.AbeHatchLeft);
					}
					else
					{
						EnqueueState(JAWStateMachine.SMStates.AbeHatchRight);
					}
                }
                return true;
            }
			else if ((nMask & (int)InteractMask.CargoElevator) == (int)InteractMask.CargoElevator && m_cCargoElevator != null && m_cCargoElevator.m_bUsable)
			{
				if(m_cSmartSplineController.FacingRight == true)
				{
					SetState(JAWStateMachine.SMStates.AbeToCargoElevatorRight);
				}
				else
				{
					SetState(JAWStateMachine.SMStates.AbeToCargoElevatorLeft);
				}
				return true;
			}
            else if ((nMask & (int)InteractMask.Lever) == (int)InteractMask.Lever && m_cLever != null && m_cLever.CanBePulled)
            {
            	// The lever flag is set before any state change, on both the direct and the
            	// turn-first paths. The turn-first path queues the opposite-side lever state, as
            	// with hatches.
            	m_bUsingLever = true;
                if(IsFacing(m_cLever.transform.position))
                {
			       if (FacingRight)
			       {
                    	SetState(JAWStateMachine.SMStates.AbeLeverRight);
				   }
				   else
				   {
                    	SetState(JAWStateMachine.SMStates.AbeLeverLeft);
				   }
                }
                else
                {
				   SetState(JAWStateMachine.SMStates.AbeTurnToAction);
			       if (FacingRight)
			       {
				       EnqueueState(JAWStateMachine.SMStates.AbeLeverLeft);
				   }
				   else
				   {
				       EnqueueState(JAWStateMachine.SMStates.AbeLeverRight);
				   }
                }
                return true;
            }	
            else if ((nMask & (int)InteractMask.Dispenser) == (int)InteractMask.Dispenser && m_cDispenser != null)
            {
				Dispenser dispenser = m_cDispenser.GetComponent<Dispenser>();
				if (dispenser != null)
				{
                	SetState(JAWStateMachine.SMStates.AbeButtonTo);
					// The dispenser is activated at once, together with the button state. The
					// branch reports success even when the focused transform has no Dispenser.
					dispenser.Activated = true;
				}
                return true;
            }
			else if ((nMask & (int)InteractMask.Door) == (int)InteractMask.Door && m_cDoor != null)
			{
				Door door = m_cDoor.GetComponent<Door>();
				if (door.Open)
				{
                    SetState(JAWStateMachine.SMStates.AbeToDoor);
                    return true;
				}
			}
			if ((nMask & (int)InteractMask.RingPull) == (int)InteractMask.RingPull && m_cRingPull != null)
			{
                SetState(JAWStateMachine.SMStates.AbeRingPull);
                return true;
			}
			else if ((nMask & (int)InteractMask.Elevator) == (int)InteractMask.Elevator && m_cElevator != null)
			{
                GoToElevator(false);
                return true;
			}
            else if ((nMask & (int)InteractMask.Elum) == (int)InteractMask.Elum && m_cElum != null && m_cElum.IsActiveInGameplay() && m_cElum.m_bMountable && WithinRangeOfElum())
            {
                GoToElum();
                return true;
            }
            else if ((nMask & (int)InteractMask.Well) == (int)InteractMask.Well && m_wellFocus != null)
            {
                // The focused well moves into m_wellInteract and the focus is cleared, so
                // CanInteract stops offering the same well.
                m_wellInteract = m_wellFocus;

                SetState(JAWStateMachine.SMStates.AbeEnterWell);
                m_wellFocus = null;

                return true;
            }
			else if ((nMask & (int)InteractMask.Directory) == (int)InteractMask.Directory && m_cDirectoryStoryStone != null)
			{
			    SetState(JAWStateMachine.SMStates.AbeToStoryStone);
				return true;
			}
            else if ((nMask & (int)InteractMask.Pickup) == (int)InteractMask.Pickup)
            {
                if (m_bCrouching == true)
                {
                    PickUpThis = CheckForPickUps();
                    if (PickUpThis != null && NumPickUps < m_cMaxNumPickups.GetDifficultyValue())
                    {
                        SetState(JAWStateMachine.SMStates.AbePickUp);
                        return true;
                    }
                }
                else
                {
                    // Standing over an automatic pickup only starts crouching here. Unlike
                    // CanInteract, the m_bCanBePickedUp flag is not tested.
                    PickUp pickup = CheckForAutomaticPickUps();
                    if (pickup != null)
                    {
                        SetState(JAWStateMachine.SMStates.AbeToCrouched);
                        return true;
                    }
                }
            }

            // When nothing was triggered, the no-ammo reaction plays, unless Abe is running,
            // rolling, skidding or crouch-hopping. This path does not return, so the analog-up
            // ring pull below can still replace that state.
            if (IsRunning == false &&
                m_eState != Character.States.Roll &&
                m_eState != Character.States.SkidStart &&
                m_eState != Character.States.SkidStop &&
                m_eState != Character.States.SkidStopLeap &&
                m_eState != Character.States.SkidTurn && 
                m_eState != Character.States.CrouchHop)
            {
                // only play WTF if you are not getting anything... 
                if (IsCrouching == true)
                {
                    SetState(JAWStateMachine.SMStates.AbeCrouchNoAmmo);
                }
                else
                {
                    SetState(JAWStateMachine.SMStates.AbeStoodNoAmmo);
                }
            }
        }

        // A ring pull can also be started by pushing up without pressing interact, as long as the
        // mask allows it.
        if (InputManager.AnalogUp() && (nMask & (int)InteractMask.RingPull) == (int)InteractMask.RingPull && m_cRingPull != null)
        {
            SetState(JAWStateMachine.SMStates.AbeRingPull);
            return true;
        }

        return false;
	}
	
	/// <summary>
	/// The vibration helpers act only when this Abe is the current player, so other Abe instances
	/// produce no rumble.
	/// </summary>
	protected void DoAbePlayerShrykullStartVibration()
	{
		if (App.Player == this)
		{
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeUsesShrykull);
		}
	}


	public void DoAbePlayerHatchStartVibration()
	{
		if (App.Player == this)
		{
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeHatch);
		}
	}

	public void DoAbeReceiveHealthBirdVibration()
	{
		if (App.Player == this)
		{
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerReceiveHealthBird);
		}
	}

	public void DoAbeHitBySlingShotVibration()
	{
		if (App.Player == this)
		{
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeHitBySlingShot);
		}
	}
	
	/// <summary>
	/// Builds a fresh AbeObjectState each call and copies Abe's fields into it. Object references
	/// go through the Get...Reference and Save...State helpers instead of being stored directly.
	/// base.StoreState runs last, after ObjectState has been replaced and filled.
	/// </summary>
	public override bool StoreState()
	{
		ObjectState = new AbeObjectState();

		AbeObjectState state = ObjectState as AbeObjectState;

		state.m_savedNumPickUps = m_NumPickUps;
        state.m_savedWillHang = m_bWillHangAbove;
        // The hang-above flag and its start spline are saved together, matching how WillHangAbove
        // and ClearHangAbove set them.
        state.m_nSavedWillHangStartSpline = GetBezierSplineGOReference(m_cWillHangAboveStartSpline);

        state.m_savedHatch = GetHatchReference(m_cHatch);
        state.m_bSavedUsingHatch = m_bUsingHatch;
        state.m_savedMine = GetTransformReference(m_cMine);
        state.m_savedDoor = GetTransformReference(m_cDoor);
        state.m_savedNewDoorReference = GetDoorReference(newDoor);
		state.m_savedRingPull = GetRingPullReference(m_cRingPull);
        state.m_savedCurrentRingPull = GetRingPullReference(m_cCurrentRingPull);
        state.m_savedDispenser = GetTransformReference(m_cDispenser);
		state.m_savedPickUp = GetPickUpReference(m_PickUpThis);
        state.m_savedSidewaysDoorReference = GetSidewaysDoorReference(m_sidewaysDoor);
        state.m_savedAnimSidewaysDoor = m_bAnimSidewaysDoor;
        // The ignored collider is saved through its transform, which is null when no collider is
        // ignored.
        Transform savedColliderTransform = null;
        if (m_cIgnoredCollider != null)
        {
            savedColliderTransform = m_cIgnoredCollider.transform;
        }
        state.m_nSavedIgnoredCollider = GetTransformReference(savedColliderTransform);
        
        state.m_savedEnteringPortal = m_bEnteringPortal;
        state.m_savedWellFocus = GetWellReference(m_wellFocus);
        state.m_savedWellFallFocus = GetWellReference(m_wellFallFocus);
        state.m_savedWellInteract = GetWellReference(m_wellInteract);
        state.m_savedWellReturnLocation = m_wellReturnLocation;
        state.m_savedIntialWellFacingRight = m_intialWellFacingRight;

        // Ballistic state is written only when a ballistic object exists; otherwise the saved
        // field keeps its default.
        if (m_cBallistic != null)
        {
            state.m_savedBallistic = SaveBallisticState(m_cBallistic);
        }

        state.m_cSavedBalisticWellExitTimer = SaveTimerState(m_cBalisticWellExitTimer);
        state.m_savedInvulnerable = m_invulnerable;

        state.m_savedButtonRight = m_bButtonRight;
        state.m_savedStartedRight = m_startedRight;
        state.m_savedFartMessageSent = m_bFartMessageSent;
        state.m_savedMovementLocked = m_bMovementLocked;

        state.m_savedPhase = m_phase;
        state.m_savedTime = m_time;
        state.m_savedLength = m_length;
        state.savedSplineTangent = splineTangent;
        state.savedStartYAngle = startYAngle;
        state.savedEndYAngle = endYAngle;
        state.savedStartRotation = startRotation;

        state.m_savedFallTimer = m_fallTimer;
        state.m_savedFallTime = m_fallTime;
        state.m_savedStartRotation = m_startRotation;
        state.m_savedStartPosition = m_startPosition;

        state.m_savedSavedWellState = m_savedWellState;
        state.m_savedFallenIntoWell = m_fallenIntoWell;
        state.m_savedThrowCanceled = m_bThrowCanceled;
        state.m_savedThrowPosition = m_vecThrowPosition;
        state.m_bSavedCanDropPickUp = m_bCanDropPickUp;

        // Some saved names differ from their sources: m_bFallImmune goes to m_savedInitialFall,
        // and m_bKnockedOver to m_bSavedKnockedBackByScrab. Anything reading the state must use
        // these pairs.
        state.m_savedInitialFall = m_bFallImmune;
        state.m_savedRespawning = m_bRespawning;

        state.m_savedHasShrykull = hasShrykull;
        state.m_savedShrykull = GetTransformReference(m_shrykull);
        state.m_savedShrykullCharges = m_nShrykullCharges;
        state.m_savedIgnoreFloorCollisions = m_bIgnoreFloorCollisions;
        state.m_savedIgnoreWallCollisions = m_bIgnoreWallCollisions;
        state.m_savedIgnoreTriggerCollisions = m_bIgnoreTriggerCollisions;

        state.m_savedAbeElumReference = GetAbeElumReference(m_cAbeElum);
        state.m_savedSlingShotTargetMatchPos = m_vecSlingShotTargetMatchPos;

        state.m_savedPickupReference = GetPickUpReference(mPickUp);

        // For chant particles only their presence is kept, not their particle state.
        state.m_savedHasChantParticles = (m_cChantParticles != null);

        state.m_savedChantBirdRing = SaveAbeChantBirdRingState(m_birdRingControl);
        state.m_savedRepeatLeap = m_bRepeatLeap;
        state.m_savedCrossfadeOppositeFoot = m_bCrossfadeOppositeFoot;
        state.m_savedRollAfterLeap = m_bRollAfterLeap;

        state.m_savedAnimatorMovement = m_fMovementAnimator;
        state.m_savedAnimatorSneakModifier = m_fSneakModifierAnimator;
        state.m_savedAnimatorThrowAngle = m_fThrowAngleAnimator;
        state.m_savedSneakToggled = m_bSneakToggled;
        state.m_savedMountBlend = m_fMountBlend;

        state.m_bSavedSaveCheckpointWhenExitingPortal = m_bSaveCheckpointWhenExitingPortal;
        state.m_cSavedShrykullCountPulseTimer = SaveTimerState(m_cShrykullCountPulseTimer);

        state.m_bSavedUsingTransport = m_bUsingTransport;
        state.m_bSavedKnockedBackByScrab = m_bKnockedOver;

        state.m_bSavedIsShrykull = m_bIsShrykull;
        state.m_bSavedIsChanting = m_bIsChanting;

        state.m_cSavedPortal = GetPortalReference(m_cPortal);
        state.m_bSavedMustReleaseSneakHold = m_bMustReleaseSneakHold;

        state.m_bSavedRespawnTriggered = m_bRespawnTriggered;
        // The respawn particle state and transform are saved only when m_cRespawnAccumulate
        // exists. The particle state is read from m_cRespawnAccumulateParticleSystem, not from the
        // accumulate object itself.
        if (m_cRespawnAccumulate != null)
        {
            state.m_cSavedRespawnParticleSystemState = SaveParticleSystemState(m_cRespawnAccumulateParticleSystem);
            state.m_nSavedRespawnAccumulate = GetTransformReference(m_cRespawnAccumulate.transform);
        }

        base.StoreState();
		return true;
	}
}
