using UnityEngine;

public class GroundMarker : SingleBehaviour<GroundMarker>
{
	public float offset;

	public float Y { get { return transform.position.y + offset; } }

	void OnDrawGizmos()
	{
		Vector3 from = transform.position;
		from.x -= 1000;
		from.y += offset;

		Vector3 to = transform.position;
		to.x += 1000;
		to.y += offset;

		Gizmos.color = Color.red;
		Gizmos.DrawLine(from, to);
	}
}
