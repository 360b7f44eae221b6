using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rumble of the controller, on the App object. Each event has its own strength and length and
/// runs until its length is over; the chant, the train and the rolling rock go on until they are
/// stopped. Several events may run at once: the strongest sets the rumble, and the last one
/// started is the current event. While paused the events hold their remaining time and the
/// rumble is off. The engine has no rumble device, so the strength is only kept in
/// m_fCurrentStrength.
/// </summary>
public class DeviceVibration : MonoBehaviour
{
	public enum VibrationEvents
	{
		None,
		StartNewGame,
		FrontEndScreenChange,
		StoryStonePageTurn,
		AbeChant,
		AbeGainsShrykullPower,
		AbeUsesShrykull,
		ShryukllZapsTarget,
		AbeUsesPortal,
		AbeHatch,
		AbeTrain,
		AbeHitBySlingShot,
		AbeKnockedOverByExplosion,
		AbeZappedByChantSuppressor,
		PlayerFall,
		PlayerFallsToDeath,
		PlayerFart,
		PlayerHitByCreature,
		PlayerHitByFallingRock,
		PlayerHitsWall,
		PlayerKilledByCreature,
		PlayerKilledByElectricGate,
		PlayerKilledByExplosion,
		PlayerKilledByGrinder,
		PlayerReceiveHealthBird,
		PlayerShot,
		PlayerSligBeat,
		PlayerSligShoot,
		PlayerStungByBees,
		SligPossessed,
		SligDepossessed,
		MudokonRescued,
		NPCFallsToDeath,
		NPCHitByFallingRock,
		OnScreenExplosion,
		FallingRockHitFloor,
		RollingRockMoving,
		FlintLockActivated,
		MotionSensorAlarmTirggered,
		BigFaceDoorOpen,
		TrailDoorClose,
		CargoLiftDoorsOpen,
		CargoLiftDoorsClose,
		CargoLiftFlapsOpen,
		CargoLiftFlapsClose,
		CargoLiftInMotion,
		ChimeBellPossession,
		ChimeBellStruck,
		ChimeBellStruckNoPassword,
		ElumBellStruck,
		ElumLands,
		ElumRun
	}

	/// <summary>
	/// The running events, saved with the game so a restored checkpoint rumbles as it did.
	/// </summary>
	public struct DeviceVibrationState
	{
		public List<int> m_lstSavedEvents;
		public List<float> m_lstSavedTimeLeft;

		public void StoreState(DeviceVibration cVibration)
		{
			m_lstSavedEvents = new List<int>();
			m_lstSavedTimeLeft = new List<float>();
			for (int i = 0; i < cVibration.m_lstEvents.Count; i++)
			{
				m_lstSavedEvents.Add((int)cVibration.m_lstEvents[i]);
				m_lstSavedTimeLeft.Add(cVibration.m_lstTimeLeft[i]);
			}
		}

		public void RestoreState(ref DeviceVibration cVibration)
		{
			cVibration.StopAllVibrationEvents();
			if (m_lstSavedEvents == null)
			{
				return;
			}
			for (int i = 0; i < m_lstSavedEvents.Count; i++)
			{
				cVibration.StartVibrationEvent((VibrationEvents)m_lstSavedEvents[i]);
				cVibration.m_lstTimeLeft[cVibration.m_lstTimeLeft.Count - 1] = m_lstSavedTimeLeft[i];
			}
		}

		public void IO()
		{
			IOStream.IO(ref m_lstSavedEvents);
			IOStream.IO(ref m_lstSavedTimeLeft);
		}
	}

	// An event with no end lasts until it is stopped.
	private const float NO_END = -1f;

	public VibrationEvents m_eCurrentVibrationEvent = VibrationEvents.None;
	public float m_fCurrentStrength = 0f;

	private List<VibrationEvents> m_lstEvents = new List<VibrationEvents>();
	private List<float> m_lstTimeLeft = new List<float>();
	private bool m_bPaused = false;

	public void StartVibrationEvent(VibrationEvents eEvent)
	{
		StopVibrationEvent(eEvent);
		m_lstEvents.Add(eEvent);
		float fStrength;
		m_lstTimeLeft.Add(GetLength(eEvent, out fStrength));
		UpdateRumble();
	}

	public void StopVibrationEvent(VibrationEvents eEvent)
	{
		int nIndex = m_lstEvents.IndexOf(eEvent);
		if (nIndex >= 0)
		{
			m_lstEvents.RemoveAt(nIndex);
			m_lstTimeLeft.RemoveAt(nIndex);
			UpdateRumble();
		}
	}

	public void StopAllVibrationEvents()
	{
		m_lstEvents.Clear();
		m_lstTimeLeft.Clear();
		UpdateRumble();
	}

	public void PauseObject()
	{
		m_bPaused = true;
		UpdateRumble();
	}

	public void UnPauseObject()
	{
		m_bPaused = false;
		UpdateRumble();
	}

	void Update()
	{
		if (m_bPaused)
		{
			return;
		}
		for (int i = m_lstEvents.Count - 1; i >= 0; i--)
		{
			if (m_lstTimeLeft[i] != NO_END)
			{
				m_lstTimeLeft[i] -= Time.deltaTime;
				if (m_lstTimeLeft[i] <= 0f)
				{
					m_lstEvents.RemoveAt(i);
					m_lstTimeLeft.RemoveAt(i);
				}
			}
		}
		UpdateRumble();
	}

	private void UpdateRumble()
	{
		m_eCurrentVibrationEvent = VibrationEvents.None;
		m_fCurrentStrength = 0f;
		if (m_lstEvents.Count == 0)
		{
			return;
		}
		m_eCurrentVibrationEvent = m_lstEvents[m_lstEvents.Count - 1];
		if (!m_bPaused)
		{
			for (int i = 0; i < m_lstEvents.Count; i++)
			{
				float fStrength;
				GetLength(m_lstEvents[i], out fStrength);
				m_fCurrentStrength = Mathf.Max(m_fCurrentStrength, fStrength);
			}
		}
	}

	/// <summary>
	/// The event's length; its strength in fStrength.
	/// </summary>
	private static float GetLength(VibrationEvents eEvent, out float fStrength)
	{
		fStrength = 0.6f;
		switch (eEvent)
		{
		case VibrationEvents.AbeChant:
		case VibrationEvents.AbeTrain:
		case VibrationEvents.RollingRockMoving:
			fStrength = 0.25f;
			return NO_END;
		case VibrationEvents.CargoLiftInMotion:
			fStrength = 0.25f;
			return 1.0f;
		case VibrationEvents.AbeUsesShrykull:
			fStrength = 1.0f;
			return 1.0f;
		case VibrationEvents.StartNewGame:
		case VibrationEvents.AbeGainsShrykullPower:
		case VibrationEvents.AbeUsesPortal:
		case VibrationEvents.BigFaceDoorOpen:
			return 1.0f;
		case VibrationEvents.PlayerFallsToDeath:
		case VibrationEvents.PlayerKilledByCreature:
		case VibrationEvents.PlayerKilledByElectricGate:
		case VibrationEvents.PlayerKilledByExplosion:
		case VibrationEvents.PlayerKilledByGrinder:
		case VibrationEvents.AbeKnockedOverByExplosion:
		case VibrationEvents.OnScreenExplosion:
			fStrength = 1.0f;
			return 0.6f;
		case VibrationEvents.AbeZappedByChantSuppressor:
		case VibrationEvents.MotionSensorAlarmTirggered:
			return 0.6f;
		case VibrationEvents.FrontEndScreenChange:
		case VibrationEvents.StoryStonePageTurn:
		case VibrationEvents.ElumRun:
			fStrength = 0.25f;
			return 0.1f;
		case VibrationEvents.PlayerFart:
			return 0.1f;
		case VibrationEvents.ShryukllZapsTarget:
			fStrength = 1.0f;
			return 0.3f;
		default:
			return 0.3f;
		}
	}
}
