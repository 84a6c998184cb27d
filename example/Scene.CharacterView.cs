// The engine's part: the character view, the first tool (see Scene.cs).
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The character behind the table, the glass on it, the hose above it, the fridge and shelf.
	/// </summary>
	static GameObject CharacterView()
	{
		GameObject tool = Host.Prefab("CharacterView");
		ToolRootController root = tool.AddComponent<ToolRootController>();
		root.ToolType = ToolType.CharacterView;
		root.AllowFoodDrag = true;
		root.AttachingFoodEnabled = true;
		root.AllowLiftOffset = true;
		root.ToolAllowShadows = true;
		root.RenderFoodBacks = true;
		root.TrayCameraOffset = -3;
		root.FoodSpawnPosition = new Vector3(0, 8, 0);
		tool.AddComponent<CharacterViewController>();

		Fridge(tool);
		Shelf(tool);
		Character(tool);
		Glass(tool);
		Hose(tool);
		return tool;
	}

	static void Character(GameObject tool)
	{
		GameObject character = Child(tool, "Character", 0, 4, 8);
		character.AddComponent<Animation>();
		CharacterController controller = character.AddComponent<CharacterController>();
		foreach (FieldInfo f in typeof(CharacterController).GetFields()) {
			if (f.FieldType != typeof(AnimationClip)) continue;
			bool idle = f.Name.Contains("Idle") || f.Name.Contains("Idel");
			float length = f.Name.Contains("Mouth") ? 0.5f : f.Name.StartsWith("Chewing") ? 1.5f : 1f;
			f.SetValue(controller, new AnimationClip(f.Name, length, idle ? WrapMode.Loop : WrapMode.Once));
		}
		Sounds(controller, 0.5f);
		// A piece (about 3 by 2.6) is a small bite, two joined a medium one, three a big one.
		controller.MediumChewingArea = 10;
		controller.BigChewingArea = 20;

		GameObject mouth = Child(character, "Mouth", 0, 2, -6);
		mouth.AddComponent<CharacterMouth>().Radius = 3;
		Box(mouth, 3, 2, 1);
		controller.EatingPos = Child(character, "EatingPos", 0, 2, -5).transform;
		controller.DrinkTargets = new Transform[] {
			Child(character, "DrinkTarget1", -1, 2, -6).transform,
			Child(character, "DrinkTarget2", 1, 2, -6).transform,
		};
		GameObject head = Child(character, "Head", 0, 3, 0);
		CharacterEyesController eyes = head.AddComponent<CharacterEyesController>();
		eyes.HeadBone = head.transform;
		eyes.Mouth = mouth.transform;
		eyes.Eyes = new Transform[] { Child(head, "EyeLeft", -1, 0, -3).transform, Child(head, "EyeRight", 1, 0, -3).transform };
		// At rest the eyes look out of the face, toward the camera.
		foreach (Transform eye in eyes.Eyes) {
			eye.localRotation = Quaternion.Euler(0, 180, 0);
		}

		// The character loves tomato, finds bread so-so and hates carrot too much to take it; a
		// combination scores the average of its pieces: tomato and bread 0.65 like, tomato and
		// carrot 0.15 dislike, bread and carrot -0.2 hate.
		CharacterFoodEvaluation evaluation = character.AddComponent<CharacterFoodEvaluation>();
		evaluation.Love = 0.8f;
		evaluation.Like = 0.5f;
		evaluation.Neutral = 0.2f;
		evaluation.Dislike = -0.1f;
		evaluation.Hate = -0.6f;
		evaluation.SaltThreshold = evaluation.PepperThreshold = evaluation.HotThreshold = 0.5f;
		evaluation.SourThreshold = evaluation.SoyThreshold = evaluation.KetchupThreshold = evaluation.DressingThreshold = 0.5f;
		evaluation.FoodScores = new float[System.Enum.GetValues(typeof(FoodType)).Length];
		for (int i = 0; i < evaluation.FoodScores.Length; i++) {
			evaluation.FoodScores[i] = 0.4f;
		}
		evaluation.FoodScores[(int)FoodType.TRASH] = -1f;
		evaluation.FoodScores[(int)FoodType.TOMATO] = 1f;
		evaluation.FoodScores[(int)FoodType.CARROT] = -0.7f;
		evaluation.FoodScores[(int)FoodType.BREAD] = 0.3f;
		controller.FoodEvaluation = evaluation;
	}

	/// <summary>
	/// The glass on the table at x = 6, kept between the limits at x = -14 and 14: at half size, 4
	/// high (its liquid rises 8.1 of its own units), its straw's bend 4.5 up, in reach of the mouth
	/// (y = 6) when held up to it.
	/// </summary>
	static void Glass(GameObject tool)
	{
		GameObject glass = Child(tool, "Glass", 6, 0, -1);
		glass.transform.localScale = Vector3.one * 0.5f;
		BoxCollider box = Box(glass, 4, 8, 4);
		box.center = new Vector3(0, 4, 0);
		DrinkingGlass controller = glass.AddComponent<DrinkingGlass>();
		controller.limitLeft = Child(tool, "GlassLimitLeft", -14, 0, 0).transform;
		controller.limitRight = Child(tool, "GlassLimitRight", 14, 0, 0).transform;
		controller.slipLeft = Particles(glass, "SlipLeft", -2, 8, 0);
		controller.slipRight = Particles(glass, "SlipRight", 2, 8, 0);
		controller.StrawCollider = Box(Child(glass, "StrawCollider", 0, 9, 0), 1, 2, 1);
		controller.liquid = Liquid(glass);

		// The straw's joints are the glass's: DrinkingStraw slides the middle one sideways and
		// turns each to look at the next, up to the top that follows the mouth.
		GameObject bottom = Child(glass, "StrawBottom", 0, 6, 0);
		GameObject mid = Child(glass, "StrawMid", 0, 9, 0);
		DrinkingStraw straw = Child(glass, "Straw", 0, 11, 0).AddComponent<DrinkingStraw>();
		straw.bottomJoint = bottom.transform;
		straw.midJoint = mid.transform;

		GameObject shadow = Child(glass, "GlassShadow");
		Rend(shadow, "GlassShadow");
		DrinkingShadow drinkingShadow = shadow.AddComponent<DrinkingShadow>();
		drinkingShadow.Root = glass.transform;
		drinkingShadow.ShadowMaterial = Mat("Shadow");

		GameObject liquidCollider = Child(glass, "LiquidCollider", 0, 4, 0);
		Box(liquidCollider, 4, 8, 1);
		liquidCollider.AddComponent<LiquidCollider>();
	}

	/// <summary>The liquid in a glass: its surface rises 8.1 from the bottom as it fills.</summary>
	static Liquid Liquid(GameObject glass)
	{
		GameObject surface = Child(glass, "Liquid", 0, 0.5f, 0);
		Rend(surface, "Liquid");
		Liquid liquid = surface.AddComponent<Liquid>();
		liquid.IntencityCurve = Curve(0, 1);
		liquid.OverfillParticleSystem = Particles(surface, "Overfill");
		liquid.WaterColor = new Color(0.8f, 0.9f, 1f, 0.3f);
		return liquid;
	}

	/// <summary>
	/// The hose's nozzle hangs above the glass (y = 13, over the open shelf); its jet of three
	/// joints ends at WaterEndPoint, 1 above the glass's rim.
	/// </summary>
	static void Hose(GameObject tool)
	{
		GameObject group = Child(tool, "HoseGroup", 6, 13, -1);
		// Before the nozzle, so that it goes first when the tool is destroyed.
		GameObject end = Child(group, "WaterEndPoint", 0, -8, 0);
		WaterEndPoint endPoint = end.AddComponent<WaterEndPoint>();
		GameObject nozzle = Child(group, "Nozzle");
		nozzle.AddComponent<Hose>();
		Box(nozzle, 2, 2, 1);
		endPoint.Nozzle = nozzle.transform;
		endPoint.NozzleRoot = Child(nozzle, "NozzleRoot").transform;
		endPoint.WaterTip = Child(nozzle, "WaterTip", 0, -8, 0).transform;

		GameObject water = Child(group, "Water");
		endPoint.WaterRoot = water.transform;
		endPoint.WaterTextureRenderer = Rend(water, "Water");
		endPoint.WaterMaterial = Mat("Water");
		endPoint.LerpingWaterJoints = new Transform[3];
		for (int i = 0; i < 3; i++) {
			endPoint.LerpingWaterJoints[i] = Child(water, "WaterJoint" + (i + 1), 0, -0.75f * (i + 1), 0).transform;
		}
		endPoint.AllJoints = new Transform[] { water.transform, endPoint.LerpingWaterJoints[0], endPoint.LerpingWaterJoints[1], endPoint.LerpingWaterJoints[2] };
		endPoint.ParticleEffect = Particles(end, "WaterSplash");
		endPoint.ParticleBubblesInsideGlassEffect = Particles(group, "Bubbles", 0, -12, 0);
		endPoint.TextureScrollSpeed = 1;
		endPoint.MaxBottomXOffset = 2;
	}
}
