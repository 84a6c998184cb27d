// Part of the engine stand-in (UnityEngine replacement written from the game's calls): a texture is
// only a reference that materials hold; nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object { }
}
