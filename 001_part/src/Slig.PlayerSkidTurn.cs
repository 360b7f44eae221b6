using UnityEngine;

// States and sub-states concept based on: http://wiki.unity3d.com/index.php?title=Finite_State_Machine

public partial class Slig
{
	/// <summary>
	/// Rotation is taken off the spline for the skid turn.
	/// </summary>
	private void PlayerSkidTurnEnter()
	{
		m_eBrain = SligBrain.Player;
		m_eState = States.SkidTurn;

		this.SmartSplineController.RotatingOffSpline = true;
	}
}
