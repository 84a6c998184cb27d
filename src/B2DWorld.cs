using System;
using UnityEngine;
using NativeBox2D;

/// <summary>
/// The physics world. Made on Awake, stepped each FixedUpdate with Physics.gravity (which
/// GameCamera sets at its start); B2DCollisionManager reports a step's contacts as the step finds them.
/// </summary>
public class B2DWorld : SingleBehaviour<B2DWorld> {

	public int VelocityIterations = 8;
	public int PositionIterations = 3;

	[HideInInspector]
	public IntPtr World = IntPtr.Zero;

	private IntPtr mouseBody = IntPtr.Zero;

	protected override void Awake() {
		base.Awake();
		World = B2D.CreateWorld((Vector2)Physics.gravity);
		B2DCollisionManager.Register();
	}

	void FixedUpdate() {
		B2D.SetGravity(World, (Vector2)Physics.gravity);
		B2D.Step(World, Time.fixedDeltaTime, VelocityIterations, PositionIterations);
	}

	/// <summary>
	/// The static body that mouse joints pull from, made on first use.
	/// </summary>
	public IntPtr MouseBody() {
		if (mouseBody == IntPtr.Zero) {
			mouseBody = B2D.CreateBody(World, new BodyDef(BodyType.STATIC_BODY));
		}
		return mouseBody;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		B2D.DestroyWorld(World);
		World = IntPtr.Zero;
		mouseBody = IntPtr.Zero;
	}
}
