/*
 * Marks a vertical boundary at this object's x plus offset, exposed as X and drawn in the editor
 * as a tall red line.
 */
using UnityEngine;

public class LeftWallMarker : SingleBehaviour<LeftWallMarker>
{
    public float offset;

    public float X { get { return transform.position.x + offset; } }

	// Use this for initialization
	void Start () 
	{
	
	}

    void OnDrawGizmos()
    {
        Vector3 from = transform.position;
        from.y -= 1000;
        from.x += offset;

        Vector3 to = transform.position;
        to.y += 1000;
        to.x += offset;

        Gizmos.color = Color.red;
        Gizmos.DrawLine(from, to);
    }
}
