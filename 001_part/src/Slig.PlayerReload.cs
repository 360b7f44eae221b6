using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	private void PlayerReloadEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.Reload;
	}

	/// <summary>
	/// A finished reload goes to fire while shoot is held, or to idle otherwise. A new press during
	/// the clip fires at once.
	/// </summary>
	private void PlayerReloadExecute()
	{
		if (m_cAnimator.IsInTransition(0))
			return;
		
		if (m_cCurrentStateInfo.normalizedTime >= 1)
		{
			// Wait until in reload idle state
			
			// If shoot button is held down move to shooting. Otherwise play the shutter closing animation.
			if (!InputManager.Shoot())
			{
				SetState(JAWStateMachine.SMStates.SligPlayerIdle);
				return;
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFire);
				return;
			}
		}
		else
		{
			if (InputManager.ShootPressed())
			{
				SetState(JAWStateMachine.SMStates.SligPlayerFire);
				return;
			}
		}
	}
	
	private void PlayerReloadExit()
	{
	}
}
