using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A food on the fridge's shelves. It draws its blueprint in the fridge while the door is open. A
/// press on it takes the touch; pulled sideways, it makes a real food under the finger that the
/// finger then drags; a vertical drag hands the touch to the fridge to scroll, and a sideways pull
/// during the scroll takes it back.
/// </summary>
public class FridgeFoodSpawner : MonoBehaviour {

	public FoodBlueprint Blueprint;
	/// <summary>
	/// How far the finger moves (world units at the spawner) before the drag counts as a pull or
	/// a scroll.
	/// </summary>
	public float PullDistance = 1f;

	STTouch touch;
	bool scrolling;
	Vector3 touchOrgPos;
	Transform trans;
	Collider col;
	// Only draws the blueprint: no object, no body.
	FoodInstance display;
	// The food this spawner made, drawn above the door while its finger still drags it.
	FoodGameObject pulled;

	void Start () {
		trans = transform;
		col = collider;
		display = new FoodInstance(Blueprint, 0, true);
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.FRIDGE_FOOD);
	}

	void OnDestroy () {
		if (SimplyTouch.Instance != null) {
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void OnTouch (List<STTouch> touches) {
		if (touch == null) {
			// Food behind a closed door can't be taken: the press goes on to the fridge.
			if (FridgeController.Instance.IsClosed) return;
			touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, TouchFilter);
			if (touch != null) {
				touch.Used = true;
				touchOrgPos = touch.ScreenPositionAtDepthOnPlane(trans.position.z);
				scrolling = false;
			}
			return;
		}

		if (touch.State == STTouchState.Release) {
			touch = null;
			return;
		}

		// The fridge scrolls with the finger, so during a scroll the food stays under it.
		Vector3 dif = touch.ScreenPositionAtDepthOnPlane(trans.position.z) - touchOrgPos;
		if (Mathf.Abs(dif.x) > PullDistance && (scrolling || Mathf.Abs(dif.x) > Mathf.Abs(dif.y))) {
			if (scrolling) {
				FridgeController.Instance.LoseScrollTouch();
			}
			Pull();
		} else if (!scrolling && Mathf.Abs(dif.y) > PullDistance) {
			scrolling = true;
			FridgeController.Instance.TakeDrag(touch);
		}
	}

	bool TouchFilter (STTouch t) {
		RaycastHit hit;
		return col.Raycast(t.ToRay(), out hit, 1000f);
	}

	void Pull () {
		FoodController fc = FoodController.Instance;
		FoodInstance instance = fc.CreateFoodInstance(Blueprint);
		Vector3 pos = touch.ScreenPositionAtDepthOnPlane(ToolRootController.Instance.GroundDepth);
		pulled = fc.CreateTableFood(instance, touch, pos, trans.eulerAngles.z, fc.FoodLayer);
		// The food's drag has the touch now.
		touch = null;
	}

	/// <summary>
	/// Drops the touch it holds; a food already pulled keeps its own.
	/// </summary>
	public void ReleaseTouch () {
		touch = null;
	}

	/// <summary>
	/// Draws the blueprint at the next fridge queue, or at the top queue while pressed, and the food
	/// it made above the door while that is still dragged. (FoodController draws that food too;
	/// both draws share its materials, so the later queue holds.)
	/// </summary>
	public void Render (ref int renderQueue, ref int maxRenderQueue) {
		Matrix4x4 m = trans.localToWorldMatrix;
		if (touch != null) {
			display.RootRender(ref m, gameObject.layer, ref maxRenderQueue, true);
		} else {
			display.RootRender(ref m, gameObject.layer, ref renderQueue, true);
		}

		if (pulled != null && pulled.drag.Dragging()) {
			int q = FridgeController.Instance.FoodDragRenderQueue();
			pulled.Render(ref q);
		}
	}
}
