// Part of the engine stand-in (UnityEngine replacement written from the game's calls): mesh data.
// As in the engine, the array properties hand out a fresh copy on every read and copy on write.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector2[] m_Uv = new Vector2[0];
		Vector3[] m_Normals = new Vector3[0];
		Color32[] m_Colors = new Color32[0];

		public Bounds bounds;

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }

		// Setting the triangles recomputes the bounds, as in the engine.
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); RecalculateBounds(); } }

		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Color32[] colors32 { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }

		public int vertexCount { get { return m_Vertices.Length; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void MarkDynamic() { }
	}
}
