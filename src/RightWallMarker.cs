/*
 * A singleton whose X is its own world x plus offset.
 */
using UnityEngine;

public class RightWallMarker : SingleBehaviour<RightWallMarker>
{
	public float offset;

	public float X { get { return transform.position.x + offset; } }
}
