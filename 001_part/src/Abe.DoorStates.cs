using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{

    //
    // Embedded Structures
    //

    // Methods
       
    //
    // States
    //
    
    // Death States

    void DeathExplosionEnter()
    {
        // Explosion death plays no body clip. Gibs replace the hero and a respawn is requested
        // with a 3f argument, so the empty Execute only waits for that reset.
        m_eState = States.DeathExplosion;

        // AnimatorFlag.None raises no death trigger, unlike the shot, scrab and zap deaths below.
        SetAnimatorFlag(AnimatorFlag.None, true);

        SpawnGibs();

        App.getInstance().Respawn(3f);
    }

    void DeathExplosionExecute()
    {
    }

    void DeathExplosionExit()
    {
    }



    void DeathFallFloorEnter()
    {
        // Only this death entry forces health to 0, so anything reading m_nHealth sees the hero as
        // dead from the start of the fall.
        m_nHealth = 0;
        SetAnimatorFlag(AnimatorFlag.tDeathFallFloor, true);
    }

    void DeathFallFloorExecute()
    {
        // Waiting for IsInTransition(0) to be false means the switch to AbeDeathIdle happens only
        // after the blend into the floor idle clip is complete. The other death states use the
        // same gate.
        if (m_cCurrentStateInfo.nameHash == m_nFallFloorIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeDeathIdle);
        }
    }

    void DeathFallFloorExit()
    {

    }



    void DeathGasEnter()
    {
        SetAnimatorFlag(AnimatorFlag.tDeathChoke, true);
    }

    void DeathGasExecute()
    {
        // InStateTransition works as a two-step latch. The first frames wait for the choke clip.
        // Only after that is seen does the code accept the choke idle clip. A clip order of Choke
        // then ChokeIdle therefore ends in AbeDeathIdle, and the idle clip alone never counts
        // before the choke clip has played.
        if (!InStateTransition)
        {
            if (m_cCurrentStateInfo.nameHash == m_nChokeState && !m_cAnimator.IsInTransition(0))
            {
                InStateTransition = true;
            }
        }
        else
        {
            if (m_cCurrentStateInfo.nameHash == m_nChokeIdleState && !m_cAnimator.IsInTransition(0))
            {
                SetState(JAWStateMachine.SMStates.AbeDeathIdle);
            }
        }
    }
    void DeathGasExit()
    {
    }



    void DeathGrinderEnter()
    {
        // Same as the explosion death, except that the respawn request is made before the gibs
        // spawn.
        m_eState = States.DeathGrinder;

        SetAnimatorFlag(AnimatorFlag.None, true);

        App.getInstance().Respawn(3f);

        SpawnGibs();
    }

    void DeathGrinderExecute()
    {
    }

    void DeathGrinderExit()
    {
    }



    void DeathScrabBackEnter()
    {
        m_eState = States.DeathScrabBack;
        SetAnimatorFlag(AnimatorFlag.tDeathScrabBack, true);
        // Of the deaths in this file, only the two scrab deaths broadcast m_cDeathMessage to the
        // Messenger.
        Messenger.SendMessage(m_cDeathMessage);
        // Gravity is switched back on so the body drops with the scrab death clip.
        GravityEnabled = true;

        AkSoundEngine.PostEvent("Play_Mudokon_Punch_1", gameObject);
    }

    void DeathScrabBackExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nScrabBackIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeDeathIdle);
        }
    }

    void DeathScrabBackExit()
    {
    }



    void DeathScrabFrontEnter()
    {
        m_eState = States.DeathScrabFront;
        SetAnimatorFlag(AnimatorFlag.tDeathScrabFront, true);
        Messenger.SendMessage(m_cDeathMessage);
        GravityEnabled = true;

        AkSoundEngine.PostEvent("Play_Mudokon_Punch_1", gameObject);
    }

    void DeathScrabFrontExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nScrabFrontIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeDeathIdle);
        }
    }

    void DeathScrabFrontExit()
    {
    }



    void DeathShotBackEnter()
    {
        m_eState = States.DeathShotBack;

        SetAnimatorFlag(AnimatorFlag.tDeathShotBack, true);

        AkSoundEngine.PostEvent("Play_Bullet_Flesh_Impact", gameObject);
    }

    void DeathShotBackExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nShotBackIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeDeathIdle);
        }
    }

    void DeathShotBackExit()
    {
    }



    void DeathShotFrontEnter()
    {
        m_eState = States.DeathShotFront;

        SetAnimatorFlag(AnimatorFlag.tDeathShotFront, true);

        AkSoundEngine.PostEvent("Play_Bullet_Flesh_Impact", gameObject);
    }

    void DeathShotFrontExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nShotFrontIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeDeathIdle);
        }
    }

    void DeathShotFrontExit()
    {
    }



    void DeathZapEnter()
    {
        m_eState = States.DeathZap;
        SetAnimatorFlag(AnimatorFlag.tDeathZap, true);
        // Zap death turns off spline rotation control and gravity for the length of the clip.
        // DeathZapExit restores both.
        SmartSplineController.m_bRotatingOffSpline = true;
        GravityEnabled = false;

        if (!m_bRagdollZapped)
        {
            AkSoundEngine.PostEvent("Play_Body_Death_Electrify", gameObject);
            m_bRagdollZapped = false;
        }

		// The exposure effect started on layer 2 is stopped in DeathZapExit with the same layer
		// and name, so the two strings must stay identical.
		App.camera.TriggerExposureEffect(2, "Exposure Layer 2.Electric_exposre", false);
		// Automatic bound search stays off while zapped and is turned back on in DeathZapExit.
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
    }

    void DeathZapExecute()
    {
        // No gib transition is taken while the app is resetting, so a reset during the zap leaves
        // the hero in this state.
        if( !App.getInstance().IsResetting )
        {
            // normalizedTime counts clip loops. Because the threshold is above 0.9, a 2 second zap
            // clip hands over to the gib state after about 1.8 seconds.
            if ( ( m_cCurrentStateInfo.nameHash == m_nDeathZapState ) && ( m_cCurrentStateInfo.normalizedTime > 0.9f ) )
            {
                SetState( JAWStateMachine.SMStates.AbeDeathZapGib );
            }
        }
    }

    void DeathZapExit()
    {
        // Exit undoes all four DeathZapEnter changes. This runs before DeathZapGibEnter, so
        // gravity and spline control are already restored when gibs spawn.
        App.camera.StopExposureEffect(2, "Exposure Layer 2.Electric_exposre", 0f);
        GravityEnabled = true;
        SmartSplineController.m_bRotatingOffSpline = false;
        SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
    }
    
    void DeathZapGibEnter()
    {
        // Gibs plus a respawn request, the same ending as the explosion and grinder deaths.
        SpawnGibs();
        App.getInstance().Respawn(3f);
    }
    void DeathZapGibExecute()
    {
    }
    void DeathZapGibExit()
    {
    }

    // Directory States

    void FromStoryStoneLeftEnter()
    {
        m_eState = Character.States.Directory;

        // Spline positioning and rotation are taken off the spline controller so the animator and
        // MatchTarget can place the hero. FromStoryStoneLeftExit hands them back.
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        SetAnimatorFlag(AnimatorFlag.tFromButtonLeft, true);

        // The root target is the hero's current spline point. The Left variant takes Rotation when
        // not FacingRight, and the Right variant takes it when FacingRight. Swapping these flips
        // the heading the step-off turns to.
        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;
        if (!FacingRight)
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite;
        }

		DirectoryStoryStone enter = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>();
		// LastMudokon and Password_Native stones play the close sound and InfoComputer plays the
		// zoom-out sound. Other stone types play no sound on leaving.
		if ((enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.LastMudokon) || (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.Password_Native))
		{
			AkSoundEngine.PostEvent( "Play_story_stone_close", gameObject );
		}
		else if (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.InfoComputer)
		{
			AkSoundEngine.PostEvent( "Play_directory_zoom_out", gameObject );
		}
    }

    void FromStoryStoneLeftExecute()
    {
        // The Idle check comes first, so the state ends as soon as the clip finishes. Until then,
        // each frame in the FromButtonLeft clip reapplies the match targets.
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
        }
        else if (m_cCurrentStateInfo.nameHash == m_nFromButtonLeftState && !m_cAnimator.IsInTransition(0))
        {
            // Position match with weights X=1, Y=0, Z=1 and rotation weight 0, over normalized
            // time 0 to 0.75, steers the root back onto the spline horizontally without touching
            // height.
            m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                            AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f),
                                            0.0f, 0.75f);

            // Rotation-only match over the full clip. The Vector3.zero position is ignored because
            // all position weights are 0.
            m_cAnimator.MatchTarget(Vector3.zero, m_quatMatchTargetRotation,
                                            AvatarTarget.Root,
                                            new MatchTargetWeightMask(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 0.0f, 1.0f);
        }
    }

    void FromStoryStoneLeftExit()
    {
        // InterruptMatchTarget with its default argument completes the match before stopping, so
        // the root lands on the target even if the clip was cut short.
        m_cAnimator.InterruptMatchTarget();
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;
    }


    void FromStoryStoneRightEnter()
    {
        m_eState = Character.States.Directory;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        SetAnimatorFlag(AnimatorFlag.tFromButtonRight, true);

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;
        if (FacingRight)
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite;
        }

		DirectoryStoryStone enter = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>();
		if ((enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.LastMudokon) || (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.Password_Native))
		{
			AkSoundEngine.PostEvent( "Play_story_stone_close", gameObject );
		}
		else if (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.InfoComputer)
		{
			AkSoundEngine.PostEvent( "Play_directory_zoom_out", gameObject );
		}
    }

    void FromStoryStoneRightExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
        }
        else if (m_cCurrentStateInfo.nameHash == m_nFromButtonRightState && !m_cAnimator.IsInTransition(0))
        {
            // Same two-part match as the Left variant: horizontal position over 0 to 0.75 of the
            // clip, then rotation over the whole clip.
            m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                            AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f),
                                            0.0f, 0.75f);

            m_cAnimator.MatchTarget(Vector3.zero, m_quatMatchTargetRotation,
                                            AvatarTarget.Root,
                                            new MatchTargetWeightMask(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 0.0f, 1.0f);
        }
    }

    void FromStoryStoneRightExit()
    {
        m_cAnimator.InterruptMatchTarget();
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;
    }

    void StoryStoneIdleEnter()
    {
        m_eState = Character.States.Directory;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        // With a stone present, it is marked InUse and told through Unity SendMessage to run
        // DirectoryStoryStoneActivate. StoryStoneIdleExecute then waits for InUse to become false.
        if (m_cDirectoryStoryStone != null)
        {
            DirectoryStoryStone directory = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>();
            directory.InUse = true;
            m_cDirectoryStoryStone.SendMessage("DirectoryStoryStoneActivate");		

			if( (directory.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.LastMudokon) || (directory.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.Password_Native) )
			{
				// Only LastMudokon and Password_Native stones play the access sound.
				AkSoundEngine.PostEvent( "Play_song_stone_access", gameObject ); 
			}
		}
    }

    void StoryStoneIdleExecute()
    {
        // Nothing happens until the camera zoom started in ToStoryStoneLeft/RightEnter reaches its
        // target.
        if (!App.camera.IsAtTarget())
        {
            return;
        }

        if (m_cDirectoryStoryStone != null)
        {
            // The stone clearing InUse is what releases the hero. The camera zoom is ended and the
            // exit side is taken from m_startedRight, which ToStoryStoneEnter set, so the hero
            // steps off on the side he came from.
            if (!m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>().InUse)
            {
                App.camera.EndZoom(false);
                if (m_startedRight)
                {
                    SetState(JAWStateMachine.SMStates.AbeFromStoryStoneRight);
                }
                else
                {
                    SetState(JAWStateMachine.SMStates.AbeFromStoryStoneLeft);
                }
            }
        }
        else
        {
            // Without a stone the hero leaves as soon as the camera is at its target.
            App.camera.EndZoom(false);
            if (m_startedRight)
            {
                SetState(JAWStateMachine.SMStates.AbeFromStoryStoneRight);
            }
            else
            {
                SetState(JAWStateMachine.SMStates.AbeFromStoryStoneLeft);
            }
        }
    }

    void StoryStoneIdleExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;
    }


    void ToStoryStoneEnter()
    {
        m_eState = Character.States.Directory;

        SetAnimatorFlag(AnimatorFlag.None, true);

        // ToStoryStoneEnter only dispatches. It picks the side state from FacingRight at once and
        // records it in m_startedRight for the later exit.
        if (m_cDirectoryStoryStone != null)
        {
            if (m_cSmartSplineController.FacingRight)
            {
                SetState(JAWStateMachine.SMStates.AbeToStoryStoneRight);
                m_startedRight = true;
            }
            else
            {
                SetState(JAWStateMachine.SMStates.AbeToStoryStoneLeft);
                m_startedRight = false;
            }
        }

        DirectoryStoryStone enter = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>();
        // InfoStone, LastMudokon and Password_Native share the story stone zoom sound, NativeMap
        // has its own, and every other type falls back to the directory zoom sound.
        if ( (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.InfoStone) ||
			 (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.LastMudokon) ||
			 (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.Password_Native) )
        {
			AkSoundEngine.PostEvent( "Play_story_stone_zoom", gameObject );
		}
        else if (enter.DirectoryTypeValue == DirectoryStoryStone.DirectoryType.NativeMap)
		{
			AkSoundEngine.PostEvent( "Play_temple_map_zoom", gameObject );
		}
		else
		{
			AkSoundEngine.PostEvent( "Play_directory_zoom", gameObject );
		}
		
    }

    void ToStoryStoneExecute()
    {
    }

    void ToStoryStoneExit()
    {
    }


    void ToStoryStoneLeftEnter()
    {
        m_eState = Character.States.Directory;

        // The left approach aims at the stone's MatchTargetPositionLeft transform. The right state
        // uses MatchTargetPositionRight.
        m_vecMatchTargetRootPosition = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>().MatchTargetPositionLeft.position;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        SetAnimatorFlag(AnimatorFlag.tToButtonLeft, true);

        DirectoryStoryStone enter = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>();
        // Starts the camera zoom onto the stone with the stone's own zoom amount, time, height and
        // offset. StoryStoneIdleExecute waits on this zoom through IsAtTarget.
        App.camera.StartZoom(m_cDirectoryStoryStone, enter.CameraZoom, enter.CameraZoomTime, enter.CameraZoomHeight, enter.CameraZoomOffset);
    }

    void ToStoryStoneLeftExecute()
    {
        // Reaching the button idle clip, out of transition, moves the hero into StoryStoneIdle,
        // which activates the stone.
        if (m_cCurrentStateInfo.nameHash == m_nButtonIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeStoryStoneIdle);
        }
        else if (m_cCurrentStateInfo.nameHash == m_nToButtonLeftState && !m_cAnimator.IsInTransition(0))
        {
            // The left foot, not the root, is matched on all three axes over the first 75% of the
            // clip, so the foot lands on the stone's mark.
            m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                        AvatarTarget.LeftFoot,
                                        new MatchTargetWeightMask(new Vector3(1.0f, 1.0f, 1.0f), 0.0f), 0.0f, 0.75f);
		}
    }

    void ToStoryStoneLeftExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;
    }


    void ToStoryStoneRightEnter()
    {
        m_eState = Character.States.Directory;

        m_vecMatchTargetRootPosition = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>().MatchTargetPositionRight.position;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        SetAnimatorFlag(AnimatorFlag.tToButtonRight, true);

        DirectoryStoryStone enter = m_cDirectoryStoryStone.GetComponent<DirectoryStoryStone>();
        App.camera.StartZoom(m_cDirectoryStoryStone, enter.CameraZoom, enter.CameraZoomTime, enter.CameraZoomHeight, enter.CameraZoomOffset);
    }

    void ToStoryStoneRightExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nButtonIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeStoryStoneIdle);
        }
        else if (m_cCurrentStateInfo.nameHash == m_nToButtonRightState && !m_cAnimator.IsInTransition(0))
        {
            // Same left-foot match as the Left approach, aimed at MatchTargetPositionRight.
            m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                        AvatarTarget.LeftFoot,
                                        new MatchTargetWeightMask(new Vector3(1.0f, 1.0f, 1.0f), 0.0f), 0.0f, 0.75f);
        }
    }

    void ToStoryStoneRightExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;
    }

    // Door States

    public void FromDoorSetState(Door door, bool immediate = false, bool bReinit = false)
    {
        // The destination is stored before the state change because _FromDoorEnter and
        // _FromDoorExecute read newDoor.
        newDoor = door;

        // bReinit restarts the state machine directly in AbeFromDoor instead of taking a normal
        // SetState transition.
        if (!bReinit)
        {
            SetState(JAWStateMachine.SMStates.AbeFromDoor);
        }
        else
        {
            ReInitStateMachine(JAWStateMachine.SMStates.AbeFromDoor);
        }

        // With immediate set, the hero is placed at the destination now. _FromDoorEnter also
        // teleports whenever newDoor is non-null.
        if (newDoor != null && immediate)
        {
            Teleport(newDoor.FromDoorPosition, true, true, true);
        }

        // The hero stays hidden and input stays ignored. _FromDoorExecute clears hidden and
        // _FromDoorExit clears IgnorePlayerInput.
        hidden = true;
        InputManager.IgnorePlayerInput = true;
    }

    #region _FromDoorEnter
    void _FromDoorEnter()
    {
        State = Character.States.ExitDoor;

        // Root motion is off while the hero waits at the destination door, so a playing clip
        // cannot move him away from FromDoorPosition.
        ApplyAnimatorDelta = false;

        SetAnimatorFlag(AnimatorFlag.None, true);

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        GravityEnabled = false;

        if (newDoor != null)
        {
            Teleport(newDoor.FromDoorPosition, true, true, true);
        }

        m_bUsingTransport = true;
    }

    void _FromDoorExecute()
    {
        // Waits for the camera to reach the destination. A null newDoor keeps the hero here,
        // hidden and with input ignored.
        if (!App.camera.IsAtTarget() || newDoor == null)
        {
            return;
        }

        // The destination becomes CurDoor, which FromDoorLeft/RightExecute later tell of the exit.
        // ConnectingDoor is cleared because the trip is over.
        CurDoor = newDoor;
        ConnectingDoor = null;

        // The door's ExitRight setting, not the hero's facing, chooses the exit side.
        if (CurDoor.ExitRight)
        {
            SetState(JAWStateMachine.SMStates.AbeFromDoorRight);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.AbeFromDoorLeft);
        }

        ApplyAnimatorDelta = true;

        hidden = false;
    }

    void _FromDoorExit()
    {
        ApplyAnimatorDelta = true;
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;

        GravityEnabled = true;

        m_bUsingTransport = false;

        InputManager.IgnorePlayerInput = false;

        // A garbage collection is requested once each door trip is complete.
        App.getInstance().GarbageCollect();
    }
    #endregion

    void FromDoorLeftEnter()
    {
        State = Character.States.ExitDoor;

        SetAnimatorFlag(AnimatorFlag.tFromDoorLeft, true);

        // The exit walk targets the spline point at the destination, matched later in
        // FromDoorLeftExecute.
        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        GravityEnabled = false;

        m_bUsingTransport = true;
    }

    void FromDoorLeftExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nFromDoorLeftState && !m_cAnimator.IsInTransition(0))
        {
            // Horizontal root match onto the spline point over nearly the whole exit clip (0 to
            // 0.99). Height is left to the animation.
            m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                        AvatarTarget.Root,
                                        new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 0.99f);
        }
        else if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            // Once the hero is in Idle, CurDoor is told the exit finished.
            SetState(JAWStateMachine.SMStates.AbeIdle);
            CurDoor.DoorExit();
        }
    }

    void FromDoorLeftExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;

        GravityEnabled = true;

        m_bUsingTransport = false;
    }


    void FromDoorRightEnter()
    {
        State = Character.States.ExitDoor;

        SetAnimatorFlag(AnimatorFlag.tFromDoorRight, true);

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        GravityEnabled = false;

        m_bUsingTransport = true;
    }

    void FromDoorRightExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nFromDoorRightState && !m_cAnimator.IsInTransition(0))
        {
            // Same horizontal match and DoorExit hand-off as FromDoorLeftExecute.
            m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                        AvatarTarget.Root,
                                        new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 0.99f);
        }
        else if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
            CurDoor.DoorExit();
        }
    }

    void FromDoorRightExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;

        GravityEnabled = true;

        m_bUsingTransport = false;
    }

    //
    //  Sideways Door
    //

    public void FromSidewaysDoorSetState(SidewaysDoor door, EntryPoint.IdName entry, bool immediate = false)
    {
        // Door and entry point are stored for FromSidewaysDoorEnter, which reads both to pick the
        // teleport spot.
        m_sidewaysDoor = door;
        m_entrySidewaysDoor = entry;

        SetState(JAWStateMachine.SMStates.AbeFromSidewaysDoor);

        InputManager.IgnorePlayerInput = true;
    }

    void FromSidewaysDoorEnter()
    {
        GravityEnabled = false;
        ApplyAnimatorDelta = false;
        m_bAnimSidewaysDoor = true;

        SetAnimatorFlag(AnimatorFlag.None, true);

        //Teleport to exit door, the offset will be calculcated during transition
        if (m_entrySidewaysDoor == EntryPoint.IdName.Invalid)
        {
            Teleport(m_sidewaysDoor.ExitDoor.ToDoorPosition, true, true, true);
        }
        else
        {
            Teleport(m_sidewaysDoor.ToDoorPosition, true, true, true);
        }

        // When Elum is active it always goes to the exit door position, whatever the entry point,
        // and restarts in its close-follow state.
        if (m_cElum != null && m_cElum.IsActiveInGameplay())
        {
            m_cElum.Teleport(m_sidewaysDoor.ExitDoor.ToDoorPosition, true, true, true);
            m_cElum.ReInitStateMachine(JAWStateMachine.SMStates.ElumUnmountedFollowWalkClose);
        }

        // Ground is called after the teleport, before the camera animation starts.
        Ground();

        State = Character.States.ExitSidewaysDoor;

        // The camera animation is optional. Without one, only IsAtTarget gates
        // FromSidewaysDoorExecute.
        if (m_sidewaysDoor.TransitionAnimation != null)
        {
            App.camera.StartAnimation(m_sidewaysDoor.TransitionAnimation, m_sidewaysDoor.ReverseAnimation, false);
        }

        hidden = true;

        m_bUsingTransport = true;
    }

    void FromSidewaysDoorExecute()
    {
        if (!App.camera.IsAtTarget() || m_sidewaysDoor == null)
        {
            return;
        }

        // m_bAnimSidewaysDoor makes this block run once. On the first frame after the camera
        // arrives it fires the exit trigger, shows the hero and restores gravity and root motion.
        // Later frames only wait for Idle.
        if (m_bAnimSidewaysDoor)
        {
            SetAnimatorFlag(AnimatorFlag.tFromSidewaysDoor, true);

            hidden = false;
            m_bAnimSidewaysDoor = false;
            GravityEnabled = true;
            ApplyAnimatorDelta = true;
        }

        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.AbeIdle);
        }
    }

    void FromSidewaysDoorExit()
    {
        GravityEnabled = true;
        m_sidewaysDoor = null;
        ApplyAnimatorDelta = true;
        m_bUsingTransport = false;

        InputManager.IgnorePlayerInput = false;

        // A checkpoint is saved at the hero's position after each sideways door exit.
        App.getInstance().SaveCheckpoint(transform.position);
    }

    //
    // To States
    //
    void ToDoorEnter()
    {
        SetAnimatorFlag(AnimatorFlag.None, true);

        State = Character.States.EnterDoor;
        // ConnectingDoor may be null. In that case no pre-enter camera move starts here.
        CurDoor = m_cDoor.GetComponent<Door>();
        ConnectingDoor = CurDoor.GetConnectingDoor();

        if (m_cSmartSplineController.FacingRight)
        {
            SetState(JAWStateMachine.SMStates.AbeToDoorRight);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.AbeToDoorLeft);
        }

        if (ConnectingDoor != null)
        {
			// The camera starts moving toward the connecting door's match target over the door's
			// TransitionDuration.
			CurDoor.StartPreEnterCameraTransition(ConnectingDoor.ToDoorMatchTargetPosition.position, CurDoor.TransitionDuration);
		}
    }

    void ToDoorExecute()
    {
    }

    void ToDoorExit()
    {
    }

    void ToDoorLeftEnter()
    {
        State = Character.States.EnterDoor;

        SetAnimatorFlag(AnimatorFlag.tToDoorLeft, true);

        m_vecMatchTargetRootPosition = m_cCurDoor.ToDoorMatchTargetPosition.position;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        GravityEnabled = false;

        m_bUsingTransport = true;
    }

    void ToDoorLeftExecute()
    {
        // A normalizedTime of 1 or more means the entry clip has played through once. The
        // post-enter camera move, DoorEnter and the hand-off to FromDoorSetState then happen on
        // that frame.
        if (m_cCurrentStateInfo.nameHash == m_nToDoorLeftState && !m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.normalizedTime >= 1.0f)
        {
            Door connectingDoor = CurDoor.GetConnectingDoor();

			if (connectingDoor != null)
			{
				CurDoor.StartPostEnterCameraTransition(connectingDoor.ToDoorMatchTargetPosition.position, CurDoor.TransitionDuration);
			}

            CurDoor.DoorEnter();
            // The connecting door becomes newDoor. If it is null, _FromDoorExecute waits forever
            // with the hero hidden.
            FromDoorSetState(CurDoor.GetConnectingDoor());
        }
        // Horizontal root match applies only over the first 26% of the clip, so the hero reaches
        // the door mark early and the rest of the walk plays from there.
        if (m_cCurrentStateInfo.nameHash == m_nToDoorLeftState && !m_cAnimator.IsInTransition(0))
        {
            m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                     AvatarTarget.Root,
                                     new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 0.26f);
        }
    }

    void ToDoorLeftExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;

        GravityEnabled = true;

        m_bUsingTransport = false;
    }

    void ToDoorRightEnter()
    {
        State = Character.States.EnterDoor;

        SetAnimatorFlag(AnimatorFlag.tToDoorRight, true);

        // Same door match target as the Left entry, read through CurDoor.
        m_vecMatchTargetRootPosition = CurDoor.ToDoorMatchTargetPosition.position;

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        GravityEnabled = false;

        m_bUsingTransport = true;
    }

    void ToDoorRightExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nToDoorRightState && !m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.normalizedTime >= 1.0f)
        {
            Door connectingDoor = CurDoor.GetConnectingDoor();

			if (connectingDoor != null)
			{
				CurDoor.StartPostEnterCameraTransition(connectingDoor.ToDoorMatchTargetPosition.position, CurDoor.TransitionDuration);
			}

            CurDoor.DoorEnter();
            FromDoorSetState(CurDoor.GetConnectingDoor());
        }
        if (m_cCurrentStateInfo.nameHash == m_nToDoorRightState && !m_cAnimator.IsInTransition(0))
        {
			m_cAnimator.MatchTarget(MatchTargetRootPosition, Quaternion.identity,
                                     AvatarTarget.Root,
                                     new MatchTargetWeightMask(new Vector3(1.0f, 0.0f, 1.0f), 0.0f), 0.0f, 0.26f);
        }
    }

    void ToDoorRightExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;

        GravityEnabled = true;

        m_bUsingTransport = false;
    }

    //
    // Cargo Elevators
    //

    void CargoElevatorExitEnter()
    {
        SetAnimatorFlag(AnimatorFlag.None, true);

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        State = Character.States.Lift;

        // The elevator is told to start leaving the level. This state's Execute does nothing, so
        // the hero stays here until something calls SetState.
        m_cCargoElevator.StartExitLevel();
    }


    void CargoElevatorExitExecute()
    {
    }

    void CargoElevatorExitExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;
    }


    void CargoElevatorReturnEnter()
    {
        SetAnimatorFlag(AnimatorFlag.None, true);

        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;

        State = Character.States.Lift;

        // CrossFade with 0 duration snaps the animator straight to the "Button Idle" clip, with no
        // blend.
        m_cAnimator.CrossFade("Button Idle", 0f);
    }


    void CargoElevatorReturnExecute()
    {
        if (m_cCargoElevator == null)
        {
            return;
        }

        // The lift must be Open again before the hero steps off. A null lift keeps the hero in this
        // state.
        if (m_cCargoElevator.m_eState == CargoElevator.States.Open)
        {
            ExitCargoElevator();
        }
    }

    void CargoElevatorReturnExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
    }

    /// <summary>
    /// The exit side comes from the elevator's m_bExitRight. Unlike CargoElevatorReturnExecute,
    /// this public method has no null check on m_cCargoElevator.
    /// </summary>
    public void ExitCargoElevator()
    {
        if (m_cCargoElevator.m_bExitRight)
        {
            SetState(JAWStateMachine.SMStates.AbeFromCargoElevatorRight);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.AbeFromCargoElevatorLeft);
        }
    }

    void FromCargoElevatorLeftEnter()
    {
        // Quick save is enabled again as the hero steps off the elevator.
        App.getInstance().EnableQuickSave();
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.m_bRotatingOffSpline = true;

        SetAnimatorFlag(AnimatorFlag.tFromButtonLeft, true);

        // Clearing BezierSplineGO and running Search re-attaches the hero to the spline at the
        // elevator's location. The Position and Rotation read next come from that new spline.
        m_cSmartSplineController.BezierSplineGO = null;
        m_cSmartSplineController.Search(false, false, false, false);

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position;
        // Same facing rule as FromStoryStoneLeftEnter: Rotation when not FacingRight, otherwise
        // RotationOpposite.
        if (!FacingRight)
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite;
        }

        AkSoundEngine.PostEvent( "Play_elevator_button_press_deactivate", gameObject );
    }
}
