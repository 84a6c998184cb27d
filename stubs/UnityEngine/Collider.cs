// Part of the engine stand-in (UnityEngine replacement written from the game's calls): colliders.
// A BoxCollider is a box of center/size in its transform's space (position, rotation and scale).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// A collider of an inactive object is out of the physics scene and is never hit.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return gameObject.activeInHierarchy && Cast(ray, 0f, maxDistance, ref hitInfo);
		}

		// A ray (radius 0) or a sphere of that radius moved along the ray; fills the hit when it meets.
		internal virtual bool Cast(Ray ray, float radius, float maxDistance, ref RaycastHit hit) { return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return TransformBounds(transform.localToWorldMatrix, new Bounds(center, size)); } }

		// The axis-aligned box around a local box carried by the matrix.
		static Bounds TransformBounds(Matrix4x4 m, Bounds b)
		{
			Vector3 e = b.extents;
			Vector3 ext = new Vector3(
				Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
				Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
				Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
			return new Bounds(m.MultiplyPoint3x4(b.center), ext * 2f);
		}

		// Slab test in the box's space; a sphere cast grows the box by the radius measured in that
		// space (so a sphere becomes an ellipsoid-sized box under non-uniform scale: plain but enough
		// for a fingertip cast). Distances along the world ray are kept, since the map is affine.
		internal override bool Cast(Ray ray, float radius, float maxDistance, ref RaycastHit hit)
		{
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Matrix4x4 toLocal = toWorld.inverse;
			Vector3 lo = toLocal.MultiplyPoint3x4(ray.origin) - center;
			Vector3 ld = toLocal.MultiplyVector(ray.direction);
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, sz = { size.x, size.y, size.z };
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float scale = new Vector3(toWorld[0, i], toWorld[1, i], toWorld[2, i]).magnitude;
				float half = sz[i] * 0.5f + (radius > 0f && scale > 0f ? radius / scale : 0f);
				if (Mathf.Abs(d[i]) < 1e-12f) {
					if (o[i] < -half || o[i] > half) return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i];
				float t2 = (half - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tNear) tNear = t1;
				if (t2 < tFar) tFar = t2;
			}
			if (tNear > tFar || tFar < 0f) return false;
			if (tNear < 0f) {
				// The start lies inside: a ray reports nothing (as the engine), a sphere cast hits at 0.
				if (radius <= 0f) return false;
				tNear = 0f;
			}
			if (tNear > maxDistance) return false;
			hit.collider = this;
			hit.distance = tNear;
			return true;
		}
	}
}
