// Stand-in for UnityEngine.GeometryUtility (Unity 4): camera frustum planes and box tests, computed.
namespace UnityEngine
{
	public sealed class GeometryUtility
	{
		// Left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Vector4 r0 = m.GetRow(0);
			Vector4 r1 = m.GetRow(1);
			Vector4 r2 = m.GetRow(2);
			Vector4 r3 = m.GetRow(3);
			Plane[] planes = new Plane[6];
			planes[0] = MakePlane(r3.x + r0.x, r3.y + r0.y, r3.z + r0.z, r3.w + r0.w);
			planes[1] = MakePlane(r3.x - r0.x, r3.y - r0.y, r3.z - r0.z, r3.w - r0.w);
			planes[2] = MakePlane(r3.x + r1.x, r3.y + r1.y, r3.z + r1.z, r3.w + r1.w);
			planes[3] = MakePlane(r3.x - r1.x, r3.y - r1.y, r3.z - r1.z, r3.w - r1.w);
			planes[4] = MakePlane(r3.x + r2.x, r3.y + r2.y, r3.z + r2.z, r3.w + r2.w);
			planes[5] = MakePlane(r3.x - r2.x, r3.y - r2.y, r3.z - r2.z, r3.w - r2.w);
			return planes;
		}

		private static Plane MakePlane(float a, float b, float c, float d)
		{
			Vector3 n = new Vector3(a, b, c);
			float len = n.magnitude;
			return new Plane(n, len > 0f ? d / len : d);
		}

		// False when the box lies wholly behind one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center;
			Vector3 e = bounds.extents;
			for (int i = 0; i < planes.Length; i++)
			{
				Vector3 n = planes[i].normal;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (planes[i].GetDistanceToPoint(c) + r < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
