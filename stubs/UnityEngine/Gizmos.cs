// Part of the engine stand-in (UnityEngine replacement written from the game's calls): editor
// drawing, which does nothing here.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix;

		public static void DrawLine(Vector3 from, Vector3 to) { }

		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}
}
