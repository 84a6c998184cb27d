using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace NativeBox2D {
	/// <summary>
	/// The calls into the native plug-in (libNativeBox2D.so over Box2D). Arrays pass as ref to their
	/// first element; bodies, fixtures, joints and the world are native pointers.
	/// </summary>
	public static class B2D {
		const string Lib = "NativeBox2D";

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool ContactFilterCallback(IntPtr fixtureA, IntPtr fixtureB);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void ContactCallback(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void PostSolveCallback(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB, IntPtr impulse);

		static Func<IntPtr, IntPtr, bool> onContactFilter;
		// Kept in a static field so the native side's pointer stays valid.
		static ContactFilterCallback contactFilter = ContactFilter;

		/// <summary>
		/// Decides whether two fixtures collide. While it has no handler, Box2D's own filtering
		/// (category, mask, group) applies.
		/// </summary>
		public static event Func<IntPtr, IntPtr, bool> OnContactFilter {
			add { onContactFilter += value; SetContactFilter(contactFilter); }
			remove { onContactFilter -= value; if (onContactFilter == null) SetContactFilter(null); }
		}

		static bool ContactFilter(IntPtr fixtureA, IntPtr fixtureB) {
			try {
				return onContactFilter == null || onContactFilter(fixtureA, fixtureB);
			} catch (Exception e) {
				Debug.LogException(e);
				return true;
			}
		}

		// World
		[DllImport(Lib)] public static extern IntPtr CreateWorld(Vector2 gravity);
		[DllImport(Lib)] public static extern void DestroyWorld(IntPtr world);
		[DllImport(Lib)] public static extern void SetGravity(IntPtr world, Vector2 gravity);
		[DllImport(Lib)] public static extern void Step(IntPtr world, float timeStep, int velocityIterations, int positionIterations);
		[DllImport(Lib)] static extern void SetContactFilter(ContactFilterCallback filter);
		[DllImport(Lib)] public static extern void SetContactListener(ContactCallback begin, ContactCallback end, PostSolveCallback postSolve);

		// Bodies
		[DllImport(Lib)] public static extern IntPtr CreateBody(IntPtr world, BodyDef def);
		[DllImport(Lib)] public static extern void DestroyBody(IntPtr world, IntPtr body);
		[DllImport(Lib)] public static extern void GetPosition(IntPtr body, out Vector2 position);
		[DllImport(Lib)] public static extern float GetAngle(IntPtr body);
		[DllImport(Lib)] public static extern void SetTransform(IntPtr body, Vector2 position, float angle);
		[DllImport(Lib)] public static extern void GetLinearVelocity(IntPtr body, out Vector2 velocity);
		[DllImport(Lib)] public static extern void SetLinearVelocity(IntPtr body, Vector2 velocity);
		[DllImport(Lib)] public static extern float GetAngularVelocity(IntPtr body);
		[DllImport(Lib)] public static extern void SetAngularVelocity(IntPtr body, float velocity);
		[DllImport(Lib)] public static extern float GetMass(IntPtr body);
		[DllImport(Lib)] public static extern void ApplyForce(IntPtr body, Vector2 force, Vector2 point);
		[DllImport(Lib)] public static extern void ApplyForceToCenter(IntPtr body, Vector2 force);
		[DllImport(Lib)] public static extern void SetGravityScale(IntPtr body, float scale);
		[DllImport(Lib)] public static extern void SetAwake(IntPtr body, bool awake);
		[DllImport(Lib)] public static extern IntPtr GetBody(IntPtr fixture);
		/// <summary>The body's user data: its Box2DCollisionLayers value.</summary>
		[DllImport(Lib)] public static extern int GetUserData(IntPtr body);

		// Fixtures. New fixtures go to the head of the body's list, so right after a call the ones it
		// made are GetFixtureList(body) and the count that follow it.
		/// <summary>One polygon fixture per triangle of count vertices (3 each); triangles too small
		/// for Box2D are skipped. Returns the number of fixtures made.</summary>
		[DllImport(Lib)] public static extern int AddTriangleFixtures(IntPtr body, ShapeDef def, ref Vector2 vertices, int count);
		[DllImport(Lib)] public static extern IntPtr AddBoxFixture(IntPtr body, ShapeDef def, Vector2 halfSize, Vector2 center, float angle);
		[DllImport(Lib)] public static extern IntPtr GetFixtureList(IntPtr body);
		[DllImport(Lib)] public static extern void RemoveFixtureListFromBody(IntPtr body, IntPtr firstFixture, int count);
		/// <summary>Makes every fixture of the body a sensor, or not.</summary>
		[DllImport(Lib)] public static extern void SetSensor(IntPtr body, bool sensor);

		// Mouse joint; DestroyJoint does nothing on a joint freed with its body.
		[DllImport(Lib)] public static extern IntPtr CreateMouseJoint(IntPtr world, MouseJointDef def);
		[DllImport(Lib)] public static extern void MouseJointSetTarget(IntPtr joint, Vector2 target);
		[DllImport(Lib)] public static extern void DestroyJoint(IntPtr world, IntPtr joint);

		// Queries
		[DllImport(Lib)] public static extern bool RayCastFixtureList(IntPtr firstFixture, int count, Vector2 p1, Vector2 p2, ref Vector2 hit);
		[DllImport(Lib)] public static extern bool TestOverLap(IntPtr bodyA, IntPtr bodyB, out Vector2 pointA, out Vector2 pointB);
		[DllImport(Lib)] public static extern bool TestOverLapFixtures(IntPtr fixtureA, IntPtr fixtureB, out Vector2 pointA, out Vector2 pointB);

		// Slicers
		[DllImport(Lib)] public static extern B2DBodySlicerOutput SliceBody(Vector2 start, Vector2 end, ref Vector2 hull, int count);
		[DllImport(Lib)] public static extern void RetrieveSliceBodyVertices(ref Vector2 verticesA, int countA, ref Vector2 verticesB, int countB);
		[DllImport(Lib)] public static extern MeshSlicerOutput SliceMesh(ref Vector3 vertices, int vertexCount, ref int indices, int indexCount,
			ref Vector2 uvs, int uvCount, ref Vector3 normals, int normalCount, ref Color32 colors, int colorCount,
			Vector3 start, Vector3 end, bool xProjection, Vector3 boundsMin, Vector3 boundsMax, Vector2 insideOffset, Vector2 insideSize);
		[DllImport(Lib)] public static extern void RetrieveSlicerOutput(ref Vector3 verticesA, ref Vector3 verticesB, ref Vector2 uvsA, ref Vector2 uvsB,
			ref int indicesA, ref int indicesB, ref Vector3 normalsA, ref Vector3 normalsB, ref Color32 colorsA, ref Color32 colorsB);
	}
}
