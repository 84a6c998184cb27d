/*
 * Ties a food piece's Unity transform and rendering to its native Box2D body. The piece can be
 * driven by physics, floated by the player, eaten, dropped off the tray, or shrunk toward a tool.
 * FixedUpdate blends a hand-driven float pose with the physics pose through physicsFactor, which
 * Update raises toward 1 or lowers toward 0 depending on the current state. Init must run before
 * anything else: it calls Start early and builds the physics shapes. Extra box colliders map back
 * to sub-pieces through a dictionary keyed by collider instance ID.
 */
using UnityEngine;
using NativeBox2D;
using System.Collections;
using System.Collections.Generic;

public class FoodGameObject : MonoBehaviour {
  public FoodInstance Instance;
  
  [HideInInspector]
  public Transform trans = null;

  [HideInInspector]
  public FoodBody body = null;

  [HideInInspector]
  public FoodDrag drag = null;

  [HideInInspector]
  public BoxCollider colBox = null;

  FoodShadow shadow = null;
  
  [HideInInspector]
  public Vector3 Scale;
  
 
  /// <summary>
  /// Holds each added BoxCollider's GetInstanceID, mapped to the sub-piece it was sized for.
  /// </summary>
  public Renderer TrayShadowRenderer;
  
  /// <summary>
  /// Blend weight used in FixedUpdate: 0 shows the float pose (floatPos/floatRot) and 1 shows the
  /// Box2D pose.
  /// </summary>
  private Dictionary<int, FoodInstance> colliderToFoodInstance = new Dictionary<int, FoodInstance>();
  
  [HideInInspector]
  FoodController foodController = null;

  bool started = false;
  
  [HideInInspector]
  public bool floating = false;
  [HideInInspector]
  public bool falling = false;
  [HideInInspector]
  public bool eating  = false;
  [HideInInspector]
  public bool attaching = false;
  /// <summary>
  /// Pick radius added to the caller's radius in SphereCastTest. Start sets it to 1.5 and
  /// RecomputeBounds replaces it.
  /// </summary>
  [HideInInspector]
  public float TestRadius;

  /// <summary>
  /// Float pose and its target, both eased toward in Update. FloatTo sets the position target.
  /// </summary>
  Vector3 floatPos,floatPosTarget;
  float floatRot,floatRotTarget;
  
  Vector3 origScale;
  float scaleTime = 0;

  [HideInInspector]
  public float startTime = 0;
  [HideInInspector]
  public float stuckTime = 0;
  [HideInInspector]
  public float lastStuckCheck = 0;
  [HideInInspector]
  public float lastCollisionSound = 0;
  public int stuckTimes = 0;

  [HideInInspector]
  public float physicsFactor = 0f;
  float physicsFactorTime = 0;

  Vector3 eatPos = Vector3.zero;
  float eatTime = 0;
  Vector3 eatStartPos = Vector3.zero, eatStartScale = Vector3.zero;

  float attachScale = 1f;
  GameObject go;

	
	// experimental
	private float salty = 0;
	private float peppery = 0;

  [HideInInspector]
  public bool destroying = false;

  [HideInInspector]
  public float zPosition = 0f;

  FoodGameObject lastSnapingToFgo = null;

	private Vector2 lastP = Vector2.one;
	private Vector2 lastVel = Vector2.one;

  Vector3 renderScale;
  [HideInInspector]
  public int LastRenderQueue = 0;
	private Vector3 squishyDir = Vector3.up;
	private Vector3 squishyScale = Vector3.zero;
  [HideInInspector]
  public float CreationTime = 0f;

  /// <summary>
  /// Per-axis speed above which a hot piece cools at the fast rate.
  /// </summary>
  public float CoolDownVelocity;

  private float squishyStr;

  public delegate void OnCutDelegate (Plane cut, FoodSlicerOutput output);
  public delegate void OnPinchDelegate ();

  public event OnCutDelegate OnCut;
  public event OnPinchDelegate OnPinch;
    

  /// <summary>
  /// The guard lets Init call Start early. Unity's own later Start call then returns without
  /// resetting state.
  /// </summary>
  void Start(){
    if(started){
      return;
    }
    started = true;

    startTime = Time.time;
    trans = transform;
    body = GetComponent<FoodBody>();  
    drag = GetComponent<FoodDrag>();
    colBox = GetComponent<BoxCollider>();
    
    if(ToolRootController.Instance.ToolAllowShadows){
      shadow = GetComponent<FoodShadow>();
    }
    
    foodController = FoodController.Instance;
	
    go = gameObject;
 
    floatPos = trans.position;
    floatRot = trans.eulerAngles.z;
    origScale = trans.localScale;
    renderScale = Vector3.one;
    TestRadius = 1.5f;
		zPosition = 0f;
	}

  /// <summary>
  /// Builds the draw matrix and advances renderQueue for normal pieces. Falling or floating pieces
  /// draw on the shared TopRenderQueue instead.
  /// </summary>
  public void Render (ref int renderQueue) {
    Vector3 scale = renderScale * attachScale;
    
    Vector3 aabbCenter = Instance.rootAABBCenter;
    
    // The AABB center offset scales by the distance of the scale from 1. For example, scale 1.2 or
    // 0.8 gives a factor of 0.2, and scale 1 gives no offset.
    aabbCenter.x *= (scale.x >= 1 ? scale.x - 1 : 1 - scale.x);
    aabbCenter.y *= (scale.y >= 1 ? scale.y - 1 : 1 - scale.y);
    aabbCenter.z *= (scale.z >= 1 ? scale.z - 1 : 1 - scale.z);
      
    if(shrinking){
      aabbCenter = Vector3.zero;
    }
    Matrix4x4 renderMatrix = Matrix4x4.TRS(trans.position + trans.TransformDirection(aabbCenter), trans.rotation, scale);

		// Lifted pieces always draw backs and report MaxRenderQueue. Everything else uses the
		// caller's counter and the global backs setting.
		if(falling || floating){
      Instance.RootRender(ref renderMatrix, go.layer, ref FoodController.Instance.TopRenderQueue, true);
      LastRenderQueue = FoodController.MaxRenderQueue;
		} else {
			Instance.RootRender (ref renderMatrix, go.layer, ref renderQueue, ToolRootController.Instance.RenderFoodBacks);
      LastRenderQueue = renderQueue;
    }

    
    if (!destroying && shadow != null) {
      // render shadow
      shadow.Render (ref Instance.rootAABB);
    }
  }

  public Vector3 GetCenter () {
    return Vec3.UnitaryMul (trans.TransformDirection (Instance.rootAABBCenter), Scale);
  }

  public Vector3 GetCenterInWorld () {
    return GetCenter () + trans.position;
  }

  /// <summary>
  /// Transforms all eight corners of the root AABB and takes the component-wise min and max. The
  /// 9990 sentinels assume transformed corners lie inside that range.
  /// </summary>
  public Bounds GetWorldAABB () {
    // transform
    Matrix4x4 m = Matrix4x4.Scale(Scale) * trans.localToWorldMatrix;

    // get current bounds
    Bounds bounds = Instance.rootAABB;
    Vector3 min = bounds.min,
    max = bounds.max;

    Vector3 newMin = new Vector3 (9990, 9990, 9990),
    newMax = new Vector3 (-9990, -9990, -9990);

    // create corner points
    List<Vector3> points = new List<Vector3> {
      min,
      new Vector3(min.x, max.y, min.z),
      new Vector3(max.x, max.y, min.z),
      new Vector3(max.x, min.y, min.z),
      max,
      new Vector3(min.x, max.y, max.z),
      new Vector3(min.x, min.y, max.z),
      new Vector3(max.x, min.y, max.z)
    };

    foreach (Vector3 point in points) {
      // transform point
      Vector3 pp = m.MultiplyPoint3x4 (point);

      // extend our min/max points
      newMin = Vector3.Min (newMin, pp);
      newMax = Vector3.Max (newMax, pp);
    }

    // set new bounds
    bounds.SetMinMax (newMin, newMax);

    return bounds;
  }

	/// <summary>
	/// Any of eating, destroying, falling or floating blocks interaction.
	/// </summary>
	public bool IsInteractable {
		get {
			return !eating && !destroying && !falling && !floating;
		}
	}

	void Update() {
		// Smoke spawns on every tenth frame while the piece has heat.
		if(ToolRootController.Instance.AllowFoodSmoke && Instance.Heat > 0){
			if(Time.frameCount % 10 == 0){
				Vector3 pos = GetCenterInWorld ();
				pos.z -= Instance.rootAABBSize.z * .5f;
				
				
				ParticleHub.Instance.FireEffect (
					ref ParticleHub.Instance.FoodSmoke,
					pos,
					1
				);
			}
			Vector2 vel = drag.GetLinearVelocity ();

			// Moving fast in any direction cools at the fast rate.
			if(Mathf.Abs(vel.x) > CoolDownVelocity || Mathf.Abs(vel.y) > CoolDownVelocity){
				Instance.RootCoolDown (.7f);
			} else {
				Instance.RootCoolDown (.2f);
			}
		}

		// A falling piece is forced onto the tray layer and draws itself with a throwaway queue
		// counter.
		if(falling){
      if(go.layer != TrayController.Instance.TrayLayer){
        go.layer = TrayController.Instance.TrayLayer;
      }
      int trash = 0;
      Render(ref trash);
		}
		if(attaching){
			// Eases toward 1.2 while attaching and back to 1 otherwise. At 60 fps each frame
			// covers about a sixth of the remaining gap.
			attachScale = Mathf.Lerp(attachScale, 1.2f, Time.deltaTime * 10);
		} else {
			attachScale = Mathf.Lerp(attachScale, 1, Time.deltaTime * 10);
		}

    if(floating || eating){
      // At 10 per second, physicsFactor crosses its whole 0 to 1 range in about 0.1 s. The food
      // layer is restored only once the blend is fully back on physics.
      if(physicsFactor != 0){
        physicsFactor = Mathf.Clamp01(physicsFactor - (10 * Time.deltaTime));
      }
      floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10);
      floatRot = Mathf.LerpAngle(floatRot, floatRotTarget, Time.deltaTime * 50);
    } else {
      physicsFactor = Mathf.Clamp01(physicsFactor + (10 * Time.deltaTime));
      if(physicsFactor >= 1 && gameObject.layer != foodController.FoodLayer){
        gameObject.layer = foodController.FoodLayer;
      }
    }
    if(falling){
      Vector3 p = trans.position;
      // Destroys the piece once it drops 10 units below the ground marker, or straight away if
      // there is no marker.
      if(GroundMarker.Instance == null || p.y < GroundMarker.Instance.Y - 10){
        foodController.DestroyFoodGameObject(this);
      }
    } else if(eating){
      eatTime += Time.deltaTime;
      // Eat progress is a fraction of FoodEatTime. The piece is destroyed past 0.65, so with
      // FoodEatTime 1 it disappears after about 0.65 s and the curves are never read beyond that
      // point.
      float pe = eatTime / foodController.FoodEatTime;
      trans.position = Vector3.Lerp(eatStartPos, eatPos, foodController.FoodEatCurve.Evaluate(pe));
      renderScale = Vector3.Lerp(eatStartScale, Vector3.zero, foodController.FoodEatScaleCurve.Evaluate(pe));
      if(pe > 0.65f){
        foodController.DestroyFoodGameObject(this);
      }
    }

    
    if(shrinking){
      // The target is a fraction of the current scale, so the scale keeps shrinking geometrically
      // for as long as shrinking is set.
      renderScale = Vector3.Lerp(renderScale, renderScale / 2.5f, Time.deltaTime * 5);
      // Clearing the offset makes FloatTo aim the pivot at the tool position. The rotation target
      // gains 14 degrees every frame, so the piece spins.
      floatOffset = Vector3.zero;
      FloatTo(toolPosition);
      floatRotTarget += 14;
    }
  }
  
  void PrintObj(){
    string s = "=================================\n";
 
    s += "object ID:" + Instance.FixtureList +" with vertices: "+ Instance.DisplayMesh.vertexCount + " and instance id: " + body.body + "\n";
    
    foreach( FoodAttachmentPoint afp in Instance.AttachmentPoints){
      if(afp.connectedPoint != null){
      }
    }
  }
  
  void FixedUpdate(){
  	// While eating, Update drives trans.position directly, so the physics blend is skipped.
  	if(eating){
      return;
    }
    // physicsFactor 0 keeps the float pose and 1 follows the Box2D position at the stored
    // zPosition. A NaN result leaves the position unchanged.
    Vector3 po = Vector3.Lerp(floatPos, Vec3.New (body.b2dPosition, zPosition), physicsFactor);
    if(!float.IsNaN(po.y)){
      trans.position = po;
    }
    float an = body.b2dAngle * body.rotationFactor;
    if(an != float.PositiveInfinity){
      // Re-expressing floatRot next to the physics angle makes LerpAngle take the short way.
      // orgZRot is then added as a fixed offset.
      float dif = Mathf.DeltaAngle(an, floatRot);
      float rot = an + dif;
      trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, body.orgZRot + Mathf.LerpAngle(rot, an, physicsFactor));
    }
  }

  /// <summary>
  /// Order matters here. Start caches the components, the body is initialised before the shape
  /// reads it, and the fixture list is read only after fs.Start. quickInit sets physicsFactor to 1
  /// so the piece shows the physics pose at once. Otherwise it blends in from the position captured
  /// in Start.
  /// </summary>
  internal void Init (FoodInstance instance, Vector3 scale, bool quickInit, System.IntPtr newBody, bool fromKnownPosition = false, int layer = 0) {
    Scale = scale;
    Start ();

    FoodShape fs = GetComponent<FoodShape> ();
    // FoodShape builds from the native body only when a body pointer is supplied.
    if (newBody != System.IntPtr.Zero) {
      fs.StartFromB2D ();
    }
    body.Init (newBody, fromKnownPosition);

    Instance = instance;
    fs.shapeTriangles = instance.HullTriangles;

    body.Start ();
    fs.Scale = scale;
    fs.Start ();

    Instance.FixtureList = B2D.GetFixtureList (body.body);
    Instance.FixtureCount = fs.FixtureCount;

    InitAttachments (scale);

		RecomputeBounds ();
		physicsFactor = quickInit ? 1 : 0;
    gameObject.layer = layer;
  }

  /// <summary>
  /// Copies the FoodShape fixture settings and the current body state into Box2D definitions, then
  /// hands them to the instance tree with a scale matrix. Friction is multiplied by the global
  /// FrictionMultiplier.
  /// </summary>
  private void InitAttachments (Vector3 scale) {
    FoodShape fs = GetComponent<FoodShape>();
    
    // body
    ShapeDef shapeDef = new ShapeDef ();
    shapeDef.categoryBits = fs.catogoryBits;
    shapeDef.density = fs.density;
    shapeDef.friction = fs.friction * ToolRootController.Instance.FrictionMultiplier;
    shapeDef.groupIndex = fs.groupIndex;
    shapeDef.maskBits = fs.maskBits;
    shapeDef.restitution = fs.restitution;
    shapeDef.sensor = fs.sensor;
    
    BodyDef bd = new BodyDef (BodyType.DYNAMIC_BODY);
    bd.linearVelocity = body.LinearVelocity;
    bd.angularVelocity = body.AngularVelocity;
    bd.linearDamping = body.LinearDamping;
    bd.angularDamping = body.AngularDamping;
    bd.allowSleep = body.AllowSleep;
    bd.awake = body.awake;
    bd.fixedRotation = body.FixedRotation;
    bd.bullet = body.Bullet;
    bd.active = true;
    bd.userData = body.UserData;
    bd.gravityScale = body.GravityScale;


    Instance.RootInitInB2D(
      Matrix4x4.Scale(scale),
      this,
      Instance,
      bd,
      shapeDef
      );
  }

  public void OnCutResolved (Plane cut, FoodSlicerOutput output) {
    if (OnCut != null) {
      OnCut (cut, output);
    }
  }

  public void OnPinchResolved () {
    if (OnPinch != null) {
      OnPinch ();
    }
  }

  public void IgnoreAttaching () {
    drag.ignoreAttaching = true;
  }
  

  /// <summary>
  /// A Layer of -1 keeps the current layer. The drag offset is rotated by the angle turned since it
  /// was recorded, so FloatTo keeps the grabbed point, not the pivot, under the target. The
  /// rotation target is set to the current angle so nothing jumps.
  /// </summary>
  public void StartFloat (int Layer = -1) {
    if (Layer != -1) {
      gameObject.layer = Layer;
    }

    floating = true;
    physicsFactorTime = 0;


    Vector2 v = drag.currentOffset;
    
    Vector3 t = trans.eulerAngles;
    Vec2.Rotate(ref v, -Mathf.DeltaAngle(t.z, drag.currentOffsetRot));
    
    floatOffset = Vec3.New (v, 0);
    floatPos = trans.position;
    floatRot = floatRotTarget = trans.eulerAngles.z;
  }

  public void FloatTo (Vector3 pos) {
    pos -= floatOffset;
    floatPosTarget = pos;
  }

  /// <summary>
  /// A frozen piece stays floating. Only Freeze sets frozen, and nothing clears it.
  /// </summary>
  public void StopFloat () {
    if (frozen) {
      return;
    }

    floating = false;
    physicsFactorTime = 0;
    // Moves the piece to the front of the controller's ordering when released.
    foodController.MoveToFront (this);
  }

  public void Freeze () {
    frozen = true;
    floating = true;
  }

  /// <summary>
  /// Marks the piece as destroying so it is neither interactable nor eatable. Forces are multiplied
  /// by mass, so every piece gets the same random acceleration, leftward and upward. Gravity scale
  /// is set between 2 and 4.
  /// </summary>
  public void FallDown () {
    go.layer = TrayController.Instance.TrayLayer;
    destroying = true;
    falling = true;
    
    float mass = B2D.GetMass (body.body);
    B2D.ApplyForceToCenter (body.body, new Vector2 (-Random.Range (150f, 450f), Random.Range (100f, 450f)) * mass);
    B2D.SetGravityScale (body.body, Random.Range (2f, 4f));

    drag.Disable ();
    // After two physics steps the shape becomes a sensor.
    StartCoroutine (FallDownCO ());
    int trash = 0;
    Render(ref trash);
  }

  /// <summary>
  /// Does nothing without a display mesh. TestRadius becomes five times the larger of the x and y
  /// sizes, so a 0.4 by 0.2 box gives 2.0.
  /// </summary>
  public void RecomputeBounds () {
    if (Instance.DisplayMesh == null) {
      return;
    }
    Bounds b = Instance.GetBounds ();

    colBox.size = b.size;
    colBox.center = b.center;

    TestRadius = Mathf.Max (b.size.x, b.size.y) * 5;
  }

  /// <summary>
  /// Casts along +z from 100 units in front of the piece, up to 1000 units. The first BoxCollider
  /// hit in GetComponents order decides the result, and a miss returns the root instance.
  /// </summary>
  public FoodInstance GetFoodInstanceByPosition (Vector2 position) {
    Ray ray = new Ray (
                new Vector3 (position.x, position.y, trans.position.z - 100),
                Vector3.forward
              );
    BoxCollider[] colliders = GetComponents<BoxCollider> ();

    RaycastHit hit;
    foreach (BoxCollider col in colliders) {
      if (col.Raycast( ray,  out hit, 1000)) {
        return FindFoodInstanceForCollider (col);
      }
    }

    return Instance;
  }
  
  IEnumerator FallDownCO () {
    yield return new WaitForFixedUpdate();
    yield return new WaitForFixedUpdate();
    GetComponent<FoodShape> ().MakeSensor ();
    yield break;
  }

  public bool SphereCastTest (Ray ray, float radius) {
    // Compares planar distance from the ray origin to the pivot, ignoring z, against both radii
    // summed.
    Vector3 p = trans.position - ray.GetPoint (0);
    p.z = 0;

    return p.magnitude < radius + TestRadius;
  }

  public bool SphereCastAttachments (Ray ray, float radius) {
    // Attachment points are compared in local space, so the scale of the transform affects what
    // radius means here.
    Vector3 p = trans.InverseTransformPoint (ray.GetPoint (0));

    foreach (FoodAttachmentPoint e in Instance.AttachmentPoints) {
      if (Vector2.Distance((Vector2) e.localPosition, (Vector2) p) < radius) {
        return true;
      }
    }

    return false;
  }

  public bool Eatable () {
    return !attaching && !destroying;
  }

  /// <summary>
  /// A destroying piece returns the eat time without starting to eat. The piece's center offset is
  /// subtracted so its visual center, not its pivot, ends at eatPos.
  /// </summary>
  public float EatUp (Vector3 eatPos) {
    if (destroying) {
      return foodController.FoodEatTime;
    }
    eating = true;
    eatTime = 0;
    physicsFactor = 0;
    eatStartPos = trans.position;
    eatStartScale = trans.localScale;
    this.eatPos = eatPos - GetCenter();
    return foodController.FoodEatTime;
  }

  void OnDrawGizmos () {
  }
  
  /// <summary>
  /// Multiplying by mass makes force act like an acceleration. PushBodyAtPoint does the same but is
  /// ignored while the piece is falling.
  /// </summary>
  internal void PushBody(Vector2 force) {
    float mass = B2D.GetMass(body.body);
    B2D.ApplyForceToCenter(body.body, force * mass);
  }
  
  internal void PushBodyAtPoint(Vector2 point, Vector2 force) {
    if (falling) {
      return;
    }
    float mass = B2D.GetMass(body.body);
    B2D.ApplyForce(body.body, force * mass, point);
  }

  private Vector3 floatOffset;
  private bool frozen;
  private bool shrinking = false;
  private Vector3 toolPosition;

  public BoxCollider AddBoxCollider (FoodInstance foodInstance) {
    BoxCollider box = go.AddComponent<BoxCollider> ();
    Bounds b = foodInstance.GetBounds ();

    box.size = b.size;
    box.center = b.center;

    // Each new component has its own instance ID, so Add does not meet a duplicate key.
    colliderToFoodInstance.Add (box.GetInstanceID (), foodInstance);

    return box;
  }

  /// <summary>
  /// Relies on attachmentCollider holding the box returned by AddBoxCollider, and does nothing if
  /// it is null.
  /// </summary>
  internal void RemoveBoxCollider (FoodInstance foodInstance) {
    if (foodInstance.attachmentCollider == null) {
      return;
    }
    colliderToFoodInstance.Remove (foodInstance.attachmentCollider.GetInstanceID ());
    Destroy (foodInstance.attachmentCollider);
    foodInstance.attachmentCollider = null;
  }

  public FoodInstance FindFoodInstanceForCollider (Collider coll) {
    FoodInstance fi = null;
    if (colliderToFoodInstance.TryGetValue (coll.GetInstanceID (), out fi)) {
      // An inner trash piece resolves to the root instance while the root is unsliced. The
      // IncludeTrash variant below skips this rule.
      if (fi.OriginBlueprint.TrashObject && fi.OriginBlueprint.InnerTrash && !Instance.Sliced) {
        return Instance;
      } else {
        return fi;
      }
    }
    return Instance;
  }
  
  public FoodInstance FindFoodInstanceForColliderIncludeTrash (Collider coll) {
    FoodInstance fi = null;
    if (colliderToFoodInstance.TryGetValue (coll.GetInstanceID (), out fi)) {
      return fi;
    }
    return Instance;
  }

  public void SelectPop () {
    foodController.MoveToFront (this);
    SimplyAudio.Instance.PlayEffect (GameAudioHub.Instance.FoodSelectPop);
    
    // StopAllCoroutines restarts the pop animation, and it also stops a FallDownCO that has not
    // finished.
    StopAllCoroutines ();
    StartCoroutine (SelectPopCO ());
  }
  
  private IEnumerator SelectPopCO () {
    float t = 0;
    float scale;
    while(t < 0.24f){
      // Scale dips by up to 20 percent over 0.24 s. A curve value of 1 gives 0.8, and the last
      // value computed is left in place.
      scale = 1 - (foodController.FoodSelectPopScaleCurve.Evaluate(t / 0.24f) * 0.2f);
      renderScale = Vec3.Uniform(scale);
      yield return new WaitForEndOfFrame ();
      t +=  Time.deltaTime;
    }
  }
  
  internal bool IsAttachable {
    get {
      // A piece can attach only after one second has passed since Start and while the combination
      // holds fewer than MaxPiecesPerCombination pieces.
      return Time.time - startTime > 1 && Instance.RootCountInstances () < foodController.MaxPiecesPerCombination;
    }
  }

  internal void StartAttach () {
    SimplyAudio.Instance.PlayEffect (GameAudioHub.Instance.FoodStartScaleAttachment);
    attaching = true;
  }

  internal void CancelAttach (bool withSoundFx = true) {
    if (withSoundFx) {
      SimplyAudio.Instance.PlayEffect (GameAudioHub.Instance.FoodCancelScaleAttachment);
    }
    attaching = false;
  }

  internal void ConfirmAttach () {
    SimplyAudio.Instance.PlayEffect (GameAudioHub.Instance.FoodAttached);
    attaching = false;
  }

  /// <summary>
  /// Returns true only when the piece was sent to fall, because it is too small or is trash. Pieces
  /// with attachments are never checked.
  /// </summary>
  internal bool CheckValidObject () {
    if (Instance.GotAttachments ()) {
      return false;
    }
    float area = Instance.HullArea;
    if (area < foodController.MinimumValidBoxArea || Instance.OriginBlueprint.TrashObject) {
      foodController.MakeFoodFallDown (this);
      return true;
    }
    return false;
  }
  
  internal void Shrink (Vector3 position) {
    shrinking = true;
    toolPosition = position;
    // Matching the piece's own z keeps the shrink float from moving it in depth.
    toolPosition.z = trans.position.z;
  }
}
