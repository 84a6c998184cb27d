// Part of the engine stand-in (UnityEngine replacement written from the game's calls): renderers.
// Nothing is drawn; they keep the state the game reads back.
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
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		// Nothing is drawn, so there is no mesh to measure: a point at the position.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }
}
