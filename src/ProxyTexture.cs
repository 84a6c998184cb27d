using UnityEngine;

namespace Assets.Scripts.PMode {
	/// <summary>
	/// A blueprint's reference to one of its textures (blank placeholder art here).
	/// </summary>
	[System.Serializable]
	public class ProxyTexture {
		public Texture texture;
	}
}
