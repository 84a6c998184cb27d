using System.Runtime.InteropServices;

namespace NativeBox2D {
	/// <summary>
	/// A fixture's settings; field for field the native struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ShapeDef {
		public int categoryBits;
		public int maskBits;
		public int groupIndex;
		public float density;
		public float friction;
		public float restitution;
		public bool sensor;
	}
}
