// The difficulty of the next clue along the streak.
public class DifficultyManager : Singleton<DifficultyManager>
{
	public void CheckForInvalidDifficulty() { }
	public int GetDifficulty(int i_ClueNumber) { return 0; }
}
