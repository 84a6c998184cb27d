using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A food shown on a tray spot. A touch on it carries it as UserData: a sideways drag scrolls the
/// tray, a drag up picks it up, and dragged off the tray it becomes food again under the finger.
/// </summary>
public class TrayFood : TrayItem {

	public enum DraggedStates {
		Static,
		Dragged,
	}

	public FoodInstance Instance;
	public TraySpot Spot;
	public DraggedStates dragState = DraggedStates.Static;
	/// <summary>
	/// The side of the square the food is scaled down to fit on the tray.
	/// </summary>
	public float FoodSize = 6f;
	/// <summary>
	/// How far (a share of the screen height) a touch moves before it picks the food up or scrolls.
	/// </summary>
	public float DragDistance = 0.03f;

	Transform trans;
	STTouch touch;
	Vector2 pressPos;
	bool scrolling;
	bool absorbing;
	float absorbTime;
	Vector3 absorbFrom;

	void Awake () {
		trans = transform;
	}

	// Before the tray's own handler, so that a press on a food is not taken for a scroll.
	void Start () {
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.GUI);
	}

	void OnDestroy () {
		if(SimplyTouch.Instance != null) {
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	/// <summary>
	/// Flies from where it is now (where the food was) into its spot along the tray's FoodAbsorbCurve.
	/// </summary>
	public void SetAbsorbing () {
		absorbing = true;
		absorbTime = 0f;
		absorbFrom = trans.position;
	}

	void OnTouch (List<STTouch> touches) {
		TrayController tray = TrayController.Instance;
		if(touch == null) {
			touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, TouchFilter);
			if(touch != null) {
				touch.Used = true;
				touch.UserData = this;
				pressPos = touch.position;
				scrolling = false;
			}
		} else if(touch.State == STTouchState.Release) {
			// The tray's handler puts a dragged food where it is released.
			touch = null;
		} else if(dragState == DraggedStates.Static) {
			Vector2 d = touch.position - pressPos;
			float min = DragDistance * Screen.height;
			if(d.y > min && d.y > Mathf.Abs(d.x)) {
				if(scrolling) {
					tray.LoseScrollTouch();
				}
				// Lifted off its spot, which it still comes back to.
				Spot.GetTrayFoods().Remove(this);
				dragState = DraggedStates.Dragged;
				absorbing = false;
			} else if(!scrolling && Mathf.Abs(d.x) > min) {
				// The food scrolls along under the finger: a drag up is counted from here.
				scrolling = true;
				pressPos = touch.position;
				tray.TakeDrag(touch);
			}
		}
	}

	bool TouchFilter (STTouch t) {
		RaycastHit hit;
		return collider.Raycast(t.ToRay(), out hit, 1000f);
	}

	void Update () {
		TrayController tray = TrayController.Instance;
		if(dragState == DraggedStates.Dragged) {
			// Released where no spot took it: back to its spot.
			if(touch == null) {
				Spot.AddFood(this);
				return;
			}
			trans.position = touch.ScreenPositionAtDepthOnPlane(tray.TrayShelf.position.z - 2f);
			RaycastHit hit;
			if(!tray.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f)) {
				MakeFood();
			}
			return;
		}
		if(absorbing) {
			absorbTime += Time.deltaTime;
			trans.position = Vector3.Lerp(absorbFrom, Spot.transform.position, tray.FoodAbsorbCurve.Evaluate(absorbTime / tray.LerpTime));
			absorbing = absorbTime < tray.LerpTime;
		} else {
			trans.localPosition = Vector3.Lerp(trans.localPosition, Vector3.zero, Time.deltaTime * 10f);
		}
	}

	// A lifted food is no longer drawn by its spot.
	void LateUpdate () {
		if(dragState == DraggedStates.Dragged) {
			Render(ref FoodController.Instance.TopRenderQueue);
		}
	}

	/// <summary>
	/// Leaves the tray: the food comes back under the finger, which keeps dragging it.
	/// </summary>
	void MakeFood () {
		FoodController fc = FoodController.Instance;
		Vector3 p = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
		Spot.RemoveFood(this);
		fc.UnCacheFoodInstance(Instance);
		if(CharacterViewController.Instance != null) {
			fc.CreateTableFood(Instance, touch, p, trans.eulerAngles.z, fc.FoodLayer);
		} else {
			// A table food shown in a tool now belongs to the tool.
			fc.RemoveFromTableFood(Instance);
			fc.CreateFood(Instance, touch, p, trans.rotation, false, false, fc.FoodLayer);
		}
		TrayController.Instance.OnTrayItemMoved(this);
		touch = null;
		Destroy(gameObject);
	}

	public void Render (ref int renderQueue) {
		float height = Instance.rootAABBSize.y;
		float width = Instance.rootAABBSize.x;
		float scale = Instance.ScaleFoodForSquareArea(ref height, ref width, FoodSize, FoodSize, 0f);
		Matrix4x4 m = Matrix4x4.TRS(trans.position - trans.rotation * (Instance.rootAABBCenter * scale), trans.rotation, Vector3.one * scale);
		Instance.RootRender(ref m, TrayController.Instance.TrayLayer, ref renderQueue, true);
	}
}
