using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The player's record (lives, swaps, scores per event, tutorials, Facebook data), the friends' records and the leaderboard rows.
public class PlayerDataManager : Singleton<PlayerDataManager>
{
	public class PlayerInfos
	{
		public class PlayerEventInfos
		{
			public string m_EventID = string.Empty;
			public int m_EventScore;
			public int m_EventTieBreaker;
			public int m_BestStreak;
			public int m_SumOfStreak;
			public int m_Medal;
			public int m_Rank;
			public bool m_Completed;
		}

		public string m_FacebookID = string.Empty;
		public string m_PlayerID = string.Empty;
		public string m_FirstName = string.Empty;
		public string m_LastName = string.Empty;
		public string m_PicLink = string.Empty;
		public string m_PlayerHandle = string.Empty;
		public string m_City = string.Empty;
		public string m_LastEventPlayed = string.Empty;
		public string m_PlayerRank = string.Empty;
		public Texture2D m_ProfilePic;
		public bool m_PlayerExist;
		public ArrayList m_SwrveIDs = new ArrayList();
		public long m_LocationID = -1;
		public double m_Latitude;
		public double m_Longitude;

		public int m_LifeAmount;
		public DateTime m_LifeTime;
		public int m_SkipAmount;
		public bool m_SkipAds;

		public int m_BestSoloGame;
		public int m_BestTeamGame;
		public int m_ChallengesWon;
		public int m_ChallengesLost;
		public int m_EventCompleted;
		public int m_LifetimeCluesCorrect;
		public int m_CluesSinceLastAd;

		public int m_TutorialGroup;
		public int m_LastTutorialIndex;
		public bool m_SingleTutorialDone;
		public int m_FacebookLogCount;
		public bool m_FacebookRegistred;
		public bool m_LocationRegistred;
		public bool m_HasLinkedLocalAccountToFacebook;

		public List<PlayerEventInfos> m_EventInfos = new List<PlayerEventInfos>();

		public PlayerInfos() { }
		public PlayerInfos(PlayerInfos i_Other) { }

		public void SetSavedInfos(JSONObject i_Record) { }
		public void SetFBInfos(Dictionary<string, object> i_Infos) { }
		public void SetLocationInfos(Dictionary<string, object> i_Infos) { }
		public void ConsumeLife(int i_Amount) { }
		public void AddLife(int i_Amount) { }
		public void AddSkip(Sony.Analytics.SwapEarnedLocationType i_Location, int i_Amount = 1) { }
		public void ConsumeSkip() { }
		public string GetSwapAmountAsString() { return m_SkipAmount.ToString(); }
		public int GetCurrentEventBestScore() { return 0; }
		public void SetBestScore(int i_Score) { }
		public int GetAverageStreak() { return 0; }
		public PlayerEventInfos GetPlayerEventInfos(string i_EventID) { return null; }
		public int GetRank(string i_EventID) { return 0; }
		public bool HasUserPlayedEvent(string i_EventID) { return false; }
		public bool HasUserCompletedEvent(string i_EventID) { return false; }
		public bool CheckForEventCompleted(EventManager.Event i_Event) { return false; }
	}

	public PlayerInfos m_MyPlayerInfos = new PlayerInfos();
	public List<PlayerInfos> m_FriendsInfos = new List<PlayerInfos>();
	public List<PlayerInfos> m_LeaderBoardInfos = new List<PlayerInfos>();
	public List<PlayerInfos> m_LeaderBoardFriendsInfos = new List<PlayerInfos>();
	public List<PlayerInfos> m_LeaderboardRelayInfos = new List<PlayerInfos>();

	public Action<int> m_LifeFullCallback;
	public Action<int> m_LifeAddedCallback;
	public Action<int> m_LifeConsumedCallback;
	public Action m_SwapsChangedCallback;
	public bool m_PlayerDataFetched;

	public PlayerInfos GetFriendFromFacebookID(string i_FacebookID) { return null; }
	public PlayerInfos.PlayerEventInfos GetPlayerInfoForEvent(string i_EventID) { return null; }
	public void ReOrderFriendsSolo() { }
	public void UpdateLives() { }
}
