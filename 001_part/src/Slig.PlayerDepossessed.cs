/*
 * Lets the player hold chant to leave the slig. Entry restarts a countdown and posts the possess
 * voice. Releasing chant stops both sounds and heads back toward idle, while letting the countdown
 * expire kills the slig with depossession damage.
 */
using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerDepossessedEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Depossessed;
		
		SetAnimatorFlag(AnimatorFlag.tDepossessed);

		// The timer is stopped and then started with m_fDepossessionTimerDuration, so each entry
		// begins a full countdown.
		m_cDepossessionTimer.Stop(true);
		m_cDepossessionTimer.Start(m_fDepossessionTimerDuration);
		AkSoundEngine.PostEvent("Play_vox_slig_possess", gameObject);
	}
	
	private void PlayerDepossessedExecute()
	{
		if (m_cDepossessionTimer.CountdownDuration <= 1.0f)
		{
			AkSoundEngine.PostEvent("Play_Abe_DePossess", gameObject);
		}

		// Chant release is checked before expiry, so letting go on the frame the timer runs out
		// still cancels instead of killing.
		if (!InputManager.Chant())
		{
			AkSoundEngine.PostEvent("Stop_vox_slig_possess", gameObject);
			AkSoundEngine.PostEvent("Stop_Abe_DePossess", gameObject);
			SetState(JAWStateMachine.SMStates.SligPlayerDepossessedToIdle);
			return;
		}
		
		if (m_cDepossessionTimer.State == Timer.TimerState.Expired)
		{
			Kill(new TakeDamageMessage(TakeDamageMessage.Types.Depossession, 100, 0f, this.transform));
			DoSligPlayerDepossessedVibration();
			return;
		}
	}
	
	private void PlayerDepossessedExit()
	{
	}
}
