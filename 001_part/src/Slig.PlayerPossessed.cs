/*
 * Plays the possession take-over. Entry registers this slig as the player with App, starts the
 * possessed animation and vibration, and stores the spline rotation. Execute turns the root toward
 * that rotation while the possessed clip plays. Once the possessing character's effect is absent
 * or finished, it completes the possession and plays a random gamespeak before player idle.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerPossessedEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Possessed;
		
		SetAnimatorFlag(AnimatorFlag.tPossessed);

		App.getInstance().SetPlayer(this, true);

		m_quatMatchTargetRotation = this.SmartSplineController.Rotation;

		DoSligPossessedVibration();
	}
	
	private void PlayerPossessedExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;

		if (m_cCurrentStateInfo.nameHash == m_nPossessedState)
		{
			// A zero position mask with rotation weight 1 over the whole clip turns the slig in
			// place without moving it.
			m_cAnimator.MatchTarget(this.transform.position, m_quatMatchTargetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), 0, 1.0f);
		}

		if (m_cControllableCharacterPossessing.m_cPossessionEffect == null || m_cControllableCharacterPossessing.m_cPossessionEffect.IsFinished())
		{
			m_cControllableCharacterPossessing.PossessionComplete();

			// The integer Random.Range excludes 3, giving 0, 1 or 2: Hi, Laugh, or Hi followed by
			// Laugh. Two of the three cases start with Hi.
			int nGamespeak = Random.Range(0, 3);
			switch (nGamespeak)
			{
			case 0:
				SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakHi);
				break;
			case 1:
				SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakLaugh);
				break;
			case 2:
				SetState(JAWStateMachine.SMStates.SligBrainlessGamespeakHi);
				EnqueueState(JAWStateMachine.SMStates.SligBrainlessGamespeakLaugh);
				break;
			}
			EnqueueState(JAWStateMachine.SMStates.SligPlayerIdle);
		}
	}
	
	private void PlayerPossessedExit()
	{
		// Passing true completes any pending match, so the slig ends at the target rotation.
		m_cAnimator.InterruptMatchTarget(true);
	}
}
