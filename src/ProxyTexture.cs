using UnityEngine;

namespace Assets.Scripts.PMode {
	/// <summary>
	/// A blueprint's reference to one of its textures.
	/// </summary>
	[System.Serializable]
	public class ProxyTexture {
		public Texture texture;
	}
}
