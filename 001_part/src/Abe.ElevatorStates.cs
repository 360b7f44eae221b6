/*
 * Runs the character's enter, execute and exit handlers for elevator rides, chanting and
 * possession, depossession and gamespeak. A state machine calls them by state name. Most elevator
 * handlers follow one cycle. Enter marks the character as lifting, turns on off-spline positioning
 * and rotation, and starts a clip with an animator flag or a CrossFade. Execute reads the current
 * layer-0 state hash each tick, drives MatchTarget while the approach or leave clip plays, and
 * calls SetState once the animator settles in the next clip. Exit clears the off-spline flags, and
 * most exits also finish any active match. Enter stores the match targets (root or hand position,
 * rotation, avatar part) in shared fields that the matching Execute reads.
 */
using System;
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
    #region FROM STATE MACHINE

    /// <summary>
    /// Each branch runs only when layer 0 is not in a transition. Reaching the idle clip hands
    /// control back to AbeIdle. While the left step-off clip plays, the first MatchTarget pulls the
    /// root's X and Z toward MatchTargetRootPosition over normalized time 0 to 0.9. Its Y weight is
    /// 0, so the animation keeps its own height, and its rotation weight is 0. The second call has
    /// a zero position weight and a rotation weight of 1, so it only turns the root toward
    /// m_quatMatchTargetRotation over the whole clip.
    /// </summary>
    void FromCargoElevatorLeftExecute()
    {
        if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
           
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nFromButtonLeftState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 0.0f ), 0.0f, 0.9f );
            m_cAnimator.MatchTarget( Vector3.zero, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask( Vector3.zero, 1.0f ), 0.0f, 1.0f );
        }
    }

    /// <summary>
    /// InterruptMatchTarget(true) completes the match, so the character ends exactly on the target
    /// even if the clip was left early. Sneaking is dropped, so the next state starts from a normal
    /// gait.
    /// </summary>
    void FromCargoElevatorLeftExit()
    {
        m_cAnimator.InterruptMatchTarget( true );
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.m_bRotatingOffSpline = false;
        if ( m_bSneaking ) 
        {
            m_bSneaking = false;
        }
    }

    /// <summary>
    /// Re-enables quick save, which ToCargoElevatorLeftEnter and ToCargoElevatorRightEnter turn off
    /// when the ride starts.
    /// </summary>
    void FromCargoElevatorRightEnter() 
    {
        App.getInstance().EnableQuickSave();
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        SetAnimatorFlag( AnimatorFlag.tFromButtonRight, true );
        
        // Clearing the spline object before Search makes the controller find a spline again from
        // the character's current position. Its Position and Rotation then describe the point
        // where the character should step off.
        m_cSmartSplineController.BezierSplineGO = null;
        m_cSmartSplineController.Search( false, false, false, false );

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position ;
        // The right-hand exits use Rotation when facing right and RotationOpposite otherwise. The
        // left-hand exits use the reverse mapping.
        if ( FacingRight )
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation ;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite ;
        }

        AkSoundEngine.PostEvent("Play_elevator_button_press_deactivate", gameObject);
    }

    /// <summary>
    /// Same as the left variant, except the position match ends at normalized time 0.75 instead of
    /// 0.9.
    /// </summary>
    void FromCargoElevatorRightExecute() 
    {
        if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nFromButtonRightState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 0.0f ), 0.0f, 0.75f );
            m_cAnimator.MatchTarget( Vector3.zero, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask( Vector3.zero, 1.0f ), 0.0f, 1.0f );
        }
    }

    /// <summary>
    /// Finishes the match and returns positioning and rotation to the spline. Unlike the left exit,
    /// this one does not clear sneaking.
    /// </summary>
    void FromCargoElevatorRightExit() 
    {
        m_cAnimator.InterruptMatchTarget( true );
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
    }

    #endregion

    #region TO STATE MACHINE

    /// <summary>
    /// Sets the state field directly and blocks quick saves for the whole ride. The hand target is
    /// read from the elevator's left marker. Execute uses it to steer the right hand onto the
    /// button.
    /// </summary>
    void ToCargoElevatorLeftEnter()
    {
        m_eState = States.Lift;
        App.getInstance().DisableQuickSave();
        m_vecMatchTargetHandPosition = m_cCargoElevator.MatchTargetPositionLeft.position ;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        SetAnimatorFlag( AnimatorFlag.tToButtonLeft, true );
    }

    /// <summary>
    /// When the button-idle clip is reached, the character moves on to AbeCargoElevatorExit. Until
    /// then, during the approach clip, the right hand is matched in X and Z only over normalized
    /// time 0 to 0.75. Height and rotation come from the animation.
    /// </summary>
    void ToCargoElevatorLeftExecute()
    {
        if ( m_cCurrentStateInfo.nameHash == m_nButtonIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState ( JAWStateMachine.SMStates.AbeCargoElevatorExit, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nToButtonLeftState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetHandPosition, Quaternion.identity, AvatarTarget.RightHand, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 0.0f ), 0.0f, 0.75f );
        }
    }

    /// <summary>
    /// The activate sound is posted on exit, at the moment the press clip has finished. The hand
    /// match is then completed so the hand lands on the marker.
    /// </summary>
    void ToCargoElevatorLeftExit() 
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
        AkSoundEngine.PostEvent("Play_elevator_button_press_activate", gameObject);
        m_cAnimator.InterruptMatchTarget( true );
    }

    /// <summary>
    /// Mirrors the left variant, using the elevator's right marker and the tToButtonRight flag.
    /// </summary>
    void ToCargoElevatorRightEnter()
    {
        m_eState = States.Lift;
        App.getInstance().DisableQuickSave();
        m_vecMatchTargetHandPosition = m_cCargoElevator.MatchTargetPositionRight.position ;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        SetAnimatorFlag( AnimatorFlag.tToButtonRight, true );
    }

    void ToCargoElevatorRightExecute()
    {
        if ( m_cCurrentStateInfo.nameHash == m_nButtonIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeCargoElevatorExit, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nToButtonRightState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetHandPosition, Quaternion.identity, AvatarTarget.RightHand, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 0.0f ), 0.0f, 0.75f );
        }
    }

    void ToCargoElevatorRightExit() 
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
        AkSoundEngine.PostEvent("Play_elevator_button_press_activate", gameObject);
        m_cAnimator.InterruptMatchTarget( true );
    }

    #endregion

    #region FROM STATE MACHINE

    /// <summary>
    /// Sets the state through the State property, where most other enter handlers write m_eState.
    /// The Elevator is looked up among the children of m_cElevator and sent to its other station
    /// right away, so the car is already moving when Execute first runs.
    /// </summary>
    void ElectricElevatorEnter()
    {
        SetAnimatorFlag( AnimatorFlag.None, true );
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        State = States.Lift;

        AkSoundEngine.PostEvent("Play_elevator_button_press_activate", gameObject);

        Elevator cElevator = m_cElevator.GetComponentInChildren< Elevator >();
        cElevator.MoveToOtherStation();
    }

    /// <summary>
    /// Polls the elevator each tick. On arrival at the top terminal, m_bFaceLeftAtTop picks the
    /// left or right exit state. At the bottom terminal, m_bFaceLeftAtBottom makes the same choice.
    /// While the car is between terminals, nothing changes.
    /// </summary>
    void ElectricElevatorExecute()
    {
        Elevator cElevator = m_cElevator.GetComponentInChildren< Elevator >();
        if ( cElevator.IsInTopTerminal() )
        {
            if ( cElevator.m_bFaceLeftAtTop )
            {
                SetState( JAWStateMachine.SMStates.AbeFromElectricElevatorLeft, false, false );
            }
            else
            {
                SetState( JAWStateMachine.SMStates.AbeFromElectricElevatorRight, false, false ); 
            }
        }
        else if ( cElevator.IsInBottomTerminal() )
        {   
            if ( cElevator.m_bFaceLeftAtBottom )
            {
                SetState( JAWStateMachine.SMStates.AbeFromElectricElevatorLeft, false, false );
            }
            else
            {
                SetState( JAWStateMachine.SMStates.AbeFromElectricElevatorRight, false, false ); 
            }
        }

    }

    /// <summary>
    /// Only rotation is released. Positioning stays off the spline until the following From state's
    /// Enter sets both flags again.
    /// </summary>
    void ElectricElevatorExit()
    {
        SmartSplineController.RotatingOffSpline = false;

        AkSoundEngine.PostEvent("Play_elevator_button_press_deactivate", gameObject);
    }

    /// <summary>
    /// Does not touch quick save, unlike the cargo exit. Facing right maps to RotationOpposite
    /// here; the right-hand variant maps it to Rotation.
    /// </summary>
    void FromElectricElevatorLeftEnter() 
    {
        m_eState = Character.States.Lift;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        SetAnimatorFlag( AnimatorFlag.tFromButtonLeft, true );
        
        m_cSmartSplineController.BezierSplineGO = null;
        m_cSmartSplineController.Search( false, false, false, false );

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position ;
        if ( FacingRight )
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite ;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation ;
        }
    }

    /// <summary>
    /// Same two-step match as the cargo left exit: position in X and Z over 0 to 0.9, then rotation
    /// only over the full clip.
    /// </summary>
    void FromElectricElevatorLeftExecute() 
    {
        if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nFromButtonLeftState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 0.0f ), 0.0f, 0.9f );
            m_cAnimator.MatchTarget( Vector3.zero, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask( Vector3.zero, 1.0f ), 0.0f, 1.0f );
        }
    }

    /// <summary>
    /// Completes the match, restores spline following and drops sneaking.
    /// </summary>
    void FromElectricElevatorLeftExit() 
    {
        m_cAnimator.InterruptMatchTarget( true );
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
        if ( m_bSneaking ) 
        {
            m_bSneaking = false;
        }
    }

    /// <summary>
    /// Mirrors the left exit with tFromButtonRight, but with the opposite rotation mapping: facing
    /// right uses Rotation.
    /// </summary>
    void FromElectricElevatorRightEnter() 
    {
        m_eState = Character.States.Lift;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        SetAnimatorFlag( AnimatorFlag.tFromButtonRight, true );
        
        m_cSmartSplineController.BezierSplineGO = null;
        m_cSmartSplineController.Search( false, false, false, false );

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position ;
        if ( FacingRight )
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation ;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite ;
        }
    }

    /// <summary>
    /// Position matching ends at normalized time 0.75 here, against 0.9 on the left side.
    /// </summary>
    void FromElectricElevatorRightExecute() 
    {
        if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nFromButtonRightState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 0.0f ), 0.0f, 0.75f );
            m_cAnimator.MatchTarget( Vector3.zero, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask( Vector3.zero, 1.0f ), 0.0f, 1.0f );
        }
    }

    /// <summary>
    /// Same cleanup as the left exit.
    /// </summary>
    void FromElectricElevatorRightExit() 
    {
        m_cAnimator.InterruptMatchTarget( true );
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
        if ( m_bSneaking ) 
        {
            m_bSneaking = false;
        }
    }

    #endregion

    #region TO STATE MACHINE

    /// <summary>
    /// The Elevator comes from GetComponent on m_cElevator itself, while the ride handlers search
    /// its children. The elevator also chooses which avatar part is matched. Flags are cleared and
    /// the approach clip starts with a zero-length CrossFade, so it begins on the next animator
    /// update without any flag-driven transition.
    /// </summary>
    void ToElectricElevatorLeftEnter() 
    {
        m_eState = States.Lift;
        Elevator cElevator = m_cElevator.GetComponent< Elevator >();
        m_vecMatchTargetRootPosition = cElevator.MatchTargetPositionLeft.position ;
        m_eMatchTargetAvatarTarget = cElevator.AvatarTarget;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        ClearAnimatorFlags();
        Animator.CrossFade( m_nToButtonLeftState, 0.0f, 0, 0.0f );
    }

    /// <summary>
    /// Reaching button idle starts the ride in AbeElectricElevator. During the approach clip the
    /// elevator-chosen body part is matched on all three axes (Vector3.one) with no rotation
    /// weight, over normalized time 0 to 0.75.
    /// </summary>
    void ToElectricElevatorLeftExecute() 
    {
        if ( m_cCurrentStateInfo.nameHash == m_nButtonIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState ( JAWStateMachine.SMStates.AbeElectricElevator, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nToButtonLeftState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, m_eMatchTargetAvatarTarget, new MatchTargetWeightMask( Vector3.one, 0.0f ), 0.0f, 0.75f );
        }
    }

    /// <summary>
    /// Leaves positioning off the spline for the ride that follows and does not interrupt the
    /// match.
    /// </summary>
    void ToElectricElevatorLeftExit() 
    {
        SmartSplineController.RotatingOffSpline = false;
    }

    /// <summary>
    /// Mirrors the left approach, using the elevator's right marker and the right approach clip.
    /// </summary>
    void ToElectricElevatorRightEnter() 
    {
        m_eState = States.Lift;
        Elevator cElevator = m_cElevator.GetComponent< Elevator >();
        m_vecMatchTargetRootPosition = cElevator.MatchTargetPositionRight.position ;
        m_eMatchTargetAvatarTarget = cElevator.AvatarTarget;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        ClearAnimatorFlags();
        Animator.CrossFade( m_nToButtonRightState, 0.0f, 0, 0.0f );
    }

    /// <summary>
    /// Same transitions and match as the left approach.
    /// </summary>
    void ToElectricElevatorRightExecute() 
    {
        if ( m_cCurrentStateInfo.nameHash == m_nButtonIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState ( JAWStateMachine.SMStates.AbeElectricElevator, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nToButtonRightState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, m_eMatchTargetAvatarTarget, new MatchTargetWeightMask( Vector3.one, 0.0f ), 0.0f, 0.75f );
        }
    }

    /// <summary>
    /// Only rotation is handed back to the spline, as on the left.
    /// </summary>
    void ToElectricElevatorRightExit() 
    {
        SmartSplineController.RotatingOffSpline = false;
    }

    #endregion

    #region FROM STATE MACHINE

    /// <summary>
    /// Same pattern as the electric left exit, but raises tFromPulleyLeft. Facing right again maps
    /// to RotationOpposite.
    /// </summary>
    void FromPulleyElevatorLeftEnter() 
    {
        m_eState = Character.States.Lift;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        SetAnimatorFlag( AnimatorFlag.tFromPulleyLeft, true );
        
        m_cSmartSplineController.BezierSplineGO = null;
        m_cSmartSplineController.Search( false, false, false, false );

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position ;
        if ( FacingRight )
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite ;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation ;
        }
    }

    /// <summary>
    /// The two checks are separate ifs, but a single hash cannot equal both states, so at most one
    /// branch acts per tick. One MatchTarget covers both X and Z position and rotation (weight 1)
    /// over normalized time 0 to 0.75.
    /// </summary>
    void FromPulleyElevatorLeftExecute()
    {
        if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
        }
        if ( m_cCurrentStateInfo.nameHash == m_nFromPulleyLeftState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 1.0f ), 0.0f, 0.75f );
        }
    }

    /// <summary>
    /// Clears the off-spline flags and sneaking. No InterruptMatchTarget call is made here.
    /// </summary>
    void FromPulleyElevatorLeftExit() 
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
        if ( m_bSneaking ) 
        {
            m_bSneaking = false;
        }
    }

    /// <summary>
    /// Mirrors the left pulley exit with tFromPulleyRight. Facing right maps to Rotation.
    /// </summary>
    void FromPulleyElevatorRightEnter()
    {
        m_eState = Character.States.Lift;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;
        SetAnimatorFlag( AnimatorFlag.tFromPulleyRight, true );
        
        m_cSmartSplineController.BezierSplineGO = null;
        m_cSmartSplineController.Search( false, false, false, false );

        m_vecMatchTargetRootPosition = m_cSmartSplineController.Position ;
        if ( FacingRight )
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.Rotation ;
        }
        else
        {
            m_quatMatchTargetRotation = m_cSmartSplineController.RotationOpposite ;
        }
    }

    /// <summary>
    /// Same logic as the left pulley exit, keyed on the right leave clip.
    /// </summary>
    void FromPulleyElevatorRightExecute() 
    {
        if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
        }
        if ( m_cCurrentStateInfo.nameHash == m_nFromPulleyRightState && !m_cAnimator.IsInTransition( 0 ) )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask( new Vector3( 1.0f, 0.0f, 1.0f ), 1.0f ), 0.0f, 0.75f );
        }
    }

    /// <summary>
    /// Same cleanup as the left pulley exit.
    /// </summary>
    void FromPulleyElevatorRightExit() 
    {
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
        if ( m_bSneaking ) 
        {
            m_bSneaking = false;
        }
    }

    #endregion

    #region TO STATE MACHINE

    /// <summary>
    /// Only positioning is taken off the spline, and gravity is enabled during the ride. Auto-exit
    /// starts disarmed, so standing at the boarding station does not immediately eject the
    /// character; it is armed only after the car actually moves.
    /// </summary>
    void PulleyElevatorEnter() 
    {
        m_ePulleyAction = PulleyAction.Idle;
        SetAnimatorFlag( AnimatorFlag.None, true );
        SmartSplineController.PositioningOffSpline = true;
        GravityEnabled = true;
        State = States.Lift;
        m_bCanAutoExitPulleyLift = false;
    }

    /// <summary>
    /// Input is checked in priority order: up, then down, then left, right or interact, then no
    /// input. Each tick with up or down held calls GoUp or GoDown again.
    /// </summary>
    void PulleyElevatorExecute() 
    {
        Elevator cElevator = m_cElevator.GetComponentInChildren< Elevator >();
        if ( InputManager.AnalogUp() )
        {
            cElevator.GoUp();
            // The pull animation restarts only when the direction changes, and each start
            // alternates the hand. For example, with m_eHandUp at Left, the clip starts at
            // normalized time 0.5 and the hand becomes Right. The next fresh up pull then starts
            // at 0 and sets Left.
            if ( !cElevator.IsInTopTerminal() )
            {
                m_bCanAutoExitPulleyLift = true;
                if ( m_ePulleyAction != PulleyAction.Up )
                {
                    m_ePulleyAction = PulleyAction.Up;
                    if ( m_eHandUp == Hand.Left )
                    {
                        Animator.CrossFade( m_nPulleyUpState, 0.1f, 0, 0.5f );
                        m_eHandUp = Hand.Right ;
                    }
                    else
                    {
                        Animator.CrossFade( m_nPulleyUpState, 0.1f, 0, 0.0f );
                        m_eHandUp = Hand.Left;
                    }
                }
            }
            else
            {
                PulleyStop ();
                AutoExitPulleyLift ( cElevator );
            }
        }
        else if ( InputManager.AnalogDownPulley() )
        {
            cElevator.GoDown();
            if ( !cElevator.IsInBottomTerminal() )
            {
                m_bCanAutoExitPulleyLift = true;
                // Down uses the same start-offset rule but does not flip m_eHandUp. After a down
                // pull, PulleyStop picks the idle pose from the hand last set by an up pull.
                if ( m_ePulleyAction != PulleyAction.Down )
                {
                    m_ePulleyAction = PulleyAction.Down ;
                    if ( m_eHandUp == Hand.Left )
                    {
                        Animator.CrossFade( m_nPulleyDownState, 0.1f, 0, 0.5f );
                    }
                    else
                    {
                        Animator.CrossFade( m_nPulleyDownState, 0.1f, 0, 0.0f );
                    }
                }
            }
            else
            {
                PulleyStop ();
                AutoExitPulleyLift ( cElevator );
            }
        }
        else if ( InputManager.Left() || InputManager.Right() || InputManager.InteractPressed() )
        {
            if ( cElevator.IsInStation() )
            {
                if ( m_cSmartSplineController.FacingRight )
                {
                    SetState( JAWStateMachine.SMStates.AbeFromPulleyElevatorRight, false, false );
                }
                else
                {
                    SetState( JAWStateMachine.SMStates.AbeFromPulleyElevatorLeft, false, false );
                }
            }
        }
        else
        {
            // With no input the car is told to stop. The pull animation keeps playing until the
            // car has finished snapping into a station and stopped moving. Auto-exit is checked
            // every idle tick, so a car that coasts into a station lets the character off.
            cElevator.Stop( false );
            if ( !cElevator.IsSnappingToStation() && !cElevator.IsMoving() )
            {
                PulleyStop();
            }
            AutoExitPulleyLift( cElevator );
        }
    }

    /// <summary>
    /// Only death forces the car to stop with Stop(true) and resets the pull animation. A normal
    /// exit leaves the car to the From state.
    /// </summary>
    void PulleyElevatorExit()
    {
        if ( Dead )
        {
            Elevator cElevator = m_cElevator.GetComponentInChildren< Elevator >();
            cElevator.Stop( true );
            PulleyStop();
        }
    }

    /// <summary>
    /// Does nothing when already idle, so it is safe to call every tick. Otherwise it blends over
    /// 0.3 seconds into the idle pose for the hand that is up.
    /// </summary>
    void PulleyStop()
    {
        if ( m_ePulleyAction != PulleyAction.Idle )
        {
            m_ePulleyAction = PulleyAction.Idle;
            if ( m_eHandUp == Hand.Left )
            {
                Animator.CrossFade( m_nPulleyIdleLeftState, 0.3f, 0, 0.0f );
            }
            else
            {
                Animator.CrossFade( m_nPulleyIdleRightState, 0.3f, 0, 0.0f );
            }
        }
    }

    /// <summary>
    /// Both conditions are needed: the car must be in a station, and the character must have moved
    /// it during this ride.
    /// </summary>
    void AutoExitPulleyLift(Elevator cElevator)
    {
        if ( cElevator.IsInStation() && m_bCanAutoExitPulleyLift )
        {
            if ( m_cSmartSplineController.FacingRight )
            {
                SetState( JAWStateMachine.SMStates.AbeFromPulleyElevatorRight, false, false );
            }
            else
            {
                SetState( JAWStateMachine.SMStates.AbeFromPulleyElevatorLeft, false, false );
            }
        }
    }

    /// <summary>
    /// Like the electric approach, but uses a 0.1 second blend into the pulley approach clip.
    /// </summary>
    void ToPulleyElevatorLeftEnter() 
    {
        m_eState = States.Lift;
        Elevator cElevator = m_cElevator.GetComponent< Elevator >();
        m_vecMatchTargetRootPosition = cElevator.MatchTargetPositionLeft.position ;
        m_eMatchTargetAvatarTarget = cElevator.AvatarTarget;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;

        ClearAnimatorFlags();
        Animator.CrossFade( m_nToPulleyLeftState, 0.1f, 0, 0.0f );
    }

    /// <summary>
    /// Nothing is done during a transition. After that, while the approach clip plays, the chosen
    /// part is matched on all axes up to normalized time 0.75. Any other settled clip counts as the
    /// approach being done and starts the ride.
    /// </summary>
    void ToPulleyElevatorLeftExecute() 
    {
        if ( m_cAnimator.IsInTransition( 0 ) )
        {
            return;
        }

        if ( m_cCurrentStateInfo.nameHash == m_nToPulleyLeftState )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, m_eMatchTargetAvatarTarget, new MatchTargetWeightMask( Vector3.one, 0.0f ), 0.0f, 0.75f );
        }
        else
        {
            SetState( JAWStateMachine.SMStates.AbePulleyElevator, false, false );
        }
    }

    /// <summary>
    /// Completes the match and hands both positioning and rotation back to the spline.
    /// PulleyElevatorEnter then takes positioning off again.
    /// </summary>
    void ToPulleyElevatorLeftExit() 
    {
        Animator.InterruptMatchTarget( true );
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
    }

    /// <summary>
    /// Mirrors the left pulley approach, using the right marker and clip.
    /// </summary>
    void ToPulleyElevatorRightEnter() 
    {
        m_eState = States.Lift;
        Elevator cElevator = m_cElevator.GetComponent< Elevator >();
        m_vecMatchTargetRootPosition = cElevator.MatchTargetPositionRight.position ;
        m_eMatchTargetAvatarTarget = cElevator.AvatarTarget;
        SmartSplineController.PositioningOffSpline = true;
        SmartSplineController.RotatingOffSpline = true;

        ClearAnimatorFlags();
        Animator.CrossFade( m_nToPulleyRightState, 0.1f, 0, 0.0f );
    }

    /// <summary>
    /// Same early return and hand-off as the left approach.
    /// </summary>
    void ToPulleyElevatorRightExecute() 
    {
        if ( m_cAnimator.IsInTransition( 0 ) )
        {
            return;
        }

        if ( m_cCurrentStateInfo.nameHash == m_nToPulleyRightState )
        {
            m_cAnimator.MatchTarget( MatchTargetRootPosition, Quaternion.identity, m_eMatchTargetAvatarTarget, new MatchTargetWeightMask( Vector3.one, 0.0f ), 0.0f, 0.75f );
        }
        else
        {
            SetState( JAWStateMachine.SMStates.AbePulleyElevator, false, false );
        }
    }

    /// <summary>
    /// Same cleanup as the left pulley approach.
    /// </summary>
    void ToPulleyElevatorRightExit() 
    {
        Animator.InterruptMatchTarget( true );
        SmartSplineController.PositioningOffSpline = false;
        SmartSplineController.RotatingOffSpline = false;
    }

    #endregion

    #region FROM STATE MACHINE

    /// <summary>
    /// Possession targets are rebuilt from scratch, from Sligs within m_cPossessionRange. The bird
    /// ring is created only when neither hasShrykull nor hasSpiritRing is set.
    /// </summary>
    void ChantEnter() 
    {
        CreateChantParticles ();
        m_eState = States.GamespeakChant;
        SetAnimatorFlag( AnimatorFlag.tChant, true );
        AkSoundEngine.PostEvent("Play_Abe_Chant_Loop", gameObject);
        ClearPossessionTargets();
        if ( !hasShrykull && !hasSpiritRing )
        {
            m_birdRingControl.CreateRing();
        }
        AddSligsToPossessionTargetList( m_cPossessionRange );
        m_bIsChanting = true;
    }

    /// <summary>
    /// The vibration pulse is restarted every tick. With the Shrykull, the chant turns into the
    /// Shrykull chant as soon as the animator is not in a transition, and the ring is ended first.
    /// </summary>
    void ChantExecute() 
    {
        StartAbePlayerChantVibrationPulse();

        if ( hasShrykull ) 
        {
            if ( !m_cAnimator.IsInTransition( 0 ) ) 
            {
                m_birdRingControl.EndRing();
                SetState( JAWStateMachine.SMStates.AbeStartShrykullChant, false, false );
            }
        } 
        else if ( InputManager.Chant() ) 
        {
            // The chant word and event are posted only while the character is active in gameplay.
            if ( IsActiveInGameplay() ) 
            {
                Ear2.GetInstance().PostWord( Ear2.Word.AbeChant, transform );
                EventEar.GetInstance().PostEvent( EventEar.Event.AbeChanting, transform );
            }
            // Scans targets in list order and acts on the first one whose possession timer has
            // expired. Sligs and chime bells each get their own possession state. The return ends
            // the scan at that first expired target whatever its type.
            for ( int i = 0; i < m_lstPossessionTargets.Count; i++ ) 
            {
                PossessionTargetInfo cTarget = m_lstPossessionTargets[ i ];
                if ( cTarget.cPossessionTimer.State == Timer.TimerState.Expired ) 
                {
                    m_cPossessedTarget = cTarget.m_cTarget ;
                    if ( m_cPossessedTarget.GetComponent< Slig >() )
                    {
                        Slig cSlig = m_cPossessedTarget.GetComponent< Slig >();
                        cSlig.Possessed( this );
                        CreatePossessionEffect( cSlig.m_Chest );
                        SetState( JAWStateMachine.SMStates.AbePossession, false, false );
                    }
                    else if ( m_cPossessedTarget.GetComponent< ChimeBells>() )
                    {
                        ChimeBells cChimeBells = m_cPossessedTarget.GetComponent< ChimeBells>();
                        CreatePossessionEffect( cChimeBells.m_clapper );
                        cChimeBells.StartPossession( this );
                        SetState( JAWStateMachine.SMStates.AbePossessionChimeBell, false, false );
                    }
                    return;
                } 
            } 
        } 
        else 
        {
            // When the chant is released while birds are still flying in, the machine is
            // re-initialised into AbeChantIdle to wait for them. Otherwise it stops.
            if ( m_lstChantBirdsFlyingToPlayer.Count > 0 )
            {
                ReInitStateMachine( JAWStateMachine.SMStates.AbeChantIdle );
            }
            else
            {
                SetState( JAWStateMachine.SMStates.AbeChantStop, false, false );
            }
        }
    }

    /// <summary>
    /// Clears the chanting flag and the target list, and ends the vibration pulse started each
    /// tick.
    /// </summary>
    void ChantExit()
    {
        CheckIfChantingEnded();
        m_bIsChanting = false;
        ClearPossessionTargets();
        StopAbePlayerChantVibrationPulse();
    }

    /// <summary>
    /// Keeps m_bIsChanting true while waiting for birds, although the button is no longer held.
    /// </summary>
    void ChantIdleEnter() 
    {
        SetAnimatorFlag( AnimatorFlag.None, true );
        m_eState = States.GamespeakChantWaiting ; 
        m_bIsChanting = true;
        StartAbePlayerChantVibrationPulse();
    }

    /// <summary>
    /// Holding chant again keeps the word and event posted, with no gameplay-active check here. The
    /// wait ends through ChantStop once no birds remain and the hold timer has expired. If the
    /// animator reaches idle first, it goes straight to AbeIdle and does the sound, particle and
    /// ring cleanup itself.
    /// </summary>
    void ChantIdleExecute() 
    {
        StartAbePlayerChantVibrationPulse();

        if ( InputManager.Chant() ) 
        {
            Ear2.GetInstance().PostWord( Ear2.Word.AbeChant, transform );
            EventEar.GetInstance().PostEvent( EventEar.Event.AbeChanting, transform );
        }

        if ( m_lstChantBirdsFlyingToPlayer.Count <= 0 && m_cHoldPlayerChantingForBirdsTimer.State == Timer.TimerState.Expired )
        {
            SetState( JAWStateMachine.SMStates.AbeChantStop, false, false );
        }
        else if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
            AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", gameObject);
            AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", gameObject);
            DestroyChantParticles ();
            m_birdRingControl.EndRing();
        }
    }
    
    /// <summary>
    /// Raises tChantStop on every exit from the waiting state, including the direct jump to idle.
    /// </summary>
    void ChantIdleExit()
    {
        SetAnimatorFlag( AnimatorFlag.tChantStop, true );
        CheckIfChantingEnded();
        m_bIsChanting = false;
        StopAbePlayerChantVibrationPulse();
    }

    /// <summary>
    /// Stops the chant loop, resets the voice volume and ends the ring. Particles are kept until
    /// ChantStopExit.
    /// </summary>
    void ChantStopEnter() 
    {
        SetAnimatorFlag( AnimatorFlag.tChantStop, true );
        AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", gameObject);
        AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", gameObject);
        m_birdRingControl.EndRing();
    }

    /// <summary>
    /// Waits out transitions, then returns to idle once the animator has left the chant clip. It
    /// holds back if AbeZap is queued as the next state, so that state is not overridden.
    /// </summary>
    void ChantStopExecute() 
    {
        if ( m_cAnimator.IsInTransition( 0 ) )
        {
            return; 
        }

        if ( m_cCurrentStateInfo.nameHash != m_nChantState && !m_cAnimator.IsInTransition( 0 ) && m_eNextState != JAWStateMachine.SMStates.AbeZap ) 
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
            
        }
    }

    /// <summary>
    /// Particles are destroyed here so they last through the stop animation. Sneaking is also
    /// dropped.
    /// </summary>
    void ChantStopExit() 
    {
        DestroyChantParticles ();
        if ( m_bSneaking )
        {
            m_bSneaking = false;
        }
    }

    /// <summary>
    /// Returns to AbeIdle from Execute once the depossession clip settles into idle.
    /// </summary>
    void DepossessionEnter() 
    {
        m_eState = States.Depossession;
        SetAnimatorFlag( AnimatorFlag.tDepossession, true );
    }

    void DepossessionExecute() 
    {
        if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
            SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
        }
    }

    void DepossessionExit() 
    {
    }

    /// <summary>
    /// Dispatches on m_eGamespeakAction to the matching gamespeak state, so this state is replaced
    /// as soon as it is entered. Any value without a case, including non-gamespeak states, falls
    /// back to AbeIdle.
    /// </summary>
    void GamespeakEnter() 
    {
        SetAnimatorFlag( AnimatorFlag.None, true );
        switch ( m_eGamespeakAction ) 
        {
            case States.GamespeakHello:
                SetState( JAWStateMachine.SMStates.AbeGamespeakHello, false, false );
                break;
            case States.GamespeakFollowMe:
                SetState( JAWStateMachine.SMStates.AbeGamespeakFollowMe, false, false );
                break;
            case States.GamespeakWait:
                SetState( JAWStateMachine.SMStates.AbeGamespeakWait, false, false );
                break;
            case States.GamespeakAngry:
                SetState( JAWStateMachine.SMStates.AbeGamespeakAngry, false, false );
                break;
            case States.GamespeakLaugh:
                SetState( JAWStateMachine.SMStates.AbeGamespeakLaugh, false, false );
                break;
            case States.GamespeakFart:
                SetState( JAWStateMachine.SMStates.AbeGamespeakFart, false, false );
                break;
            case States.GamespeakFartPuzzle:
                SetState( JAWStateMachine.SMStates.AbeGamespeakFartPuzzle, false, false );
                break;
            case States.GamespeakWhistle1:
                SetState( JAWStateMachine.SMStates.AbeGamespeakWhistle1, false, false );
                break;
            case States.GamespeakWhistle2:
                SetState( JAWStateMachine.SMStates.AbeGamespeakWhistle2, false, false );
                break;
            case States.GamespeakAllOYa:
                SetState( JAWStateMachine.SMStates.AbeGamespeakAllOYa, false, false );
                break;
            default:
                SetState( JAWStateMachine.SMStates.AbeIdle, false, false );
                break;
        }
    }

    void GamespeakExecute()
    {
    }


    #endregion
}
