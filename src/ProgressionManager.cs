/*
 * Tracks the player's rank as an index into an ordered rank list, plus a count of wins since the
 * last promotion; each win can move the index up by one.
 */
using UnityEngine;

public class ProgressionManager : Singleton<ProgressionManager>
{
	[System.Serializable]
	public class Ranking
	{
		public string m_RankName;
		public int m_WinToNextRank;
	}

	public System.Collections.Generic.List<Ranking> m_AllRanking;
	
	[HideInInspector] public int m_CurrentRanking = 0;
	[HideInInspector] public int m_LastRanking = 0;
	
	[HideInInspector] public int m_GameWonsSinceLevelUp = 0;

	public string GetCurrentRankingName()
	{
		return m_AllRanking[m_CurrentRanking].m_RankName;
	}

	public float GetCurrentRankingProgressions()
	{
		// The result is the fraction toward the next rank, so 3 wins against a threshold of 5
		// gives 0.6.
		return m_GameWonsSinceLevelUp / (float)m_AllRanking[m_CurrentRanking].m_WinToNextRank;
	}

	public void ResetRanking()
	{
		m_GameWonsSinceLevelUp = 0;
		m_CurrentRanking = 0;
	}

	public void GameWon()
	{
		++m_GameWonsSinceLevelUp;

		// Promotion stops at the last rank, so wins keep counting there and progress can rise
		// above 1.
		if(m_GameWonsSinceLevelUp >= m_AllRanking[m_CurrentRanking].m_WinToNextRank && m_CurrentRanking < m_AllRanking.Count - 1)
		{
			++m_CurrentRanking;
			m_GameWonsSinceLevelUp = 0;
		}
	}
}
