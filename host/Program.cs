// The start: stands in for Unity's player, which loads the launcher scene and runs the player loop.
using System;
using System.IO;
using EngineRuntime;

public static class Program
{
	public static int Main(string[] args)
	{
		string saveFolder = Environment.GetEnvironmentVariable("JEOPARDY_SAVE_DIR");
		Player.PersistentDataPath = string.IsNullOrEmpty(saveFolder) ? Path.Combine(Directory.GetCurrentDirectory(), ".save") : saveFolder;

		Launcher launcher = new Launcher();
		launcher.Start();
		Console.Write(launcher.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string screen = launcher.Execute(line);
			if (screen == null)
			{
				break;
			}
			Console.WriteLine("> " + line.Trim());
			Console.Write(screen);
		}
		if (line == null)
		{
			// The input ended without "quit": the game still leaves as it does on quit
			Player.Quit();
		}
		return 0;
	}
}
