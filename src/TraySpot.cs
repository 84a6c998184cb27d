// Declared only: filled by the issue on the tray.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A place on the tray that holds tray foods (base of TrayPlate and TrayTemporarySpot).
/// </summary>
public class TraySpot : MonoBehaviour {

	private List<TrayFood> trayFoods = new List<TrayFood>();

	public virtual TrayFood AddFood (FoodGameObject fgo) {
		return null;
	}

	public virtual void AddFood (TrayFood food) {
		if(food.Spot != null && food.Spot != this) {
			food.Spot.GetTrayFoods().Remove(food);
		}
		food.Spot = this;
		if(!trayFoods.Contains(food)) {
			trayFoods.Add(food);
		}
	}

	public List<TrayFood> GetTrayFoods () {
		return trayFoods;
	}
}
