// The start: builds the scene, plays the script named on the command line and prints its status
// lines (and the stand-in's "sound" lines) as it goes. Exits 1 when a script threw.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length != 1) {
			Console.Error.WriteLine("usage: Example SCRIPT");
			return 2;
		}
		Scene.Build();
		Script.Run(File.ReadAllLines(args[0]), Console.Out);
		return Host.Exceptions.Count == 0 ? 0 : 1;
	}
}
