using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The oven door. The oven comes in with its door open; a tap on the door closes it, the next
/// opens it again. The egg clock listens to OnOvenOpen and OnOvenClose.
/// </summary>
public class OvenController : SingleBehaviour<OvenController> {

	public delegate void OvenDelegate();

	public event OvenDelegate OnOvenOpen;
	public event OvenDelegate OnOvenClose;

	public Collider DoorCollider;
	public Animation DoorAnimator;

	[HideInInspector]
	public bool IsOpen = true;

	private const string DOOR_OPEN_ANIMATION = "DoorOpenAnimation";
	private const string DOOR_CLOSE_ANIMATION = "DoorCloseAnimation";

	void Start() {
		// Starts at the end of the open clip, so the door is open with no animation on load.
		AnimationState doorState = DoorAnimator[DOOR_OPEN_ANIMATION];
		doorState.time = doorState.length;
		DoorAnimator.Play(DOOR_OPEN_ANIMATION);

		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.TOOL);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if(SimplyTouch.Instance != null) {
			SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void OnTouch(List<STTouch> touches) {
		STTouch touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, DoorTouchFilter);
		if(touch == null) return;
		touch.Used = true;

		IsOpen = !IsOpen;
		DoorAnimator.Play(IsOpen ? DOOR_OPEN_ANIMATION : DOOR_CLOSE_ANIMATION);

		if(IsOpen) {
			if(OnOvenOpen != null) OnOvenOpen();
		} else {
			if(OnOvenClose != null) OnOvenClose();
		}
	}

	bool DoorTouchFilter(STTouch touch) {
		// As for the juicer's button: the open tray lies over the tool.
		if(!TrayController.Instance.IsClosed) return false;

		RaycastHit hit;
		return DoorCollider.Raycast(touch.ToRay(), out hit, 1000f);
	}
}
