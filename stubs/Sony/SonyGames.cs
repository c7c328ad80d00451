// Stand-in for the publisher's Swrve wrapper: records the named events it is given.
using System.Collections.Generic;

public class SonyGames : Singleton<SonyGames>
{
	public readonly List<KeyValuePair<string, Dictionary<string, string>>> m_NamedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public void SwrveNamedEvent(string name, Dictionary<string, string> payload = null)
	{
		m_NamedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(name, payload));
	}

	public static void SendClueResponseEvent(int clueNumber, GameDataManager.RESPONSE_TYPE response, GameDataManager.GAME_TYPE gameType)
	{
		Instance.SwrveNamedEvent("clue_response", new Dictionary<string, string> { { "clue", clueNumber.ToString() }, { "response", response.ToString() }, { "gameType", gameType.ToString() } });
	}
}
