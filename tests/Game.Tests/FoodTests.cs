// The food model and its physics, through FoodController and FoodDrag: food taken out
// of the fridge, dragged, combined, pinched apart, heated, limited and called on by tools.
using System.Globalization;
using System.Reflection;
using NativeBox2D;
using UnityEngine;
using Xunit;

public static class Table
{
	public static FoodController Food { get { return FoodController.Instance; } }

	/// <summary>"X Y": a screen point as a script line takes it.</summary>
	public static string Screen(float x, float y)
	{
		return x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>"X Y": the main camera's screen point of a world point.</summary>
	public static string At(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		return Screen(p.x, p.y);
	}

	/// <summary>
	/// Finger 1 presses the tray food at from, lifts it 1.5 up (off the tray) and moves it through
	/// the points of to, as script lines.
	/// </summary>
	public static string[] Lift(Vector3 from, params Vector3[] to)
	{
		string[] lines = new string[2 + to.Length];
		lines[0] = "press 1 " + At(from);
		lines[1] = "move 1 " + At(from + Vector3.up * 1.5f);
		for (int i = 0; i < to.Length; i++) lines[2 + i] = "move 1 " + At(to[i]);
		return lines;
	}

	static int nextId = 1000;

	/// <summary>A whole food of that blueprint (0 tomato, 1 carrot, 2 bread), its origin id unique.</summary>
	public static FoodInstance Whole(int blueprint)
	{
		return new FoodInstance(Scene.Blueprints[blueprint], ++nextId, true);
	}

	/// <summary>A food on the table at x; more blueprints are joined to the first.</summary>
	public static FoodGameObject Put(float x, params int[] blueprints)
	{
		FoodGameObject first = null;
		foreach (int b in blueprints) {
			FoodInstance instance = Whole(b);
			FoodGameObject fgo = Food.CreateTableFood(instance, null, new Vector3(x, 2, 0), 0, Scene.FoodLayer);
			if (first == null) first = fgo;
			else Food.AttachFoodToFood(first.Instance, instance, new Vector2(x, 2), 0);
			x += 2.5f;
		}
		return first;
	}

	/// <summary>
	/// A new scene with the shelf opened and closed once (else, the
	/// first time in a run, it opens by itself while food lies on the table).
	/// </summary>
	public static void Begin(System.Action setup = null)
	{
		Play.Start(setup);
		Play.More("wait 0.2", "press 9 @ShelfHandle", "release 9", "wait 0.5", "press 9 @ShelfHandle", "release 9", "wait 0.5");
		Assert.True(ShelfController.Instance.IsClosed);
	}

	/// <summary>Pulls that food out of the fridge, lets it go above x and closes the fridge.</summary>
	public static FoodGameObject Take(string name, float x)
	{
		if (FridgeController.Instance.IsClosed) Play.More("press 9 @FridgeHandle", "release 9", "wait 1");
		Vector2 spawner = Script.ScreenPoint("Fridge" + name);
		Play.More("press 9 @Fridge" + name, "move 9 " + Screen(spawner.x + 60, spawner.y));
		FoodGameObject taken = Food.activeFood[Food.activeFood.Count - 1].Object;
		Assert.Equal(name, taken.Instance.OriginBlueprint.name);
		Play.More("move 9 " + At(new Vector3(x, 4, 0)), "wait 1.5", "release 9", "wait 0.2", "press 9 @FridgeHandle", "release 9", "wait 1.5");
		return taken;
	}

	/// <summary>
	/// A tomato with a carrot held on it until it swells, let go: the tomato's root. (Food stays left
	/// of the shelf; the character would eat a tomato held long, but ignores carrots.)
	/// </summary>
	public static FoodGameObject Combine(out string output)
	{
		Begin();
		FoodGameObject tomato = Take("Tomato", -8), carrot = Take("Carrot", -2);
		output = Play.More("press 1 " + At(carrot.trans.position), "wait 0.1", "move 1 " + At(tomato.trans.position + Vector3.right * 1.5f), "wait 2");
		Assert.True(carrot.attaching);
		output += Play.More("release 1", "wait 1");
		return tomato;
	}

	public static FoodInstance Joined(FoodInstance root)
	{
		return root.AttachmentPoints[0].connectedPoint.ownerInstance;
	}

	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
	}
}

public class FoodTests
{
	[Fact]
	public void ADraggedFoodFollowsTheFingerThenFallsAndRestsOnTheTable()
	{
		Table.Begin();
		FoodGameObject carrot = Table.Take("Carrot", -6);
		Assert.InRange(carrot.trans.position.y, 0.7f, 1.55f);
		Play.More("press 1 " + Table.At(carrot.trans.position), "wait 0.1");
		Assert.True(carrot.drag.Dragging());
		Play.More("move 1 " + Table.At(new Vector3(-2, 6, 0)), "wait 1");
		// Held a little above the finger.
		Assert.InRange(carrot.trans.position.x, -2.3f, -1.7f);
		Assert.InRange(carrot.trans.position.y, 6f, 7.2f);
		Play.More("release 1", "wait 2");
		Assert.False(carrot.drag.Dragging());
		Assert.InRange(carrot.trans.position.y, 0.7f, 1.55f);
	}

	[Fact]
	public void FoodFallsThroughFoodButNotThroughTheTable()
	{
		Table.Begin();
		FoodGameObject tomato = Table.Take("Tomato", -6);
		FoodGameObject bread = Table.Take("Bread", tomato.trans.position.x);
		Assert.InRange(bread.trans.position.y, 0.9f, 1.2f);
		Assert.InRange(bread.trans.position.x - tomato.trans.position.x, -1.5f, 1.5f);
		System.IntPtr table = B2D.GetFixtureList(Script.Find("Table").GetComponent<B2DBody>().body);
		Assert.False(Table.Food.OnContactFilter(tomato.Instance.FixtureList, bread.Instance.FixtureList));
		Assert.True(Table.Food.OnContactFilter(tomato.Instance.FixtureList, table));
	}

	[Fact]
	public void APieceHeldOnAnotherSwellsAndJoinsItWhenLetGo()
	{
		string output;
		FoodGameObject tomato = Table.Combine(out output);
		Assert.Contains("sound FoodStartScaleAttachment\nsound FoodAttached\n", output);
		Assert.DoesNotContain("sound FoodCancelScaleAttachment", output);
		Assert.Single(Table.Food.activeFood);
		Assert.Equal(2, tomato.Instance.RootCountInstances());
		ParticleEffect effect = ParticleHub.Instance.CombineEffect;
		Assert.True(effect.particleSystem.isPlaying && effect.trans.position.x > tomato.trans.position.x);
	}

	[Fact]
	public void JoiningMovesThePieceOntoTheRootsObjectAndBody()
	{
		FoodInstance tomato = Table.Combine(out _).Instance;
		FoodInstance carrot = Table.Joined(tomato);
		Assert.Null(carrot.Object);
		Assert.Same(tomato, carrot.rootFoodInstance);
		Assert.Same(tomato.AttachmentPoints[0], carrot.AttachmentPoints[0].connectedPoint);
		Assert.Equal(tomato.GetB2DBody(), B2D.GetBody(carrot.FixtureList));
		Assert.Same(carrot, tomato.Object.FindFoodInstanceForCollider(carrot.attachmentCollider));

		Assert.Same(carrot, tomato.DettachAttachment(tomato.AttachmentPoints[0], null, null));
		Assert.Empty(tomato.AttachmentPoints);
		Assert.Same(carrot, carrot.rootFoodInstance);
		Assert.Null(carrot.attachmentCollider);
		Assert.Equal(carrot.GetB2DBody(), B2D.GetBody(carrot.FixtureList));
		Assert.NotEqual(tomato.GetB2DBody(), carrot.GetB2DBody());
		Assert.Equal(2, Table.Food.activeFood.Count);
	}

	[Fact]
	public void ASecondFingerPinchesACombinedPieceApart()
	{
		FoodGameObject tomato = Table.Combine(out _);
		Vector3 carrot = Table.Joined(tomato.Instance).GetColliderPos();
		Play.More("press 1 " + Table.At(tomato.colBox.bounds.center), "wait 0.1", "press 2 " + Table.At(carrot), "wait 0.1");
		Assert.True(tomato.drag.HasAllTouches());
		Play.More("move 2 " + Table.At(carrot + Vector3.right), "move 2 " + Table.At(carrot + Vector3.right * 3), "wait 1");
		Assert.Equal(2, Table.Food.activeFood.Count);
		foreach (FoodInstance piece in Table.Food.activeFood) {
			Assert.Equal(1, piece.RootCountInstances());
			Assert.True(piece.Object.drag.Dragging());
		}
		FoodInstance split = Table.Food.activeFood.Find(f => f != tomato.Instance);
		Assert.True(split.Object.trans.position.x > tomato.trans.position.x + 2f);
	}

	// The tomato, at x = -8, has the carrot joined on its right and bread on its upper left; the
	// second finger pulls the bread away and the bread, not the carrot, comes off.
	[Fact]
	public void ASecondFingerPullsOffTheNeighbourItHolds()
	{
		FoodGameObject tomato = Table.Combine(out _);
		FoodGameObject bread = Table.Take("Bread", -2);
		Play.More("press 1 " + Table.At(bread.colBox.bounds.center), "wait 0.1", "move 1 " + Table.At(tomato.trans.position + new Vector3(-1, 1, 0)), "wait 2");
		Assert.True(bread.attaching);
		Play.More("release 1", "wait 1");
		Assert.Equal(3, tomato.Instance.RootCountInstances());
		Vector3 middle = tomato.colBox.bounds.center, held = bread.Instance.GetColliderPos();
		Play.More("press 1 " + Table.At(middle), "wait 0.1", "press 2 " + Table.At(held), "wait 0.1");
		Play.More("move 2 " + Table.At(held + (held - middle).normalized * 3), "wait 1");
		Assert.Equal(new[] { "Tomato", "Bread" }, Table.Food.activeFood.ConvertAll(f => f.OriginBlueprint.name));
		Assert.Equal("Carrot", Table.Joined(tomato.Instance).OriginBlueprint.name);
	}

	[Fact]
	public void ANewSceneLeavesOnlyItsOwnContactFilter()
	{
		Play.Run("wait 0.1");
		Play.Run("wait 0.1");
		System.Delegate filter = (System.Delegate)typeof(B2D).GetField("onContactFilter", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		Assert.Same(Table.Food, Assert.Single(filter.GetInvocationList()).Target);
	}

	[Fact]
	public void AHeatedPieceSmokesAndCoolsFasterWhileMovedFastAnyWay()
	{
		Table.Begin();
		ToolRootController.Instance.AllowFoodSmoke = true;
		FoodGameObject carrot = Table.Take("Carrot", -2);
		carrot.Instance.ApplyToolEffect(1f, ToolEffect.FRYING, null);
		Play.More("wait 1");
		Assert.True(ParticleHub.Instance.FoodSmoke.particleSystem.isPlaying);
		Assert.InRange(carrot.Instance.Heat, 0.79f, 0.81f);
		Play.More("press 1 " + Table.At(carrot.trans.position), "wait 0.3", "move 1 " + Table.At(new Vector3(-13, 1.5f, 0)));
		int fast = 0;
		for (int i = 0; i < 30; i++) {
			float heat = carrot.Instance.Heat;
			Play.More("wait 0.016");
			Vector2 v = carrot.drag.GetLinearVelocity();
			float rate = (heat - carrot.Instance.Heat) / Time.deltaTime;
			if (v.x < -6f && v.y < 5f) {
				fast++;
				Assert.InRange(rate, 0.69f, 0.71f);
			}
		}
		Assert.True(fast > 10);
	}

	[Fact]
	public void FoodPastTheTableLimitFallsAway()
	{
		Table.Begin(() => SimplyLimiter.Instance.DefaultFilter.MaxFoodAmount = 2);
		FoodGameObject tomato = Table.Take("Tomato", -10), carrot = Table.Take("Carrot", -6);
		Assert.False(tomato.falling);
		Table.Take("Bread", -2);
		Assert.True(tomato == null || tomato.falling);
		Play.More("wait 3");
		Assert.True(tomato == null);
		Assert.Equal(new[] { "Carrot", "Bread" }, Table.Food.activeFood.ConvertAll(f => f.OriginBlueprint.name));
	}

	[Fact]
	public void AToolHoldingOneOriginDropsTheOlderOne()
	{
		Table.Begin();
		ToolRootController.Instance.MaxFoodOriginsOnTool = 1;
		FoodGameObject tomato = Table.Take("Tomato", -10);
		Table.Take("Carrot", -4);
		Play.More("wait 3");
		Assert.True(tomato == null);
		Assert.Equal("Carrot", Table.Food.activeFood[0].OriginBlueprint.name);
	}

	// The carrot, flung to the right, lands about x = 3.5: on a plate or metal slab lying there, or
	// on the table, which is one of the walls.
	[Theory]
	[InlineData(Box2DCollisionLayers.plate, "FoodHitPlate")]
	[InlineData(Box2DCollisionLayers.metal, "FoodHitMetal")]
	[InlineData(Box2DCollisionLayers.wall, "FoodHitWall")]
	public void FoodFlungOntoAPlateMetalOrAWallPlaysThatSound(Box2DCollisionLayers layer, string sound)
	{
		Table.Begin();
		FoodGameObject carrot = Table.Take("Carrot", -8);
		if (layer != Box2DCollisionLayers.wall) {
			GameObject slab = new GameObject("Slab");
			slab.transform.position = new Vector3(3.5f, 0.5f, 0);
			B2DBody body = slab.AddComponent<B2DBody>();
			body.type = BodyType.STATIC_BODY;
			body.UserData = (int)layer;
			slab.AddComponent<B2DShape>().size = new Vector2(6, 1);
		}
		Play.More("press 1 " + Table.At(carrot.colBox.bounds.center), "wait 0.1", "move 1 " + Table.At(new Vector3(-8, 5, 0)), "wait 1");
		string output = Play.More("move 1 " + Table.At(new Vector3(2, 1.8f, 0)), "wait 0.15", "release 1", "wait 1");
		Assert.Contains("sound " + sound + "\n", output);
	}

	[Fact]
	public void TheCallsOfToolsActOnTheFood()
	{
		Table.Begin();
		FoodGameObject tomato = Table.Take("Tomato", -8), bread = Table.Take("Bread", -3);
		tomato.StartFloat(Scene.ShelfLayer);
		tomato.FloatTo(new Vector3(-2, 6, 0));
		Play.More("wait 1");
		Assert.Equal(Scene.ShelfLayer, tomato.gameObject.layer);
		Assert.True(Vector3.Distance(tomato.trans.position, new Vector3(-2, 6, 0)) < 0.05f);
		tomato.StopFloat();
		Play.More("wait 1");
		Assert.False(tomato.floating);
		Assert.Same(tomato.Instance, Table.Food.activeFood[1]);

		tomato.StartFloat();
		tomato.Freeze();
		tomato.StopFloat();
		Assert.True(tomato.floating);

		bread.StartFloat();
		Table.Call(bread, "Shrink", new Vector3(-1, 7, 0));
		Play.More("wait 1");
		Assert.True(Vector3.Distance(bread.trans.position, new Vector3(-1, 7, 0)) < 0.05f);
		Assert.True(((Vector3)typeof(FoodGameObject).GetField("renderScale", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bread)).x < 0.1f);

		FoodGameObject carrot = Table.Take("Carrot", -12);
		Table.Call(carrot, "PushBody", new Vector2(0, 300));
		Play.More("wait 0.1");
		Assert.True(carrot.drag.GetLinearVelocity().y > 3f);
		Play.More("wait 2");
		carrot.FallDown();
		Assert.True(carrot.falling);
		Play.More("wait 3");
		Assert.True(carrot == null);
	}
}
