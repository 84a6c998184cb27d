// The engine's part: the oven tool (see Scene.cs).
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The oven's door at the middle of the table, open at the start (a tap closes it), the egg clock
	/// on top at the right: wound up over 1.7 times its wind sound (0.5 s), then it counts 3 s.
	/// </summary>
	static GameObject Oven()
	{
		GameObject tool = Host.Prefab("Oven");
		ToolRootController root = tool.AddComponent<ToolRootController>();
		root.ToolType = ToolType.Oven;
		root.AllowFoodDrag = true;
		root.TrayCameraOffset = -3;
		root.FoodSpawnPosition = new Vector3(0, 8, 0);

		GameObject door = Child(tool, "OvenDoor", 0, 4, 1);
		OvenController oven = door.AddComponent<OvenController>();
		oven.DoorCollider = Box(door, 12, 8, 1);
		Rend(door, "OvenDoor");
		oven.DoorAnimator = door.AddComponent<Animation>();
		AddClips(oven.DoorAnimator, new AnimationClip("DoorOpenAnimation", 0.5f, WrapMode.ClampForever), new AnimationClip("DoorCloseAnimation", 0.5f, WrapMode.ClampForever));

		GameObject clock = Child(tool, "EggClock", 10, 10, 1);
		EggClock eggClock = clock.AddComponent<EggClock>();
		eggClock.EggClockTime = 3;
		eggClock.StartClip = new AnimationClip("StartClip", 1f);
		eggClock.CountDownClip = new AnimationClip("CountDownClip", 1f);
		eggClock.RingClip = new AnimationClip("RingClip", 1f);
		AddClips(clock.AddComponent<Animation>(), eggClock.StartClip, eggClock.CountDownClip, eggClock.RingClip);
		return tool;
	}
}
