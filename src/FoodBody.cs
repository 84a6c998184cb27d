/*
 * Wraps a native Box2D body for a food object. Init creates the body once, or adopts a pointer it
 * is given. FixedUpdate copies the body's position and angle into fields and, when enabled, damps
 * its velocities using settings from ToolRootController. DisableBody destroys the body, while
 * StealBody hands it to the caller.
 */
using UnityEngine;
using NativeBox2D;
using Assets.Scripts.PMode;

public class FoodBody : B2DBody {

	[HideInInspector] public Vector3 b2dPosition;
	[HideInInspector] public float b2dAngle;

	private bool useAirFriction;
	private ToolRootController trc;
	
	public override void Awake() {
		base.Awake();

		b2dAngle = 0;
	}

	/// <summary>
	/// Air friction is decided once here, from the controller's setting at Start.
	/// </summary>
	public override void Start() {
		if (ToolRootController.Instance.UseAirFriction) {
			useAirFriction = true;
			trc = ToolRootController.Instance;
		}
	}

	/// <summary>
	/// The started flag makes this run only once. A non-zero newBody is adopted as-is, with no
	/// definition applied. Otherwise a body is created only if none exists yet.
	/// </summary>
	public void Init(System.IntPtr newBody, bool fromKnownPosition) {
		if (!started) {
			started = true;
			if (newBody != System.IntPtr.Zero) {
				body = newBody;
			} else if (body == System.IntPtr.Zero) {
				BodyDef bodyDef = new BodyDef(type);
				bodyDef.position = FoodController.Instance.SolveSpawnPoint(GetComponent<FoodGameObject>(), fromKnownPosition, true);
				b2dPosition = bodyDef.position;
				if (CopyRotation) {
					// Converts degrees to radians and flips the sign when InvertRotation is set.
					// For example, 90° becomes π/2, or -π/2 when inverted.
					bodyDef.angle = trans.eulerAngles.z * (InvertRotation ? -Mathf.Deg2Rad : Mathf.Deg2Rad);
				} else {
					this.orgZRot = trans.eulerAngles.z;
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
				// Called right away so b2dAngle reflects the new body before the first physics
				// step.
				FixedUpdate();
			}
		}
	}

	public void DisableBody() {
		B2D.DestroyBody(B2DWorld.Instance.World, body);
		body = System.IntPtr.Zero;
		enabled = false;
	}
	
	/// <summary>
	/// Returns the body without destroying it, so the caller now owns it. Disabling the component
	/// stops FixedUpdate from reading the zeroed pointer.
	/// </summary>
	public System.IntPtr StealBody() {
		System.IntPtr tmp = body;
		body = System.IntPtr.Zero;
		enabled = false;
		return tmp;
	}
	
	protected override void FixedUpdate() {
		Vector2 position;
		B2D.GetPosition(body, out position);
		b2dPosition = position;
		b2dAngle = B2D.GetAngle(body);

		if (useAirFriction) {
			Vector2 linearVelocity;
			B2D.GetLinearVelocity(body, out linearVelocity);
			if (linearVelocity != Vector2.zero) {
				// Each step moves the velocity toward zero by a fraction of airFriction ×
				// fixedDeltaTime, clamped to [0,1]. For example, with 5 × 0.02 = 0.1, a velocity
				// of (10,0) becomes (9,0).
				linearVelocity = Vector2.Lerp(linearVelocity, Vector2.zero, trc.airFriction * Time.fixedDeltaTime);
				// Snaps small speeds to exactly zero so the body settles instead of decaying
				// without end.
				if (linearVelocity.magnitude < trc.airFrictionThreshold) {
					linearVelocity = Vector2.zero;
				}
				B2D.SetLinearVelocity(body, linearVelocity);
			}

			float angularVelocity = B2D.GetAngularVelocity(body);
			if (angularVelocity != 0) {
				// Angular damping follows the same steps, using its own friction and threshold.
				angularVelocity = Mathf.Lerp(angularVelocity, 0f, trc.airRotationFriction * Time.fixedDeltaTime);
				if(Mathf.Abs(angularVelocity) < trc.airRotationFrictionThreshold) {
					angularVelocity = 0;
				}
				B2D.SetAngularVelocity(body, angularVelocity);
			}
		}
	}
}
