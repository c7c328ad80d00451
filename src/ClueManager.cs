// The clues of the events: the global pool and each event's own clues.
public class ClueManager : Singleton<ClueManager>
{
	public bool m_TOCLoaded;

	public void Restart() { }
	public GameDataManager.Question GetAClueForAnEvent(string i_EventID, int i_Difficulty) { return null; }
	public GameDataManager.Question getClueForEvent(string i_EventID, int i_ClueID) { return null; }
	public void preloadCluesForEvent(string i_EventID, int[] i_ClueIDs) { }
}
