using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hears the noises and happenings that characters report. An event is heard in the frame it is
/// posted and in the frame after it, so every listener polling once a frame hears it whatever
/// the order the objects update in. Events that go on (footsteps, chanting) are posted every
/// frame they last.
/// </summary>
public class EventEar
{
	public enum Event
	{
		None,
		Noise,
		SuspiciousNoise,
		Speaking,
		Gunshot,
		Explosion,
		LeverPulled,
		ElevatorEnteredStation,
		AbeHitWall,
		AbeChanting,
		AbeHello,
		AbeFollowMe,
		AbeWait,
		AbeLaugh,
		AbeFart,
		AbeWhistle1,
		AbeWhistle2,
		AbeAllOYa,
		SligHi,
		SligHereBoy,
		SligFreeze,
		SligLookOut,
		SligBS,
		SligSmoBS,
		SligLaugh,
		SligGitIm,
		SligPossessed,
		SligPossessionEnded
	}

	private static EventEar m_cInstance;

	// Senders per event, for this frame and for the frame before.
	private List<Transform>[] m_alstThisFrame;
	private List<Transform>[] m_alstLastFrame;
	private int m_nFrame = -1;

	public static EventEar GetInstance()
	{
		if (m_cInstance == null)
		{
			m_cInstance = new EventEar();
		}
		return m_cInstance;
	}

	private EventEar()
	{
		int nNumEvents = System.Enum.GetValues(typeof(Event)).Length;
		m_alstThisFrame = new List<Transform>[nNumEvents];
		m_alstLastFrame = new List<Transform>[nNumEvents];
		for (int i = 0; i < nNumEvents; i++)
		{
			m_alstThisFrame[i] = new List<Transform>();
			m_alstLastFrame[i] = new List<Transform>();
		}
	}

	public void PostEvent(Event eEvent, Transform cSender)
	{
		UpdateFrame();
		List<Transform> lstSenders = m_alstThisFrame[(int)eEvent];
		if (!lstSenders.Contains(cSender))
		{
			lstSenders.Add(cSender);
		}
	}

	public bool CheckEvent(Event eEvent)
	{
		return GetEventSenders(eEvent).Count > 0;
	}

	/// <summary>
	/// Everyone heard making the event, each once; an empty list when nobody is.
	/// </summary>
	public List<Transform> GetEventSenders(Event eEvent)
	{
		UpdateFrame();
		List<Transform> lstSenders = new List<Transform>();
		if (eEvent == Event.None)
		{
			return lstSenders;
		}
		AddLiveSenders(m_alstThisFrame[(int)eEvent], lstSenders);
		AddLiveSenders(m_alstLastFrame[(int)eEvent], lstSenders);
		return lstSenders;
	}

	private void AddLiveSenders(List<Transform> lstFrom, List<Transform> lstTo)
	{
		for (int i = 0; i < lstFrom.Count; i++)
		{
			// A sender destroyed since it posted is no longer heard.
			if (lstFrom[i] != null && !lstTo.Contains(lstFrom[i]))
			{
				lstTo.Add(lstFrom[i]);
			}
		}
	}

	/// <summary>
	/// Moves this frame's events to the last frame when a new frame has begun, and forgets both
	/// when more than one frame has gone by.
	/// </summary>
	private void UpdateFrame()
	{
		int nFrame = Time.frameCount;
		if (nFrame == m_nFrame)
		{
			return;
		}
		List<Transform>[] alstOld = m_alstLastFrame;
		m_alstLastFrame = m_alstThisFrame;
		m_alstThisFrame = alstOld;
		for (int i = 0; i < m_alstThisFrame.Length; i++)
		{
			m_alstThisFrame[i].Clear();
			if (nFrame != m_nFrame + 1)
			{
				m_alstLastFrame[i].Clear();
			}
		}
		m_nFrame = nFrame;
	}
}
