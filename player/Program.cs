// The start: does what Unity does for the game and no more. It builds the app's first scene, runs
// frames, builds each scene that the code loads, and takes commands, one a line, from a script
// file or standard input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public static class Program
{
	public static int Main(string[] args)
	{
		Boot.Start();
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null && Commands.Run(line) && !Application.quitRequested)
		{
		}
		Engine.Reset();
		return 0;
	}
}

/// <summary>
/// Starts the app as a phone would: the first scene, then frames until start-up settles.
/// </summary>
public static class Boot
{
	public const string FirstScene = "PageSelect";

	public static void Start()
	{
		Engine.Reset();
		Scenes.Register();
		Engine.LoadFirstScene(FirstScene);
		Engine.RunUntil(() => Scenes.Settled(), 60f);
	}
}
