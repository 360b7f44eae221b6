/*
 * Floating counter label that faces the camera and steps its displayed number toward a target, one
 * unit per m_fUpdateCountTime seconds. EnableCount, UpdateCount and DoCountPulse set the target
 * and call DoNextCount, which either starts the step timer or, when the count is reached, starts
 * the m_fDisableCountTime timer that leads to the Exit animation, unless automatic disabling is
 * off. Animations are triggered by crossfading to named states with zero duration.
 */
using UnityEngine;

public class FloatingNumber : ScriptedObject
{
    private TextMesh m_cText;
    private Animator m_cAnimator;

    private int m_nCurrentCount;
    private int m_nTargetCount;
    private bool m_bUpdatingCount;
    private bool m_bDisablingCount;

    private Quaternion m_quatRotation;

    private Timer m_cUpdateCountTimer = TimerManager.GetTimer();
    public float m_fUpdateCountTime = 0.1f;

    private Timer m_cDisableCountTimer = TimerManager.GetTimer();
    public float m_fDisableCountTime = 1.0f;

	private bool m_bDisableAutomaticly = true;

    private void Awake()
    {
        m_cText = GetComponentInChildren<TextMesh>();
        m_cAnimator = GetComponent<Animator>();
    }

    private void Update()
    {
        // The rotation that faces the camera is stored here and reapplied in LateUpdate, which
        // runs after animation, so rotation written by the animator does not turn the label away.
        transform.LookAt(App.camera.transform.position);
        m_quatRotation = transform.rotation;

        if (m_bUpdatingCount)
        {
            if (m_cUpdateCountTimer.State == Timer.TimerState.Expired)
            {
                // One step toward the target per expiry. Counting from 3 to 5 with the default 0.1
                // seconds shows 4 then 5 over about 0.2 seconds; with automatic disabling on,
                // DisableCount then runs about 1 second later.
                if (m_nCurrentCount < m_nTargetCount)
                {
                    ++m_nCurrentCount;
                }
                else
                {
                    --m_nCurrentCount;
                }
                m_cText.text = m_nCurrentCount.ToString();

                DoNextCount();
            }
        }
        else if (m_bDisablingCount)
        {
            if (m_cDisableCountTimer.State == Timer.TimerState.Expired)
            {
                m_bDisablingCount = false;
                m_cUpdateCountTimer.Reset();
                DisableCount();
            }
        }
    }

    private void LateUpdate()
    {
        transform.rotation = m_quatRotation;
    }

    /// <summary>
    /// Only changes the shown value and starts no timer; the null check lets it run before Awake
    /// has found the TextMesh.
    /// </summary>
    public void SetCount(int nCount)
    {
        m_nCurrentCount = nCount;
        if (m_cText != null)
        {
            m_cText.text = m_nCurrentCount.ToString();
        }
    }

	public void EnableCount(int nTargetCount, bool bDisableAutomaticly)
    {
		m_bDisableAutomaticly = bDisableAutomaticly;
        m_nTargetCount = nTargetCount;
        m_cAnimator.CrossFade("Enter", 0f, 0, 0);
        DoNextCount();
    }

	public void UpdateCount(int nTargetCount, bool bDisableAutomaticly)
    {
		m_bDisableAutomaticly = bDisableAutomaticly;
        m_nTargetCount = nTargetCount;
        DoNextCount();
    }

    public void DisableCount()
    {
        m_cAnimator.CrossFade("Exit", 0f, 0, 0);
    }

    /// <summary>
    /// Sets the shown number directly without changing the target, so a count in progress continues
    /// from this value on its next step.
    /// </summary>
    public void DoPulse(int nCount)
    {
        m_nCurrentCount = nCount;
        m_cText.text = m_nCurrentCount.ToString();
        m_cAnimator.CrossFade("Pulse", 0f, 0, 0);
    }

    /// <summary>
    /// Counts toward the target after the Clear animation, with automatic disabling off so the
    /// label stays up when the count finishes.
    /// </summary>
    public void DoCountPulse(int nTargetCount)
    {
		m_bDisableAutomaticly = false;
        m_nTargetCount = nTargetCount;
        m_cAnimator.CrossFade("Clear", 0f, 0, 0);
        DoNextCount();
    }

    public void StartOrbitAnimation()
    {
        m_cAnimator.CrossFade("ShrykullCount", 0f, 0, 0);
    }

    private void DoNextCount()
    {
        if (!IsCountAtTarget())
        {
            m_cUpdateCountTimer.Start(m_fUpdateCountTime);
            m_bUpdatingCount = true;
            m_bDisablingCount = false;
        }
        else
        {
            m_cUpdateCountTimer.Reset();
            m_bUpdatingCount = false;

			if (m_bDisableAutomaticly)
			{
				m_bDisablingCount = true;
				m_cDisableCountTimer.Start(m_fDisableCountTime);
			}
			else
			{
				m_bDisablingCount = false;
				m_cDisableCountTimer.Reset();
			}
        }
    }

    private bool IsCountAtTarget()
    {
        return m_nTargetCount == m_nCurrentCount;
    }
}
