// Stand-in for UnityEngine.Mesh (Unity 4): keeps its vertex data (copies in and out, as Unity's arrays are); nothing is drawn.
namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] m_avecVertices = new Vector3[0];
		private Vector3[] m_avecNormals = new Vector3[0];
		private Vector4[] m_avecTangents = new Vector4[0];
		private Vector2[] m_avecUV = new Vector2[0];
		private Vector2[] m_avecUV1 = new Vector2[0];
		private Color[] m_acColors = new Color[0];
		private int[] m_anTriangles = new int[0];

		public Vector3[] vertices { get { return Copy(m_avecVertices); } set { m_avecVertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_avecNormals); } set { m_avecNormals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_avecTangents); } set { m_avecTangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_avecUV); } set { m_avecUV = Copy(value); } }
		public Vector2[] uv1 { get { return Copy(m_avecUV1); } set { m_avecUV1 = Copy(value); } }
		public Color[] colors { get { return Copy(m_acColors); } set { m_acColors = Copy(value); } }
		public int[] triangles { get { return Copy(m_anTriangles); } set { m_anTriangles = Copy(value); } }

		private static T[] Copy<T>(T[] a)
		{
			return a == null ? new T[0] : (T[])a.Clone();
		}

		public void Clear()
		{
			m_avecVertices = new Vector3[0];
			m_avecNormals = new Vector3[0];
			m_avecTangents = new Vector4[0];
			m_avecUV = new Vector2[0];
			m_avecUV1 = new Vector2[0];
			m_acColors = new Color[0];
			m_anTriangles = new int[0];
		}

		public void Optimize()
		{
		}

		/// <summary>
		/// Does nothing in this stub, which keeps no bounds at all; Unity recomputes the mesh's
		/// bounding box from its vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}
	}
}
