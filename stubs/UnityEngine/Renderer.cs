// Stand-in for UnityEngine.Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer) and MeshFilter (Unity 4): they keep what is set and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_bEnabled = true;
		private Material[] m_aMaterials = new Material[0];

		public bool enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		// 255: not lightmapped
		public int lightmapIndex { get; set; } = 255;

		public Material sharedMaterial
		{
			get { return m_aMaterials.Length > 0 ? m_aMaterials[0] : null; }
			set { SetFirst(value); }
		}

		// This renderer's own copy of the first material, made at the first call.
		public Material material
		{
			get
			{
				if (m_aMaterials.Length == 0)
				{
					return null;
				}
				Instance(0);
				return m_aMaterials[0];
			}
			set { SetFirst(value); }
		}

		// Own copies as material gives, in a new array: a changed entry takes effect when the array
		// is set back.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_aMaterials.Length; i++)
				{
					Instance(i);
				}
				return (Material[])m_aMaterials.Clone();
			}
			set { m_aMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The array is replaced, never changed in place: a copy made by Instantiate may share it.
		private void SetFirst(Material cMaterial)
		{
			Material[] aMaterials = m_aMaterials.Length == 0 ? new Material[1] : (Material[])m_aMaterials.Clone();
			aMaterials[0] = cMaterial;
			m_aMaterials = aMaterials;
		}

		private void Instance(int i)
		{
			Material cMaterial = m_aMaterials[i];
			if (cMaterial == null || cMaterial.m_cOwner == this)
			{
				return;
			}
			Material cInstance = new Material(cMaterial);
			cInstance.name = cMaterial.name + " (Instance)";
			cInstance.m_cOwner = this;
			m_aMaterials = (Material[])m_aMaterials.Clone();
			m_aMaterials[i] = cInstance;
		}

		// Centred on the transform, sized by its world scale.
		public Bounds bounds
		{
			get
			{
				Vector3 vecScale = Vector3.one;
				for (Transform t = transform; t != null; t = t.parent)
				{
					vecScale = Vector3.Scale(vecScale, t.localScale);
				}
				return new Bounds(transform.position, new Vector3(Mathf.Abs(vecScale.x), Mathf.Abs(vecScale.y), Mathf.Abs(vecScale.z)));
			}
		}

		// Seen by an enabled camera: its bounds meet the camera's view frustum.
		public bool isVisible
		{
			get
			{
				if (!m_bEnabled || !gameObject.activeInHierarchy)
				{
					return false;
				}
				Camera[] acCameras = Camera.allCameras;
				for (int i = 0; i < acCameras.Length; i++)
				{
					if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(acCameras[i]), bounds))
					{
						return true;
					}
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		private List<Vector3> m_lstPositions = new List<Vector3>();

		public void SetVertexCount(int count)
		{
			while (m_lstPositions.Count < count)
			{
				m_lstPositions.Add(Vector3.zero);
			}
			if (m_lstPositions.Count > count)
			{
				m_lstPositions.RemoveRange(count, m_lstPositions.Count - count);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_lstPositions.Count)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_lstPositions[index] = position;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
