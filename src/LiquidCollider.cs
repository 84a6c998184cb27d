/*
 * Shifts the box collider's center x opposite to the object's horizontal screen offset each frame.
 * At viewport x 0.6 the center moves by −1.5.
 */
using UnityEngine;

public class LiquidCollider : MonoBehaviour
{
    private BoxCollider coll;
    private Transform trans;
    private Vector3 orgCenter;
    void Start()
    {
        coll = base.collider as BoxCollider;
        orgCenter = coll.center;
        trans = transform;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 ss = GameCamera.Instance.camera.WorldToViewportPoint(trans.position);
        Vector3 center = orgCenter;
        center.x += (ss.x - 0.5f) * -15;
        coll.center = center;
    }
}
