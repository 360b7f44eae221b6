/*
 * Holds Chantelle's saved fields on top of ChantSuppressorObjectState. The copy constructor backs
 * Clone, and IO streams the fields through IOStream in a fixed order after a version number.
 * GetClassID returns the save system's identifier for this type.
 */
using UnityEngine;

public partial class Chantelle
{
	/// <summary>
	/// Filled by Chantelle.StoreState and read back by Chantelle.RestoreState.
	/// </summary>
	public class ChantelleObjectState : ChantSuppressorObjectState
	{
		private const int nVersion = 0;

		public float m_savedRotationTime;

		public bool m_savedZapping;

		public bool m_savedRotatingToAbe;

		public bool m_savedRotatingFromAbe;

		public Quaternion m_savedAbeFacing;

		public bool m_savedIsInRange;

		public bool m_savedLastIsInRange;

		public bool m_savedLightTransition;

		public float m_savedLightTransitionTime;

		public float m_savedTimeForLightTransition;

		public bool m_bSavedLightIsOn;

		public TimerState m_savedTimerState;

		public ChantelleObjectState()
		{
		}

		/// <summary>
		/// Copies every field; m_savedTimerState is assigned directly from the source state.
		/// </summary>
		public ChantelleObjectState(ChantelleObjectState state)
			: base(state)
		{
			m_savedRotationTime = state.m_savedRotationTime;
			m_savedZapping = state.m_savedZapping;
			m_savedRotatingToAbe = state.m_savedRotatingToAbe;
			m_savedRotatingFromAbe = state.m_savedRotatingFromAbe;
			m_savedAbeFacing = state.m_savedAbeFacing;
			m_savedIsInRange = state.m_savedIsInRange;
			m_savedLastIsInRange = state.m_savedLastIsInRange;
			m_savedLightTransition = state.m_savedLightTransition;
			m_savedLightTransitionTime = state.m_savedLightTransitionTime;
			m_savedTimeForLightTransition = state.m_savedTimeForLightTransition;
			m_bSavedLightIsOn = state.m_bSavedLightIsOn;
			m_savedTimerState = state.m_savedTimerState;
		}

		public override ScriptedObjectState Clone()
		{
			return new ChantelleObjectState(this);
		}

		public override void IO()
		{
			// This local shadows the constant of the same name; version 0 is streamed first.
			int nVersion = 0;
			IOStream.IO(ref nVersion);
			// The field order here defines the stream layout, and the base class fields follow
			// after the timer.
			IOStream.IO(ref m_savedRotationTime);
			IOStream.IO(ref m_savedZapping);
			IOStream.IO(ref m_savedRotatingToAbe);
			IOStream.IO(ref m_savedRotatingFromAbe);
			IOStream.IO(ref m_savedAbeFacing);
			IOStream.IO(ref m_savedIsInRange);
			IOStream.IO(ref m_savedLastIsInRange);
			IOStream.IO(ref m_savedLightTransition);
			IOStream.IO(ref m_savedLightTransitionTime);
			IOStream.IO(ref m_savedTimeForLightTransition);
			IOStream.IO(ref m_bSavedLightIsOn);
			// Timer state goes through the save system's own IOTimerState rather than IOStream.IO.
			App.SaveLoadSystem.IOTimerState(ref m_savedTimerState);
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.ChantelleObjectState;
		}
	}
}
