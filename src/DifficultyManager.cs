using System.Collections.Generic;

// The difficulty of the next clue along the streak.
public class DifficultyManager : Singleton<DifficultyManager>
{
	// The "BASE" curve of CLUE_DIFFICULTY: one difficulty step every few clues, from 0.
	public const int CLUES_PER_DIFFICULTY = 5;

	private List<int> m_ValidDifficulties = new List<int>();

	// Keeps the difficulties the current event still has clues for.
	public void CheckForInvalidDifficulty()
	{
		EventManager.Event currentEvent = Singleton<EventManager>.Instance.m_CurrentEvent;
		List<GameDataManager.Question> clues = currentEvent.m_EventQuestionList.Count > 0 ? currentEvent.m_EventQuestionList : Singleton<GameDataManager>.Instance.m_AvailableQuestions;

		m_ValidDifficulties.Clear();
		foreach (GameDataManager.Question clue in clues)
		{
			if (!m_ValidDifficulties.Contains(clue.m_Difficulty))
			{
				m_ValidDifficulties.Add(clue.m_Difficulty);
			}
		}
		m_ValidDifficulties.Sort();
	}

	// The curve's difficulty for that clue (1 = the first), or the nearest valid one below it, else the lowest valid one.
	public int GetDifficulty(int i_ClueNumber)
	{
		int difficulty = System.Math.Max(0, i_ClueNumber - 1) / CLUES_PER_DIFFICULTY;
		if (m_ValidDifficulties.Count == 0 || m_ValidDifficulties.Contains(difficulty))
		{
			return difficulty;
		}

		int below = m_ValidDifficulties.FindLast(valid => valid < difficulty);
		return m_ValidDifficulties.Exists(valid => valid < difficulty) ? below : m_ValidDifficulties[0];
	}
}
