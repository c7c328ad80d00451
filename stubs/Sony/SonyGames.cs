// Stand-in for the publisher's Swrve wrapper: records the named events it is given.
using System.Collections.Generic;

public class SonyGames : Singleton<SonyGames>
{
	public void SwrveNamedEvent(string name, Dictionary<string, string> payload = null) { }
	public static void SendClueResponseEvent(int clueNumber, GameDataManager.RESPONSE_TYPE response, GameDataManager.GAME_TYPE gameType) { }
}
