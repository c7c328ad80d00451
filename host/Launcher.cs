// The start: what Unity's player does with the launcher scene, driven by typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DaltaZo;
using EngineRuntime;
using UnityEngine;

public class Launcher
{
	/// <summary>
	/// Length of one player step in seconds: Start runs one such step, and wait passes it to
	/// Player.Run along with the requested seconds.
	/// </summary>
	public const float FrameStep = 1f / 30f;

	/// <summary>
	/// How many entries of Player.OpenedUrls Screen has already printed, so each opened URL is
	/// listed only once across calls.
	/// </summary>
	private int m_UrlsShown;

	// Creates the launcher scene's object and runs the first frame.
	public void Start()
	{
		new GameObject("ApplicationLauncher").AddComponent<ApplicationManager>();
		Player.Step(FrameStep);
	}

	// Runs one typed command; returns the screen after it, or null once the game has quit.
	public string Execute(string i_Line)
	{
		// Split into at most two parts, the command and everything after it, so a button name can
		// contain spaces; the remainder can still start with spaces, hence the Trim below.
		string[] words = i_Line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0].ToLowerInvariant() : string.Empty;
		string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
		string note = null;
		switch (command)
		{
			case "wait":
				float seconds;
				if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					return "usage: wait SECONDS\n";
				}
				Player.Run(seconds, FrameStep);
				break;
			case "click":
				List<string> target = new List<string>(argument.Split(' '));
				// A last word of left or right gives 0.1 or 0.9 and is dropped; any other last
				// word gives 0.5 and stays in the name. For "click Play 2 left", across is 0.1 and
				// the target becomes Play 2.
				float across = target[target.Count - 1] == "left" ? 0.1f : target[target.Count - 1] == "right" ? 0.9f : 0.5f;
				if (across != 0.5f)
				{
					target.RemoveAt(target.Count - 1);
				}
				int nth;
				// A trailing number is taken as the index only when a word of the name stays
				// before it: "click Play 2" gives Play with nth 2, while "click 3" clicks a button
				// named 3 with nth 0.
				if (target.Count > 1 && int.TryParse(target[target.Count - 1], out nth))
				{
					target.RemoveAt(target.Count - 1);
				}
				else
				{
					nth = 0;
				}
				if (!Player.Click(string.Join(" ", target), across, nth))
				{
					note = "no active button named '" + string.Join(" ", target) + "'" + (nth > 0 ? " (number " + nth + ")" : string.Empty);
				}
				break;
			case "back":
				Player.PressBack();
				break;
			case "network":
				if (argument != "off" && argument != "on")
				{
					return "usage: network off|on\n";
				}
				Player.Offline = argument == "off";
				break;
			case "screen":
				break;
			case "quit":
				Player.Quit();
				return null;
			default:
				return "commands: wait SECONDS, click NAME [N] [left|right], back, network off|on, screen, quit\n";
		}
		// Checked after each command that ran, so a quit requested while it ran ends the session
		// as the quit command does.
		if (Player.QuitRequested)
		{
			Player.Quit();
			return null;
		}
		return (note != null ? note + "\n" : string.Empty) + Screen();
	}

	// The open windows, each with the texts of its active text components and the buttons it offers.
	public string Screen()
	{
		StringBuilder screen = new StringBuilder();
		if (WindowManager.Exists())
		{
			foreach (Transform child in WindowManager.Instance.m_WindowRoot)
			{
				Window window = child.GetComponent<Window>();
				if (window == null || !child.gameObject.activeInHierarchy)
				{
					continue;
				}
				screen.Append("[").Append(child.name).Append("]\n");
				foreach (string text in Player.Texts(child.gameObject))
				{
					// Line breaks inside a text become " / ", so each text stays on one indented
					// line under its window's name.
					screen.Append("  ").Append(text.Replace("\n", " / ")).Append('\n');
				}
				List<string> buttons = Player.Buttons(child.gameObject);
				if (buttons.Count > 0)
				{
					screen.Append("  buttons: ").Append(string.Join(", ", buttons)).Append('\n');
				}
			}
		}
		// Only URLs added since the previous call are listed.
		for (; m_UrlsShown < Player.OpenedUrls.Count; ++m_UrlsShown)
		{
			screen.Append("opened: ").Append(Player.OpenedUrls[m_UrlsShown]).Append('\n');
		}
		return screen.ToString();
	}
}
