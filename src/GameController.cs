using UnityEngine;

/// <summary>
/// Game state that outlives the tools.
/// </summary>
public class GameController : SingleBehaviour<GameController>
{
	/// <summary>
	/// The fridge's scroll position, kept when the fridge is destroyed; -1 when none is kept.
	/// </summary>
	[HideInInspector]
	public float StoredYOffset = -1f;

	/// <summary>
	/// Set once the fridge has opened by itself; later auto-opens wait longer.
	/// </summary>
	[HideInInspector]
	public bool FridgeHasAutoOpen;
}
