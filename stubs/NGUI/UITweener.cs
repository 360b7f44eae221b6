// Stand-in for NGUI's UITweener (Tasharen NGUI), the base of TweenColor and TweenAlpha: runs from its start to its end value over duration real seconds, frame by frame, then reports that it finished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float m_fFactor;
	int m_nDirection;
	float m_fLastTime;

	public void PlayForward()
	{
		Play(1);
	}

	public void PlayReverse()
	{
		Play(-1);
	}

	public void SetOnFinished(EventDelegate del)
	{
		onFinished.Clear();
		onFinished.Add(del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		onFinished.Remove(del);
	}

	void Play(int nDirection)
	{
		m_nDirection = nDirection;
		m_fLastTime = Time.realtimeSinceStartup;
		enabled = true;
	}

	/// <summary>
	/// Unscaled time, so tweens also run while the game is paused. At the end the tween switches
	/// itself off before onFinished and callWhenFinished, so they may start it again.
	/// </summary>
	void Update()
	{
		if (m_nDirection == 0)
		{
			return;
		}
		float fNow = Time.realtimeSinceStartup;
		float fStep = duration > 0f ? (fNow - m_fLastTime) / duration : 1f;
		m_fLastTime = fNow;
		m_fFactor = Mathf.Clamp01(m_fFactor + m_nDirection * fStep);
		OnUpdate(m_fFactor);

		if ((m_nDirection > 0 && m_fFactor >= 1f) || (m_nDirection < 0 && m_fFactor <= 0f))
		{
			m_nDirection = 0;
			enabled = false;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	protected abstract void OnUpdate(float fFactor);
}
