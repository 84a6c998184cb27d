// Part of the engine stand-in (UnityEngine replacement written from the game's calls): the
// perspective camera, its screen/viewport conversions and frustum planes. The camera looks along
// its transform's forward (+z); camera space, as in the engine, has -z forward.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;

		// Screen.width / Screen.height.
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The enabled camera on "Main Camera" (or tagged MainCamera), else the first enabled one.
		public static Camera main
		{
			get {
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) {
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera" || c.gameObject.name == "Main Camera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		public Matrix4x4 projectionMatrix { get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); } }

		// z of a viewport/screen point is the distance in front of the camera along its forward.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			return new Vector3(clip.x / clip.w * 0.5f + 0.5f, clip.y / clip.w * 0.5f + 0.5f, -c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * position.z;
			return transform.position + transform.rotation * new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// From the near plane, away from the camera's position.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(start, start - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public static class GeometryUtility
	{
		// left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			Vector4[] rows = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++) {
				Vector3 n = new Vector3(rows[i].x, rows[i].y, rows[i].z);
				float len = n.magnitude;
				planes[i] = new Plane(n, rows[i].w / len);
			}
			return planes;
		}

		// False only when the box lies wholly behind one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes) {
				Vector3 n = p.normal;
				float r = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
			}
			return true;
		}
	}
}
