// Stand-in for Unity's UnityEngine.Plane and GeometryUtility: a camera's view as six planes, and
// whether a box lies inside them. The view is the stand-in camera's: an upright box from its near to
// its far plane (see Camera.cs).
namespace UnityEngine
{
	public struct Plane
	{
		public Vector3 normal { get; set; }
		public float distance { get; set; }

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal;
			distance = d;
		}
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far; each normal points into the view.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 c = camera.transform.position;
			float w = camera.halfWidth, h = camera.halfHeight;
			return new[]
			{
				new Plane(new Vector3(1f, 0f, 0f), -(c.x - w)),
				new Plane(new Vector3(-1f, 0f, 0f), c.x + w),
				new Plane(new Vector3(0f, 1f, 0f), -(c.y - h)),
				new Plane(new Vector3(0f, -1f, 0f), c.y + h),
				new Plane(new Vector3(0f, 0f, 1f), -(c.z + camera.nearClipPlane)),
				new Plane(new Vector3(0f, 0f, -1f), c.z + camera.farClipPlane)
			};
		}

		// True unless the box lies wholly behind one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (var plane in planes)
			{
				Vector3 n = plane.normal, e = bounds.extents;
				float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (Vector3.Dot(n, bounds.center) + plane.distance + reach < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
