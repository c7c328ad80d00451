using System;
using System.IO;
using EngineRuntime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the game through the start (host/Launcher), in a fresh save folder; typed commands return the screen.
public sealed class GameSession : IDisposable
{
	// This test run's save folders, under one folder that the run empties first.
	static readonly string s_Root = CreateRoot();

	public readonly Launcher Launcher = new Launcher();
	public readonly string SaveFolder;

	static string CreateRoot()
	{
		// The static root is made once per test process, so leftovers from an earlier run are
		// deleted before any session starts.
		string root = Path.Combine(Path.GetTempPath(), "jeopardy-tests");
		if (Directory.Exists(root))
		{
			Directory.Delete(root, true);
		}
		return root;
	}

	public GameSession(bool i_Offline = false, string i_SaveFolder = null)
	{
		SaveFolder = i_SaveFolder ?? NewSaveFolder();
		// Player is static and shared by all sessions, which is why the assembly runs its tests
		// one at a time.
		Player.Reset();
		Player.PersistentDataPath = SaveFolder;
		Player.Offline = i_Offline;
		GameConstants.strings["TUTORIAL_GROUP_CHANCES"] = "100-100"; // every new player in group 0, as the remote config may set it
		Launcher.Start();
	}

	public static string NewSaveFolder()
	{
		return Path.Combine(s_Root, Guid.NewGuid().ToString("N"));
	}

	// Runs the commands in order; returns the screen after the last one (null once the game has quit).
	public string Do(params string[] i_Commands)
	{
		// With no commands, the current screen is returned.
		string screen = Launcher.Screen();
		foreach (string command in i_Commands)
		{
			// Each command's screen replaces the last, so only the final one comes back.
			screen = Launcher.Execute(command);
		}
		return screen;
	}

	public static PlayerDataManager.PlayerInfos Me { get { return PlayerDataManager.Instance.m_MyPlayerInfos; } }

	// The name of the button of a right (or a wrong) answer to the clue shown.
	public static string AnswerButton(bool i_Right)
	{
		// Takes the first matching answer; if none matches, the index is -1 and the name becomes
		// BtnAnswer-1.
		return "BtnAnswer" + GameDataManager.Instance.m_CurrentQuestion.m_AnswersChoice.FindIndex(a => a.m_IsCorrect == i_Right);
	}

	public void Dispose()
	{
		// Static Player state is cleared so the next session starts from nothing.
		Player.Reset();
		Player.Offline = false;
		Player.Push = null;
	}
}
