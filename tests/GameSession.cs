using System;
using System.IO;
using EngineRuntime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the game through the start (host/Launcher), in a fresh save folder; typed commands return the screen.
public sealed class GameSession : IDisposable
{
	public readonly Launcher Launcher = new Launcher();
	public readonly string SaveFolder;

	public GameSession(bool i_Offline = false, string i_SaveFolder = null)
	{
		SaveFolder = i_SaveFolder ?? Path.Combine(Path.GetTempPath(), "jeopardy-test-" + Guid.NewGuid().ToString("N"));
		Player.Reset();
		Player.PersistentDataPath = SaveFolder;
		Player.Offline = i_Offline;
		GameConstants.strings["TUTORIAL_GROUP_CHANCES"] = "100-100"; // every new player in group 0, as the remote config may set it
		Launcher.Start();
	}

	// Runs the commands in order; returns the screen after the last one (null once the game has quit).
	public string Do(params string[] i_Commands)
	{
		string screen = Launcher.Screen();
		foreach (string command in i_Commands)
		{
			screen = Launcher.Execute(command);
		}
		return screen;
	}

	// The name of the button of a right (or a wrong) answer to the clue shown.
	public static string AnswerButton(bool i_Right)
	{
		return "BtnAnswer" + GameDataManager.Instance.m_CurrentQuestion.m_AnswersChoice.FindIndex(a => a.m_IsCorrect == i_Right);
	}

	public void Dispose()
	{
		Player.Reset();
		Player.Offline = false;
	}
}
