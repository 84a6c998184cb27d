// Declared only: filled by the issue on the tray.
using UnityEngine;

public class TrayFood : TrayItem {

	public enum DraggedStates {
		Static,
	}

	public FoodInstance Instance;
	public TraySpot Spot;
	public DraggedStates dragState = DraggedStates.Static;

	public void SetArbsorbing () {
	}
}
