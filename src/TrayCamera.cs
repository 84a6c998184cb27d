using UnityEngine;

public class TrayCamera : SingleBehaviour<TrayCamera> {

	Transform trans;
	public Camera Cam;
	public CullableCamera cullable;

	// Use this for initialization
	void Start () {

		 trans = transform;
		 Cam = GetComponent<Camera>();
		 cullable = GetComponent<CullableCamera>();
	}
	
	// Update is called once per frame
	void Update () {

		// Copies the game camera's pose each frame; the pose can be a frame behind, depending on
		// Update order.
		if(GameCamera.Instance!=null) {
			trans.position = GameCamera.Instance.trans.position;
			trans.rotation = GameCamera.Instance.trans.rotation;
		}

	}
}
