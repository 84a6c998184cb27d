using UnityEngine;
using System.Collections;

/// <summary>
/// Loads the tools. Each is a prefab whose root has a ToolRootController; one is in the scene at a
/// time. The first of Tools, the character view, is loaded at Start.
/// </summary>
public class ToolLoader : SingleBehaviour<ToolLoader>
{
	public delegate void ToolLoaderDelegate();
	public event ToolLoaderDelegate OnToolWillBeDestroyed;
	public event ToolLoaderDelegate OnToolDestroyed;
	public event ToolLoaderDelegate OnToolLoaded;

	public GameObject[] Tools;

	[HideInInspector]
	public GameObject CurrentTool;

	void Start() {
		StartCoroutine(LoadToolRoutine(Tools[0]));
	}

	/// <summary>
	/// Loads the tool whose prefab has this name in place of the current one.
	/// </summary>
	public void LoadTool(string name) {
		foreach(GameObject tool in Tools) {
			if(tool.name == name) {
				StartCoroutine(LoadToolRoutine(tool));
				return;
			}
		}
		Debug.Log("no tool " + name);
	}

	/// <summary>
	/// The old tool and its food objects are destroyed together at the end of the frame, and the
	/// new tool comes in at that frame's end, so no frame runs with food but no tool. Its Start runs
	/// on the next frame, once the old one is gone; then the food is placed and OnToolLoaded fires.
	/// Leaving the character view, the selected food leaves the table for the new tool; coming back
	/// to it, the table comes back with the tool's food.
	/// </summary>
	IEnumerator LoadToolRoutine(GameObject prefab) {
		bool switching = CurrentTool != null;
		bool fromCharacterView = CharacterViewController.Instance != null;
		FoodController foodController = FoodController.Instance;

		if(switching) {
			if(fromCharacterView) {
				foodController.RemoveSelectedFoodFromTable();
			}
			if(OnToolWillBeDestroyed != null) OnToolWillBeDestroyed();
			Destroy(CurrentTool);
			if(OnToolDestroyed != null) OnToolDestroyed();
			yield return new WaitForEndOfFrame();
		}

		CurrentTool = Instantiate(prefab) as GameObject;
		yield return null;

		if(switching) {
			ToolRootController root = ToolRootController.Instance;
			if(CharacterViewController.Instance != null) {
				foodController.RestoreToolFoodToTable(root.FoodSpawnPosition, root.FoodSpawnLine);
			} else if(fromCharacterView) {
				foodController.RestoreSelectedFoodToToolLinear(root.FoodSpawnPosition, root.FoodSpawnLine);
			}
		}

		if(OnToolLoaded != null) OnToolLoaded();
	}
}
