using UnityEngine;

/// <summary>
/// The character's mouth. Food that a finger drags to within Radius of it, in the table plane, is
/// food at the mouth.
/// </summary>
public class CharacterMouth : SingleBehaviour<CharacterMouth> {

	public float Radius = 2f;

	/// <summary>
	/// The food at the mouth nearest to it, else null.
	/// </summary>
	public FoodGameObject GotFood () {
		FoodGameObject got = null;
		float best = Radius;
		
		foreach(FoodInstance food in FoodController.Instance.activeFood) {
			FoodGameObject fgo = food.Object;
			if(fgo == null || !AtMouth(fgo)) {
				continue;
			}
			float distance = Distance(fgo);
			if(distance <= best) {
				best = distance;
				got = fgo;
			}
		}
		return got;
	}
	
	/// <summary>
	/// Whether the food is dragged with its bounds within Radius of the mouth; food already being
	/// eaten or attached doesn't count.
	/// </summary>
	public bool AtMouth (FoodGameObject fgo) {
		return fgo.drag.Dragging() && fgo.Eatable() && !fgo.eating && Distance(fgo) <= Radius;
	}
	
	float Distance (FoodGameObject fgo) {
		Vector3 p = transform.position;
		Bounds b = fgo.GetWorldAABB();
		float dx = p.x - Mathf.Clamp(p.x, b.min.x, b.max.x);
		float dy = p.y - Mathf.Clamp(p.y, b.min.y, b.max.y);
		return Mathf.Sqrt(dx * dx + dy * dy);
	}
}
