using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace NativeBox2D {
	/// <summary>
	/// A body's settings for B2D.CreateBody; field for field the native struct (bools cross as
	/// 4-byte ints). userData is the body's Box2DCollisionLayers value.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BodyDef {
		public BodyType type;
		public Vector2 position;
		public float angle;
		public Vector2 linearVelocity;
		public float angularVelocity;
		public float linearDamping;
		public float angularDamping;
		public bool allowSleep;
		public bool awake;
		public bool fixedRotation;
		public bool bullet;
		public bool active;
		public int userData;
		public float gravityScale;

		public BodyDef(BodyType type) : this() {
			this.type = type;
			allowSleep = true;
			awake = true;
			active = true;
			gravityScale = 1;
		}
	}
}
