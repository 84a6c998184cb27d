/*
 * Drives the main game camera's local position by easing an offset toward targets set through
 * MoveX, MoveY and MoveZ. After SetAnimationPos, the camera is instead pinned to a fixed world
 * position. Each frame, the resulting pose is copied to FollowCam. Start also registers the camera
 * with SimplyTouch and points gravity along the camera's down axis.
 */
using UnityEngine;

public class GameCamera : SingleBehaviour<GameCamera> {

    private Camera cam;

    public Transform FollowCam;
    
    [HideInInspector]
    public Transform trans;

    Vector3 OrgPos;
    
    float moveOffsetX;
    float moveOffsetY;
    float moveOffsetZ;
    
    Vector3 Offset;

    bool animateing = false;
    Vector3 animationPos;

    public float extraMove;

	// Use this for initialization
	void Start () {
        cam = camera;
        trans = transform;

        SimplyTouch.Instance.MainCamera = cam;

        OrgPos = trans.localPosition;
        Offset = Vector3.zero;

        Physics.gravity = trans.up*(-9.81f);
	}
	
	// Update is called once per frame
	void Update () {

        if(animateing) {
            // Once set, animateing stays true, because nothing in this class clears it.
            trans.position = animationPos;
        } else {

            // The lerp factor is deltaTime*20 for x and deltaTime*10 for y and z. At 60 fps, that
            // is about 0.33 and 0.17, so x settles faster.
            Offset.x = Mathf.Lerp(Offset.x, moveOffsetX, Time.deltaTime * 5f * 4f);
            Offset.y = Mathf.Lerp(Offset.y, moveOffsetY, Time.deltaTime * 5f * 2f);
            Offset.z = Mathf.Lerp(Offset.z, moveOffsetZ, Time.deltaTime * 5f * 2f);

            trans.localPosition = OrgPos + trans.TransformDirection(Offset);
        }

        if(FollowCam != null) {
            FollowCam.position = trans.position;
            FollowCam.rotation = trans.rotation;
        }

        // X and Y targets reset every frame, so callers must resend them each frame to hold an
        // offset. The Z target persists.
        moveOffsetX = 0;
        moveOffsetY = 0;
	}

    public void MoveX(float x) {
        moveOffsetX = x;
    }

    internal void MoveY(float y) {
        moveOffsetY = y;
    }
    internal void MoveZ(float z) {
        moveOffsetZ = z;
    }

    public Vector2 ScreenToWorldPoint(Vector2 screenPos, Vector3 projectionPlane) {
        // This is the distance along the ray from the near plane to the target z. The returned
        // Vector3 is converted to Vector2 by dropping z.
        float distance = projectionPlane.z-(trans.position.z+cam.nearClipPlane);

        return cam.ScreenPointToRay(screenPos).GetPoint(distance);
    }


    public void SetAnimationPos(Vector3 p) {
        animateing = true;
        animationPos = p;
    }
}
