// Part of the engine stand-in (UnityEngine replacement written from the game's calls): renderers
// and mesh filters. Nothing is drawn; they keep the state the game reads back.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[1];
		[NonSerialized] bool m_Instanced;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}

		// As in the engine, the first read gives this renderer its own copies of the shared materials.
		public Material[] materials
		{
			get {
				if (!m_Instanced) {
					m_Instanced = true;
					for (int i = 0; i < sharedMaterials.Length; i++)
						if (sharedMaterials[i] != null) sharedMaterials[i] = new Material(sharedMaterials[i]);
				}
				return (Material[])sharedMaterials.Clone();
			}
			set { sharedMaterials = (Material[])value.Clone(); m_Instanced = true; }
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		// The world box around the mesh's bounds (a point at the position when there is no mesh).
		public Bounds bounds
		{
			get {
				Mesh mesh = GetMesh();
				return mesh == null ? new Bounds(transform.position, Vector3.zero) : TransformBounds(transform.localToWorldMatrix, mesh.bounds);
			}
		}

		internal virtual Mesh GetMesh()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null ? f.sharedMesh : null;
		}

		// The axis-aligned box around a local box carried by the matrix.
		internal static Bounds TransformBounds(Matrix4x4 m, Bounds b)
		{
			Vector3 e = b.extents;
			Vector3 ext = new Vector3(
				Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
				Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
				Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
			return new Bounds(m.MultiplyPoint3x4(b.center), ext * 2f);
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		internal override Mesh GetMesh() { return sharedMesh; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// Nothing edits a filter's mesh in place, so the engine's per-filter copy is left out.
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
}
