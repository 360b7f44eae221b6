// Stand-in for EasyMovieTexture's MediaPlayerCtrl: a video player that shows nothing; Load makes it READY (PLAYING with m_bAutoPlay), and a playing clip reaches END after StandInClipLength real seconds.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE
	{
		NOT_READY,
		READY,
		PLAYING,
		PAUSED,
		STOPPED,
		END,
	}

	/// <summary>
	/// Stand-in only: how long every clip lasts, in real seconds.
	/// </summary>
	public static float StandInClipLength = 0.5f;

	public bool m_bAutoPlay = true;
	public bool m_bLoop;
	public bool m_bFullScreen;

	MEDIAPLAYER_STATE m_eState = MEDIAPLAYER_STATE.NOT_READY;
	float m_fSeconds;
	float m_fLastTime;

	public void Load(string strFileName)
	{
		m_eState = MEDIAPLAYER_STATE.READY;
		m_fSeconds = 0f;
		if (m_bAutoPlay)
		{
			Play();
		}
	}

	public void Play()
	{
		if (m_eState != MEDIAPLAYER_STATE.NOT_READY)
		{
			if (m_eState == MEDIAPLAYER_STATE.END)
			{
				m_fSeconds = 0f;
			}
			m_eState = MEDIAPLAYER_STATE.PLAYING;
			m_fLastTime = Time.realtimeSinceStartup;
		}
	}

	public void Pause()
	{
		if (m_eState == MEDIAPLAYER_STATE.PLAYING)
		{
			m_eState = MEDIAPLAYER_STATE.PAUSED;
		}
	}

	public void Stop()
	{
		if (m_eState != MEDIAPLAYER_STATE.NOT_READY)
		{
			m_eState = MEDIAPLAYER_STATE.STOPPED;
			m_fSeconds = 0f;
		}
	}

	public MEDIAPLAYER_STATE GetCurrentState()
	{
		return m_eState;
	}

	/// <summary>
	/// Milliseconds played.
	/// </summary>
	public int GetSeekPosition()
	{
		return (int)(m_fSeconds * 1000f);
	}

	void Update()
	{
		if (m_eState != MEDIAPLAYER_STATE.PLAYING)
		{
			return;
		}
		float fNow = Time.realtimeSinceStartup;
		m_fSeconds += fNow - m_fLastTime;
		m_fLastTime = fNow;
		if (m_fSeconds >= StandInClipLength)
		{
			if (m_bLoop)
			{
				m_fSeconds = 0f;
			}
			else
			{
				m_fSeconds = StandInClipLength;
				m_eState = MEDIAPLAYER_STATE.END;
			}
		}
	}
}
