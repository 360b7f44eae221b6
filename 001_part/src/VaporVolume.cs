/*
 * Builds a box-shaped vapor effect at runtime. Start makes a 128x128 density texture and a
 * gradient texture for one particle, a material that draws a lit particle into a render texture, a
 * camera under the main camera that renders only the "Vapor" layer into a second render texture, a
 * box mesh on this object whose material samples that texture, and a child object on the Vapor
 * layer holding one quad per particle. Update refreshes the material values each frame, and
 * OnWillRenderObject redraws the lit particle before the box renders. OnDestroy frees what Start
 * created.
 */
using UnityEngine;
using System;

public class VaporVolume : MonoBehaviour
{
	//--------------------------------------------------
	#region CONSTANTS
	//--------------------------------------------------
	private const int particleResolution = 128;
	/// <summary>
	/// Used for the vapor render texture; it also indexes the particle pixel arrays, which share
	/// the same 128 width.
	/// </summary>
	private const int vaporResolution = 128;
	#endregion
	
	//--------------------------------------------------
	#region SERIALIZED_FIELDS
	//--------------------------------------------------
	[SerializeField]
	private Vector3 	m_size	 				= new Vector3(2, 2, 2);
	[SerializeField]
	private Color 		m_color 				= new Color(0.75f, 0.75f, 0.75f);
	[SerializeField]
	private int 		m_particleCount 		= 1000;
	[SerializeField]
	private float 		m_maxParticleSize 		= 0.2f;
	[SerializeField]
	private float 		m_density 				= 0.7f;
	[SerializeField]
	private Transform	m_windDirection 		= null;
	[SerializeField]
	private float 		m_windSpeed 			= 0.2f;
	[SerializeField]
	private float 		m_lightIntensity 		= 0.3f;
	[SerializeField]
	private Transform 	m_lightDirection 		= null;
	[SerializeField]
	private Color 		m_lightColor 			= Color.white;
	#endregion

	//--------------------------------------------------
	#region VARIABLES
	//--------------------------------------------------
	private bool 			m_incongruentSettings 			= false;

	private Texture2D		m_particleDensityTexture		= null;
	private Texture2D		m_particleGradientTexture		= null;	

	/// <summary>
	/// Assigned in Start; VaporVolumeCamera reads its isVisible to decide whether to render the
	/// vapor camera.
	/// </summary>
	public MeshRenderer		cMeshRenderer		= null;
	public MeshRenderer		cMeshRendererParticles		= null;

	private Material		m_particleMaterial				= null;

	private RenderTexture	m_litParticleTexture			= null;
	private RenderTexture	m_vaporTexture					= null;

	private Camera			m_vaporCamera					= null;
	private VaporVolumeCamera m_vaporVolumeCamera			= null;

	private MeshFilter		m_particlesMeshFilter			= null;
	private Material		m_particlesMaterial				= null;
	
	private Material		m_vaporMaterial					= null;
	private MeshFilter		m_vaporMeshFilter				= null;

	/// <summary>
	/// Snapshots of the settings taken at Start.
	/// </summary>
	private Vector3			m_currentSize;
	private int				m_currentParticleCount;
	private float			m_currentParticleSize;
	private Vector3			m_currentWind;

	/// <summary>
	/// Taken from the App instance in Start before anything that needs it; CreateVaporCamera
	/// dereferences it directly.
	/// </summary>
	Camera m_mainCamera								= null;
	#endregion
	
	#region GETTERS_SETTERS
	public Vector3 size
	{
		get { return m_size; }
		set { m_size = new Vector3(Mathf.Max(0f, value.x), Mathf.Max(0f, value.y), Mathf.Max(0f, value.z)); }
	}

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	public int particleCount
	{
		get { return m_particleCount; }
		set { m_particleCount = Mathf.Max(1, value); }
	}

	public float maxParticleSize
	{
		get { return m_maxParticleSize; }
		set { m_maxParticleSize = Mathf.Clamp01(value); }
	}

	public float density
	{
		get { return m_density; }
		set { m_density = Mathf.Clamp01(value); }
	}

	public Transform windDirection
	{
		get { return m_windDirection; }
		set { m_windDirection = value; }
	}

	public float windSpeed
	{
		get { return m_windSpeed; }
		set { m_windSpeed = Mathf.Max(0f, value); }
	}

	public float lightIntensity
	{
		get { return m_lightIntensity; }
		set { m_lightIntensity = Mathf.Clamp01(value); }
	}

	public Transform lightDirection
	{
		get { return m_lightDirection; }
		set { m_lightDirection = value; }
	}

	public Color lightColor
	{
		get { return m_lightColor; }
		set { m_lightColor = value; }
	}

	public bool incongruentSettings
	{
		get { return m_incongruentSettings; }
	}

	#endregion

	//--------------------------------------------------
	#region FUNCTIONS
	//--------------------------------------------------
	private void CreateParticleTextures()
	{
		// Both textures are clamped and bilinear, describing a single round particle filling the
		// texture.
		m_particleDensityTexture = new Texture2D(particleResolution, particleResolution, TextureFormat.ARGB32, false);
		m_particleDensityTexture.wrapMode = TextureWrapMode.Clamp;
		m_particleDensityTexture.filterMode = FilterMode.Bilinear;
		
		m_particleGradientTexture = new Texture2D(particleResolution, particleResolution, TextureFormat.ARGB32, false);
		m_particleGradientTexture.wrapMode = TextureWrapMode.Clamp;
		m_particleGradientTexture.filterMode = FilterMode.Bilinear;
		
		Color[] colors = new Color[particleResolution * particleResolution];
		Color[] gradientColors = new Color[particleResolution * particleResolution];
		for (int y = 0; y < particleResolution; y++)
		{
			// Maps pixel index 0..127 to -1..1: y 0 gives -1, y 127 gives 1.
			float fy = (float)y / ((float)particleResolution - 1) * 2f - 1f;
			for (int x = 0; x < particleResolution; x++)
			{
				float fx = (float)x / ((float)particleResolution - 1) * 2f - 1f;

				// Height of a unit hemisphere, sqrt(1 - r²): 1 at the centre and 0 on and outside
				// the unit circle; fx 0.6, fy 0 gives 0.8.
				float density = Mathf.Sqrt(Mathf.Max(0, 1 - fx * fx - fy * fy));

				colors[y * vaporResolution + x] = new Color(density, density, density, density);

				// Splits the signed x and y offsets into four non-negative channels (r negative x,
				// g positive x, b negative y, a positive y); fx -0.5, fy 0.3 gives (0.5, 0, 0,
				// 0.3).
				if (density > float.Epsilon)
					gradientColors[y * vaporResolution + x] = new Color(-Mathf.Min(0, fx), Mathf.Max(0, fx), -Mathf.Min(0, fy), Mathf.Max(0, fy));
				else
					gradientColors[y * vaporResolution + x] = new Color(0, 0, 0, 0);
			}
		}
		// SetPixels fills row by row from index y * width + x, and Apply uploads the pixels to the
		// GPU.
		m_particleDensityTexture.SetPixels(colors);
		m_particleDensityTexture.Apply();
				
		m_particleGradientTexture.SetPixels(gradientColors);
		m_particleGradientTexture.Apply();
	}
	
	private void CreateParticleMaterial()
	{
		// This material draws one lit particle into m_litParticleTexture in OnWillRenderObject.
		m_particleMaterial = new Material(Shader.Find("JAW/FX/VaporParticle"));
		UpdateParticleMaterial();
	}
	
	private void UpdateParticleMaterial()
	{
		if (m_particleMaterial != null)
		{
			m_particleMaterial.SetTexture("densityTexture", m_particleDensityTexture);
			m_particleMaterial.SetTexture("gradientTexture", m_particleGradientTexture);

			if(lightDirection != null && m_mainCamera != null)
			{
				// The light's forward direction is expressed in the main camera's local space and
				// refreshed every frame from Update, so moving the light or camera is picked up.
				Vector3 v = lightDirection.transform.TransformDirection(Vector3.forward);
				m_particleMaterial.SetVector("lightDirection", m_mainCamera.transform.InverseTransformDirection(v));
			}
		}
	}
	
	private void CreateLitParticleTexture()
	{
		// No depth buffer; it holds the lit particle drawn in OnWillRenderObject and is sampled by
		// the particles material.
		m_litParticleTexture = new RenderTexture(particleResolution, particleResolution, 0, RenderTextureFormat.ARGB32); //ARGB32
		m_litParticleTexture.Create();
	}
	
	private void CreateVaporTexture()
	{
		m_vaporTexture = new RenderTexture(vaporResolution, vaporResolution, 0, RenderTextureFormat.ARGB32); //ARGB32
		m_vaporTexture.Create();
	}
	
	private void CreateVaporCamera()
	{
		GameObject gameObject = new GameObject("Vapor Camera");
		// Parented at zero offset and rotation so it always shares the main camera's pose.
		gameObject.transform.parent = m_mainCamera.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;

		m_vaporCamera = gameObject.AddComponent<Camera>();
		m_vaporCamera.clearFlags = CameraClearFlags.SolidColor;
		m_vaporCamera.backgroundColor = new Color(0, 0, 0, 0);
		// Renders only the Vapor layer, where CreateVaporParticles puts the particle object, and
		// clears to transparent black each time.
		m_vaporCamera.cullingMask = 1 << LayerMask.NameToLayer("Vapor");

		m_vaporCamera.targetTexture = m_vaporTexture;

		gameObject.AddComponent<InheritCameraSettings>();
		OverrideFogSettings fog = gameObject.AddComponent<OverrideFogSettings>();
		if (fog != null)
		{
			// Turns off fog for this camera's renders through OverrideFogSettings.
			fog.fogEnabled = false;
		}

		// Each VaporVolume adds its own component to the main camera, linking this camera and this
		// volume for the render done in OnPreCull.
		m_vaporVolumeCamera = m_mainCamera.gameObject.AddComponent<VaporVolumeCamera>();
		m_vaporVolumeCamera.m_vaporCamera = m_vaporCamera;
		m_vaporVolumeCamera.m_vaporVolume = GetComponent<VaporVolume>();
	}
	
	private Mesh CreateVolumeMesh()
	{
		// Cube corners at ±1 are scaled by half the size, so size (2,4,2) spans y from -2 to 2
		// around the origin.
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(-1f, -1f, -1f),
			new Vector3(-1f, -1f,  1f),
			new Vector3( 1f, -1f, -1f),
			new Vector3( 1f, -1f,  1f),
			new Vector3(-1f,  1f, -1f),
			new Vector3(-1f,  1f,  1f),
			new Vector3( 1f,  1f, -1f),
			new Vector3( 1f,  1f,  1f),
		};
		
		for (int i=0; i < vertices.Length; i++)
		{
			vertices[i].x *= size.x * 0.5f;
			vertices[i].y *= size.y * 0.5f;
			vertices[i].z *= size.z * 0.5f;
		}
		
		// Twelve triangles, two per face of the box.
		int[] triangles = new int[]
		{
			0, 2, 1,
			1, 2, 3,
			0, 4, 2,
			2, 4, 6,
			2, 6, 3,
			3, 6, 7,
			1, 5, 0,
			0, 5, 4,
			3, 7, 1,
			1, 7, 5,
			4, 5, 6,
			6, 5, 7,
		};
		
		
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		// All UVs are zero; the array only needs to match the vertex count.
		mesh.uv = new Vector2[mesh.vertices.Length];
		mesh.triangles = triangles;
		mesh.Optimize();
		
		return mesh;
	}
	
	/// <summary>
	/// The wind source's forward axis is converted into this object's local space and scaled by
	/// windSpeed, giving zero when no wind source is set.
	/// </summary>
	private Vector3 GetLocalWind()
	{
		if (windDirection != null)
		{
			Vector3 v = windDirection.TransformDirection(Vector3.forward);
			return transform.InverseTransformDirection(v) * windSpeed;
		}
		return Vector3.zero;
	}
	
	private float CalculateMaxParticleSize()
	{
		float minimum = Mathf.Min(Mathf.Min(size.x, size.y), size.z);
		return maxParticleSize * minimum;
	}
	
	private Mesh CreateParticlesMesh()
	{
		// Each particle uses four vertices and six triangle indices.
		Vector3[] vertices = new Vector3[particleCount * 4];
		Vector2[] uv = new Vector2[particleCount * 4];
		Color[] colors = new Color[particleCount * 4];
		int[] triangles = new int[particleCount * 6];
		
		float maxParticleSize = CalculateMaxParticleSize();
		
		// With size (2,2,2) and particle size 0.4 the centres stay within ±0.8, so a whole
		// particle fits inside the box.
		Vector3 lowerBounds = (size - Vector3.one * maxParticleSize) * -0.5f;
		Vector3 upperBounds = -lowerBounds;
		
		// The doubled wind narrows the range on the downwind side: wind.x 0.2 becomes 0.4 and
		// moves upperBounds.x from 0.8 to 0.4.
		Vector3 wind = GetLocalWind() * 2f;
		
		if (wind.x < 0f)
			lowerBounds.x -= wind.x;
		
		if (wind.y < 0f)
			lowerBounds.y -= wind.y;
		
		if (wind.z < 0f)
			lowerBounds.z -= wind.z;
		
		if (wind.x > 0f)
			upperBounds.x -= wind.x;
		
		if (wind.y > 0f)
			upperBounds.y -= wind.y;
		
		if (wind.z > 0f)
			upperBounds.z -= wind.z;
		
		Vector3 range = upperBounds - lowerBounds;
		
		// The flag is only recorded; particles are still generated with the negative range.
		if (range.x < 0f || range.y < 0f || range.z < 0f)
		{
			m_incongruentSettings = true;
		}
		else
		{
			m_incongruentSettings = false;
		}
		
		for (int i = 0; i < particleCount; i++)
		{
			Vector3 position = new Vector3(
				lowerBounds.x + range.x * UnityEngine.Random.value,
				lowerBounds.y + range.y * UnityEngine.Random.value,
				lowerBounds.z + range.z * UnityEngine.Random.value);
			
			// All four corners share the particle centre and differ only in their UV.
			vertices[i * 4] = position;
			vertices[i * 4 + 1] = position;
			vertices[i * 4 + 2] = position;
			vertices[i * 4 + 3] = position;
			
			uv[i * 4] = new Vector2(0, 0);
			uv[i * 4 + 1] = new Vector2(0, 1);
			uv[i * 4 + 2] = new Vector2(1, 0);
			uv[i * 4 + 3] = new Vector2(1, 1);
			
			Color c;
			// i & 3 is i modulo 4, so particles 0 and 1 get (1,0,1,1), particles 2 and 3 get
			// (0,1,1,1), and the pattern repeats; default shares case 0.
			switch (i & 3)
			{
			default:
			case 0:
			case 1:
				c = new Color(1, 0, 1, 1);
				break;
			case 2:
			case 3:
				c = new Color(0, 1, 1, 1);
				break;
			}
			
			colors[i * 4] = c;
			colors[i * 4 + 1] = c;
			colors[i * 4 + 2] = c;
			colors[i * 4 + 3] = c;
			
			// Two triangles (0,1,2) and (2,1,3) offset by i * 4; particle 2 gives 8, 9, 10, 10, 9,
			// 11.
			triangles[i * 6] = i * 4;
			triangles[i * 6 + 1] = i * 4 + 1;
			triangles[i * 6 + 2] = i * 4 + 2;
			triangles[i * 6 + 3] = i * 4 + 2;
			triangles[i * 6 + 4] = i * 4 + 1;
			triangles[i * 6 + 5] = i * 4 + 3;
		}
		
		
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.Optimize();
		
		return mesh;
	}
	
	private void UpdateParticlesMaterial()
	{
		if (m_particlesMaterial != null)
		{
			m_particlesMaterial.SetTexture("litParticleTexture", m_litParticleTexture);
			m_particlesMaterial.SetFloat("maxParticleSize", CalculateMaxParticleSize());
			// The wind is passed here without the doubling used when placing particles.
			m_particlesMaterial.SetVector("wind", GetLocalWind());
			
			m_particlesMaterial.SetFloat("fadeScalar", 1.0f);
		}
	}
	
	private void CreateVaporParticles()
	{
		// Replaces any earlier particle object; in Start this reference is still null.
		if (m_particlesMeshFilter != null)
		{
			Destroy(m_particlesMeshFilter.gameObject);
		}
		
		GameObject gameObject = new GameObject("Vapor Particles");
		gameObject.transform.parent = transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.layer = LayerMask.NameToLayer("Vapor");
		m_particlesMeshFilter = gameObject.AddComponent<MeshFilter>();
		if (m_particlesMeshFilter != null)
		{
			// Particle positions are randomized once, when this mesh is built.
			m_particlesMeshFilter.sharedMesh = CreateParticlesMesh();
		}
		
		cMeshRendererParticles = gameObject.AddComponent<MeshRenderer>();
		if (cMeshRendererParticles != null)
		{
			cMeshRendererParticles.castShadows = false;
			cMeshRendererParticles.receiveShadows = false;

			m_particlesMaterial = new Material(Shader.Find("JAW/FX/VaporParticles"));
			cMeshRendererParticles.material = m_particlesMaterial;
			
			UpdateParticlesMaterial();
		}
	}
	
	private void UpdateVaporMaterial()
	{
		if (m_vaporMaterial != null)
		{
			m_vaporMaterial.SetTexture("vaporTexture", m_vaporTexture);
			// Also updated every frame through Update, so changes to color, density or light
			// settings take effect at once.
			m_vaporMaterial.SetVector("uvTransform", new Vector4(0.5f, -0.5f, 0.5f, 0.5f));
			m_vaporMaterial.SetColor("vaporColor", color);
			// Scales the 0..1 density to 0..10 for the shader.
			m_vaporMaterial.SetFloat("vaporDensity", density * 10.0f);
			m_vaporMaterial.SetFloat("lightIntensity", lightIntensity);
			m_vaporMaterial.SetColor("lightColor", lightColor);

			if(m_mainCamera != null)
			{
				// The half-depth of the box seen from the main camera becomes a fade distance;
				// epsilon avoids dividing by zero, and a camera-space z of 4 gives 1 / 2 = 0.5.
				Vector3 vector = transform.TransformDirection(size);
				Vector3 v = m_mainCamera.transform.InverseTransformDirection(vector);
				m_vaporMaterial.SetFloat("inverseFadeDistance", 1.0f / (Mathf.Abs(v.z * 0.5f) + float.Epsilon));
			}
		}
	}

	private void Start()
	{
		// The order matters: the main camera must be set before CreateVaporCamera, the textures
		// before the particle material binds them, and the vapor texture before the camera targets
		// it.
		m_currentSize = size;
		m_currentParticleCount = particleCount;
		m_currentParticleSize = maxParticleSize;
		m_currentWind = GetLocalWind();

		m_mainCamera = App.getInstance().m_AbeCam.cCamera;

		CreateParticleTextures();
		CreateParticleMaterial();
		CreateLitParticleTexture();
		CreateVaporTexture();
		
		CreateVaporCamera();
		
		m_vaporMeshFilter = gameObject.AddComponent<MeshFilter>();
		if (m_vaporMeshFilter != null)
		{
			m_vaporMeshFilter.sharedMesh = CreateVolumeMesh();
		}
		
		cMeshRenderer = gameObject.AddComponent<MeshRenderer>();
		cMeshRenderer.castShadows = false;
		cMeshRenderer.receiveShadows = false;

		m_vaporMaterial = new Material(Shader.Find("JAW/FX/Vapor"));
		cMeshRenderer.material = m_vaporMaterial;


		UpdateVaporMaterial();
		CreateVaporParticles();
	}


	
	/// <summary>
	/// Uses Camera.main rather than m_mainCamera and projects two corners at z 0; the y value is
	/// flipped because screen coordinates start at the bottom left.
	/// </summary>
	public Rect BoundsToScreenRect(Bounds bounds)
	{
		Vector3 topLeft = Camera.main.WorldToScreenPoint(new Vector3(bounds.min.x, bounds.max.y, 0f));
		Vector3 bottomRight = Camera.main.WorldToScreenPoint(new Vector3(bounds.max.x, bounds.min.y, 0f));

		return new Rect(topLeft.x, Screen.height - topLeft.y, bottomRight.x - topLeft.x, topLeft.y - bottomRight.y);
	}


	void Update()
	{
		// Only the box renderer is toggled; the particle renderer stays as it is, and a disabled
		// box is not visible, so VaporVolumeCamera stops rendering the vapor camera.
		bool enabled = (density >= 0.1f);
		cMeshRenderer.enabled = enabled;

		UpdateParticleMaterial();
		UpdateVaporMaterial();
	}

	void OnDestroy()
	{
		// Frees the camera object, the component on the main camera, the textures, materials and
		// meshes made at runtime; the render textures are released before being destroyed.
		if (m_vaporCamera != null)
			Destroy(m_vaporCamera.gameObject);
		if (m_vaporVolumeCamera != null)
			Destroy(m_vaporVolumeCamera);
		if (m_particleDensityTexture != null)
			Destroy(m_particleDensityTexture);
		if (m_particleGradientTexture != null)
			Destroy(m_particleGradientTexture);
		if (m_particleMaterial != null)
			Destroy(m_particleMaterial);
		if (m_particlesMaterial != null)
			Destroy(m_particlesMaterial);
		if (m_vaporMaterial != null)
			Destroy(m_vaporMaterial);
		if (m_particlesMeshFilter != null && m_particlesMeshFilter.sharedMesh != null)
			Destroy(m_particlesMeshFilter.sharedMesh);
		if (m_vaporMeshFilter != null && m_vaporMeshFilter.sharedMesh != null)
			Destroy(m_vaporMeshFilter.sharedMesh);

		if (m_litParticleTexture != null)
		{
			m_litParticleTexture.Release();
			Destroy(m_litParticleTexture);
		}
		
		if (m_vaporTexture)
		{
			m_vaporTexture.Release();
			Destroy(m_vaporTexture);
		}
	}
	
	void OnWillRenderObject()
	{	
		// Called for each camera about to draw this renderer; the active render target is saved
		// and restored so that camera's own target is left as it was.
		RenderTexture rt = RenderTexture.active;
		RenderTexture.active = m_litParticleTexture;
		m_particleMaterial.SetPass(0);
		GL.PushMatrix ();
		// LoadOrtho sets a 0..1 projection, so this quad covers the whole lit particle texture
		// with matching texture coordinates.
		GL.LoadOrtho();
		GL.Begin(GL.QUADS);
		GL.TexCoord2(0.0f, 0.0f);
		GL.Vertex3(0.0f, 0.0f, 0);
		GL.TexCoord2(0.0f, 1.0f);
		GL.Vertex3(0.0f, 1.0f, 0);
		GL.TexCoord2(1.0f, 1.0f);
		GL.Vertex3(1.0f, 1.0f, 0);
		GL.TexCoord2(1.0f, 0.0f);
		GL.Vertex3(1.0f, 0.0f, 0);
		GL.End();
		GL.PopMatrix();
	
		RenderTexture.active = rt;
	}
	#endregion
}
