using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.PMode;
using NativeBox2D;

/// <summary>
/// A piece of food: its blueprint, meshes, hull, fixtures, cooking state and taste. Pieces join
/// through pairs of FoodAttachmentPoints into a tree. The root owns the FoodGameObject (Object)
/// and its body; the other pieces have no Object and sit in the root's object by objectTransform
/// (from the piece's own space to the root object's space; identity for a root). A request walks
/// the tree: a piece does its part, then passes the request on through each of its points except
/// the one it came from. The Root* members start such a walk at the root.
/// </summary>
public class FoodInstance {
	public FoodGameObject Object;
	public FoodBlueprint OriginBlueprint;
	public int OriginInstanceID;
	public FoodInstance rootFoodInstance;
	public Matrix4x4 objectTransform = Matrix4x4.identity;
	public List<FoodAttachmentPoint> AttachmentPoints = new List<FoodAttachmentPoint>();
	/// <summary>
	/// A joined piece's BoxCollider on the root's object; the root itself uses the object's colBox.
	/// </summary>
	public BoxCollider attachmentCollider;

	public Mesh DisplayMesh;
	/// <summary>
	/// The hull in the piece's own space, three entries per triangle.
	/// </summary>
	public Vector2[] HullTriangles;
	public float HullArea;

	/// <summary>
	/// This piece's run of fixtures on the root's body: the first one and how many.
	/// </summary>
	public IntPtr FixtureList;
	public int FixtureCount;

	/// <summary>
	/// On the root: the bounds of all joined pieces in the root object's space.
	/// </summary>
	public Bounds rootAABB;
	public Vector3 rootAABBCenter;
	public Vector3 rootAABBSize;

	public float Heat;

	/// <summary>
	/// Where the object stood when the tool went away, for RestoreToolFoodToTable.
	/// </summary>
	public Vector3 ObjectPosition;
	public Quaternion ObjectRotation;

	public bool IsLiquid;

	// Cooking by ToolEffect (fried, boiled, baked, deep fried) and spices by SpiceTaste, each 0..1.
	private float[] cooking = new float[4];
	private float[] spices = new float[7];
	private Vector2 splatOffset;
	private ShapeDef shapeDef;
	private Material frontMaterial, frontTex2Material, backMaterial;

	/// <summary>
	/// fromBlueprint false is a cut's half: the slicer gives it its mesh and hull.
	/// </summary>
	public FoodInstance(FoodBlueprint blueprint, int originId, bool fromBlueprint) {
		OriginBlueprint = blueprint;
		OriginInstanceID = originId;
		rootFoodInstance = this;
		if (fromBlueprint) {
			DisplayMesh = blueprint.DisplayMesh;
			Vector3[] vertices = blueprint.HullMesh.vertices;
			int[] triangles = blueprint.HullMesh.triangles;
			HullTriangles = new Vector2[triangles.Length];
			for (int i = 0; i < triangles.Length; i++) {
				HullTriangles[i] = vertices[triangles[i]];
			}
			for (int i = 0; i + 2 < HullTriangles.Length; i += 3) {
				Vector2 a = HullTriangles[i + 1] - HullTriangles[i];
				Vector2 b = HullTriangles[i + 2] - HullTriangles[i];
				HullArea += Mathf.Abs(a.x * b.y - a.y * b.x) * 0.5f;
			}
			RootComputeAABB();
		}
	}

	/// <summary>
	/// A piece is sliced once its mesh is no longer its blueprint's.
	/// </summary>
	public bool Sliced {
		get { return DisplayMesh != OriginBlueprint.DisplayMesh; }
	}

	public float DeepFryed {
		get { return cooking[(int)ToolEffect.DEEP_FRYING]; }
	}

	// Rendering

	/// <summary>
	/// Draws every joined piece, the backs first (all at one queue), then the fronts, each at the
	/// next queue of the counter, so the counter ends past this food.
	/// </summary>
	public void RootRender(ref Matrix4x4 transform, int layer, ref int renderQueue, bool renderBacks) {
		// The object's spawn scale, which its fixtures have too.
		Matrix4x4 m = Object != null ? transform * Matrix4x4.Scale(Object.Scale) : transform;
		int setRenderQueue = renderBacks ? renderQueue++ : renderQueue;
		if (renderBacks) {
			RenderBack(ref m, layer, setRenderQueue, null);
		}
		RenderFront(ref m, layer, setRenderQueue, ref renderQueue, null);
	}

	public void RenderBack(ref Matrix4x4 parentTransform, int layer, int setRenderQueue, FoodAttachmentPoint from) {
		if (backMaterial == null) {
			backMaterial = new Material(FoodController.Instance.FoodBackMaterial);
		}
		backMaterial.renderQueue = setRenderQueue;
		Graphics.DrawMesh(DisplayMesh, parentTransform * objectTransform, backMaterial, layer);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendRenderBack(ref parentTransform, layer, setRenderQueue);
			}
		}
	}

	/// <summary>
	/// The front blends the blueprint's texture toward the texture of the effect that cooked the
	/// piece most (fully at FoodController's threshold) and tints it by boiling.
	/// </summary>
	public void RenderFront(ref Matrix4x4 parentTransform, int layer, int setRenderQueue, ref int renderQueue, FoodAttachmentPoint from) {
		FoodController fc = FoodController.Instance;
		FoodBlueprint bp = OriginBlueprint;
		ToolEffect look = MostCooked(false);
		float blend = Mathf.Clamp01(Cooked(look));
		Material mat;
		if (blend > 0) {
			if (frontTex2Material == null) {
				frontTex2Material = new Material(fc.FoodFrontTex2Material);
			}
			mat = frontTex2Material;
			mat.SetTexture(fc._SecTex, Tex(new ProxyTexture[] { bp.FryedTexture, null, bp.BakedTexture, bp.DeepFryedTexture }[(int)look]));
			mat.SetFloat(fc._Blend, blend);
		} else {
			if (frontMaterial == null) {
				frontMaterial = new Material(fc.FoodFrontMaterial);
			}
			mat = frontMaterial;
		}
		mat.SetTexture(fc._MainTex, Tex(bp.Texture));
		mat.SetColor(fc._ModColor, bp.BoilColor);
		mat.SetFloat(fc._ModColorBlend, bp.BoilColorless ? 0f : Mathf.Clamp01(Cooked(ToolEffect.BOILING)));
		mat.SetVector(fc._SplatOffset, splatOffset);
		mat.renderQueue = renderQueue++;
		Graphics.DrawMesh(DisplayMesh, parentTransform * objectTransform, mat, layer);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendRenderFront(ref parentTransform, layer, setRenderQueue, ref renderQueue);
			}
		}
	}

	static Texture Tex(ProxyTexture proxy) {
		return proxy != null ? proxy.texture : null;
	}

	public void DebugGizmo(FoodAttachmentPoint from) {
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			Gizmos.DrawLine(point.position, point.position + point.normal);
			if (point != from) {
				point.SendDrawGizmo();
			}
		}
	}

	// Physics and colliders

	public IntPtr GetB2DBody() {
		return rootFoodInstance.Object.body.body;
	}

	/// <summary>
	/// For a root whose object FoodGameObject.Init has just made, with the root's own fixtures
	/// (made by FoodShape at the object's scale): the joined pieces get theirs and their colliders.
	/// </summary>
	public void RootInitInB2D(Matrix4x4 rootTransform, FoodGameObject obj, FoodInstance root, BodyDef bodyDef, ShapeDef def) {
		Object = obj;
		rootFoodInstance = root;
		shapeDef = def;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			point.SendInitInB2DBody(root, bodyDef, def);
		}
		RootComputeAABB();
	}

	public void InitInB2DBody(FoodInstance root, BodyDef bodyDef, ShapeDef def, FoodAttachmentPoint from) {
		rootFoodInstance = root;
		shapeDef = def;
		UpdateShape();
		attachmentCollider = root.Object.AddBoxCollider(this);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendInitInB2DBody(root, bodyDef, def);
			}
		}
	}

	/// <summary>
	/// Takes every joined piece's fixtures off the body (the body goes with its object).
	/// </summary>
	public void RootDestroyInB2D() {
		DestroyInB2D(null);
	}

	public void DestroyInB2D(FoodAttachmentPoint from) {
		RemoveFixtures();
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendDestroyInB2D();
			}
		}
	}

	void RemoveFixtures() {
		if (FixtureList != IntPtr.Zero) {
			B2D.RemoveFixtureListFromBody(GetB2DBody(), FixtureList, FixtureCount);
		}
		FixtureList = IntPtr.Zero;
		FixtureCount = 0;
	}

	/// <summary>
	/// Adds this piece's fixtures to the root's body from its hull, placed by objectTransform at
	/// the object's scale.
	/// </summary>
	public void UpdateShape() {
		Matrix4x4 m = Matrix4x4.Scale(rootFoodInstance.Object.Scale) * objectTransform;
		Vector2[] triangles = new Vector2[HullTriangles.Length];
		for (int i = 0; i < triangles.Length; i++) {
			triangles[i] = m.MultiplyPoint(HullTriangles[i]);
		}
		IntPtr body = GetB2DBody();
		FixtureCount = B2D.AddTriangleFixtures(body, shapeDef, ref triangles[0], triangles.Length);
		FixtureList = B2D.GetFixtureList(body);
	}

	public void RootSwitchRootInstance(FoodInstance newRoot) {
		rootFoodInstance = newRoot;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			point.SendSwitchRootInstance(newRoot);
		}
	}

	/// <summary>
	/// Moves the piece's fixtures and collider onto newRoot's body and object, or renews them there
	/// after its objectTransform changed.
	/// </summary>
	public void SwitchRootInstance(FoodInstance newRoot, FoodAttachmentPoint from) {
		RemoveFixtures();
		rootFoodInstance.Object.RemoveBoxCollider(this);
		rootFoodInstance = newRoot;
		UpdateShape();
		attachmentCollider = newRoot.Object.AddBoxCollider(this);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendSwitchRootInstance(newRoot);
			}
		}
	}

	/// <summary>
	/// Moves the piece from the object whose local-to-world is parentObjectTransform into the one
	/// whose world-to-local is newRootWorldToLocalMatrix, keeping it where it is in the world.
	/// </summary>
	public void SwitchLocalTransform(Matrix4x4 parentObjectTransform, Matrix4x4 newRootWorldToLocalMatrix, FoodAttachmentPoint from) {
		objectTransform = newRootWorldToLocalMatrix * parentObjectTransform * objectTransform;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendSwitchLocalTransform(parentObjectTransform, newRootWorldToLocalMatrix);
			}
		}
	}

	/// <summary>
	/// As above, but this piece takes newLocalTransform (identity for the new root).
	/// </summary>
	public void SwitchLocalTransform(Matrix4x4 parentObjectTransform, Matrix4x4 newLocalTransform, Matrix4x4 newRootWorldToLocalMatrix, FoodAttachmentPoint from) {
		objectTransform = newLocalTransform;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendSwitchLocalTransform(parentObjectTransform, newRootWorldToLocalMatrix);
			}
		}
	}

	/// <summary>
	/// Shifts the piece in the root object's space (a cut recentring the piece it is joined to).
	/// </summary>
	public void Move(float offX, float offY, FoodAttachmentPoint from) {
		objectTransform = Matrix4x4.TRS(new Vector3(offX, offY, 0), Quaternion.identity, Vector3.one) * objectTransform;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendMove(offX, offY);
			}
		}
	}

	public void RemoveBoxCollider(FoodAttachmentPoint from) {
		rootFoodInstance.Object.RemoveBoxCollider(this);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendRemoveBoxCollider();
			}
		}
	}

	public bool HasValidCollider() {
		return (Object != null ? Object.colBox : attachmentCollider) != null;
	}

	public Vector3 GetColliderPos() {
		return (Object != null ? Object.colBox : attachmentCollider).bounds.center;
	}

	/// <summary>
	/// The piece's display bounds in the root object's space.
	/// </summary>
	public Bounds GetBounds() {
		Vector3 min = DisplayMesh.bounds.min, max = DisplayMesh.bounds.max;
		Bounds bounds = new Bounds(objectTransform.MultiplyPoint(min), Vector3.zero);
		for (int i = 1; i < 8; i++) {
			bounds.Encapsulate(objectTransform.MultiplyPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
		}
		return bounds;
	}

	/// <summary>
	/// Fits the piece's collider to its bounds: the object's own for a root, else its own.
	/// </summary>
	public void RecomputeBounds() {
		if (Object != null) {
			Object.RecomputeBounds();
		} else if (attachmentCollider != null) {
			Bounds bounds = GetBounds();
			attachmentCollider.size = bounds.size;
			attachmentCollider.center = bounds.center;
		}
	}

	public void RootComputeAABB() {
		rootAABB = GetBounds();
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			point.SendComputeAABB();
		}
		rootAABBCenter = rootAABB.center;
		rootAABBSize = rootAABB.size;
	}

	public void ComputeAABB(FoodAttachmentPoint from) {
		Bounds bounds = GetBounds();
		rootFoodInstance.rootAABB.Encapsulate(bounds.min);
		rootFoodInstance.rootAABB.Encapsulate(bounds.max);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendComputeAABB();
			}
		}
	}

	// Joining

	public bool GotAttachments() {
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point.connectedPoint != null) {
				return true;
			}
		}
		return false;
	}

	public int RootCountInstances() {
		int count = 0;
		CountInstances(ref count, null);
		return count;
	}

	public void CountInstances(ref int count, FoodAttachmentPoint from) {
		count++;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendCountInstances(ref count);
			}
		}
	}

	public bool CanReachFoodInstance(FoodInstance foodInstance, FoodAttachmentPoint from) {
		if (foodInstance == this) {
			return true;
		}
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from && point.SendCanReachFoodInstance(foodInstance)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The free point nearest to pos (world) closer than minDist.
	/// </summary>
	public void GetSnap(Vector2 pos, ref float minDist, ref FoodAttachmentPoint resAtt, FoodAttachmentPoint from) {
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point.IsFree()) {
				float dist = Vector2.Distance(pos, point.position);
				if (dist < minDist) {
					minDist = dist;
					resAtt = point;
				}
			} else if (point != from) {
				point.SendGetSnap(pos, ref minDist, ref resAtt);
			}
		}
	}

	/// <summary>
	/// Joins attached's food to this one at position (world): a pair of points links this piece
	/// and attached, attached's pieces move into this root's object, their object and body go, and
	/// this root's body gets their fixtures.
	/// </summary>
	public void AttachFood(FoodInstance attached, Vector2 position, float angle) {
		FoodInstance root = rootFoodInstance;
		FoodInstance attachedRoot = attached.rootFoodInstance;
		Matrix4x4 attachedToWorld = attachedRoot.Object.trans.localToWorldMatrix;
		Matrix4x4 worldToRoot = root.Object.trans.worldToLocalMatrix;

		FoodController.Instance.DestroyFoodGameObject(attachedRoot.Object);
		attachedRoot.SwitchLocalTransform(attachedToWorld, worldToRoot, null);

		Vector3 at = worldToRoot.MultiplyPoint(new Vector3(position.x, position.y, root.Object.trans.position.z));
		FoodAttachmentPoint point = NewAttachmentPoint(at);
		FoodAttachmentPoint attachedPoint = attached.NewAttachmentPoint(at);
		point.connectedPoint = attachedPoint;
		attachedPoint.connectedPoint = point;

		attached.InitInB2DBody(root, new BodyDef(BodyType.DYNAMIC_BODY), root.shapeDef, attachedPoint);
		root.RootComputeAABB();
	}

	/// <summary>
	/// A new point of this piece at a place in the root object's space, its normal pointing out
	/// from the piece's centre.
	/// </summary>
	FoodAttachmentPoint NewAttachmentPoint(Vector3 atInRoot) {
		Vector3 local = objectTransform.inverse.MultiplyPoint(atInRoot);
		Vector3 normal = local - DisplayMesh.bounds.center;
		normal.z = 0;
		FoodAttachmentPoint point = new FoodAttachmentPoint(local, normal.normalized, this);
		AttachmentPoints.Add(point);
		return point;
	}

	/// <summary>
	/// Splits the food at point, one of this piece's. The side that keeps the root keeps the object
	/// and body; the other side becomes a new root with its own object and body, standing where it
	/// was, and takes the finger on its side: touch when that is this piece's side, else
	/// pinchTouch. Returns the new root, which is this piece when this side was split off.
	/// </summary>
	public FoodInstance DettachAttachment(FoodAttachmentPoint point, STTouch touch, STTouch pinchTouch) {
		FoodController fc = FoodController.Instance;
		FoodInstance root = rootFoodInstance;
		FoodAttachmentPoint otherPoint = point.connectedPoint;
		bool keepThis = CanReachFoodInstance(root, point);
		FoodInstance split = keepThis ? otherPoint.ownerInstance : this;
		FoodAttachmentPoint splitPoint = keepThis ? otherPoint : point;

		// The split-off pieces leave the root's object and body while still linked to the rest.
		split.RemoveBoxCollider(splitPoint);
		split.DestroyInB2D(splitPoint);
		AttachmentPoints.Remove(point);
		otherPoint.ownerInstance.AttachmentPoints.Remove(otherPoint);
		point.connectedPoint = otherPoint.connectedPoint = null;

		Matrix4x4 rootToWorld = root.Object.trans.localToWorldMatrix;
		Matrix4x4 splitToWorld = rootToWorld * split.objectTransform;
		split.SwitchLocalTransform(rootToWorld, Matrix4x4.identity, splitToWorld.inverse, null);
		split.rootFoodInstance = split;
		fc.CreateFoodFromBody(split, splitToWorld.GetColumn(3), Quaternion.LookRotation(splitToWorld.GetColumn(2), splitToWorld.GetColumn(1)), Vector3.one, true, fc.FoodLayer);
		split.Object.drag.TakeTouch(keepThis ? pinchTouch : touch, false);

		root.RootComputeAABB();
		root.Object.OnPinchResolved();
		split.Object.OnPinchResolved();
		return split;
	}

	/// <summary>
	/// Cuts, along the world line from start toward end, the first piece it crosses: this one, else
	/// those joined to it. After a cut the cut object's FoodGameObject hears of it (OnCutResolved),
	/// with localSlicePlane moved into the cut piece's space as the cut left it. Returns the cut's
	/// output (or the whole trash piece's), or an empty one when it crosses none.
	/// </summary>
	public FoodSlicerOutput Cut(Vector2 start, Vector2 end, FoodAttachmentPoint from) {
		FoodGameObject obj = rootFoodInstance.Object;
		Matrix4x4 toWorldBefore = obj.trans.localToWorldMatrix * objectTransform;
		FoodSlicerOutput output = FoodController.Instance.SliceFood(this, start, end);
		if (output.CutCount == 2) {
			// The plane is in this piece's space as it was; the cut recentred the piece, and FoodDrag
			// reads the plane in the piece's space as it is now.
			Matrix4x4 m = (obj.trans.localToWorldMatrix * objectTransform).inverse * toWorldBefore;
			Plane plane = output.localSlicePlane;
			output.localSlicePlane = new Plane(m.MultiplyVector(plane.normal), m.MultiplyPoint(-plane.normal * plane.distance));
			obj.OnCutResolved(output.localSlicePlane, output);
			return output;
		}
		if (output.Detach) {
			return output;
		}
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				output = point.SendCut(start, end);
				if (output.CutCount == 2 || output.Detach) {
					return output;
				}
			}
		}
		return new FoodSlicerOutput(null);
	}

	// Cooking

	/// <summary>
	/// Cooks the piece by an effect and heats it, and passes it on.
	/// </summary>
	public void ApplyToolEffect(float amount, ToolEffect effect, FoodAttachmentPoint from) {
		cooking[(int)effect] = Mathf.Clamp01(cooking[(int)effect] + amount);
		Heat = Mathf.Clamp01(Heat + amount);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendApplyToolEffect(amount, effect);
			}
		}
	}

	public void RootCoolDown(float amount) {
		CoolDown(null, amount);
	}

	/// <summary>
	/// Lowers Heat by amount per second.
	/// </summary>
	public void CoolDown(FoodAttachmentPoint from, float amount) {
		Heat = Mathf.Max(0f, Heat - amount * Time.deltaTime);
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendCoolDown();
			}
		}
	}

	public void CopyCookingState(FoodInstance other) {
		cooking = (float[])other.cooking.Clone();
		spices = (float[])other.spices.Clone();
		Heat = other.Heat;
	}

	// How far an effect has cooked the piece: its state over FoodController's threshold for it,
	// 1 and more meaning cooked that way.
	float Cooked(ToolEffect effect) {
		FoodController fc = FoodController.Instance;
		float[] thresholds = { fc.FryedThreshold, fc.BoiledThreshold, fc.BakedThreshold, fc.DeepFrydedThreshold };
		return cooking[(int)effect] / thresholds[(int)effect];
	}

	// The effect that cooked the piece most; boiling only tints, so the texture leaves it out.
	ToolEffect MostCooked(bool withBoiling) {
		ToolEffect most = ToolEffect.DEEP_FRYING;
		foreach (ToolEffect effect in new ToolEffect[] { ToolEffect.FRYING, ToolEffect.BAKEING, ToolEffect.BOILING }) {
			if ((withBoiling || effect != ToolEffect.BOILING) && Cooked(effect) > Cooked(most)) {
				most = effect;
			}
		}
		return most;
	}

	// The raw colour, or the cooked one (by ToolEffect) of the effect that cooked the piece.
	Color CookedColor(Color raw, Color[] cooked) {
		ToolEffect effect = MostCooked(true);
		return Cooked(effect) < 1 ? raw : cooked[(int)effect];
	}

	public Color GetSliceColor() {
		FoodBlueprint bp = OriginBlueprint;
		return CookedColor(bp.SliceColor, new Color[] { bp.SliceFryedColor, bp.SliceBoiledColor, bp.SliceBakedColor, bp.SliceDeepFryedColor });
	}

	/// <summary>
	/// Adds each piece's juice colour to color and counts the pieces.
	/// </summary>
	public void GetLiquidColor(ref Color color, ref int instanceCount, FoodAttachmentPoint from) {
		FoodBlueprint bp = OriginBlueprint;
		color += CookedColor(bp.LiquidColor, new Color[] { bp.LiquidFryedColor, bp.LiquidBoiledColor, bp.LiquidBakedColor, bp.LiquidDeepFryedColor });
		instanceCount++;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendGetLiquidColor(ref color, ref instanceCount);
			}
		}
	}

	public void MakeLiquid() {
		IsLiquid = true;
	}

	public Vector2 GetSplatOffset() {
		return splatOffset;
	}

	public void SetSplatOffset(Vector2 offset) {
		splatOffset = offset;
	}

	// Taste

	/// <summary>
	/// The average score of the joined pieces.
	/// </summary>
	public float RootEvaluateFood(CharacterFoodEvaluation foodEvaluation, bool useRawValues) {
		float scoreSum = 0;
		int instanceCount = 0;
		EvaluateFood(foodEvaluation, ref scoreSum, ref instanceCount, useRawValues, null);
		return scoreSum / instanceCount;
	}

	/// <summary>
	/// A piece scores its type's score.
	/// </summary>
	public void EvaluateFood(CharacterFoodEvaluation foodEvaluation, ref float scoreSum, ref int instanceCount, bool useRawValues, FoodAttachmentPoint from) {
		scoreSum += foodEvaluation.GetFoodScore(OriginBlueprint.Type);
		instanceCount++;
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendEvaluateFood(foodEvaluation, ref scoreSum, ref instanceCount, useRawValues);
			}
		}
	}

	public FoodValue RootEvaluateOverSpice() {
		return EvaluateOverSpice(null);
	}

	/// <summary>
	/// The glass's rules (Liquid.LiquidState.EvaluateOverSpice) for a piece's spices, the first
	/// over-spiced piece answering: all seven spices, then three or more full, then a full soy,
	/// ketchup or dressing, then a full salt, pepper, hot or sour in that order. IGNORE: none over.
	/// </summary>
	public FoodValue EvaluateOverSpice(FoodAttachmentPoint from) {
		int spiceCount = 0, fullCount = 0;
		foreach (float spice in spices) {
			if (spice > 0) {
				spiceCount++;
			}
			if (spice >= 1) {
				fullCount++;
			}
		}
		FoodValue value = FoodValue.IGNORE;
		if (spiceCount == 7) {
			value = FoodValue.FAINT;
		} else if (spiceCount >= 3 && fullCount >= 3) {
			value = FoodValue.CONFUSED;
		} else if (spices[(int)SpiceTaste.SOY] >= 1 || spices[(int)SpiceTaste.KETCHUP] >= 1 || spices[(int)SpiceTaste.DRESSING] >= 1) {
			value = FoodValue.CONFUSED;
		} else {
			FoodValue[] basic = { FoodValue.SALTY, FoodValue.PEPPERY, FoodValue.HOT, FoodValue.SOUR };
			for (int i = 0; i < basic.Length && value == FoodValue.IGNORE; i++) {
				if (spices[i] >= 1) {
					value = basic[i];
				}
			}
		}
		if (value != FoodValue.IGNORE) {
			return value;
		}
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				value = point.SendEvaluateOverSpice();
				if (value != FoodValue.IGNORE && value != FoodValue.NONE) {
					return value;
				}
			}
		}
		return FoodValue.IGNORE;
	}

	/// <summary>
	/// Spices every joined piece. As with the glass, the character reacts on the shake that tips
	/// the food over, not on every shake after it.
	/// </summary>
	public void RootAddSpiceTaste(SpiceTaste taste, float multiplier) {
		FoodValue before = RootEvaluateOverSpice();
		AddSpiceTaste(taste, multiplier, null);
		FoodValue after = RootEvaluateOverSpice();
		if (after != before && after != FoodValue.IGNORE && Object != null && CharacterController.Instance != null) {
			CharacterController.Instance.ReactToOverSpice(taste, this, Object.trans);
		}
	}

	/// <summary>
	/// As the glass: salt rises by 0.01 per multiplier unit, the others by 0.05.
	/// </summary>
	public void AddSpiceTaste(SpiceTaste taste, float multiplier, FoodAttachmentPoint from) {
		spices[(int)taste] = Mathf.Clamp01(spices[(int)taste] + multiplier * (taste == SpiceTaste.SALT ? 0.01f : 0.05f));
		foreach (FoodAttachmentPoint point in AttachmentPoints) {
			if (point != from) {
				point.SendAddSpiceTaste(taste, multiplier);
			}
		}
	}

	/// <summary>
	/// Counts the spices at or above the evaluation's thresholds.
	/// </summary>
	public int GetSpicesPassedCount(CharacterFoodEvaluation foodEvaluation) {
		float[] thresholds = { foodEvaluation.SaltThreshold, foodEvaluation.PepperThreshold, foodEvaluation.HotThreshold, foodEvaluation.SourThreshold,
			foodEvaluation.SoyThreshold, foodEvaluation.KetchupThreshold, foodEvaluation.DressingThreshold };
		int count = 0;
		for (int i = 0; i < thresholds.Length; i++) {
			if (spices[i] >= thresholds[i]) {
				count++;
			}
		}
		return count;
	}

	// Tools

	public void SaveObjectData() {
		ObjectPosition = Object.trans.position;
		ObjectRotation = Object.trans.rotation;
	}

	/// <summary>
	/// The scale (at most 1) that fits the food's AABB, foodHeight by foodWidth, into the box.
	/// </summary>
	public float ScaleFoodForSquareArea(ref float foodHeight, ref float foodWidth, float squareHeight, float squareWidth, float startTime) {
		return Mathf.Min(1f, squareHeight / foodHeight, squareWidth / foodWidth);
	}
}
