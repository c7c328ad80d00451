/*
 * Holds the local player's record, the friends' records and the leaderboard rows, and regenerates
 * lives over time. Awake asks ServerData for the player's record, with OnPlayerLoaded as the
 * answer. Until that answer arrives UpdateLives does nothing; a player who is not found is given
 * starting lives, swaps and a tutorial group and is then saved. PlayerInfos changes lives and
 * swaps and reports each change through the manager's callback fields, which other code sets.
 * Records arrive as player-storage JSON, as Graph replies or as leaderboard replies, each with its
 * own reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using DRAVATRO.MiniJSON;
using UnityEngine;

// The player's record (lives, swaps, scores per event, tutorials, Facebook data), the friends' records and the leaderboard rows.
public class PlayerDataManager : Singleton<PlayerDataManager>
{
	/// <summary>
	/// One player's record, used for the local player as well as for friends and leaderboard rows,
	/// where most fields stay at their defaults.
	/// </summary>
	public class PlayerInfos
	{
		/// <summary>
		/// One event's results, found by m_EventID.
		/// </summary>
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
		/// <summary>
		/// When the next life is due. DateTime.MaxValue freezes regeneration: UpdateLives skips the
		/// record and ConsumeLife leaves the timer alone.
		/// </summary>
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

		/// <summary>
		/// Copies every public instance field by reflection, assigning references, so the copy
		/// shares m_EventInfos, m_SwrveIDs and m_ProfilePic with the original; adding to either
		/// list changes both.
		/// </summary>
		public PlayerInfos(PlayerInfos i_Other)
		{
			foreach (FieldInfo field in typeof(PlayerInfos).GetFields())
			{
				field.SetValue(this, field.GetValue(i_Other));
			}
		}

		// The record as the player storage keeps it: each field under its own name, the event infos as a list of records.
		public void SetSavedInfos(JSONObject i_Record)
		{
			ReadSavedFields(this, i_Record);
			JSONObject eventInfos = i_Record.GetField("m_EventInfos");
			if (eventInfos != null)
			{
				// The list is replaced only when the record has the field; otherwise the existing
				// event infos are kept.
				m_EventInfos = new List<PlayerEventInfos>();
				foreach (JSONObject savedEventInfos in eventInfos.list)
				{
					PlayerEventInfos infos = new PlayerEventInfos();
					ReadSavedFields(infos, savedEventInfos);
					m_EventInfos.Add(infos);
				}
			}
		}

		/// <summary>
		/// Sets each public field of the target whose name is in the record and whose type is
		/// primitive, string or DateTime. Other types, such as lists, textures and enums, and
		/// absent or null entries leave the field as it was. For example, {"m_LifeAmount":3} prints
		/// "3", which converts to int 3; DateTime fields expect round-trip text. Text that does not
		/// convert throws.
		/// </summary>
		private static void ReadSavedFields(object i_Target, JSONObject i_Record)
		{
			foreach (FieldInfo field in i_Target.GetType().GetFields())
			{
				JSONObject value = i_Record.GetField(field.Name);
				if (value == null || value.IsNull || !(field.FieldType.IsPrimitive || field.FieldType == typeof(string) || field.FieldType == typeof(DateTime)))
				{
					continue;
				}

				string text = value.type == JSONObject.Type.STRING ? value.str : value.Print(false);
				field.SetValue(i_Target, field.FieldType == typeof(DateTime)
					? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
					: Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
			}
		}

		// A Graph reply for "me" or a friend: id, names, picture and location.
		public void SetFBInfos(Dictionary<string, object> i_Infos)
		{
			m_FacebookID = ServerData.ReadField(i_Infos, "id", m_FacebookID);
			m_FirstName = ServerData.ReadField(i_Infos, "first_name", m_FirstName);
			m_LastName = ServerData.ReadField(i_Infos, "last_name", m_LastName);

			Dictionary<string, object> picture = ServerData.ReadField<Dictionary<string, object>>(i_Infos, "picture", null);
			// The picture URL sits two levels down, under picture, then data, then url.
			m_PicLink = ServerData.ReadField(ServerData.ReadField<Dictionary<string, object>>(picture, "data", null), "url", m_PicLink);

			Dictionary<string, object> location = ServerData.ReadField<Dictionary<string, object>>(i_Infos, "location", null);
			m_LocationID = ServerData.ReadField(location, "id", m_LocationID);
			m_City = ServerData.ReadField(location, "name", m_City);
		}

		// A Graph reply for the player's location page.
		public void SetLocationInfos(Dictionary<string, object> i_Infos)
		{
			Dictionary<string, object> location = ServerData.ReadField<Dictionary<string, object>>(i_Infos, "location", null);
			m_City = ServerData.ReadField(location, "city", m_City);
			m_Latitude = ServerData.ReadField(location, "latitude", m_Latitude);
			m_Longitude = ServerData.ReadField(location, "longitude", m_Longitude);
		}

		// Spending from full lives starts the wait for the next one, unless the timer is frozen (DateTime.MaxValue).
		public void ConsumeLife(int i_Amount)
		{
			// The wait starts only when lives were full beforehand. While lives are below the
			// maximum, UpdateLives is already counting toward the next one, and resetting the time
			// would push that back. For example, at 5 of 5 lives with a 600 s timer, spending one
			// sets m_LifeTime to now plus 600 s.
			if (m_LifeAmount >= Singleton<LifeManager>.Instance.m_MaxLife && m_LifeTime != DateTime.MaxValue)
			{
				m_LifeTime = Singleton<GameplayManager>.Instance.GetCurrentTime().AddSeconds(Singleton<LifeManager>.Instance.m_LifeTimerSec);
			}
			// Clamped at 0, yet the callback still receives the amount asked for.
			m_LifeAmount = Mathf.Max(0, m_LifeAmount - i_Amount);

			if (Singleton<PlayerDataManager>.Instance.m_LifeConsumedCallback != null)
			{
				Singleton<PlayerDataManager>.Instance.m_LifeConsumedCallback(i_Amount);
			}
		}

		public void AddLife(int i_Amount)
		{
			m_LifeAmount += i_Amount;

			// Only one callback fires: the full one when the new total reaches the maximum, else
			// the added one. The total is not capped here, so a pack can push lives above
			// m_MaxLife.
			Action<int> callback = m_LifeAmount >= Singleton<LifeManager>.Instance.m_MaxLife ? Singleton<PlayerDataManager>.Instance.m_LifeFullCallback : Singleton<PlayerDataManager>.Instance.m_LifeAddedCallback;
			if (callback != null)
			{
				callback(i_Amount);
			}
		}

		public void AddSkip(Sony.Analytics.SwapEarnedLocationType i_Location, int i_Amount = 1)
		{
			// Swaps have no upper bound; every change, even a clamped one, reports through the
			// manager's m_SwapsChangedCallback.
			m_SkipAmount += i_Amount;
			SwapsChanged();
		}

		public void ConsumeSkip()
		{
			m_SkipAmount = Mathf.Max(0, m_SkipAmount - 1);
			SwapsChanged();
		}

		private void SwapsChanged()
		{
			if (Singleton<PlayerDataManager>.Instance.m_SwapsChangedCallback != null)
			{
				Singleton<PlayerDataManager>.Instance.m_SwapsChangedCallback();
			}
		}

		public string GetSwapAmountAsString() { return m_SkipAmount.ToString(); }

		public int GetCurrentEventBestScore()
		{
			PlayerEventInfos infos = GetPlayerEventInfos(Singleton<EventManager>.Instance.m_CurrentEvent.m_ID);
			return infos != null ? infos.m_BestStreak : 0;
		}

		public void SetBestScore(int i_Score)
		{
			// Creates the event's record if needed and overwrites m_BestStreak even with a lower
			// score; only the solo record keeps a maximum.
			GetOrAddPlayerEventInfos(Singleton<EventManager>.Instance.m_CurrentEvent.m_ID).m_BestStreak = i_Score;
			if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.SOLO)
			{
				m_BestSoloGame = Mathf.Max(m_BestSoloGame, i_Score);
			}
		}

		public int GetAverageStreak()
		{
			if (m_EventInfos.Count == 0)
			{
				return 0;
			}

			int sum = 0;
			foreach (PlayerEventInfos infos in m_EventInfos)
			{
				sum += infos.m_BestStreak;
			}
			// Integer division rounds down: best streaks of 3, 4 and 4 give 11 / 3 = 3.
			return sum / m_EventInfos.Count;
		}

		public PlayerEventInfos GetPlayerEventInfos(string i_EventID)
		{
			// Returns the first record with that id, or null.
			return m_EventInfos.Find(infos => infos.m_EventID == i_EventID);
		}

		public PlayerEventInfos GetOrAddPlayerEventInfos(string i_EventID)
		{
			PlayerEventInfos infos = GetPlayerEventInfos(i_EventID);
			if (infos == null)
			{
				infos = new PlayerEventInfos();
				infos.m_EventID = i_EventID;
				m_EventInfos.Add(infos);
			}
			return infos;
		}

		public int GetRank(string i_EventID)
		{
			PlayerEventInfos infos = GetPlayerEventInfos(i_EventID);
			return infos != null ? infos.m_Rank : 0;
		}

		public bool HasUserPlayedEvent(string i_EventID) { return GetPlayerEventInfos(i_EventID) != null; }

		public bool HasUserCompletedEvent(string i_EventID)
		{
			PlayerEventInfos infos = GetPlayerEventInfos(i_EventID);
			return infos != null && infos.m_Completed;
		}

		// Done with an event: its gold target reached.
		public bool CheckForEventCompleted(EventManager.Event i_Event)
		{
			PlayerEventInfos infos = GetPlayerEventInfos(i_Event.m_ID);
			// The gold target must be positive, so an event with target 0 never counts as done.
			// With a target of 20, a sum of 20 is done and 19 is not.
			return infos != null && i_Event.m_GoldTarget > 0 && infos.m_SumOfStreak >= i_Event.m_GoldTarget;
		}
	}

	public PlayerInfos m_MyPlayerInfos = new PlayerInfos();
	public List<PlayerInfos> m_FriendsInfos = new List<PlayerInfos>();
	public List<PlayerInfos> m_LeaderBoardInfos = new List<PlayerInfos>();
	public List<PlayerInfos> m_LeaderBoardFriendsInfos = new List<PlayerInfos>();
	public List<PlayerInfos> m_LeaderboardRelayInfos = new List<PlayerInfos>();

	/// <summary>
	/// PlayerInfos calls these on the manager instance, so they fire for changes to any record,
	/// friends' records included.
	/// </summary>
	public Action<int> m_LifeFullCallback;
	public Action<int> m_LifeAddedCallback;
	public Action<int> m_LifeConsumedCallback;
	public Action m_SwapsChangedCallback;
	public bool m_PlayerDataFetched;

	/// <summary>
	/// Keeps UpdateLives idle until ServerData has answered, so a record that has not loaded yet
	/// does not regenerate.
	/// </summary>
	private bool m_PlayerLoaded;

	public override void Awake()
	{
		base.Awake();
		Singleton<ServerData>.Instance.GetMyPlayerInfos(OnPlayerLoaded);
	}

	private void Update()
	{
		UpdateLives();
	}

	// A player the storage does not know starts with the new user's lives and swaps, in a tutorial group drawn by the chances "A-B" (percent).
	private void OnPlayerLoaded(bool i_Found)
	{
		// Set before the branch, so regeneration starts whether or not the player was found.
		m_PlayerLoaded = true;
		if (i_Found)
		{
			return;
		}

		m_MyPlayerInfos.m_LifeAmount = GameConstants.ints["NEW_USER_LIVES"];
		m_MyPlayerInfos.m_SkipAmount = GameConstants.ints["NEW_USER_SWAPS"];
		// With m_LifeTime at now, a new player below the maximum gets the first regenerated lives
		// on the next Update.
		m_MyPlayerInfos.m_LifeTime = Singleton<GameplayManager>.Instance.GetCurrentTime();

		string[] chances = GameConstants.strings["TUTORIAL_GROUP_CHANCES"].Split('-');
		int roll = UnityEngine.Random.Range(0, 100);
		// The two numbers are cumulative thresholds for a roll from 0 to 99. With "30-60", rolls
		// 0–29 give group 0, rolls 30–59 give group 1, and the rest give group 2, which is 30%,
		// 30% and 40%.
		m_MyPlayerInfos.m_TutorialGroup = roll < int.Parse(chances[0]) ? 0 : (roll < int.Parse(chances[1]) ? 1 : 2);
		Singleton<ServerManager>.Instance.SaveGame();
	}

	public PlayerInfos GetFriendFromFacebookID(string i_FacebookID)
	{
		return m_FriendsInfos.Find(friend => friend.m_FacebookID == i_FacebookID);
	}

	public PlayerInfos.PlayerEventInfos GetPlayerInfoForEvent(string i_EventID)
	{
		return m_MyPlayerInfos.GetOrAddPlayerEventInfos(i_EventID);
	}

	public void ReOrderFriendsSolo()
	{
		// Highest solo record first.
		m_FriendsInfos.Sort((a, b) => b.m_BestSoloGame.CompareTo(a.m_BestSoloGame));
	}

	// Rows of a leaderboard reply, best first: the score is shown as the row's solo record, the rank is 0-based.
	public void SetLeaderboardRows(List<PlayerInfos> i_Rows, string i_Reply)
	{
		// Cleared first, so a null reply or one that is not a JSON list leaves the rows empty.
		i_Rows.Clear();
		List<object> rows = i_Reply != null ? Json.Deserialize(i_Reply) as List<object> : null;
		if (rows == null)
		{
			return;
		}

		foreach (object row in rows)
		{
			Dictionary<string, object> record = row as Dictionary<string, object>;
			PlayerInfos infos = new PlayerInfos();
			infos.m_PlayerID = ServerData.ReadField(record, "playerId", string.Empty);
			infos.m_FacebookID = ServerData.ReadField(record, "facebookId", string.Empty);
			infos.m_PlayerHandle = ServerData.ReadField(record, "handle", string.Empty);
			infos.m_FirstName = ServerData.ReadField(record, "firstName", string.Empty);
			infos.m_LastName = ServerData.ReadField(record, "lastName", string.Empty);
			infos.m_BestSoloGame = ServerData.ReadField(record, "score", 0);
			infos.m_PlayerRank = ServerData.ReadField(record, "rank", 0).ToString();
			i_Rows.Add(infos);
		}
	}

	// Lives come back LIVES_REGEN_AMOUNT at a time every period of LifeManager, up to its maximum.
	public void UpdateLives()
	{
		int maxLife = Singleton<LifeManager>.Instance.m_MaxLife;
		if (!m_PlayerLoaded || Singleton<OptionsManager>.Instance.DisableOfflineLives || m_MyPlayerInfos.m_LifeTime == DateTime.MaxValue || m_MyPlayerInfos.m_LifeAmount >= maxLife)
		{
			return;
		}

		DateTime timeNow = Singleton<GameplayManager>.Instance.GetCurrentTime();
		int lifeAdded = 0;
		// Each passed period adds a batch and moves m_LifeTime one period on, keeping it as the
		// due time of the next life. For example, with a maximum of 5, 2 lives, a regen amount of
		// 1, a 600 s period and a due time 25 minutes ago, three periods pass and 3 lives are
		// added.
		while (m_MyPlayerInfos.m_LifeAmount + lifeAdded < maxLife && m_MyPlayerInfos.m_LifeTime <= timeNow)
		{
			// Capped so the total never passes the maximum.
			lifeAdded = Mathf.Min(lifeAdded + GameConstants.ints["LIVES_REGEN_AMOUNT"], maxLife - m_MyPlayerInfos.m_LifeAmount);
			m_MyPlayerInfos.m_LifeTime = m_MyPlayerInfos.m_LifeTime.AddSeconds(Singleton<LifeManager>.Instance.m_LifeTimerSec);
		}

		if (lifeAdded > 0)
		{
			// One AddLife for the whole catch-up, so listeners get a single callback with the
			// total.
			m_MyPlayerInfos.AddLife(lifeAdded);
		}
	}
}
