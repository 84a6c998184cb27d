// The engine's part: runs fixed 1/60 s frames and feeds them touches from a script, one command a
// line (# starts a comment):
//   press F X Y / move F X Y / release F   finger F at screen point X Y (pixels, origin bottom
//                                           left); each runs one frame
//   wait S                                  runs round(S * 60) frames
//   tool NAME                               the tool loader loads that tool
//   status                                  prints the status
// "@name" stands for "X Y": the screen point of the active scene object of that name, seen by the
// camera that draws its layer (the GUI camera, the tray camera, else the main camera).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Script
{
	const float FrameTime = 1f / 60f;

	// The fingers down, as the engine's touches of the next frame.
	static readonly List<Touch> fingers = new List<Touch>();

	/// <summary>Lifts every finger without a frame (for a new scene).</summary>
	public static void Reset()
	{
		fingers.Clear();
	}

	public static void Run(IEnumerable<string> lines, TextWriter output)
	{
		foreach (string raw in lines) {
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0]) {
				case "press":
					Touch touch = new Touch();
					touch.fingerId = int.Parse(w[1]);
					touch.position = Point(w);
					touch.phase = TouchPhase.Began;
					fingers.Add(touch);
					Frame();
					break;
				case "move":
					Set(int.Parse(w[1]), TouchPhase.Moved, Point(w));
					Frame();
					break;
				case "release":
					Set(int.Parse(w[1]), TouchPhase.Ended, null);
					Frame();
					break;
				case "wait":
					int frames = Mathf.RoundToInt(Number(w[1]) * 60f);
					for (int i = 0; i < frames; i++) Frame();
					break;
				case "tool":
					ToolLoader.Instance.LoadTool(w[1]);
					break;
				case "status":
					Status(output);
					break;
				default:
					throw new FormatException("unknown command: " + line);
			}
		}
	}

	static void Set(int finger, TouchPhase phase, Vector2? position)
	{
		int i = fingers.FindIndex(t => t.fingerId == finger);
		if (i < 0) throw new InvalidOperationException("finger " + finger + " is not down");
		Touch touch = fingers[i];
		if (position.HasValue) {
			touch.position = position.Value;
		}
		touch.phase = phase;
		fingers[i] = touch;
	}

	// One frame with the fingers; then an ended finger is gone and the others rest.
	static void Frame()
	{
		Host.SetTouches(fingers.ToArray());
		Host.Frame(FrameTime);
		fingers.RemoveAll(t => t.phase == TouchPhase.Ended);
		for (int i = 0; i < fingers.Count; i++) {
			Touch touch = fingers[i];
			touch.phase = TouchPhase.Stationary;
			fingers[i] = touch;
		}
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static Vector2 Point(string[] w)
	{
		return w[2].StartsWith("@") ? ScreenPoint(w[2].Substring(1)) : new Vector2(Number(w[2]), Number(w[3]));
	}

	/// <summary>The active scene object of that name.</summary>
	public static GameObject Find(string name)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
			if (t.name == name) return t.gameObject;
		}
		throw new ArgumentException("no active object " + name);
	}

	/// <summary>Where the object of that name is on the screen.</summary>
	public static Vector2 ScreenPoint(string name)
	{
		GameObject go = Find(name);
		Camera camera = Camera.main;
		foreach (MonoBehaviour owner in new MonoBehaviour[] { GuiCamera.Instance, TrayCamera.Instance }) {
			Camera c = owner.GetComponent<Camera>();
			if ((c.cullingMask & 1 << go.layer) != 0) camera = c;
		}
		return camera.WorldToScreenPoint(go.transform.position);
	}

	// Status

	static void Status(TextWriter o)
	{
		o.WriteLine("time " + F(Time.time));
		ToolRootController tool = ToolRootController.Instance;
		o.WriteLine("tool " + (tool != null ? tool.ToolType.ToString() : "none"));
		if (FridgeController.Instance != null) o.WriteLine("fridge " + OpenOrClosed(FridgeController.Instance.IsClosed));
		if (ShelfController.Instance != null) o.WriteLine("shelf " + OpenOrClosed(ShelfController.Instance.IsClosed));
		if (TrayController.Instance != null) o.WriteLine("tray " + OpenOrClosed(TrayController.Instance.IsClosed));

		FoodController food = FoodController.Instance;
		if (food != null && food.activeFood != null) {
			foreach (FoodInstance instance in food.activeFood) {
				FoodGameObject fgo = instance.Object;
				if (fgo == null) continue;
				Vector3 p = fgo.transform.position;
				o.WriteLine("food " + instance.OriginBlueprint.name + " " + instance.OriginBlueprint.Type
					+ " pieces " + instance.RootCountInstances() + " at " + F(p.x) + " " + F(p.y)
					+ (fgo.drag != null && fgo.drag.Dragging() ? " dragging" : "")
					+ (fgo.floating ? " floating" : "") + (fgo.eating ? " eating" : ""));
			}
		}

		CharacterController character = CharacterController.Instance;
		if (character != null) o.WriteLine("character " + character.state + " " + Playing(character));

		Liquid liquid = UnityEngine.Object.FindObjectOfType<Liquid>();
		if (food != null) {
			Liquid.LiquidState s = liquid != null ? liquid.state : food.LiquidState;
			Color c = s.colorTarget;
			o.WriteLine("glass fill " + F(s.filledPercent) + " water " + F(s.waterPercent)
				+ " colour " + F(c.r) + " " + F(c.g) + " " + F(c.b) + " " + F(c.a));
		}

		if (JuicerController.Instance != null) o.WriteLine("juicer " + JuicerController.Instance.state);

		EggClock clock = UnityEngine.Object.FindObjectOfType<EggClock>();
		if (clock != null) {
			string clip = "still";
			foreach (AnimationClip c in new AnimationClip[] { clock.StartClip, clock.CountDownClip, clock.RingClip }) {
				if (clock.animation.IsPlaying(c.name)) clip = c.name;
			}
			o.WriteLine("eggclock " + clip);
		}
	}

	static string OpenOrClosed(bool closed)
	{
		return closed ? "closed" : "open";
	}

	// The character's clip of the greatest weight.
	static string Playing(CharacterController character)
	{
		string playing = "none";
		float weight = 0f;
		foreach (FieldInfo f in typeof(CharacterController).GetFields()) {
			AnimationClip clip = f.GetValue(character) as AnimationClip;
			if (clip == null) continue;
			AnimationState state = character.animation[clip.name];
			if (state != null && state.enabled && state.weight > weight) {
				playing = clip.name;
				weight = state.weight;
			}
		}
		return playing;
	}

	static string F(float f)
	{
		return f.ToString("0.00", CultureInfo.InvariantCulture);
	}
}
