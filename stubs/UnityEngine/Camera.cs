// Stand-in for UnityEngine.Camera and its enums (Unity 4): a real perspective projection between world, viewport and screen points; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity 4's RenderingPath also has VertexLit (0), which this stub leaves out.
	/// </summary>
	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		Forward = 1,
		DeferredLighting = 2
	}

	/// <summary>
	/// Unity's CameraClearFlags also has Depth (3), which is missing here.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Nothing = 4
	}

	/// <summary>
	/// Unity 4's DepthTextureMode also has DepthNormals, which this flags enum leaves out.
	/// </summary>
	[System.Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}

	public class Camera : Behaviour
	{
		float m_fFieldOfView = 60f;
		float m_fNearClipPlane = 0.3f;
		float m_fFarClipPlane = 1000f;
		float m_fAspect = -1f;
		bool m_bProjectionSet;
		Matrix4x4 m_cProjectionMatrix;
		Rect m_cRect = new Rect(0f, 0f, 1f, 1f);
		Color m_cBackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		CameraClearFlags m_eClearFlags = CameraClearFlags.Skybox;
		int m_nCullingMask = -1;
		DepthTextureMode m_eDepthTextureMode = DepthTextureMode.None;
		RenderingPath m_eRenderingPath = RenderingPath.UsePlayerSettings;
		RenderTexture m_cTargetTexture;
		float[] m_afLayerCullDistances = new float[32];
		bool m_bHdr;
		bool m_bUseOcclusionCulling = true;
		Shader m_cReplacementShader;
		string m_strReplacementTag;

		public float fieldOfView { get { return m_fFieldOfView; } set { m_fFieldOfView = value; } }

		/// <summary>
		/// Unity 4's old name of fieldOfView.
		/// </summary>
		public float fov { get { return m_fFieldOfView; } set { m_fFieldOfView = value; } }

		public float nearClipPlane { get { return m_fNearClipPlane; } set { m_fNearClipPlane = value; } }
		public float farClipPlane { get { return m_fFarClipPlane; } set { m_fFarClipPlane = value; } }
		public Rect rect { get { return m_cRect; } set { m_cRect = value; } }
		public Color backgroundColor { get { return m_cBackgroundColor; } set { m_cBackgroundColor = value; } }
		public CameraClearFlags clearFlags { get { return m_eClearFlags; } set { m_eClearFlags = value; } }
		public int cullingMask { get { return m_nCullingMask; } set { m_nCullingMask = value; } }
		public DepthTextureMode depthTextureMode { get { return m_eDepthTextureMode; } set { m_eDepthTextureMode = value; } }
		public RenderingPath renderingPath { get { return m_eRenderingPath; } set { m_eRenderingPath = value; } }
		public RenderTexture targetTexture { get { return m_cTargetTexture; } set { m_cTargetTexture = value; } }
		public float[] layerCullDistances { get { return m_afLayerCullDistances; } set { m_afLayerCullDistances = value; } }
		public bool hdr { get { return m_bHdr; } set { m_bHdr = value; } }
		public bool useOcclusionCulling { get { return m_bUseOcclusionCulling; } set { m_bUseOcclusionCulling = value; } }

		/// <summary>
		/// Width over height of the camera's pixels, unless set.
		/// </summary>
		public float aspect
		{
			get { return m_fAspect > 0f ? m_fAspect : (pixelHeight > 0f ? pixelWidth / pixelHeight : 1f); }
			set { m_fAspect = value; }
		}

		public float pixelWidth
		{
			get { return m_cRect.width * (m_cTargetTexture != null ? m_cTargetTexture.width : Screen.width); }
		}

		public float pixelHeight
		{
			get { return m_cRect.height * (m_cTargetTexture != null ? m_cTargetTexture.height : Screen.height); }
		}

		/// <summary>
		/// The perspective of fieldOfView, aspect and the clip planes, unless one was set.
		/// </summary>
		public Matrix4x4 projectionMatrix
		{
			get { return m_bProjectionSet ? m_cProjectionMatrix : Matrix4x4.Perspective(m_fFieldOfView, aspect, m_fNearClipPlane, m_fFarClipPlane); }
			set
			{
				m_cProjectionMatrix = value;
				m_bProjectionSet = true;
			}
		}

		/// <summary>
		/// World to camera space, OpenGL style: the camera looks down -z there while it looks down +z
		/// in the world.
		/// </summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		/// <summary>
		/// x and y in 0..1 across the camera's rect, z the distance in front of the camera.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 vecView = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 vecClip = projectionMatrix * new Vector4(vecView.x, vecView.y, vecView.z, 1f);
			if (vecClip.w == 0f)
			{
				return new Vector3(0.5f, 0.5f, -vecView.z);
			}
			return new Vector3(vecClip.x / vecClip.w * 0.5f + 0.5f, vecClip.y / vecClip.w * 0.5f + 0.5f, -vecView.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 vecNear = projectionMatrix.inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, -1f));
			Vector3 vecView = vecNear * (position.z / -vecNear.z);
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(vecView);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 vecViewport = WorldToViewportPoint(position);
			float fTargetWidth = m_cTargetTexture != null ? m_cTargetTexture.width : Screen.width;
			float fTargetHeight = m_cTargetTexture != null ? m_cTargetTexture.height : Screen.height;
			return new Vector3(m_cRect.x * fTargetWidth + vecViewport.x * pixelWidth, m_cRect.y * fTargetHeight + vecViewport.y * pixelHeight, vecViewport.z);
		}

		/// <summary>
		/// Takes the other camera's settings, place and layer.
		/// </summary>
		public void CopyFrom(Camera other)
		{
			m_fFieldOfView = other.m_fFieldOfView;
			m_fNearClipPlane = other.m_fNearClipPlane;
			m_fFarClipPlane = other.m_fFarClipPlane;
			m_fAspect = other.m_fAspect;
			m_bProjectionSet = other.m_bProjectionSet;
			m_cProjectionMatrix = other.m_cProjectionMatrix;
			m_cRect = other.m_cRect;
			m_cBackgroundColor = other.m_cBackgroundColor;
			m_eClearFlags = other.m_eClearFlags;
			m_nCullingMask = other.m_nCullingMask;
			m_eDepthTextureMode = other.m_eDepthTextureMode;
			m_eRenderingPath = other.m_eRenderingPath;
			m_cTargetTexture = other.m_cTargetTexture;
			m_afLayerCullDistances = (float[])other.m_afLayerCullDistances.Clone();
			m_bHdr = other.m_bHdr;
			m_bUseOcclusionCulling = other.m_bUseOcclusionCulling;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		/// <summary>
		/// Nothing is drawn.
		/// </summary>
		public void Render()
		{
		}

		/// <summary>
		/// The shader and tag are only stored. Nothing is drawn here, so they change no output,
		/// whereas Unity renders the camera with the replacement shader.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			m_cReplacementShader = shader;
			m_strReplacementTag = replacementTag;
		}

		/// <summary>
		/// The first enabled camera of an active object tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cCamera in allCameras)
				{
					if (cCamera.CompareTag("MainCamera"))
					{
						return cCamera;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The enabled cameras of active objects.
		/// </summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> lstCameras = new List<Camera>();
				foreach (Object cObject in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera cCamera = (Camera)cObject;
					if (cCamera.enabled && cCamera.gameObject.activeInHierarchy)
					{
						lstCameras.Add(cCamera);
					}
				}
				return lstCameras.ToArray();
			}
		}
	}
}
