using UnityEngine;

/// <summary>
/// Exposes the camera on this object through the singleton.
/// </summary>
public class GuiCamera : SingleBehaviour<GuiCamera> {

	public Camera Cam;

	// Use this for initialization
	void Start () {
		Cam = GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
