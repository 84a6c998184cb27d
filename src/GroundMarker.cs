/*
 * Gives the ground height as this object's world y plus offset.
 */
using UnityEngine;

public class GroundMarker : SingleBehaviour<GroundMarker>
{
	public float offset;

	public float Y { get { return transform.position.y + offset; } }
}
