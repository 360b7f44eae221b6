using UnityEngine;
using System.Collections.Generic;

public class Plasma : MonoBehaviour
{
	class Tendril
	{
		public LightningArc			arc;
		public Transform			target;
	}

	float							m_time;
	readonly List<Tendril>			m_tendrils = new List<Tendril>();

	[SerializeField]
	int								m_tendrilCount = 10;
	[SerializeField]
	float							m_radius = 1.0f;

	public int tendrilCount			{ get { return m_tendrilCount; } set { m_tendrilCount = value; } }
	public float radius				{ get { return m_radius; } set { m_radius = value; } }

	void ResetTendrilTarget(Tendril tendril)
	{
		// Random sample point on sphere...
		tendril.target.localPosition = Random.onUnitSphere * radius;

		// Always above ground...
		var position = tendril.target.localPosition;
		// Mirroring across the ground plane keeps the point on the sphere and keeps the
		// distribution even over the upper half.
		if (position.y < 0.0f)
		{
			position.y = -position.y;
			tendril.target.localPosition = position;
		}
	}

	void Start()
	{
		// Create tendrils...
		for (var n = 0; n < tendrilCount; ++n)
		{
			// Initialise data...
			var tendril = new Tendril();
			var gameObject = new GameObject("Tendril");
			gameObject.transform.parent = transform;
			gameObject.transform.localPosition = Vector3.zero;

			// Create target for tendril...
			tendril.target = (new GameObject("Target")).transform;
			// Targets are siblings of the tendril objects, under the plasma root, so they move
			// with the orb.
			tendril.target.parent = transform;
			ResetTendrilTarget(tendril);

			// Create an authoring component that can have its target property animated...
			tendril.arc = gameObject.AddComponent<LightningArc>();
			tendril.arc.color = new Color(0.64f, 0.44f, 0.91f, 1.0f);
			tendril.arc.strokeCount = 1;
			// The small random spread in duration keeps tendrils out of step so they don't all
			// respawn in the same frame.
			tendril.arc.strokeDuration = 0.8f + Random.value * 0.1f;
			tendril.arc.branching = 0.8f;
			tendril.arc.jagged = 0.51f;
			tendril.arc.width = 0.13f;
			tendril.arc.detailLevel = 6;
			tendril.arc.dynamic = true;
			tendril.arc.target = tendril.target;

			// And store...
			m_tendrils.Add(tendril);
		}
	}

	void Update()
	{
		// Update times...
		m_time += Time.deltaTime;

		// Regenerate any tendrils that have completed their stroke...
		foreach (var tendril in m_tendrils)
		{
			// Need regenerating?...
			if (!tendril.arc.rendering)
			{
				ResetTendrilTarget(tendril);
				tendril.arc.Reset();
			}
		}
	}
}
