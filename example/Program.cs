// The start (not part of the game): `dotnet run --project example -- [commands-file]` opens the menu as the Unity player
// would, then runs the commands (from the file, else standard input), frames of 1/30 s in between.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] a_args)
	{
		Scenes.Start();
		Commands commands = new Commands();
		commands.Frame();
		TextReader input = a_args.Length > 0 ? File.OpenText(a_args[0]) : Console.In;
		for (string line; (line = input.ReadLine()) != null;)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!commands.Run(line, Console.Out)) break;
		}
		if (Simulation.QuitRequested) Console.WriteLine("(the game quit)");
		return 0;
	}
}
