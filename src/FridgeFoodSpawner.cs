// Declared only: filled by the issue on the fridge food.
using UnityEngine;

public class FridgeFoodSpawner : MonoBehaviour {

	public void ReleaseTouch () {
	}

	public void Render (ref int renderQueue, ref int maxRenderQueue) {
	}
}
