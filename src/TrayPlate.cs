using UnityEngine;

/// <summary>
/// One of the tray's plates. Food put on a plate stays on the tray: it is no longer waiting to
/// come back to the table.
/// </summary>
public class TrayPlate : TraySpot {

	public bool GotFood () {
		return GetTrayFoods().Count > 0;
	}

	public override void AddFood (TrayFood food) {
		base.AddFood(food);
		FoodController.Instance.UnCacheFoodInstance(food.Instance);
		FoodController.Instance.RemoveFromTableFood(food.Instance);
	}
}
