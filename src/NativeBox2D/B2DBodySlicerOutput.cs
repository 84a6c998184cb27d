using System.Runtime.InteropServices;

namespace NativeBox2D {
	/// <summary>
	/// SliceBody's result: result is the number of sides that got area (over 1 means cut); the
	/// counts are the Vector2 vertices of each side's triangle list (3 per triangle).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct B2DBodySlicerOutput {
		public int result;
		public int vertexCountA;
		public int vertexCountB;
		public float areaA;
		public float areaB;
	}
}
