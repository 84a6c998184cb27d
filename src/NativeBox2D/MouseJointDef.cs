using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace NativeBox2D {
	/// <summary>
	/// The mouse joint's settings; frequencyHz and dampingRatio become Box2D's stiffness and damping.
	/// Field for field the native struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MouseJointDef {
		public IntPtr bodyA;
		public IntPtr bodyB;
		public Vector2 target;
		public float maxForce;
		public float frequencyHz;
		public float dampingRatio;
		public bool collideConnected;
	}
}
