using UnityEngine;

/// <summary>
/// One finger on the screen, kept by SimplyTouch for the finger's life: Press on its first frame,
/// Hold while down, Release on the frame it lifts. Used and UserData belong to the handlers: the
/// one that takes the touch sets Used and may hang what it drags on UserData, and both stay on the
/// touch until someone clears them.
/// </summary>
public class STTouch
{
	public int fingerId;
	/// <summary>
	/// Screen point in pixels, origin bottom left.
	/// </summary>
	public Vector2 position;
	public STTouchState State;
	public bool Used;
	public object UserData;

	public Ray ToRay() {
		return ToRay(SimplyTouch.Instance.MainCamera);
	}

	public Ray ToRay(Camera cam) {
		return cam.ScreenPointToRay(position);
	}

	/// <summary>
	/// The world point where the touch's ray crosses the plane at the given z.
	/// </summary>
	public Vector3 ScreenPositionAtDepthOnPlane(float z) {
		return ScreenPositionAtDepthOnPlane(z, SimplyTouch.Instance.MainCamera);
	}

	public Vector3 ScreenPositionAtDepthOnPlane(float z, Camera cam) {
		Ray ray = ToRay(cam);
		return ray.GetPoint((z - ray.origin.z) / ray.direction.z);
	}

	/// <summary>
	/// The world point under the touch at the given distance in front of the main camera.
	/// </summary>
	public Vector3 ScreenPositionAtDepthOnCameraPlane(float depth) {
		return SimplyTouch.Instance.MainCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, depth));
	}

	/// <summary>
	/// The touch in the main camera's viewport: 0 to 1 across and up the screen.
	/// </summary>
	public Vector3 ViewPortPosition() {
		return SimplyTouch.Instance.MainCamera.ScreenToViewportPoint(position);
	}
}
