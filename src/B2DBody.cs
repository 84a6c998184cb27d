using System;
using UnityEngine;
using NativeBox2D;

/// <summary>
/// A physics body for its object. Start makes it from the fields and the transform; OnDestroy
/// destroys it. A moving (non-static) body puts its position and angle on the transform each
/// FixedUpdate. rotationFactor turns the body's radians into the transform's degrees; orgZRot is the
/// transform's own z rotation when CopyRotation leaves it out of the body.
/// </summary>
public class B2DBody : MonoBehaviour {

	[NonSerialized]
	public IntPtr body = IntPtr.Zero;
	[HideInInspector]
	public Transform trans;
	[NonSerialized]
	public bool started = false;

	public BodyType type = BodyType.DYNAMIC_BODY;
	public bool CopyRotation = true;
	public bool InvertRotation = false;
	public Vector2 LinearVelocity;
	public float AngularVelocity;
	public float LinearDamping;
	public float AngularDamping;
	public bool AllowSleep = true;
	public bool awake = true;
	public bool FixedRotation;
	public bool Bullet;
	/// <summary>
	/// The body's Box2DCollisionLayers value.
	/// </summary>
	public int UserData;
	public float GravityScale = 1;

	[HideInInspector]
	public float orgZRot = 0;
	[HideInInspector]
	public float rotationFactor = Mathf.Rad2Deg;

	public virtual void Awake() {
		trans = transform;
		rotationFactor = InvertRotation ? -Mathf.Rad2Deg : Mathf.Rad2Deg;
	}

	/// <summary>
	/// Runs once, whoever calls it first (a shape on the same object needs the body).
	/// </summary>
	public virtual void Start() {
		if (started) {
			return;
		}
		started = true;
		BodyDef bodyDef = new BodyDef(type);
		bodyDef.position = trans.position;
		if (CopyRotation) {
			bodyDef.angle = trans.eulerAngles.z * (InvertRotation ? -Mathf.Deg2Rad : Mathf.Deg2Rad);
		} else {
			orgZRot = trans.eulerAngles.z;
		}
		bodyDef.linearVelocity = LinearVelocity;
		bodyDef.angularVelocity = AngularVelocity;
		bodyDef.linearDamping = LinearDamping;
		bodyDef.angularDamping = AngularDamping;
		bodyDef.allowSleep = AllowSleep;
		bodyDef.awake = awake;
		bodyDef.fixedRotation = FixedRotation;
		bodyDef.bullet = Bullet;
		bodyDef.active = true;
		bodyDef.userData = UserData;
		bodyDef.gravityScale = GravityScale;
		body = B2D.CreateBody(B2DWorld.Instance.World, bodyDef);
	}

	protected virtual void FixedUpdate() {
		if (type == BodyType.STATIC_BODY || body == IntPtr.Zero) {
			return;
		}
		Vector2 position;
		B2D.GetPosition(body, out position);
		trans.position = new Vector3(position.x, position.y, trans.position.z);
		Vector3 euler = trans.eulerAngles;
		trans.eulerAngles = new Vector3(euler.x, euler.y, orgZRot + B2D.GetAngle(body) * rotationFactor);
	}

	protected virtual void OnDestroy() {
		if (body != IntPtr.Zero && B2DWorld.Instance != null && B2DWorld.Instance.World != IntPtr.Zero) {
			B2D.DestroyBody(B2DWorld.Instance.World, body);
		}
		body = IntPtr.Zero;
	}
}
