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
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		// The network lines that come before any other command set the device before the start.
		var before = new System.Collections.Generic.List<string>();
		string line, command;
		while ((line = input.ReadLine()) != null && ((command = line.Trim()) == "" || command.StartsWith("#") || command.StartsWith("network ")))
		{
			before.Add(line);
		}
		Boot.Start(() => before.ForEach(l => Commands.Run(l)));
		while (line != null && Commands.Run(line) && !Application.quitRequested)
		{
			line = input.ReadLine();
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

	/// <summary>Starts with the device set by before() ahead of the first frame; true once settled.</summary>
	public static bool Start(Action before = null)
	{
		Engine.Reset();
		before?.Invoke();
		Scenes.Register();
		Engine.LoadFirstScene(FirstScene);
		return Engine.RunUntil(() => Scenes.Settled(), 60f);
	}
}
