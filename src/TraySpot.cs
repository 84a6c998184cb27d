using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A place on the tray that holds tray foods (base of TrayPlate and TrayTemporarySpot).
/// </summary>
public class TraySpot : MonoBehaviour {

	private List<TrayFood> trayFoods = new List<TrayFood>();

	/// <summary>
	/// The object goes and its instance is shown here, from where the object was, turned as it was.
	/// </summary>
	public virtual TrayFood AddFood (FoodGameObject fgo) {
		return AddFood(fgo, fgo.trans.eulerAngles.z);
	}

	public TrayFood AddFood (FoodGameObject fgo, float rot) {
		TrayFood food = AddFood(fgo.Instance, rot);
		food.transform.position = fgo.trans.position;
		FoodController.Instance.DestroyFoodGameObject(fgo);
		return food;
	}

	/// <summary>
	/// Shows a food that has no object here as a new tray food.
	/// </summary>
	public TrayFood AddFood (FoodInstance instance, float rot = 0f) {
		GameObject g = Instantiate(TrayController.Instance.TrayFoodPrefab) as GameObject;
		TrayFood food = g.GetComponent<TrayFood>();
		food.Instance = instance;
		g.transform.parent = transform;
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.Euler(0f, 0f, rot);
		AddFood(food);
		return food;
	}

	/// <summary>
	/// Takes a tray food from its spot (or puts it back on this one); it slides here from where it is.
	/// </summary>
	public virtual void AddFood (TrayFood food) {
		food.transform.parent = transform;
		food.dragState = TrayFood.DraggedStates.Static;
		if(food.Spot != null && food.Spot != this) {
			food.Spot.RemoveFood(food);
		}
		food.Spot = this;
		if(!trayFoods.Contains(food)) {
			trayFoods.Add(food);
		}
	}

	public virtual void RemoveFood (TrayFood food) {
		trayFoods.Remove(food);
	}

	public List<TrayFood> GetTrayFoods () {
		return trayFoods;
	}

	public void Render (ref int renderQueue) {
		foreach (TrayFood item in trayFoods) {
			item.Render(ref renderQueue);
		}
	}
}
