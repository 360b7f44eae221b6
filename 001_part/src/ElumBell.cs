/*
 * Drives a bell with two states. ElumBellActivate switches to Strike, whose enter step fires the
 * tStrike animator trigger and a shockwave. Strike returns to Idle once the animator's base layer
 * reaches its Idle state and is not in a transition. ElumBellStikeInput and
 * DoElumBellStrikeVibration are separate public entry points: the first plays a level-dependent
 * sound and raises ElumBellStruck for Abe, the second starts a vibration event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ElumBell : JAWStateDriven
{
    private enum AnimatorFlag
    {
        tStrike
    }

    public Shockwave m_cShockwave;

    static public int m_nIdleState = Animator.StringToHash("Base Layer.Idle");

    private void SetAnimatorFlag(AnimatorFlag eAnimatorFlag)
    {
        // The trigger name is the enum member's name, so each AnimatorFlag member must match an
        // animator parameter, such as tStrike.
        m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
    }

    public override void Start()
    {
        Init
        (
            new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance)
            {
                { JAWStateMachine.SMStates.ElumBellIdle, new JAWState( IdleEnter, IdleExecute, IdleExit) },
                { JAWStateMachine.SMStates.ElumBellStrike, new JAWState( StrikeEnter, StrikeExecute, StrikeExit) },
            
            }, JAWStateMachine.SMStates.ElumBellIdle);

        base.Start();
    }

    public void ElumBellActivate()
    {
        SetState(JAWStateMachine.SMStates.ElumBellStrike);
    }

    public void ElumBellStikeInput()
    {
        // put in to handle differences in late verison of Scrabania
        if (App.getInstance().GetCurrentLevelName().Contains("Scrabania")) // A bit gross
        {
            AkSoundEngine.PostEvent("Play_elum_bell_scrabania", gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Play_elum_bell_paramonia", gameObject);
        }
        ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.ElumBellStruck, ScriptedEvent.ScriptedEventMask.Abe);
    }

    public void DoElumBellStrikeVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.ElumBellStruck);
    }

    void IdleEnter()
    {

    }

    void IdleExecute()
    {

    }

    void IdleExit()
    {

    }

    void StrikeEnter()
    {
        SetAnimatorFlag(AnimatorFlag.tStrike);
        m_cShockwave.CreateShockwave();
    }

    void StrikeExecute()
    {
        // Both conditions are needed, so the state does not switch back to Idle while the animator
        // is still blending toward Idle.
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.ElumBellIdle);
        }
    }

    void StrikeExit()
    {
    }
}
