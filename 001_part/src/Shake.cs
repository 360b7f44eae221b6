/*
 * Jitters the object's rotation with two octaves of simplex noise per axis, scaled by magnitude
 * and an exponential decay over duration. Each Update first rotates back by the previous frame's
 * angles, so offsets never accumulate, and then applies fresh angles. Noise is sampled at
 * Time.time times frequency, so its pattern follows global time. Decay follows m_time, which
 * restarts whenever shaking is switched on.
 */
using UnityEngine;

// Random shake effect component.
public class Shake : MonoBehaviour
{
	// Configurable variables...
	[SerializeField]
	float				m_magnitude = 10.0f;
	[SerializeField]
	float				m_frequency = 4.0f;
	[SerializeField]
	float				m_duration = 2.0f;
	[SerializeField]
	bool				m_lockAxisX;
	[SerializeField]
	bool				m_lockAxisY;
	[SerializeField]
	bool				m_lockAxisZ;
	[SerializeField]
	bool				m_shaking;
	public float magnitude { get { return m_magnitude; } set { m_magnitude = Mathf.Max(float.Epsilon, value); } }
	public float frequency { get { return m_frequency; } set { m_frequency = Mathf.Max(float.Epsilon, value); } }
	public float duration { get { return m_duration; } set { m_duration = Mathf.Max(float.Epsilon, value); m_inverseDuration = Mathf.Min(float.MaxValue, 1.0f / m_duration); } }
	public bool lockAxisX { get { return m_lockAxisX; } set { m_lockAxisX = value; } }
	public bool lockAxisY { get { return m_lockAxisY; } set { m_lockAxisY = value; } }
	public bool lockAxisZ { get { return m_lockAxisZ; } set { m_lockAxisZ = value; } }
	/// <summary>
	/// Switching off through the property undoes the last applied offset; switching on zeroes the
	/// offset and restarts decay time.
	/// </summary>
	public bool shaking { get { return m_shaking; } set { if (m_shaking && !value) { transform.Rotate(-m_rotationAngles); m_rotationAngles = Vector3.zero; } if (!m_shaking && value) { m_rotationAngles = Vector3.zero; m_time = 0.0f; } m_shaking = value; } }

	// Misc variables...
	float				m_inverseDuration;
	float				m_time;
	Vector3				m_rotationAngles;

	void Start()
	{
		// Initialise defaults...
		m_rotationAngles = Vector3.zero;
		duration = m_duration;
		if (m_shaking)
			m_time = 0.0f;
	}

	/// <summary>
	/// At timeout the field is cleared directly: the undo at the start of that frame has already
	/// removed the last offset, and the new one is not applied.
	/// </summary>
	void Update()
	{
		// Shaking?...
		if (shaking)
		{
			// Undo previous...
			transform.Rotate(-m_rotationAngles);

			// Generate damping curve...
			var damp = magnitude * Mathf.Exp(-m_time * 5.0f * m_inverseDuration);

			// Generate new angles...
			var time = Time.time * frequency;
			// The second arguments 1, 5 and 9 give each axis different noise. A locked axis keeps
			// its previous value, which is zero after shaking is switched on.
			if (!lockAxisX)
				m_rotationAngles.x = damp * (SimplexNoise.Noise(time, 1.0f) + (SimplexNoise.Noise(time * 2.0f, 1.0f) * 0.5f));
			if (!lockAxisY)
				m_rotationAngles.y = damp * (SimplexNoise.Noise(time, 5.0f) + (SimplexNoise.Noise(time * 2.0f, 5.0f) * 0.5f));
			if (!lockAxisZ)
				m_rotationAngles.z = damp * (SimplexNoise.Noise(time, 9.0f) + (SimplexNoise.Noise(time * 2.0f, 9.0f) * 0.5f));

			// Update times...
			m_time += Time.deltaTime;

			// Gone on too long?...
			if (m_time > duration)
				m_shaking = false;
			else
			{
				// Rotate object...
				transform.Rotate(m_rotationAngles);
			}
		}
	}
}
