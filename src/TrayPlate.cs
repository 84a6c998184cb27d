// Declared only: filled by the issue on the tray.
using UnityEngine;

public class TrayPlate : TraySpot {

	public bool GotFood () {
		return GetTrayFoods().Count > 0;
	}

	public void Render (ref int renderQueue) {
	}
}
