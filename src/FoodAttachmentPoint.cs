/*
 * Connects the pieces of a food object graph. Each attachment point belongs to one FoodInstance
 * and may be paired with a point on another instance through connectedPoint. Most Send* methods
 * forward an operation across that link to the connected point's owner, handing over the connected
 * point as the point the call arrived through. When the point is unpaired, these methods do
 * nothing or return a neutral value. The position and normal getters map local coordinates into
 * world space through the owner's objectTransform and then the root instance's transform.
 */
using Assets.Scripts.PMode;
using System;
using UnityEngine;
using NativeBox2D;


public class FoodAttachmentPoint {

	public bool CombineRender;
    public Vector3 localNormal;
	public Vector3 localPosition;
	public Matrix4x4 foodLocalRenderTransform;
	private float _localAngleOffset;
	public IntPtr jointPtr;
	public FoodInstance ownerInstance;
	/// <summary>
	/// Null while the point is unpaired. IsFree reports exactly this, and every Send* method tests
	/// it first.
	/// </summary>
	public FoodAttachmentPoint connectedPoint;
	
	public FoodAttachmentPoint(Vector3 position, Vector3 normal, FoodInstance ownerInstance) {
		this.localPosition = position;
	    this.localNormal = normal;
        this.localAngleOffset = Mathf.Atan2(localNormal.y, localNormal.x);
		this.ownerInstance = ownerInstance;
    }
    /// <summary>
    /// Crosses the link in one step: the connected point asks its own owner to adopt the new root
    /// and names itself as the arrival point.
    /// </summary>
    public void SendSwitchRootInstance(FoodInstance newRootInstance) {
		if (connectedPoint == null) {
			return;
		}
		connectedPoint.SwitchRootInstance(newRootInstance);
	}
	
	public void SwitchRootInstance(FoodInstance newRootInstance) {
		ownerInstance.SwitchRootInstance(newRootInstance, this);
	}
	
	/// <summary>
	/// Both overloads go directly to the connected point's owner. The second one also carries a new
	/// local transform for that owner.
	/// </summary>
	public void SendSwitchLocalTransform(Matrix4x4 parentObjectTransform, Matrix4x4 newRootWorldToLocalMatrix) {
		if (connectedPoint == null) {
			return;
		}
		connectedPoint.ownerInstance.SwitchLocalTransform(parentObjectTransform, newRootWorldToLocalMatrix, connectedPoint);
    }
    public void SendSwitchLocalTransform(Matrix4x4 parentObjectTransform, Matrix4x4 newLocalTransform, Matrix4x4 newRootWorldToLocalMatrix) {
		if (connectedPoint == null) {
			return;
		}
		connectedPoint.ownerInstance.SwitchLocalTransform(parentObjectTransform, newLocalTransform, newRootWorldToLocalMatrix, connectedPoint);
    }

    /// <summary>
    /// The getter recomputes the angle on every call as Atan2(y, x) of the normal, in radians. If
    /// the owner has no Object, the normal is rotated by objectTransform first. For example, a
    /// normal of (0,1,0) under an identity transform gives π/2.
    /// </summary>
    public float localAngleOffset {
        get {
            Vector3 dir = localNormal;
            if (ownerInstance.Object == null) {
                dir = ownerInstance.objectTransform.MultiplyVector(dir);
            }
            return Mathf.Atan2(dir.y, dir.x);
		}
		set {
			this._localAngleOffset = value;
		}
	}

    internal void SendRenderBack(ref Matrix4x4 parentTransform, int layer, int setRenderQueue) {
		if (connectedPoint == null) {
			return;
		}
		connectedPoint.ownerInstance.RenderBack(ref parentTransform, layer, setRenderQueue, connectedPoint);
    }

    /// <summary>
    /// renderQueue is passed by reference, so the instance across the link can advance the same
    /// counter the caller keeps using.
    /// </summary>
    internal void SendRenderFront(ref Matrix4x4 parentTransform, int layer, int setRenderQueue, ref int renderQueue) {
		if (connectedPoint == null) {
			return;
		}
		connectedPoint.ownerInstance.RenderFront(ref parentTransform, layer, setRenderQueue, ref renderQueue, connectedPoint);
	}
	
	/// <summary>
	/// Returns false when unpaired, so a search across the graph stops at free points.
	/// </summary>
	public bool SendCanReachFoodInstance(FoodInstance foodInstance) {
		if (connectedPoint == null) {
			return false;
		}
		return connectedPoint.CanReachFoodInstance(foodInstance);
	}
	
	public bool CanReachFoodInstance(FoodInstance foodInstance) {
		return ownerInstance.CanReachFoodInstance(foodInstance, this);
	}
	
	/// <summary>
	/// The point goes through objectTransform only when the owner has no Object, then through the
	/// root instance's localToWorldMatrix. MultiplyPoint keeps translation. The root instance's
	/// Object must be non-null.
	/// </summary>
	public Vector3 position { 
		get {
			Vector3 pos = localPosition;
			if (ownerInstance.Object == null) {
				pos = ownerInstance.objectTransform.MultiplyPoint(localPosition);
			}
			return ownerInstance.rootFoodInstance.Object.trans.localToWorldMatrix.MultiplyPoint(pos);
		}
	}

    /// <summary>
    /// Follows the same path as position but uses MultiplyVector, which ignores translation, so
    /// only rotation and scale apply.
    /// </summary>
    public Vector3 normal {
        get {
            Vector3 norm = localNormal;
            if (ownerInstance.Object == null) {
                norm = ownerInstance.objectTransform.MultiplyVector(localNormal);
            }
            return ownerInstance.rootFoodInstance.Object.trans.localToWorldMatrix.MultiplyVector(norm);
        }
    }

	internal bool IsFree() {
		return connectedPoint == null;
	}

	/// <summary>
	/// minDist and resAtt are by reference so the snap search keeps a running best across the
	/// graph. A free point leaves both unchanged.
	/// </summary>
	internal void SendGetSnap(Vector2 pos, ref float minDist, ref FoodAttachmentPoint resAtt) {
		if (connectedPoint == null) {
			return;
		}
		connectedPoint.GetSnap(pos, ref minDist, ref resAtt);
	}

	public void SendRemoveBoxCollider() {
		if (connectedPoint == null) {
			return;
		}
		connectedPoint.ownerInstance.RemoveBoxCollider(connectedPoint);
	}
	
	/// <summary>
	/// An unpaired point returns an output built from null instead of cutting anything.
	/// </summary>
	public FoodSlicerOutput SendCut(Vector2 start, Vector2 end) {
		if (connectedPoint == null) {
			return new FoodSlicerOutput(null);
		}
		return connectedPoint.Cut(start, end);
	}
	
	private FoodSlicerOutput Cut(Vector2 start, Vector2 end) {
		return ownerInstance.Cut(start, end, this);
	}
	

	private void GetSnap(Vector2 pos, ref float minDist, ref FoodAttachmentPoint resAtt) {
		ownerInstance.GetSnap(pos, ref minDist, ref resAtt, this);
	}

	public void DrawGizmo() {
		ownerInstance.DebugGizmo(this);
	}
	
	public void SendDrawGizmo() {
		if (connectedPoint != null) {
			connectedPoint.DrawGizmo();
		}
	}
	
	internal void SendInitInB2DBody(FoodInstance rootFoodInstance, BodyDef bodyDef, ShapeDef def) {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.InitInB2DBody(rootFoodInstance, bodyDef, def, connectedPoint);
		}
	}

	internal void SendDestroyInB2D() {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.DestroyInB2D(connectedPoint);
		}
	}
	
	internal void SendComputeAABB() {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.ComputeAABB(connectedPoint);
		}
	}

	internal void SendCountInstances(ref int count) {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.CountInstances(ref count, connectedPoint);
		}
	}

	internal void SendEvaluateFood(CharacterFoodEvaluation foodEvaluation, ref float scoreSum, ref int instanceCount, bool useRawValues) {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.EvaluateFood(foodEvaluation, ref scoreSum, ref instanceCount, useRawValues, connectedPoint);
		}
	}

	internal FoodValue SendEvaluateOverSpice() {
		if (connectedPoint != null) {
			return connectedPoint.ownerInstance.EvaluateOverSpice(connectedPoint);
		}
		return FoodValue.NONE;
	}

	internal void SendAddSpiceTaste(SpiceTaste taste, float multiplier) {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.AddSpiceTaste(taste, multiplier, connectedPoint);
		}
	}

	internal void SendApplyToolEffect(float amount, ToolEffect effect) {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.ApplyToolEffect(amount, effect, connectedPoint);
		}
	}

	internal void SendGetLiquidColor(ref Color color, ref int instanceCount) {
		if (connectedPoint != null) {
			connectedPoint.ownerInstance.GetLiquidColor(ref color, ref instanceCount, connectedPoint);
		}
	}

	/// <summary>
	/// Always passes a fixed amount of 0.2 to the connected owner.
	/// </summary>
	internal void SendCoolDown() {
		if(connectedPoint != null) {
			connectedPoint.ownerInstance.CoolDown(connectedPoint, 0.2f);
		}
	}
	
	internal void SendMove(float offX, float offY) {
		if(connectedPoint != null) {
			connectedPoint.ownerInstance.Move(offX, offY, connectedPoint);
		}
	}
}
