// Stand-in for NGUI's ActiveAnimation (Tasharen NGUI): plays a state on an Animator (or a clip on an Animation) and, once it has played, tells eventReceiver and onFinished.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	/// <summary>
	/// The controllers and clips are art that is not here, so every state lasts this long, in real
	/// (unscaled) seconds, like menus that animate while the game is paused.
	/// </summary>
	const float m_fStateLength = 1f;

	/// <summary>
	/// Kept from one Play to the next on the same object; callers clear them themselves.
	/// </summary>
	public GameObject eventReceiver;
	public string callWhenFinished;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	Direction m_eDirection;
	DisableCondition m_eDisableCondition;
	float m_fStartTime;
	bool m_bPlaying;

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection)
	{
		ActiveAnimation active = Begin(anim.gameObject, playDirection, DisableCondition.DoNotDisable);
		anim.Play(clipName);
		return active;
	}

	/// <summary>
	/// EnableThenPlay activates the animator's object first; the state starts at once.
	/// </summary>
	public static ActiveAnimation Play(Animator animator, string clipName, Direction playDirection, EnableCondition enableBeforePlay, DisableCondition disableCondition)
	{
		if (enableBeforePlay == EnableCondition.EnableThenPlay && !animator.gameObject.activeInHierarchy)
		{
			animator.gameObject.SetActive(true);
		}
		ActiveAnimation active = Begin(animator.gameObject, playDirection, disableCondition);
		animator.CrossFade(clipName, 0f, -1, 0f);
		return active;
	}

	static ActiveAnimation Begin(GameObject go, Direction playDirection, DisableCondition disableCondition)
	{
		ActiveAnimation active = go.GetComponent<ActiveAnimation>();
		if (active == null)
		{
			active = go.AddComponent<ActiveAnimation>();
		}
		active.m_eDirection = playDirection;
		active.m_eDisableCondition = disableCondition;
		active.m_fStartTime = Time.realtimeSinceStartup;
		active.m_bPlaying = true;
		active.enabled = true;
		return active;
	}

	/// <summary>
	/// When the state has played: onFinished runs, callWhenFinished is sent to eventReceiver, and then
	/// the object is switched off if the disable condition matches the direction and nothing
	/// restarted it.
	/// </summary>
	void Update()
	{
		if (!m_bPlaying || Time.realtimeSinceStartup - m_fStartTime < m_fStateLength)
		{
			return;
		}
		m_bPlaying = false;

		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
		}

		if (!m_bPlaying && m_eDisableCondition == DisableCondition.DisableAfterForward && m_eDirection == Direction.Forward)
		{
			gameObject.SetActive(false);
		}
	}
}
