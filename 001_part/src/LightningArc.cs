using UnityEngine;
using System;
using System.Collections.Generic;

/// High performance lightning arc effect.
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class LightningArc : MonoBehaviour
{
	struct ArcSegment
	{
		public int			m_startVertex;
		public int			m_endVertex;
		public float		m_startIntensity;
		public float		m_endIntensity;

		public ArcSegment(int startVertex, int endVertex, float startIntensity, float endIntensity)
		{
			m_startVertex = startVertex;
			m_endVertex = endVertex;
			m_startIntensity = startIntensity;
			m_endIntensity = endIntensity;
		}
	}

	// Configurable data...
	[SerializeField]
	Transform						m_target;
	[SerializeField]
	Color							m_color = Color.blue;
	[SerializeField]
	int								m_detailLevel = 7;
	[SerializeField]
	float							m_branching = 0.5f;
	[SerializeField]
	float							m_jagged = 0.2f;
	[SerializeField]
	float							m_width = 0.05f;
	[SerializeField]
	int								m_strokeCount;
	[SerializeField]
	float							m_strokeDuration = 0.3f;
	float							m_inverseStrokeDuration;
	[SerializeField]
	bool							m_dynamic;
	public Transform target 		{ get { return m_target; } set { m_target = value; } }
	public Color color				{ get { return m_color; } set { m_color = value; } }
	public int detailLevel 			{ get { return m_detailLevel; } set { m_detailLevel = value; } }
	public float branching 			{ get { return m_branching; } set { m_branching = value; } }
	public float jagged 			{ get { return m_jagged; } set { m_jagged = value; } }
	public float width 				{ get { return m_width; } set { m_width = value; } }
	public int strokeCount			{ get { return m_strokeCount; } set { m_strokeCount = value; } }
	public float strokeDuration 	{ get { return m_strokeDuration; } set { m_strokeDuration = value; m_inverseStrokeDuration = 1.0f / Mathf.Max(float.Epsilon, value); } }
	public bool dynamic				{ get { return m_dynamic; } set { m_dynamic = value; } }

	// Stroke data...
	float							m_strokeTime;
	int								m_strokeIteration;
	Vector3							m_strokeTargetPosition;
	public int strokeIteration 		{ get { return m_strokeIteration; } }

	// Dynamic data...
	Vector3							m_expansionVelocity;
	public Vector3 expansionVelocity { get { return m_expansionVelocity; } set { m_expansionVelocity = value; } }

	// Mesh data...
	MeshFilter						cMeshFilter;
	MeshRenderer					cMeshRenderer;
	Mesh							cMesh;
	int								m_vertexCount;
	Vector3[]						m_vertices;
	Vector3[]						m_normals;
	Vector4[]						m_tangents;
	Color[]							m_colors;
	Vector2[]						m_uv0;
	Vector2[]						m_uv1;

	// Generated data...
	int								m_randomSeed;
	System.Random					m_branchDecider;
	int								m_generatedDetailLevel;
	float							m_generatedBranching;
	List<ArcSegment>				m_segments;

	// Misc variables...
	Camera							m_mainCamera;
	public bool rendering			{ get { return cMeshRenderer.enabled; } set { cMeshRenderer.enabled = value; } }

	void AddSegments(int startVertex, int endVertex, float startIntensity, float endIntensity, int depth)
	{
		--depth;

		// Recursion ends when depth reaches zero, so a detail level of 1 or less gives a single
		// segment from vertex 0 to vertex 2.
		if (depth <= 0)
		{
			// Add segment...
			m_segments.Add(new ArcSegment(startVertex, endVertex, startIntensity, endIntensity));
			return;
		}

		// Each subdivision takes the next free pair of vertex slots (one per side of the quad), so
		// indices are handed out in recursion order.
		var midVertex = m_vertexCount;
		m_vertexCount += 2;

		// Calculate middle intensity...
		var midIntensity = (startIntensity + endIntensity) * 0.5f;

		// Generate child segments...
		AddSegments(startVertex, midVertex, startIntensity, midIntensity, depth);
		AddSegments(midVertex, endVertex, midIntensity, endIntensity, depth);

		// Decide if branching stroke should be generated...
		if (m_branchDecider.NextDouble() < m_generatedBranching)
		{
			// Split stroke into two...
			if (endVertex == 2)
			{
				// Add single split segment...
				AddSegments(midVertex, endVertex, midIntensity, 0f, depth);
			}
			else
			{
				// Add segment as a fork...
				var forkVertex = m_vertexCount;
				m_vertexCount += 2;
				AddSegments(midVertex, forkVertex, midIntensity, 0f, depth);
			}
		}
	}

	/// <summary>
	/// Each call halves the random offset, so deeper subdivisions jitter less: a 10-unit arc with
	/// jagged 0.2 offsets its first midpoint by up to 1 and the next level by up to 0.5.
	/// </summary>
	void InitVertices(int startVertex, int endVertex, float offset, int depth)
	{
		--depth;
		if (depth <= 0)
			return;

		// Calculate middle position...
		var midPosition = ((m_vertices[startVertex] + m_vertices[endVertex]) * 0.5f) + (UnityEngine.Random.insideUnitSphere * offset);

		// Pair vertices for quick expansion animation (using deltas)...
		var midVertex = m_vertexCount;
		m_vertexCount += 2;
		m_vertices[midVertex] = midPosition;
		m_vertices[midVertex + 1] = midPosition;

		// Encode the direction vector into the tangent...
		var endStart = m_vertices[endVertex] - m_vertices[startVertex];
		// Both vertices of a pair share the same direction, so the shader can spread them apart
		// sideways.
		m_tangents[midVertex] = new Vector4(endStart.x, endStart.y, endStart.z);
		m_tangents[midVertex + 1] = m_tangents[midVertex];

		// Divide child segments...
		InitVertices(startVertex, midVertex, offset * 0.5f, depth);
		InitVertices(midVertex, endVertex, offset * 0.5f, depth);

		// Decide if branching stroke should be generated...
		if (m_branchDecider.NextDouble() < m_generatedBranching)
		{
			// Split stroke into two...
			if (endVertex == 2)
			{
				// Restart division of second split segment...
				InitVertices(midVertex, endVertex, offset * 0.5f, depth);
			}
			else
			{
				// Calculate middle position...
				var forkPosition = midPosition + (midPosition - m_vertices[startVertex] + (UnityEngine.Random.insideUnitSphere * offset * 0.5f));

				// Pair vertices for quick expansion animation (using deltas)...
				var forkVertex = m_vertexCount;
				m_vertexCount += 2;
				m_vertices[forkVertex] = forkPosition;
				m_vertices[forkVertex + 1] = forkPosition;

				// Encode the direction vector into the tangent...
				endStart = forkPosition - midPosition;
				m_tangents[forkVertex] = new Vector4(endStart.x, endStart.y, endStart.z);
				m_tangents[forkVertex + 1] = m_tangents[forkVertex];

				// Start division of fork segment...
				InitVertices(midVertex, forkVertex, offset * 0.5f, depth);
			}
		}
	}

	void InitVelocities(int startVertex, int endVertex, float offset, int depth)
	{
		--depth;
		if (depth <= 0)
			return;

		// Calculate middle position...
		var midPosition = ((m_vertices[startVertex] + m_vertices[endVertex]) * 0.5f) + (UnityEngine.Random.insideUnitSphere * offset);

		// Pair vertices for quick expansion animation (using deltas)...
		var midVertex = m_vertexCount;
		m_vertexCount += 2;

		// Calculate utilised velocity...
		m_normals[midVertex] = (midPosition - m_vertices[midVertex]) * m_inverseStrokeDuration;

		// Add adjacent velocities (for fluid interaction of overlapping strokes)...
		m_normals[midVertex] += (m_normals[startVertex] + m_normals[endVertex]) * 0.5f;

		// Paired vertices have same velocity...
		m_normals[midVertex + 1] = m_normals[midVertex];

		// Divide child segments...
		InitVelocities(startVertex, midVertex, offset * 0.5f, depth);
		InitVelocities(midVertex, endVertex, offset * 0.5f, depth);

		// Decide if branching stroke should be generated...
		if (m_branchDecider.NextDouble() < m_generatedBranching)
		{
			// Split stroke into two...
			if (endVertex == 2)
			{
				// Restart division of second split segment...
				InitVelocities(midVertex, endVertex, offset * 0.5f, depth);
			}
			else
			{
				// Calculate middle position...
				var forkPosition = midPosition + (midPosition - m_vertices[startVertex] + (UnityEngine.Random.insideUnitSphere * offset * 0.5f));

				// Pair vertices for quick expansion animation (using deltas)...
				var forkVertex = m_vertexCount;
				m_vertexCount += 2;

				// Calculate utilised velocity...
				m_normals[forkVertex] = (forkPosition - m_vertices[forkVertex]) * m_inverseStrokeDuration;

				// Add adjacent velocities (for fluid interaction of overlapping strokes)...
				m_normals[forkVertex] += m_normals[midVertex];

				// Paired vertices have same velocity...
				m_normals[forkVertex + 1] = m_normals[forkVertex];

				// Start division of fork segment...
				InitVelocities(midVertex, forkVertex, offset * 0.5f, depth);
			}
		}
	}

	void InitVelocityDeltas(int startVertex, int endVertex, int depth)
	{
		--depth;
		if (depth <= 0)
			return;

		// Paired vertices require vertex delta for animation...
		var midVertex = m_vertexCount;
		m_vertexCount += 2;

		// Calculate velocity delta...
		var deltaVelocity = m_normals[endVertex] - m_normals[startVertex];
		// A Vector3 delta doesn't fit one UV channel, so x and y go in uv and z in uv1.x; uv1.y
		// holds the normalised arc position.
		m_uv0[midVertex] = new Vector2(deltaVelocity.x, deltaVelocity.y);
		m_uv1[midVertex].x = deltaVelocity.z;
		m_uv0[midVertex + 1] = m_uv0[midVertex];
		m_uv1[midVertex + 1].x = m_uv1[midVertex].x;

		// Divide child segments...
		InitVelocityDeltas(startVertex, midVertex, depth);
		InitVelocityDeltas(midVertex, endVertex, depth);

		// Decide if branching stroke should be generated...
		if (m_branchDecider.NextDouble() < m_generatedBranching)
		{
			// Split stroke into two...
			if (endVertex == 2)
			{
				// Restart division of second split segment...
				InitVelocityDeltas(midVertex, endVertex, depth);
			}
			else
			{
				// Paired vertices require vertex delta for animation...
				var forkVertex = m_vertexCount;
				m_vertexCount += 2;

				// Calculate velocity delta...
				deltaVelocity = m_normals[forkVertex] - m_normals[midVertex];
				m_uv0[forkVertex] = new Vector2(deltaVelocity.x, deltaVelocity.y);
				m_uv1[forkVertex].x = deltaVelocity.z;
				m_uv0[forkVertex + 1] = m_uv0[forkVertex];
				m_uv1[forkVertex + 1].x = m_uv1[forkVertex].x;

				// Start division of fork segment...
				InitVelocityDeltas(midVertex, forkVertex, depth);
			}
		}
	}

	void GenerateMesh()
	{
		// Cache generated vales...
		m_generatedDetailLevel = m_detailLevel;
		m_generatedBranching = m_branching;

		// Generate segments...
		m_segments = new List<ArcSegment>();
		// Slots 0-1 are the start pair and 2-3 the end pair, so generated vertices begin at index
		// 4.
		m_vertexCount = 4;
		// A fixed seed keeps the topology stable, so InitArc can rerun the same recursion and
		// reach the same indices.
		m_branchDecider = new System.Random(m_randomSeed);
		AddSegments(0, 2, 1f, 1f, m_generatedDetailLevel);

		// Clear mesh...
		cMesh.Clear();

		// Generate mesh colours...
		var colors = new Color[m_vertexCount];

		// Generate mesh triangles...
		var triangles = new int[m_segments.Count * 6];
		var cnt = 0;

		// Enumerate list of segment data...
		for (var n = 0; n < m_segments.Count; ++n)
		{
			// Add data...
			var segment = m_segments[n];

			// Set quad vertex data...
			colors[segment.m_startVertex] = new Color(segment.m_startIntensity, 1f, 0f, 0f);
			colors[segment.m_startVertex + 1] = new Color(segment.m_startIntensity, 0f, 0f, 0f);
			colors[segment.m_endVertex] = new Color(segment.m_endIntensity, 1f, 0f, 0f);
			colors[segment.m_endVertex + 1] = new Color(segment.m_endIntensity, 0f, 0f, 0f);

			// Build quad triangles...
			triangles[cnt++] = segment.m_startVertex;
			triangles[cnt++] = segment.m_startVertex + 1;
			triangles[cnt++] = segment.m_endVertex;
			triangles[cnt++] = segment.m_endVertex;
			triangles[cnt++] = segment.m_startVertex + 1;
			triangles[cnt++] = segment.m_endVertex + 1;
		}

		// Generate mesh vertices...
		cMesh.vertices = new Vector3[m_vertexCount];
		cMesh.normals = new Vector3[m_vertexCount];
		cMesh.tangents = new Vector4[m_vertexCount];
		cMesh.uv = new Vector2[m_vertexCount];
		cMesh.uv1 = new Vector2[m_vertexCount];
		cMesh.colors = colors;

		// Assign mesh triangles...
		cMesh.triangles = triangles;

		// Optimise mesh...
		cMesh.Optimize();

		// Assign new mesh...
		cMeshFilter.sharedMesh = cMesh;
	}

	void SetMaterialProperties(float intensity)
	{
		// Set effect material properties...
		if (renderer != null)
		{
			renderer.sharedMaterial.SetFloat("arcIntensity", intensity);
			renderer.sharedMaterial.SetColor("arcColor", color);
			var viewDirection = transform.InverseTransformDirection(m_mainCamera.transform.forward);
			renderer.sharedMaterial.SetVector("viewDirection", new Vector4(viewDirection.x, viewDirection.y, viewDirection.z, 1.0f));
			renderer.sharedMaterial.SetFloat("strokeTime", m_strokeTime);
			renderer.sharedMaterial.SetFloat("arcWidth", width);
			if (m_target != null)
			{
				// The target can move during a stroke; the shader gets its offset from where it
				// was when the stroke was built.
				var targetPosition = transform.InverseTransformPoint(m_target.transform.position);
				var targetDelta = targetPosition - m_strokeTargetPosition;
				renderer.sharedMaterial.SetVector("targetDelta", new Vector4(targetDelta.x, targetDelta.y, targetDelta.z, 0.0f));
			}
		}
	}

	void InitArc()
	{
		// Must have a target...
		if (m_target == null)
			return;

		// Cache mesh vertex data...
		m_vertices = cMeshFilter.sharedMesh.vertices;
		m_normals = cMeshFilter.sharedMesh.normals;
		m_tangents = cMeshFilter.sharedMesh.tangents;
		m_uv0 = cMeshFilter.sharedMesh.uv;
		m_uv1 = cMeshFilter.sharedMesh.uv1;

		// Transform target into local space...
		var targetPosition = transform.InverseTransformPoint(target.transform.position);

		// Paired vertices for quick expansion animation (using deltas)...
		m_vertices[0] = Vector3.zero;
		m_vertices[1] = m_vertices[0];
		m_vertices[2] = targetPosition;
		m_vertices[3] = m_vertices[2];
		m_vertexCount = 4;

		// Divide stroke...
		m_branchDecider = new System.Random(m_randomSeed);
		InitVertices(0, 2, (targetPosition.magnitude * 0.5f) * jagged, m_generatedDetailLevel);

		// Generate normalised direction of arc...
		var direction = targetPosition.normalized * (1f / (targetPosition.magnitude + float.Epsilon));

		// Store normalised segment position in vertex...
		for (var n = 0; n < m_vertices.Length; ++n)
		{
			// Encode normalise segment position in the vertex w...
			m_uv1[n].y = Vector3.Dot(m_vertices[n], direction);
		}

		// Dynamic effect?...
		if (@dynamic)
		{
			// Reset vertex cound...
			m_vertexCount = 4;

			// Reset branch decider...
			m_branchDecider = new System.Random(m_randomSeed);

			// Initialise velocity information for utilised vertices...
			InitVelocities(0, 2, (targetPosition.magnitude * 0.5f) * jagged, m_generatedDetailLevel);

			// Directional expansion present?...
			if (expansionVelocity != Vector3.zero)
			{
				// Apply directional expansion...
				var normalisedDirection = targetPosition.normalized * expansionVelocity.magnitude;
				for (var n = 0; n < m_vertices.Length; ++n)
				{
					// Apply directional expansion filtered by normalise segment position in the vertex w...
					var angle = m_uv1[n].y * Mathf.PI;
					var sine = Mathf.Sin(angle);
					m_normals[n] += (sine * sine * expansionVelocity) + (-Mathf.Cos(angle) * sine * normalisedDirection);
				}
			}

			// Reset vertex cound...
			m_vertexCount = 4;

			// Reset branch decider...
			m_branchDecider = new System.Random(m_randomSeed);

			// Initialise velocity deltas for all utilised vertices...
			InitVelocityDeltas(0, 2, m_generatedDetailLevel);
		}
		else
		{
			// Clear velocity information for all vertices...
			for (var n = 0; n < m_vertices.Length; ++n)
			{
				m_normals[n] = Vector3.zero;
				m_uv0[n] = Vector2.zero;
				m_uv1[n].x = 0f;
			}
		}

		// Assign vertex data back to mesh...
		cMeshFilter.sharedMesh.vertices = m_vertices;
		cMeshFilter.sharedMesh.normals = m_normals;
		cMeshFilter.sharedMesh.tangents = m_tangents;
		cMeshFilter.sharedMesh.uv = m_uv0;
		cMeshFilter.sharedMesh.uv1 = m_uv1;

		// Recalculate bounds after change...
		cMeshFilter.sharedMesh.RecalculateBounds();

		// Cache stroke target position...
		m_strokeTargetPosition = transform.InverseTransformPoint(target.transform.position);
	}

	void Awake()
	{
		// Cache components...
		cMeshFilter = GetComponent<MeshFilter>();
		cMeshRenderer = GetComponent<MeshRenderer>();
		cMesh = new Mesh();

		// Create effect material...
		renderer.material = new Material(Shader.Find("JAW/FX/LightningArc"));

		// Cache camera...
		m_mainCamera = Camera.main;
	}

	void Start()
	{
		// Initialise stroke data...
		m_strokeTime = strokeDuration;
		m_strokeIteration = 0;
		m_inverseStrokeDuration = 1.0f / Mathf.Max(float.Epsilon, strokeDuration);
		// A per-instance seed gives each arc its own branch pattern.
		m_randomSeed = GetInstanceID();

		// Build mesh...
		GenerateMesh();

		// No shadows...
		cMeshRenderer.castShadows = false;
		cMeshRenderer.receiveShadows = false;

		// Only render straight away if continuous...
		rendering = strokeCount == 0;
	}

	void Update()
	{
		// Only update when visible...
		if (!cMeshRenderer.isVisible)
			return;

		if (rendering)
		{
			// Settings changed?...
			if (branching != m_generatedBranching || detailLevel != m_generatedDetailLevel)
				Reset();

			// Update times...
			m_strokeTime += Time.deltaTime;

			// Stroke complete?...
			if (m_strokeTime >= strokeDuration)
			{
				++m_strokeIteration;
				// With strokeCount 0 strokes repeat forever; otherwise rendering stops after
				// strokeCount strokes.
				if (strokeCount > 0 && m_strokeIteration > strokeCount)
					rendering = false;
				else
					InitArc();
				m_strokeTime = 0f;
			}

			// Fade in and out...
			var intensity = 1f;
			// A 0.1 s linear fade at each end of the stroke; for strokes shorter than 0.2 s the
			// two ranges overlap.
			if (m_strokeTime < 0.1f)
				intensity = Interpolation.Linear(m_strokeTime, 0.1f);
			else if (m_strokeTime > strokeDuration - 0.1f)
				intensity = Interpolation.Linear(strokeDuration - m_strokeTime, 0.1f);

			SetMaterialProperties(intensity);
		}
	}

	public void Reset()
	{
		// Rebuild arc and restart strokes...
		if (cMesh == null)
			return;
		GenerateMesh();
		InitArc();
		rendering = true;
		// A full stroke time forces a new stroke on the next visible Update.
		m_strokeTime = strokeDuration;
		m_strokeIteration = 0;
	}
}
