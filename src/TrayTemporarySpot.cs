// Declared only: filled by the issue on the tray.
using UnityEngine;

public class TrayTemporarySpot : TraySpot {

	public TrayFood AddFood (FoodGameObject fgo, float rot) {
		return null;
	}

	public TrayFood AddFood (FoodInstance food, float rot = 0f) {
		return null;
	}

	public void Kill () {
	}

	public void Render (ref int renderQueue) {
	}
}
