using UnityEngine;

/// <summary>
/// A countdown that also works as a stopwatch. Nothing ticks it: it reads the engine's clock
/// (Time.time, or Time.realtimeSinceStartup for a time scale independent timer) whenever one of
/// its members is used, so a scaled timer stands still while the game is paused at time scale 0.
/// Start(fDuration) counts m_fCountdownDuration down to 0 and then reports Expired. Stop() halts
/// the timer and keeps its value, and its state in m_ePrePausedTimerState; Start() with no
/// duration goes on from there. A new or reset timer has a countdown of 0 waiting, so Start()
/// makes it expire at once; it then counts up (as it does in any state but CountingDown while it
/// runs).
/// </summary>
public class Timer
{
	/// <summary>
	/// Off is the idle state of a timer that is new, stopped or reset; the callers also name it
	/// Stopped, NotStarted, Invalid, Disabled, Reset, Started and Running (all read where the timer
	/// has been stopped).
	/// </summary>
	public enum TimerState
	{
		Off = 0,
		CountingDown,
		Expired,

		Stopped = Off,
		NotStarted = Off,
		Invalid = Off,
		Disabled = Off,
		Reset = Off,
		Started = Off,
		Running = Off,
	}

	// True while the clock runs: a countdown counts down, an idle or expired timer counts up.
	public bool m_bEnabled = false;
	public TimerState m_eTimerState = TimerState.Off;
	public TimerState m_ePrePausedTimerState = TimerState.CountingDown;

	public bool m_bTimeScaleIndependent = false;
	private float m_fCounter = 0.0f;
	private float m_fLastClock = 0.0f;

	public Timer(bool bTimeScaleIndependent)
	{
		m_bTimeScaleIndependent = bTimeScaleIndependent;
	}

	/// <summary>
	/// While counting down, the time left; otherwise the time counted up since the timer was
	/// started without a duration or reset while running.
	/// </summary>
	public float m_fCountdownDuration
	{
		get
		{
			UpdateTimer();
			return m_fCounter;
		}
		set
		{
			UpdateTimer();
			m_fCounter = value;
		}
	}

	public float CountdownDuration
	{
		get { return m_fCountdownDuration; }
	}

	public TimerState State
	{
		get
		{
			UpdateTimer();
			return m_eTimerState;
		}
	}

	public bool CountingDown
	{
		get { return State == TimerState.CountingDown; }
	}

	public bool CountdownExpired
	{
		get { return State == TimerState.Expired; }
	}

	public void Start(float fDuration)
	{
		UpdateTimer();
		m_fCounter = fDuration;
		m_eTimerState = TimerState.CountingDown;
		m_bEnabled = true;
	}

	/// <summary>
	/// Goes on from where Stop() left the timer. With bReset it first starts again from 0.
	/// </summary>
	public void Start(bool bReset = false)
	{
		if (bReset)
		{
			Reset();
		}
		UpdateTimer();
		if (m_eTimerState == TimerState.Off)
		{
			m_eTimerState = m_ePrePausedTimerState;
		}
		// A countdown with nothing left is over now, so all the time from here counts up.
		if (m_eTimerState == TimerState.CountingDown && m_fCounter <= 0.0f)
		{
			m_fCounter = 0.0f;
			m_eTimerState = TimerState.Expired;
		}
		m_bEnabled = true;
	}

	/// <summary>
	/// With bReset the timer is also cleared, as Reset() does.
	/// </summary>
	public void Stop(bool bReset = false)
	{
		UpdateTimer();
		m_ePrePausedTimerState = m_eTimerState;
		m_eTimerState = TimerState.Off;
		m_bEnabled = false;
		if (bReset)
		{
			Reset();
		}
	}

	/// <summary>
	/// Back to Off at 0, with a countdown of 0 waiting for Start(). A running timer keeps counting,
	/// up from 0.
	/// </summary>
	public void Reset()
	{
		UpdateTimer();
		m_fCounter = 0.0f;
		m_eTimerState = TimerState.Off;
		m_ePrePausedTimerState = TimerState.CountingDown;
	}

	private float Clock()
	{
		if (m_bTimeScaleIndependent)
		{
			return Time.realtimeSinceStartup;
		}
		return Time.time;
	}

	/// <summary>
	/// Moves the counter on by the clock time since the last call. A countdown that reaches 0
	/// stops there and expires.
	/// </summary>
	private void UpdateTimer()
	{
		float fClock = Clock();
		float fElapsed = fClock - m_fLastClock;
		m_fLastClock = fClock;

		if (!m_bEnabled)
		{
			return;
		}
		// The clock can go back when the engine starts over (a new run or test); that step counts
		// as nothing.
		if (fElapsed < 0.0f)
		{
			fElapsed = 0.0f;
		}

		if (m_eTimerState == TimerState.CountingDown)
		{
			m_fCounter -= fElapsed;
			if (m_fCounter <= 0.0f)
			{
				m_fCounter = 0.0f;
				m_eTimerState = TimerState.Expired;
			}
		}
		else
		{
			m_fCounter += fElapsed;
		}
	}
}
