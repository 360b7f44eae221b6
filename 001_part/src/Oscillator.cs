/*
 * Rocks the object about its X axis by adding a sum of sine waves, each with its own amplitude and
 * frequency, to the orientation stored in Start. Update rebuilds the angle from m_time every
 * frame. When decay is set, it scales the angle by an exponential envelope. Once m_time passes
 * decayDuration, it switches oscillating off, which restores the stored orientation.
 */
using System.Collections.Generic;
using UnityEngine;

// Mechanical oscillation effect component.
public class Oscillator : MonoBehaviour
{
	[System.Serializable]
	public class Oscillation
	{
		public float			amplitude;
		public float			frequency;
	}

	// Configurable variables...
	[SerializeField]
	List<Oscillation>			m_oscillations = new List<Oscillation>();
	[SerializeField]
	float						m_decayDuration = 2.0f;
	[SerializeField]
	bool						m_decay;
	public List<Oscillation> 	oscillations { get { return m_oscillations; } }
	public bool decay			{ get { return m_decay; } set { if (!m_decay && value) m_time = 0.0f; m_decay = value; } }
	/// <summary>
	/// The duration is clamped to at least float.Epsilon, so the inverse used by the decay envelope
	/// stays finite.
	/// </summary>
	public float decayDuration	{ get { return m_decayDuration; } set { m_decayDuration = Mathf.Max(float.Epsilon, value); m_inverseDuration = Mathf.Min(float.MaxValue, 1.0f / m_decayDuration); } }

	// Misc variables...
	[SerializeField]
	bool m_oscillating;
	Vector3 m_originalEulerAngles;
	float m_inverseDuration;
	float m_time;
	float m_angle;
	/// <summary>
	/// Switching on restarts phase and time; switching off writes back the orientation cached in
	/// Start.
	/// </summary>
	public bool oscillating		{ get { return m_oscillating; } set { if (!m_oscillating && value) { m_angle = 0.0f; m_time = 0.0f; } if (m_oscillating && !value) transform.eulerAngles = m_originalEulerAngles; m_oscillating = value; } }

	void Start()
	{
		// Initialise defaults...
		m_angle = 0.0f;
		m_time = 0.0f;

		// Initialise variables...
		decayDuration = m_decayDuration;

		// Store orrginal orientation...
		m_originalEulerAngles = transform.eulerAngles;
	}

	void Update()
	{
		// Shaking?...
		if (oscillating)
		{
			// Must combine all oscillations...
			m_angle = 0.0f;
			foreach (var oscillation in oscillations)
				m_angle += oscillation.amplitude * Mathf.Sin(Mathf.Repeat(m_time * oscillation.frequency, 1.0f) * Mathf.PI * 2.0f);
			// Perform decay damping if required...
			if (decay)
				m_angle *= Mathf.Exp(-m_time * 5.0f * m_inverseDuration);

			// Update times...
			m_time += Time.deltaTime;

			// Gone on too long?...
			if (decay && m_time > decayDuration)
				oscillating = false;
			else
			{
				// Rotate object...
				var rotationAngles = m_originalEulerAngles;
				rotationAngles.x += m_angle;
				transform.eulerAngles = rotationAngles;
			}
		}
	}
}
