// Builds the example's scene and plays scripts on it, as the start does. The engine is static, so
// the tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	/// <summary>
	/// A new scene, its random numbers repeatable; setup runs before its first frame, as inspector
	/// values would.
	/// </summary>
	public static void Start(Action setup = null)
	{
		Host.Reset();
		UnityEngine.Random.InitState(1);
		Script.Reset();
		Scene.Build();
		if (setup != null) setup();
	}

	/// <summary>
	/// Plays the lines on the running scene and returns what it printed; fails when a script threw.
	/// </summary>
	public static string More(params string[] lines)
	{
		string printed = Printed(output => Script.Run(lines, output));
		Assert.True(Host.Exceptions.Count == 0, "a script threw: " + (Host.Exceptions.Count > 0 ? Host.Exceptions[0].ToString() : ""));
		return printed;
	}

	/// <summary>What the action printed.</summary>
	public static string Printed(Action<TextWriter> action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			action(output);
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	/// <summary>
	/// The rest of the status line that starts with that label ("character" gives "IDLE IdleClip");
	/// empty while the status has no such line (a tool not loaded yet).
	/// </summary>
	public static string Shown(string label)
	{
		foreach (string line in More("status").Split('\n')) {
			if (line.StartsWith(label + " ")) return line.Substring(label.Length + 1);
		}
		return "";
	}

	/// <summary>Plays the lines on a new scene.</summary>
	public static string Run(params string[] lines)
	{
		Start();
		return More(lines);
	}
}
