/*
 * Keeps a per-frame snapshot of a camera's position, forward direction and frustum planes, and
 * answers visibility questions against that snapshot. Update refreshes the planes and vectors, and
 * every test method reads only those cached values. So results reflect the camera as of the last
 * Update, and the frustum tests need at least one Update to have run first, since the planes start
 * out null.
 */
using UnityEngine;

public class CullableCamera : MonoBehaviour {

    private Camera cam;

    private Plane[] frustumPlanes;

    private Transform trans;
    private Vector3 forward;

    public Vector3 Position;

    public bool CullRayEnable = false;
    public Ray CullRay;
    public float CullRayLength;
    
    void Start () {
        cam = GetComponent<Camera>();
        trans = transform;
    }


    void Update ()        
    {
        Position = trans.position;
        frustumPlanes = GeometryUtility.CalculateFrustumPlanes(cam);
        forward = trans.forward;

    }

    public bool CullTestBounds(ref Bounds bounds) {
        return GeometryUtility.TestPlanesAABB(frustumPlanes, bounds);      
    }

    public bool CullTestBounds(Bounds bounds) {
        return GeometryUtility.TestPlanesAABB(frustumPlanes, bounds);      
    }

    /// <summary>
    /// Returns true when forward and normal point more than 90 degrees apart. For example, forward
    /// (0,0,1) and normal (0,0,-1) give a dot of -1, so it returns true.
    /// </summary>
    public bool CullTestPlane(ref Vector3 normal) {
        if(Vector3.Dot(forward,normal) < 0) {
            return true;
        }
        return false;
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawFrustum(Vector3.zero, camera.fieldOfView, camera.farClipPlane, camera.nearClipPlane, camera.aspect);  
    }

    /// <summary>
    /// Frustum plane normals point inward, so a negative dist means the center is outside that
    /// plane. The sphere is rejected only when it lies beyond a plane by more than Radius. With
    /// dist -3 and Radius 2 it returns false; with dist -1 and Radius 2 it is kept.
    /// </summary>
    public bool CullSphere(Vector3 pos, float Radius)
    {

        foreach (Plane p in frustumPlanes) {
            float dist = Vector3.Dot(p.normal,pos)+p.distance;
            if (dist <= 0 && Mathf.Abs(dist) > Radius) {
                return false;
            }
        }
        return true;        
    }

    public bool CullCircle(Vector2 center, float radius)
    {
        // The 2D center's x and y become world x and z, placed at the camera's current height.
        Vector3 pos = new Vector3(center.x, trans.position.y, center.y);
        foreach (Plane p in frustumPlanes) {
            if (p.GetDistanceToPoint(pos) < -radius && !p.GetSide(pos)) {
                return false;
            }
        }
        return true;
    }
}
