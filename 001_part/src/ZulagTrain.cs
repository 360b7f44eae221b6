#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

public class ZulagTrain : MonoBehaviour
{
	public void StartTrainVibrationPulse()
	{
		if (App.DeviceVibration.m_eCurrentVibrationEvent != DeviceVibration.VibrationEvents.AbeTrain)
		{
			// Vibrate the screen.
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeTrain);
		}
	}

	public void StopTrainVibrationPulse()
	{
		App.DeviceVibration.StopVibrationEvent(DeviceVibration.VibrationEvents.AbeTrain);
	}
}
