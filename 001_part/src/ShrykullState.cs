/*
 * Snapshots a Shrykull component: its enabled flag, counts, timing and range settings, finished
 * and zapped flags, timer, zap targets, big-zap settings and initial rotation. Zap targets are
 * turned from a list into an array and then into integer references through Savable. The timer
 * becomes a nested TimerState. IO streams the version and then every field in declaration order,
 * using App.SaveLoadSystem for the timer.
 */
using System.Collections.Generic;
using UnityEngine;
public class ShrykullState
{
	public int nVersion;
	public bool m_bSavedEnabled;
	public int m_nSavedInternalCount;
	public int m_nSavedExternalCount;
	public float m_fSavedBuildupDuration;
	public float m_fSavedZapRange;
	public float m_fSavedZapDelays;
	public bool m_bSavedHasFinished;
	/// <summary>
	/// Nested timer state, streamed through App.SaveLoadSystem.IOTimerState rather than IOStream.
	/// </summary>
	public TimerState m_cSavedTimer;
	public float m_fSavedHitZappableWeight;
	public float m_fSavedZappableArcRange;
	/// <summary>
	/// Integer references to the zap targets, in the order of the component's target list.
	/// </summary>
	public List<int> m_lstSavedZapTagetReferences;
	public bool m_bSavedHasZapped;
	public Color m_cSavedBigZapColour;
	public float m_fSavedBigZapDuration;
	public int m_nSavedBigZapsPerAttack;
	public float m_fSavedShrykullTime;
	public bool m_bSavedTimerCountingDown;
	public float m_fSavedZapTime;
	public Quaternion m_quatSavedInitialRotation;
	public ShrykullState()
	{
	}
	public ShrykullState(Shrykull cShrykull)
	{
		m_bSavedEnabled = cShrykull.enabled;
		m_nSavedInternalCount = cShrykull.internalCount;
		m_nSavedExternalCount = cShrykull.externalCount;
		m_fSavedBuildupDuration = cShrykull.buildupDuration;
		m_fSavedZapRange = cShrykull.zapRange;
		m_fSavedZapDelays = cShrykull.m_zapDelays;
		m_bSavedHasFinished = cShrykull.m_hasFinished;
		m_cSavedTimer = Savable.SaveTimerState(cShrykull.m_timer);
		m_fSavedHitZappableWeight = cShrykull.m_fHitZappableWeight;
		m_fSavedZappableArcRange = cShrykull.m_fZappableArcRange;
		// The target list is copied into an array before Savable maps each target to an integer
		// reference.
		m_lstSavedZapTagetReferences = Savable.GetZappableListReference(cShrykull.m_zapTargets.ToArray());
		m_bSavedHasZapped = cShrykull.m_hasZapped;
		m_cSavedBigZapColour = cShrykull.m_cBigZapColour;
		m_fSavedBigZapDuration = cShrykull.m_fBigZapDuration;
		m_nSavedBigZapsPerAttack = cShrykull.m_nBigZapsPerAttack;
		m_fSavedShrykullTime = cShrykull.m_shrykullTime;
		m_bSavedTimerCountingDown = cShrykull.m_timerCountingDown;
		m_fSavedZapTime = cShrykull.m_zapTime;
		m_quatSavedInitialRotation = cShrykull.m_quatInitialRotation;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_bSavedEnabled);
		IOStream.IO(ref m_nSavedInternalCount);
		IOStream.IO(ref m_nSavedExternalCount);
		IOStream.IO(ref m_fSavedBuildupDuration);
		IOStream.IO(ref m_fSavedZapRange);
		IOStream.IO(ref m_fSavedZapDelays);
		IOStream.IO(ref m_bSavedHasFinished);
		App.SaveLoadSystem.IOTimerState(ref m_cSavedTimer);
		IOStream.IO(ref m_fSavedHitZappableWeight);
		IOStream.IO(ref m_fSavedZappableArcRange);
		IOStream.IO(ref m_lstSavedZapTagetReferences);
		IOStream.IO(ref m_bSavedHasZapped);
		IOStream.IO(ref m_cSavedBigZapColour);
		IOStream.IO(ref m_fSavedBigZapDuration);
		IOStream.IO(ref m_nSavedBigZapsPerAttack);
		IOStream.IO(ref m_fSavedShrykullTime);
		IOStream.IO(ref m_bSavedTimerCountingDown);
		IOStream.IO(ref m_fSavedZapTime);
		IOStream.IO(ref m_quatSavedInitialRotation);
	}
}
