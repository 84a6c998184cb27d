// Part of the engine stand-in (UnityEngine replacement written from the game's calls): materials
// keep their properties by id (Shader.PropertyToID) so the game can read them back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		Dictionary<int, object> m_Props = new Dictionary<int, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
			if (shader != null) name = shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			m_Props = new Dictionary<int, object>(source.m_Props);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		T Get<T>(int id, T unset) { object v; return m_Props.TryGetValue(id, out v) && v is T ? (T)v : unset; }

		public void SetColor(int nameID, Color value) { m_Props[nameID] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		// An unset colour reads white, the usual default of a shader's colour.
		public Color GetColor(int nameID) { return Get(nameID, Color.white); }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		public void SetFloat(int nameID, float value) { m_Props[nameID] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Props[nameID] = value; }
		public void SetTexture(int nameID, Texture value) { m_Props[nameID] = value; }
	}
}
