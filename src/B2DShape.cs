using UnityEngine;
using NativeBox2D;

/// <summary>
/// A body's fixture settings. For the scene's colliders Start makes one box on the body: size and
/// offset in the body's space, or, while size is zero, the BoxCollider's size and center. The body
/// is targetBody, or the object's B2DBody.
/// </summary>
public class B2DShape : MonoBehaviour {

	public ushort catogoryBits = 0x0001;
	public ushort maskBits = 0xFFFF;
	public int groupIndex = 0;
	public float density = 1;
	public float friction = 0.2f;
	public float restitution = 0;
	public bool sensor = false;

	public B2DBody targetBody;
	public Vector2 size;
	public Vector2 offset;

	protected bool made = false;

	public virtual void Start() {
		if (made) {
			return;
		}
		made = true;
		B2DBody b2dBody = targetBody != null ? targetBody : GetComponent<B2DBody>();
		b2dBody.Start();
		Vector2 boxSize = size, boxOffset = offset;
		if (boxSize == Vector2.zero) {
			BoxCollider box = GetComponent<BoxCollider>();
			boxSize = box.size;
			boxOffset = box.center;
		}
		B2D.AddBoxFixture(b2dBody.body, MakeShapeDef(), boxSize * 0.5f, boxOffset, 0);
	}

	public ShapeDef MakeShapeDef() {
		ShapeDef def = new ShapeDef();
		def.categoryBits = catogoryBits;
		def.maskBits = maskBits;
		def.groupIndex = groupIndex;
		def.density = density;
		def.friction = friction;
		def.restitution = restitution;
		def.sensor = sensor;
		return def;
	}
}
