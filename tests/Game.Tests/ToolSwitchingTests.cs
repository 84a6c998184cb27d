// Switching tools as a player meets it; the tool loader moves the food.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ToolSwitchingTests
{
	static FoodInstance Food(string name)
	{
		foreach (FoodInstance f in FoodController.Instance.activeFood) {
			if (f.OriginBlueprint.name == name && f.Object != null) return f;
		}
		return null;
	}

	[Fact]
	public void TheSelectedFoodGoesIntoTheJuicerAndComesBack()
	{
		// A tomato, then a carrot, out of the fridge (it opens by itself) onto the table; the carrot,
		// dragged last, is the selected food.
		Play.Run("wait 1.5",
			"press 1 @FridgeTomato", "move 1 300 400", "move 1 700 300", "release 1", "wait 1",
			"press 1 @FridgeCarrot", "move 1 400 300", "move 1 300 300", "release 1", "wait 2");
		FoodInstance tomato = Food("Tomato"), carrot = Food("Carrot");
		Vector3 tomatoAt = tomato.Object.transform.position;

		Play.More("tool Juicer", "wait 1");
		Assert.Equal(new[] { carrot }, FoodController.Instance.activeFood);
		Assert.NotNull(carrot.Object);
		Assert.Null(tomato.Object);
		// The tomato waits on the tray.
		List<FoodInstance> onTray = new List<FoodInstance>();
		foreach (TrayTemporarySpot spot in Object.FindObjectsOfType<TrayTemporarySpot>()) {
			foreach (TrayFood food in spot.GetTrayFoods()) onTray.Add(food.Instance);
		}
		Assert.Equal(new[] { tomato }, onTray);

		Play.More("tool CharacterView", "wait 0.1");
		Assert.Equal(2, FoodController.Instance.activeFood.Count);
		Assert.Equal(tomatoAt, tomato.Object.transform.position);
		Assert.NotNull(carrot.Object);
		Assert.Same(carrot.Object, CharacterEyesController.Instance.lookAtFood);
		Assert.Empty(Object.FindObjectsOfType<TrayTemporarySpot>());
	}
}
