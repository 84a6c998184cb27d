using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The water hose over the glass: a press on its nozzle turns the water on and the release turns
/// it off (WaterEndPoint grows and shrinks the jet). While it runs, water fills the glass, which
/// shows up if it was hidden for being empty.
/// </summary>
public class Hose : MonoBehaviour {

	public delegate void HoseDelegate();

	public event HoseDelegate OnHoseTouched;
	public event HoseDelegate OnHoseReleased;

	private STTouch touch;

	void Start() {
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.TOOL);
	}

	void OnDestroy() {
		if (SimplyTouch.Instance != null) {
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void OnTouch(List<STTouch> touches) {
		if (touch == null) {
			touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, TouchFilter);
			if (touch != null) {
				touch.Used = true;
				DrinkingGlass.Instance.gameObject.SetActive(true);
				if (OnHoseTouched != null) OnHoseTouched();
			}
		} else if (touch.State == STTouchState.Release) {
			touch = null;
			if (OnHoseReleased != null) OnHoseReleased();
		}
	}

	private bool TouchFilter(STTouch t) {
		RaycastHit hit;
		return collider.Raycast(t.ToRay(), out hit, 1000f);
	}

	void Update() {
		// The water reaches the glass from the frame after the press, once a glass just shown has
		// started.
		if (touch != null && touch.State == STTouchState.Hold) {
			DrinkingGlass.Instance.liquid.FillWater();
		}
	}
}
