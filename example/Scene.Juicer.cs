// The engine's part: the juicer tool (see Scene.cs).
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The juicer stands at the middle of the table: a chamber 10 wide (x -5 to 5) from its floor
	/// at y = 5 up to the lid at 17, its button at the right foot, the stream pouring into the
	/// glass at x = 9. The floor sinks while mixing, so it stands 5 above the table for the food
	/// to go down below the mix limit (y = 6).
	/// </summary>
	static GameObject Juicer()
	{
		GameObject tool = Host.Prefab("Juicer");
		ToolRootController root = tool.AddComponent<ToolRootController>();
		root.ToolType = ToolType.Juicer;
		root.AllowFoodDrag = true;
		root.TrayCameraOffset = -3;
		root.FoodSpawnPosition = new Vector3(0, 10, 0);
		root.FoodSpawnLine = new Vector3(6, 0, 0);

		GameObject machine = Child(tool, "JuiceMachine", 0, 3, 0);
		JuicerController controller = machine.AddComponent<JuicerController>();
		// Counted in one frame's time per swing of the walls (about 0.3 s): 6 swings.
		controller.FailSafeTime = 0.1f;
		controller.StartMixingDelay = 0.2f;
		controller.Min = Child(machine, "JuicerMin", -4.5f, 2, 0).transform;
		controller.Max = Child(machine, "JuicerMax", 4.5f, 11, 0).transform;
		controller.FoodSpawnerTransform = Child(machine, "JuicerFoodSpawner", 0, 11, 0).transform;
		controller.MixLimit = Child(machine, "MixLimit", 0, 3, 0).transform;
		controller.FullLimit = Child(machine, "FullLimit", 0, 10, 0).transform;
		controller.HighestY = Child(machine, "HighestY").transform;
		controller.PuffPS = Particles(machine, "Puff", 0, 14, 0);

		GameObject shake = Child(machine, "JuiceMachineShakePart");
		controller.JuiceMachineShakePart = shake.transform;
		controller.BlockFoodCollider = Box(Child(shake, "JuicerBody", 0, 7, 1), 12, 14, 2);
		GameObject top = Child(shake, "JuiceMachineTopShakePart", 0, 14, 0);
		controller.JuiceMachineTopShakePart = top.transform;
		GameObject lid = Child(top, "LidGroup");
		controller.LidGroup = lid.transform;
		controller.LidAnimator = lid.AddComponent<Animation>();
		AddClips(controller.LidAnimator, new AnimationClip("LidOpenAnimation", 0.5f, WrapMode.ClampForever), new AnimationClip("LidCloseAnimation", 0.5f, WrapMode.ClampForever));

		GameObject button = Child(machine, "JuicerButton", 6.5f, -2, -1.5f);
		controller.ButtonTransform = button.transform;
		controller.ButtonCollider = Box(button, 2, 1.5f, 1);

		// The floor sinks while mixing, so it moves (kinematic); the two walls share one object.
		GameObject floor = Child(machine, "JuicerFloor", 0, 1, 0);
		controller.BottomColliderTransform = floor.transform;
		B2DBody floorBody = StaticBody(floor, Box2DCollisionLayers.juicer);
		floorBody.type = NativeBox2D.BodyType.KINEMATIC_BODY;
		floor.AddComponent<B2DShape>().size = new Vector2(10, 2);
		GameObject walls = Child(machine, "JuicerWalls");
		controller.JuiceColliderTransform = walls.transform;
		for (int side = -1; side <= 1; side += 2) {
			B2DShape wall = walls.AddComponent<B2DShape>();
			wall.targetBody = StaticBody(walls, Box2DCollisionLayers.juicer);
			wall.size = new Vector2(1, 14);
			wall.offset = new Vector2(5.5f * side, 7);
		}

		// The character view's glass, at half size too.
		GameObject glass = Child(tool, "JuicerGlass", 9, 0, -1);
		glass.transform.localScale = Vector3.one * 0.5f;
		Liquid liquid = Liquid(glass);

		GameObject stream = Child(machine, "LiquidStream", 9, 6, -1);
		LiquidStream liquidStream = stream.AddComponent<LiquidStream>();
		liquidStream.render = stream.AddComponent<SkinnedMeshRenderer>();
		liquidStream.render.sharedMaterial = Mat("Stream");
		Animation streamAnimation = stream.AddComponent<Animation>();
		AddClips(streamAnimation, new AnimationClip("StreamStart", 0.3f), new AnimationClip("StreamIdle", 1f, WrapMode.Loop), new AnimationClip("StreamEnd", 0.3f));
		liquidStream.ImpactPS = Particles(stream, "Impact", 0, -8, 0);
		liquidStream.StreamPS = Particles(stream, "Stream");
		liquidStream.MixPS = Particles(machine, "Mix", 0, 5, 0);
		liquidStream.PuffPS = Particles(machine, "StreamPuff", 0, 14, 0);
		liquidStream.StreamEnd = Child(stream, "StreamEnd", 0, -8, 0).transform;
		liquidStream.liquid = liquid;

		GameObject splash = Child(machine, "JuicerSplash", 0, 3, -1);
		JuicerSplash juicerSplash = splash.AddComponent<JuicerSplash>();
		juicerSplash.GlassLiquid = Rend(splash, "JuicerLiquid");
		juicerSplash.UpDuration = 1;
		juicerSplash.DownDuration = 1;
		juicerSplash.LiquidUpSpeedCurve = Curve(0, 1);
		juicerSplash.LiquidDownSpeedCurve = Curve(0, 1);
		liquidStream.juicerLiquid = juicerSplash;
		return tool;
	}
}
