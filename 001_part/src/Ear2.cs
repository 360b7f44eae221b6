using UnityEngine;

/// <summary>
/// Hears the words that characters speak. Each word keeps its latest speaker and time, and is
/// heard until its expiry timer runs out, WORD_EXPIRY_TIME after it was last posted. A word
/// posted every frame (the chant) is therefore heard for as long as it is posted and stops being
/// heard shortly after.
/// </summary>
public class Ear2
{
	public enum Word
	{
		None,
		AbeHello,
		AbeFollowMe,
		AbeWait,
		AbeAngry,
		AbeLaugh,
		AbeFart,
		AbeWhistle1,
		AbeWhistle2,
		AbeAllOYa,
		AbeChant,
		AbeOops,
		SligHi,
		SligHereBoy,
		SligFreeze,
		SligLookOut,
		SligBS,
		SligSmoBS,
		SligLaugh,
		SligGitIm
	}

	/// <summary>
	/// What is known of a word: who said it and when. The expiry timer belongs to the word, so two
	/// reports that carry the same timer describe the same word. A word nobody is heard saying is
	/// reported with a null sender and a null timer.
	/// </summary>
	public struct WordSpokenData
	{
		public Transform cSender;
		public float fWordSpokenTime;
		public Timer cExpiryTimer;
	}

	private const float WORD_EXPIRY_TIME = 0.25f;

	private static Ear2 m_cInstance;

	private WordSpokenData[] m_aWords;
	private Word m_eLastWord = Word.None;

	public static Ear2 GetInstance()
	{
		if (m_cInstance == null)
		{
			m_cInstance = new Ear2();
		}
		return m_cInstance;
	}

	private Ear2()
	{
		m_aWords = new WordSpokenData[System.Enum.GetValues(typeof(Word)).Length];
		for (int i = 0; i < m_aWords.Length; i++)
		{
			m_aWords[i].cExpiryTimer = TimerManager.GetTimer(false);
		}
	}

	public void PostWord(Word eWord, Transform cSender)
	{
		m_aWords[(int)eWord].cSender = cSender;
		m_aWords[(int)eWord].fWordSpokenTime = Time.time;
		m_aWords[(int)eWord].cExpiryTimer.Start(WORD_EXPIRY_TIME);
		m_eLastWord = eWord;
	}

	public WordSpokenData CheckWord(Word eWord)
	{
		if (IsHeard(eWord))
		{
			return m_aWords[(int)eWord];
		}
		return new WordSpokenData();
	}

	public bool CheckWordFromTarget(Word eWord, Transform cTarget)
	{
		return IsHeard(eWord) && m_aWords[(int)eWord].cSender == cTarget;
	}

	/// <summary>
	/// True while any word spoken by cTarget is still heard.
	/// </summary>
	public bool CheckTargetIsVocal(Transform cTarget)
	{
		for (int i = 0; i < m_aWords.Length; i++)
		{
			if (IsHeard((Word)i) && m_aWords[i].cSender == cTarget)
			{
				return true;
			}
		}
		return false;
	}

	public bool AbeChanting()
	{
		return IsHeard(Word.AbeChant);
	}

	/// <summary>
	/// The most recently posted word, while it is still heard.
	/// </summary>
	public WordSpokenData GetLastWord()
	{
		return CheckWord(m_eLastWord);
	}

	public void Reset()
	{
		for (int i = 0; i < m_aWords.Length; i++)
		{
			m_aWords[i].cSender = null;
			m_aWords[i].fWordSpokenTime = 0f;
			m_aWords[i].cExpiryTimer.Stop();
		}
		m_eLastWord = Word.None;
	}

	private bool IsHeard(Word eWord)
	{
		return eWord != Word.None
			&& m_aWords[(int)eWord].cSender != null
			&& m_aWords[(int)eWord].cExpiryTimer.State == Timer.TimerState.CountingDown;
	}
}
