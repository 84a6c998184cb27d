// The engine's part: what the engine's scene and prefabs would hold, built in code with blank
// placeholder art (flat meshes, silent clips, named animation clips) and plain inspector values.
// Each area has its own file (Scene.*.cs). Objects are built inactive, their fields set, then
// activated, as the engine loads a scene; the tools are prefabs that the tool loader brings in.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	// The GUI camera draws layer 8 and the tray camera 9; food is on 10 (floating over the shelf
	// on 11); food and glass shadows fall on 13, the table.
	public const int GuiLayer = 8, TrayLayer = 9, FoodLayer = 10, ShelfLayer = 11, TableLayer = 13;

	/// <summary>The foods of the fridge, one spawner each.</summary>
	public static FoodBlueprint[] Blueprints;

	static GameObject[] roots = new GameObject[0];

	/// <summary>
	/// Builds the scene on a 1024x768 screen: the world is the plane z = 0 seen by the main camera
	/// from (0, 5, -20), the table's top at y = 0, walls at x = -15.5 and 15.5. The first frame
	/// starts it: the tool loader brings in the character view.
	/// </summary>
	public static void Build()
	{
		Screen.width = 1024;
		Screen.height = 768;
		roots = new GameObject[0];
		Blueprints = new FoodBlueprint[] {
			Blueprint("Tomato", FoodType.TOMATO, 6),
			Blueprint("Carrot", FoodType.CARROT, 3),
			Blueprint("Bread", FoodType.BREAD, 4),
		};

		Cameras();
		Services();
		Table();
		Tray();

		foreach (GameObject root in roots) {
			root.SetActive(true);
		}
	}

	static void Cameras()
	{
		GameObject main = Root("Main Camera", 0, 5, -20);
		main.tag = "MainCamera";
		main.AddComponent<Camera>().cullingMask = ~(1 << GuiLayer | 1 << TrayLayer);
		main.AddComponent<GameCamera>();

		GameObject tray = Root("TrayCamera", 0, 5, -20);
		tray.AddComponent<Camera>().cullingMask = 1 << TrayLayer;
		tray.AddComponent<TrayCamera>();
		tray.AddComponent<CullableCamera>();

		// The GUI lives apart, around (200, 0, 0), out of the main camera's view.
		GameObject gui = Root("GuiCamera", 200, 0, -10);
		gui.AddComponent<Camera>().cullingMask = 1 << GuiLayer;
		gui.AddComponent<GuiCamera>();
	}

	static void Services()
	{
		Root("SimplyTouch").AddComponent<SimplyTouch>();
		Root("SimplyAudio").AddComponent<SimplyAudio>();
		Sounds(Root("GameAudioHub").AddComponent<GameAudioHub>(), 0.5f);

		ParticleHub particles = Root("ParticleHub").AddComponent<ParticleHub>();
		foreach (FieldInfo f in typeof(ParticleHub).GetFields()) {
			if (f.FieldType != typeof(ParticleEffect)) continue;
			GameObject effect = Host.Prefab(f.Name);
			effect.AddComponent<ParticleSystem>();
			f.SetValue(particles, effect.AddComponent<ParticleEffect>());
		}

		Root("SimplyLimiter").AddComponent<SimplyLimiter>();
		Root("GameController").AddComponent<GameController>();
		Root("B2DWorld").AddComponent<B2DWorld>();

		ToolLoader loader = Root("ToolLoader").AddComponent<ToolLoader>();
		loader.Tools = new GameObject[] { CharacterView(), Juicer(), Oven() };

		// The GUI: a fade over the whole view and the tray button on the right edge, where the
		// closed shelf shows below it.
		GameObject gui = Root("GUI", 200, 0, 0);
		GUIController guiController = gui.AddComponent<GUIController>();
		GameObject fade = Child(gui, "FadeQuad", 0, 0, 1);
		FadeQuad fadeQuad = fade.AddComponent<FadeQuad>();
		fadeQuad.LerpTime = 0.5f;
		GameObject fadePlane = Child(fade, "FadePlane");
		Rend(fadePlane, "Fade");
		fadeQuad.FadeTransforms = new Transform[] { fadePlane.transform };
		guiController.FadeQuad = fadeQuad;
		GameObject button = Child(gui, "TrayButton", 6.8f, -0.8f, 0);
		Box(button, 1.5f, 1.5f, 0.5f);
		Rend(button, "TrayButton");
		guiController.trayButton = button.AddComponent<GUIButton>();
		Layer(gui, GuiLayer);

		FoodController food = Root("FoodController").AddComponent<FoodController>();
		food.FoodPrefab = FoodPrefab();
		food.FoodNoZMaterial = Mat("FoodNoZ");
		food.FoodFrontMaterial = Mat("FoodFront");
		food.FoodFrontTex2Material = Mat("FoodFrontTex2");
		food.FoodBackMaterial = Mat("FoodBack");
		food.ShadowMaterial = Mat("Shadow");
		food.ShadowMesh = ShadowQuad();
		food.FoodEatCurve = Curve(0, 1);
		food.FoodEatScaleCurve = Curve(0, 1);
		food.FoodSelectPopScaleCurve = Curve(1, 0);
		food.FoodEatTime = 0.5f;
		food.FoodLayer = FoodLayer;
		food.SmallScreenFilter = new DeviceLockFilter();
	}

	/// <summary>A piece of food: the object FoodGameObject.Start and Init read.</summary>
	static GameObject FoodPrefab()
	{
		GameObject food = Host.Prefab("Food");
		FoodGameObject fgo = food.AddComponent<FoodGameObject>();
		// A hot piece moved faster than this cools at the fast rate.
		fgo.CoolDownVelocity = 5;
		food.AddComponent<FoodBody>().UserData = (int)Box2DCollisionLayers.food;
		FoodShape shape = food.AddComponent<FoodShape>();
		shape.friction = 0.5f;
		food.AddComponent<BoxCollider>();
		food.AddComponent<FoodDrag>();
		food.AddComponent<FoodShadow>();
		GameObject trayShadow = Child(food, "TrayShadow");
		fgo.TrayShadowRenderer = Rend(trayShadow, "TrayShadow");
		fgo.TrayShadowRenderer.enabled = false;
		Layer(food, FoodLayer);
		return food;
	}

	/// <summary>The table (its top at y = 0), the walls at the view's sides, and their markers.</summary>
	static void Table()
	{
		GameObject table = Root("Table", 0, -5, 0);
		Box(table, 60, 10, 20);
		StaticBody(table, Box2DCollisionLayers.wall);
		table.AddComponent<B2DShape>();
		table.layer = TableLayer;

		WallBody(Root("LeftWall", -16.5f, 15, 0));
		WallBody(Root("RightWall", 16.5f, 15, 0));
		Root("GroundMarker").AddComponent<GroundMarker>();
		Root("LeftWallMarker", -15.5f, 0, 0).AddComponent<LeftWallMarker>();
		Root("RightWallMarker", 15.5f, 0, 0).AddComponent<RightWallMarker>();
	}

	static void WallBody(GameObject wall)
	{
		StaticBody(wall, Box2DCollisionLayers.wall);
		wall.AddComponent<B2DShape>().size = new Vector2(2, 50);
	}

	/// <summary>A flat regular polygon of that many sides (radius 1.5) as display and hull mesh.</summary>
	static FoodBlueprint Blueprint(string name, FoodType type, int sides)
	{
		FoodBlueprint blueprint = ScriptableObject.CreateInstance<FoodBlueprint>();
		blueprint.name = name;
		blueprint.Type = type;
		blueprint.Texture = new Assets.Scripts.PMode.ProxyTexture();
		blueprint.DisplayMesh = Polygon(name, sides, 1.5f);
		blueprint.HullMesh = Polygon(name + "Hull", sides, 1.5f);
		return blueprint;
	}

	/// <summary>
	/// The shadows' mesh: a unit quad hanging below its origin (x -0.5..0.5, y -1..0), so that a y
	/// scale stretches it downward.
	/// </summary>
	static Mesh ShadowQuad()
	{
		Mesh mesh = new Mesh();
		mesh.name = "Shadow";
		mesh.vertices = new Vector3[] { new Vector3(-0.5f, -1f, 0), new Vector3(0.5f, -1f, 0), new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0) };
		mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		return mesh;
	}

	static Mesh Polygon(string name, int sides, float radius)
	{
		Vector3[] vertices = new Vector3[sides + 1];
		Vector2[] uv = new Vector2[sides + 1];
		Vector3[] normals = new Vector3[sides + 1];
		Color32[] colors = new Color32[sides + 1];
		int[] triangles = new int[sides * 3];
		uv[0] = new Vector2(0.5f, 0.5f);
		for (int i = 0; i <= sides; i++) {
			if (i > 0) {
				float a = (i - 1) * 2f * Mathf.PI / sides + Mathf.PI / sides;
				vertices[i] = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * radius;
				uv[i] = new Vector2(0.5f + Mathf.Cos(a) * 0.5f, 0.5f + Mathf.Sin(a) * 0.5f);
				triangles[(i - 1) * 3] = 0;
				triangles[(i - 1) * 3 + 1] = i % sides + 1;
				triangles[(i - 1) * 3 + 2] = i;
			}
			normals[i] = new Vector3(0, 0, -1);
			colors[i] = new Color32(255, 255, 255, 255);
		}
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.normals = normals;
		mesh.colors32 = colors;
		mesh.triangles = triangles;
		return mesh;
	}

	// Building blocks

	/// <summary>A top-level scene object, inactive until Build ends.</summary>
	static GameObject Root(string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.localPosition = new Vector3(x, y, z);
		Array.Resize(ref roots, roots.Length + 1);
		roots[roots.Length - 1] = go;
		return go;
	}

	static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static BoxCollider Box(GameObject go, float width, float height, float depth)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, depth);
		return box;
	}

	static MeshRenderer Rend(GameObject go, string material)
	{
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = Mat(material);
		return renderer;
	}

	static Material Mat(string name)
	{
		return new Material(Shader.Find(name));
	}

	static ParticleSystem Particles(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
	{
		return Child(parent, name, x, y, z).AddComponent<ParticleSystem>();
	}

	static B2DBody StaticBody(GameObject go, Box2DCollisionLayers layer)
	{
		B2DBody body = go.AddComponent<B2DBody>();
		body.type = NativeBox2D.BodyType.STATIC_BODY;
		body.UserData = (int)layer;
		return body;
	}

	/// <summary>A straight curve from (0, from) to (1, to).</summary>
	static AnimationCurve Curve(float from, float to)
	{
		return new AnimationCurve(new Keyframe(0, from, to - from, to - from), new Keyframe(1, to, to - from, to - from));
	}

	static void Layer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) {
			Layer(child.gameObject, layer);
		}
	}

	static void AddClips(Animation animation, params AnimationClip[] clips)
	{
		foreach (AnimationClip clip in clips) {
			animation.AddClip(clip, clip.name);
		}
	}

	/// <summary>Each SAEffect field of the target gets a silent clip of that length named after the field.</summary>
	static void Sounds(object target, float length)
	{
		foreach (FieldInfo f in target.GetType().GetFields()) {
			if (f.FieldType == typeof(SAEffect)) {
				SAEffect effect = new SAEffect();
				effect.Clips = new AudioClip[] { new AudioClip(f.Name, length) };
				f.SetValue(target, effect);
			}
		}
	}
}
