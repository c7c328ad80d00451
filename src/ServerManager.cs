using DaltaZo;

// The wait and error overlays around server calls, and saving the player.
public class ServerManager : Singleton<ServerManager>
{
	public void StartLoad() { }
	public void EndLoad() { }
	public void LogError(string i_Code, string i_Message) { }
	public void LogNoConnectionError(string i_Code, string i_Message) { }
	public void SaveGame() { }
	public void SendRequest(JSONObject i_Request) { }
}
