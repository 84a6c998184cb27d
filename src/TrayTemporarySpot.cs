using UnityEngine;

/// <summary>
/// A spot in front of the plates for the pieces of one food origin; it goes once its last food has left.
/// </summary>
public class TrayTemporarySpot : TraySpot {

	public override void RemoveFood (TrayFood food) {
		base.RemoveFood(food);
		if(GetTrayFoods().Count == 0) {
			TrayController.Instance.RemoveTempTraySpot(this);
		}
	}

	public void Kill () {
		TrayController.Instance.RemoveTempSpot(this);
		Destroy(gameObject);
	}
}
