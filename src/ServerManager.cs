using DaltaZo;
using UnityEngine;

// The wait and error overlays around server calls, and saving the player.
public class ServerManager : Singleton<ServerManager>
{
	public void StartLoad()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ServerWaitOverlay);
	}

	public void EndLoad()
	{
		ServerWaitOverlay overlay = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ServerWaitOverlay) as ServerWaitOverlay;
		if (overlay != null)
		{
			overlay.CloseWindow();
		}
	}

	public void LogError(string i_Code, string i_Message)
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ServerErrorOverlay);
		(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ServerErrorOverlay) as ServerErrorOverlay).SetError(i_Code, i_Message);
	}

	public void LogNoConnectionError(string i_Code, string i_Message)
	{
		EndLoad();
		LogError(i_Code, i_Message);
	}

	// The player's record lives on the server (the local blocks are saved when the application leaves).
	public void SaveGame()
	{
		Singleton<ServerData>.Instance.SavePlayer(null);
	}

	// The legacy command API (BaseCommand) has no server any more: the game's calls go through ServerData.
	public void SendRequest(JSONObject i_Request)
	{
		Debug.LogError("ServerManager: no server for the command " + i_Request.Print(false));
	}
}
