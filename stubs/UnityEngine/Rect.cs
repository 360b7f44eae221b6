// Stand-in for UnityEngine.Rect (Unity 4).
namespace UnityEngine
{
	public struct Rect
	{
		private float m_fX;
		private float m_fY;
		private float m_fWidth;
		private float m_fHeight;

		public Rect(float left, float top, float width, float height)
		{
			m_fX = left;
			m_fY = top;
			m_fWidth = width;
			m_fHeight = height;
		}

		public static Rect MinMaxRect(float left, float top, float right, float bottom)
		{
			return new Rect(left, top, right - left, bottom - top);
		}

		public float x { get { return m_fX; } set { m_fX = value; } }
		public float y { get { return m_fY; } set { m_fY = value; } }
		public float width { get { return m_fWidth; } set { m_fWidth = value; } }
		public float height { get { return m_fHeight; } set { m_fHeight = value; } }
	}
}
