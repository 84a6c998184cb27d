using UnityEngine;

/// <summary>
/// Limits for one kind of device. A device passes the filter when its screen, in pixels, is no
/// larger than MaxScreenWidth by MaxScreenHeight; the zero defaults pass no screen.
/// </summary>
[System.Serializable]
public class DeviceLockFilter
{
	public int MaxScreenWidth;
	public int MaxScreenHeight;

	public int MaxFoodAmount = 10;
	public int MaxCombinedFood = 10;
	public int MaxSlices = 20;

	public bool Passed {
		get { return Screen.width <= MaxScreenWidth && Screen.height <= MaxScreenHeight; }
	}
}
