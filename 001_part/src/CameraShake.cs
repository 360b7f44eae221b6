/*
 * Adds a decaying, noise-driven rotation jitter to the object's transform after other updates each
 * frame. Shake starts it; LateUpdate scales three-axis noise by exp(-5 t / duration), advances
 * time and stops once the duration passes. The angles are added on top of whatever rotation the
 * transform already holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    float m_shakeMagnitude;
    float m_shakeFrequency;
    float m_shakeDuration;
    float m_shakeInverseDuration;
    float m_shakeTime;
    bool m_shaking;

    public void Shake(float magnitude, float frequency, float duration)
    {
        m_shakeMagnitude = magnitude;
        m_shakeFrequency = frequency;
        m_shakeDuration = Mathf.Max(float.Epsilon, duration);
        m_shakeInverseDuration = Mathf.Min(float.MaxValue, 1.0f / m_shakeDuration);
        m_shakeTime = 0.0f;
        m_shaking = true;
    }

    public bool Shaking
    {
        get { return m_shaking; }
    }

	void LateUpdate()
	{
        // shake camera
		Vector3 addRotationAngles = Vector3.zero;

	    if (Shaking)
	    {
	        float currentMagnitude = m_shakeMagnitude*Mathf.Exp(-m_shakeTime*5.0f*m_shakeInverseDuration);
	        float t = Time.time*m_shakeFrequency;
	        addRotationAngles.x += currentMagnitude*(SimplexNoise.Noise(t, 1) + SimplexNoise.Noise(t*2.0f, 1)*0.5f);
	        addRotationAngles.y += currentMagnitude*(SimplexNoise.Noise(t, 5) + SimplexNoise.Noise(t*2.0f, 5)*0.5f);
	        addRotationAngles.z += currentMagnitude*(SimplexNoise.Noise(t, 9) + SimplexNoise.Noise(t*2.0f, 9)*0.5f);

            m_shakeTime += Time.deltaTime;
            if (m_shakeTime > m_shakeDuration)
            {
                m_shaking = false;
            }
        }

		// update orientation
		transform.Rotate(addRotationAngles);
	}

    public void ShakeCamera(List<byte> lstBytes)
    {
        // The first three bytes are each divided by 16 for magnitude, frequency and duration, so a
        // byte of 40 gives 2.5.
        Shake((lstBytes[0]/16.0f), (lstBytes[1]/16.0f), (lstBytes[2]/16.0f));
    }
}
