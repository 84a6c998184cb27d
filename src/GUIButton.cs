using UnityEngine;

/// <summary>
/// A button on the GUI, shown and hidden with its object. Its collider takes the taps, which the
/// GUIController handles.
/// </summary>
public class GUIButton : MonoBehaviour
{
	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
