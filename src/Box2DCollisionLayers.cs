using UnityEngine;

/// <summary>
/// Numbering starts at 1, so no layer has the value zero.
/// </summary>
public enum Box2DCollisionLayers {
	
	food = 1, // food, food parts
	wall = 2, // walls and invisible barriers
	plate = 3, // plates, chopping board
	container = 4, // all grinders and mixers, trunk
	juicer = 5,
	metal = 6,
}
