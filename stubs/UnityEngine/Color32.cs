// Part of the engine stand-in (UnityEngine replacement written from the game's calls): Color32.
using System.Runtime.InteropServices;

namespace UnityEngine {
	[StructLayout(LayoutKind.Sequential)]
	public struct Color32 {
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}
}
