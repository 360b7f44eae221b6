using UnityEngine;

/// <summary>
/// Camera exposure flashes, played as states of the camera Animator's exposure layers (named
/// "Exposure Layer N.State"). Stopping fades the layer's weight out over the crossfade time.
/// </summary>
public class Exposure : MonoBehaviour
{
	private Animator m_cAnimator;
	private float[] m_afFadeRate;

	void Awake()
	{
		m_cAnimator = GetComponent<Animator>();
		m_afFadeRate = new float[(int)DynamicCamera.eAnimationLayer.EffectsLayer + 1];
	}

	/// <summary>
	/// Without force, the effect is left alone while that state is already playing on the layer.
	/// </summary>
	public void TriggerExposureEffect(int nLayer, string strAnimation, bool bForce)
	{
		if (m_cAnimator == null || nLayer >= m_afFadeRate.Length)
		{
			return;
		}
		int nHash = Animator.StringToHash(strAnimation);
		if (!bForce && m_afFadeRate[nLayer] == 0f && m_cAnimator.GetLayerWeight(nLayer) > 0f && m_cAnimator.GetCurrentAnimatorStateInfo(nLayer).nameHash == nHash)
		{
			return;
		}
		m_afFadeRate[nLayer] = 0f;
		m_cAnimator.SetLayerWeight(nLayer, 1f);
		m_cAnimator.CrossFade(strAnimation, 0f, nLayer, 0f);
	}

	/// <summary>
	/// Only stops the layer if it is playing that state; a crossfade of 0 stops it at once.
	/// </summary>
	public void StopExposureEffect(int nLayer, string strAnimation, float fCrossfadeDuration)
	{
		if (m_cAnimator == null || nLayer >= m_afFadeRate.Length || m_cAnimator.GetCurrentAnimatorStateInfo(nLayer).nameHash != Animator.StringToHash(strAnimation))
		{
			return;
		}
		if (fCrossfadeDuration <= 0f)
		{
			m_afFadeRate[nLayer] = 0f;
			m_cAnimator.SetLayerWeight(nLayer, 0f);
		}
		else
		{
			m_afFadeRate[nLayer] = 1f / fCrossfadeDuration;
		}
	}

	void Update()
	{
		for (int i = 0; i < m_afFadeRate.Length; i++)
		{
			if (m_afFadeRate[i] > 0f)
			{
				float fWeight = m_cAnimator.GetLayerWeight(i) - m_afFadeRate[i] * Time.deltaTime;
				if (fWeight <= 0f)
				{
					fWeight = 0f;
					m_afFadeRate[i] = 0f;
				}
				m_cAnimator.SetLayerWeight(i, fWeight);
			}
		}
	}
}
