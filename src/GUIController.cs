using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The screen's own controls: the fade and the tray button. A press on the shown tray button
/// opens the tray; the tray hides the button while it is open and shows it again when it closes.
/// </summary>
public class GUIController : SingleBehaviour<GUIController>
{
	public FadeQuad FadeQuad;
	public GUIButton trayButton;

	void Start() {
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.GUI);
	}

	public bool IsFadeing() {
		return FadeQuad.isFadeing();
	}

	void OnTouch(List<STTouch> touches) {
		if(!trayButton.gameObject.activeInHierarchy) return;

		STTouch touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, TrayButtonFilter);
		if(touch != null) {
			touch.Used = true;
			TrayController.Instance.Open();
		}
	}

	bool TrayButtonFilter(STTouch touch) {
		RaycastHit hit;
		// The button is drawn by the GUI camera, so its ray is the one that finds it.
		return trayButton.collider.Raycast(touch.ToRay(GuiCamera.Instance.Cam), out hit, 1000f);
	}
}
