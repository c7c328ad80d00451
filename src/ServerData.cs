/*
 * Routes the game's server traffic through two serialized components, one for player storage and
 * one for game services, and adapts their replies for callers. Each public request stores the
 * caller's callback in a field kept for that operation, then issues the service call with a
 * private callback. That private callback updates local player or game data where needed and then
 * forwards to the stored callback. Each operation has one slot, so a repeated request issued
 * before the first reply replaces the stored callback, and both replies reach the newer one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using DRAVATRO.MiniJSON;

public class ServerData : Singleton<ServerData>
{
	#region PROPERTIES
	
	//--------------------------------------
	// Serializable Private Members
	//-------------------------------------- 

	[SerializeField] 
	private JeopardyDashGameServices 		dynamoGameServices;
	
	[SerializeField] 
	private JeopardyDashPlayerDataStorage 	dynamoPlayerStorage;

	/// <summary>
	/// Exposes the player-storage component directly, without the callback wrapping below.
	/// </summary>
	public JeopardyDashPlayerDataStorage Dynamo
	{
		get
		{
			return dynamoPlayerStorage;
		}
	}
	
	#endregion

	#region PUBLIC METHODS
	
	//--------------------------------------
	// Callbacks
	//--------------------------------------
	private System.Action<bool> onMergeFacebookPlayerComplete          = null;
	/// <summary>
	/// One slot per operation holds the caller's callback until the matching private callback runs;
	/// leaderboardId likewise carries the event ID from GetRank to GetRankCallback.
	/// </summary>
	private System.Action<bool> onSavePlayerComplete                   = null;
	private System.Action<bool> onGetMyPlayerInfosComplete             = null;
	private System.Action       onUpdateClueStatsComplete	           = null;
	private System.Action       onGetMyGamesComplete       	           = null;
	private System.Action       onGetRankComplete                      = null;
	private string              leaderboardId                          = null;
	
	//------------
	// LEADERBOARD
	//------------
	private System.Action<bool, string, bool> onGetTeamLeaderboardComplete        = null;
	/// <summary>
	/// The four-argument forms also carry whether the reply is a friends leaderboard, which the
	/// short-circuit in GetFriendLeaderboard sets to true.
	/// </summary>
	private System.Action<bool, string, bool, bool> onGetLeaderboardComplete      = null;
	private System.Action<bool, string, bool, bool> onGetFriendLeaderboardComplete= null;
	private System.Action<bool, string, bool> onGetLeaderboardSurroundingComplete = null;

	/// <summary>
	/// Unlike the other leaderboard requests, takes the score and tie-breaker directions from the
	/// caller instead of reading them from the event rules.
	/// </summary>
	public void GetTeamLeaderboard        	(   string eventId
												, System.Action<bool, string, bool> onComplete
												, string scoreDirection
												, string tieBreakerDirection
												, bool showLeaderBoardWindow)
	{
		// Add the callback
		onGetTeamLeaderboardComplete = onComplete;

		dynamoGameServices.GetTeamLeaderboard(GetTeamLeaderboardCallback, eventId, scoreDirection, tieBreakerDirection, showLeaderBoardWindow);
	}

	/// <summary>
	/// Loads the player stored under the current Facebook ID. If found, that record replaces the
	/// local infos; otherwise the local account is flagged as linked to Facebook. Either way the
	/// infos are then saved, and onCommandComplete receives the save result rather than the load
	/// result.
	/// </summary>
	public void MergeFacebookPlayer(System.Action<bool> onCommandComplete = null)
	{
		System.Action<bool, string> fetchPlayerCallback = (bool success, string fetchedPlayerData) =>
		{
			if (success)
			{
				PlayerDataManager.Instance.m_MyPlayerInfos.SetSavedInfos(JSONObject.Create(fetchedPlayerData));
			}
			else
			{
				PlayerDataManager.Instance.m_MyPlayerInfos.m_HasLinkedLocalAccountToFacebook = true;
			}
			SavePlayer(onCommandComplete);
		};
		dynamoPlayerStorage.LoadPlayerByFacebookId(fetchPlayerCallback, PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID);
	}

	private void GetTeamLeaderboardCallback(bool success, string info, bool showLeaderBoardWindow)
	{
		if (onGetTeamLeaderboardComplete != null)
		{
			onGetTeamLeaderboardComplete(success, info, showLeaderBoardWindow);
		}
	}
	
	
	/// <summary>
	/// Requests the leaderboard around the player's own position. It reads the stored event score
	/// and tie-breaker directly, without the completed check that GetScore applies, and passes them
	/// with the event's direction rules and the constant 10.
	/// </summary>
	public void GetLeaderboardSurrounding ( string eventId
	                                      , System.Action<bool, string, bool> onComplete
	                                      , bool showLeaderBoardWindow
	                                      ) 
	{
		// Add the callback
		onGetLeaderboardSurroundingComplete = onComplete;
		
		EventManager.Event currentEvent     = EventManager.Instance.GetEventFromID(eventId);
		
		string l_ScoreDirection 	        = currentEvent.m_EventRules.m_GoalDirection;
		string l_TieBreakerDirection        = currentEvent.m_EventRules.m_TieBreakersDirection;
		
		PlayerDataManager.PlayerInfos.PlayerEventInfos eventInfos 	= PlayerDataManager.Instance.m_MyPlayerInfos.GetPlayerEventInfos(eventId);
		int score = eventInfos.m_EventScore;
		int tieBreaker = eventInfos.m_EventTieBreaker;
		
		dynamoGameServices.GetLeaderboardSurrounding(GetLeaderboardSurroundingCallback, score, tieBreaker, currentEvent.m_ID, l_ScoreDirection, l_TieBreakerDirection, showLeaderBoardWindow, 10);
	}

	private void GetLeaderboardSurroundingCallback(bool success, string info, bool showLeaderBoardWindow)
	{
		if (onGetLeaderboardSurroundingComplete != null)
		{
			onGetLeaderboardSurroundingComplete(success, info, showLeaderBoardWindow);
		}
	}
	
	
	/// <summary>
	/// Passes an empty player ID list to the same service call that GetFriendLeaderboard gives its
	/// quoted list.
	/// </summary>
	public void GetLeaderboard            	(   string eventId
												, System.Action<bool, string, bool, bool> onComplete
												, bool showLeaderBoardWindow)
	{
		// Add the callback
		onGetLeaderboardComplete = onComplete;
		
		EventManager.Event currentEvent = EventManager.Instance.GetEventFromID(eventId);
		string l_ScoreDirection 	= currentEvent.m_EventRules.m_GoalDirection;
		string l_TieBreakerDirection 	= currentEvent.m_EventRules.m_TieBreakersDirection;
		
		dynamoGameServices.GetLeaderboard(GetLeaderboardCallback, showLeaderBoardWindow, eventId, l_ScoreDirection, l_TieBreakerDirection, string.Empty);
	}

	private void GetLeaderboardCallback(bool success, string info, bool isFriendsLb, bool showLeaderBoardWindow)
	{
		if (onGetLeaderboardComplete != null)
		{
			onGetLeaderboardComplete(success, info, isFriendsLb, showLeaderBoardWindow);
		}
	}
	
	
	/// <summary>
	/// Builds a comma-separated list of single-quoted player IDs and requests the leaderboard
	/// limited to it. The player's own ID is included only when GetScore is above zero, and friends
	/// with an empty ID are skipped. Example: own score 120, own ID A, friends B, empty and C gives
	/// 'A','B','C'; with score 0 it gives 'B','C'.
	/// </summary>
	public void GetFriendLeaderboard	(   string eventId
											, System.Action<bool, string, bool, bool> onComplete
											, bool showLeaderBoardWindow)
	{
		// Add the callback
		onGetFriendLeaderboardComplete = onComplete;

		string l_FriendsPlayerIds = string.Empty; 

		int score = GetScore(eventId);
		
		EventManager.Event currentEvent 	= EventManager.Instance.GetEventFromID(eventId);
		string l_ScoreDirection 	= currentEvent.m_EventRules.m_GoalDirection;
		string l_TieBreakerDirection 	= currentEvent.m_EventRules.m_TieBreakersDirection;

		if (Facebook.Unity.FB.IsLoggedIn)
		{
			if(score > 0)
			{
				l_FriendsPlayerIds 	= l_FriendsPlayerIds + "'" + PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID + "'";
			}

			for(int i = 0; i < PlayerDataManager.Instance.m_FriendsInfos.Count; i++)
			{
				if(PlayerDataManager.Instance.m_FriendsInfos[i].m_PlayerID != string.Empty)
				{
					// A comma is added only after something is already in the list, so the first
					// entry has no leading comma.
					if(!string.IsNullOrEmpty(l_FriendsPlayerIds))
					{
						l_FriendsPlayerIds += ",";
					}

					l_FriendsPlayerIds = l_FriendsPlayerIds + "'" + PlayerDataManager.Instance.m_FriendsInfos[i].m_PlayerID + "'";
				}
			}
			
			if(l_FriendsPlayerIds != string.Empty)
			{
				dynamoGameServices.GetLeaderboard(GetFriendLeaderboardCallback, showLeaderBoardWindow, eventId, l_ScoreDirection, l_TieBreakerDirection, l_FriendsPlayerIds);
				return;
			}
		}
		// Reached when the user is not logged in to Facebook or no ID was collected; the callback
		// runs synchronously with success false, null info and the friends flag set.
		GetFriendLeaderboardCallback(false, null, true, showLeaderBoardWindow);
	}

	private void GetFriendLeaderboardCallback(bool success, string info, bool isFriendsLb, bool showLeaderBoardWindow)
	{
		if (onGetFriendLeaderboardComplete != null)
		{
			onGetFriendLeaderboardComplete(success, info, isFriendsLb, showLeaderBoardWindow);
		}
	}

	public void SavePlayer(System.Action<bool> onCommandComplete = null)
	{
		onSavePlayerComplete = onCommandComplete;
		// The stored callback receives the storage component's success flag unchanged.
		dynamoPlayerStorage.SavePlayer(SavePlayerCompleteCallback);
	}

	private void SavePlayerCompleteCallback(bool success)
	{
		if (onSavePlayerComplete != null)
		{
			onSavePlayerComplete(success);
		}
	}

	/// <summary>
	/// Gets my player infos.
	/// </summary>
	/// <param name="onCommandComplete">On command complete.</param>
	public void GetMyPlayerInfos(System.Action<bool> onCommandComplete = null)
	{
		onGetMyPlayerInfosComplete = onCommandComplete;
		// Loads by Facebook ID when the user is logged in to Facebook, otherwise by the stored
		// player ID; both reply to GetMyPlayerInfosCallback.
		if (FacebookManager.Instance.IsUserLoggedIn())
		{
			dynamoPlayerStorage.LoadPlayerByFacebookId(GetMyPlayerInfosCallback, PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID);
		}
		else
		{ 
			dynamoPlayerStorage.LoadPlayerByPlayerId(GetMyPlayerInfosCallback);
		}
	}
	
	/// <summary>
	/// Applies fetched data only when the load succeeded and returned text, but always reports the
	/// success flag. A successful load with null data therefore reports true without changing the
	/// local infos.
	/// </summary>
	private void GetMyPlayerInfosCallback(bool success, string fetchedPlayerData)
	{
		if (success && fetchedPlayerData != null)
		{
			PlayerDataManager.Instance.m_MyPlayerInfos.SetSavedInfos(JSONObject.Create(fetchedPlayerData));
		}
		
		if (onGetMyPlayerInfosComplete != null)
		{
			onGetMyPlayerInfosComplete(success);
		}
	}

	/// <summary>
	/// Updates the clue stats.
	/// </summary>
	/// <param name="clueCorrect">Clue correct.</param>
	/// <param name="onComplete">On complete.</param>
	public void UpdateClueStats(string clueCorrect, System.Action onComplete = null)
	{
		// The question ID is read at call time, so this must be called while that question is
		// still current.
		int currentQuestionId = GameDataManager.Instance.m_CurrentQuestion.m_ID;

		// Add the callback
		onUpdateClueStatsComplete = onComplete;
		dynamoGameServices.UpdateClueStats(UpdateClueStatsCallback, currentQuestionId, clueCorrect);

	}

	/// <summary>
	/// The success flag is dropped, so onComplete runs after failures too.
	/// </summary>
	private void UpdateClueStatsCallback(bool success)
	{

		if (onUpdateClueStatsComplete != null)
		{
			onUpdateClueStatsComplete();
		}
	}
	
	/// <summary>
	/// Gets my games.
	/// </summary>
	/// <param name="getOnlyStaleGames">If set to <c>true</c>, get only stale games.</param>
	/// <param name="onCommandComplete">On command complete.</param>
	public void GetMyGames(bool getOnlyStaleGames, System.Action onCommandComplete = null)
	{
		// Add the callback
		onGetMyGamesComplete = onCommandComplete;

		dynamoGameServices.GetMyGames(GetMyGamesCallback, PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID, getOnlyStaleGames);
	}
	
	/// <summary>
	/// On success, makes sure the games list exists and adds an entry for each returned game via
	/// CreateGameInfos with false. The completion callback runs whether or not the request
	/// succeeded.
	/// </summary>
	private void GetMyGamesCallback(bool success, string response)
	{		
		// If there is a no error
		if(success)
		{
			JSONObject games = JSONObject.Create(response);
			if(GameDataManager.Instance.m_GamesInfos == null)
			{
				GameDataManager.Instance.m_GamesInfos = new List<GameDataManager.GameInfos>();
			}
			
			if (games != null)
			{
				// For each game returned
				List<JSONObject> list = games.list;
				for(int i=0; i<list.Count; i++)
				{
					GameDataManager.Instance.CreateGameInfos(list[i], false);
				}
			}
		}
		
		if(onGetMyGamesComplete != null)
		{
			onGetMyGamesComplete();
		}
	}

	/// <summary>
	/// Looks up the player's rank for an event. A zero from GetScore, which covers a missing or
	/// uncompleted event, skips the request and calls back immediately with failure and the rank
	/// text -.
	/// </summary>
	public void GetRank(string eventId, System.Action onComplete)
	{
		leaderboardId = eventId;
		onGetRankComplete = onComplete;

		EventManager.Event currentEvent = EventManager.Instance.GetEventFromID(eventId);
		int myScore = GetScore(eventId);
		int myTieBreaker = GetTieBreaker(eventId);
		
		string scoreDirection = currentEvent.m_EventRules.m_GoalDirection;
		string tieBreakerDirection = currentEvent.m_EventRules.m_TieBreakersDirection;
		
		if (myScore == 0)
		{
			GetRankCallback(false, "-");
		}
		else
		{
			dynamoGameServices.GetRank(GetRankCallback, eventId, myScore, myTieBreaker, scoreDirection, tieBreakerDirection);
		}
	}
	
	/// <summary>
	/// Stores the rank only for a completed event, adding 1 to the server's value, e.g. a reply
	/// rank of 4 becomes m_Rank 5. The callback runs whatever the outcome.
	/// </summary>
	private void GetRankCallback(bool success, string rank)
	{		
		if (success)
		{
			PlayerDataManager.PlayerInfos.PlayerEventInfos myEventInfos = PlayerDataManager.Instance.m_MyPlayerInfos.GetPlayerEventInfos(leaderboardId);
			if (myEventInfos != null && myEventInfos.m_Completed)
			{
				Dictionary<string, object> deserializedRank = (Dictionary<string, object>) Json.Deserialize(rank);
				if (deserializedRank.ContainsKey("rank"))
				{
					myEventInfos.m_Rank = deserializedRank["rank"].ResultToInt() + 1;
				}
			}
		}

		if(onGetRankComplete != null)
		{
			onGetRankComplete();
		}
	}
	
	/// <summary>
	/// Transfers the game.
	/// </summary>
	/// <param name="toPlayerId">To player identifier.</param>
	/// <param name="toFacebookId">To facebook identifier.</param>
	/// <param name="onComplete">On complete.</param>
	private System.Action onTransferGameComplete = null;

	/// <summary>
	/// Sends the current game to another player. Recipient notification IDs and the team flag are
	/// kept in fields for TransferGameCallback. The team flag selects the TEAM or CHALLENGE game
	/// type and is also passed to the service. newStreak is the streak gained in this game, e.g.
	/// streak 7 with 4 already stored on the game gives 3.
	/// </summary>
	public void TransferGame(string toPlayerId
	                         , string toFacebookId
	                         , System.Collections.ArrayList swrveIds
	                         , bool isTeamGame
	                         , System.Action onComplete)
	{
		onTransferGameComplete = onComplete;
		transferSwrveIds = swrveIds;
		isTransferTeamGame = isTeamGame;
		// The Event ID
		string eventId = EventManager.Instance.m_CurrentEvent.m_ID;

		GameDataManager.GAME_TYPE gameType = (isTeamGame) ? GameDataManager.GAME_TYPE.TEAM : GameDataManager.GAME_TYPE.CHALLENGE;

		string fromFacebookID = PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID;

		string gameData = GameDataManager.Instance.GetCurrentGameData(gameType, fromFacebookID, toFacebookId, 0, false).Print(false);

		int newStreak = GameplayManager.Instance.m_Streak - GameDataManager.Instance.m_CurrentGameInfos.m_CurrentStreak;

		int gameTime = GameplayManager.Instance.GetGameTime();

		var id = GameDataManager.Instance.m_CurrentGameInfos.m_GameID;

		dynamoGameServices.TransferGame(TransferGameCallback, eventId, PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID, toPlayerId, isTeamGame, gameData, newStreak, gameTime, id);
	}

	private System.Collections.ArrayList transferSwrveIds = null;
	private bool isTransferTeamGame = false;

	/// <summary>
	/// On success only, creates one new GameObject per recipient ID. Each holds a push component
	/// that sends a relay for a team game or a challenge otherwise, carrying the returned game ID.
	/// The completion callback runs in either case.
	/// </summary>
	private void TransferGameCallback(bool success, int gameId)
	{
		for (int i = 0; success && i < transferSwrveIds.Count; i++)
		{
			GameObject swrveTPObj = new GameObject();
			swrveTPObj.name = "Swrve Transactional Push";
			
			SwrveTransactionalPush transactionPush = swrveTPObj.AddComponent<SwrveTransactionalPush>();

			if (isTransferTeamGame)
			{
				transactionPush.SendRelay(transferSwrveIds[i].ToString(), gameId);
			}
			else
			{
				transactionPush.SendChallenge(transferSwrveIds[i].ToString(), gameId);
			}
		}
		
		if (onTransferGameComplete != null)
		{
			onTransferGameComplete();
		}
	}
	
	/// <summary>
	/// Records to leaderboard.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	private System.Action onRecordToLeaderboardComplete = null;

	/// <summary>
	/// Records the current event's score and tie-breaker, each computed by
	/// GetEventScoreOrTieBreaker from the field named in the event rules, along with the direction
	/// rules; the callback ignores success.
	/// </summary>
	public void RecordToLeaderboard(System.Action onComplete)
	{
		// Add the callback
		onRecordToLeaderboardComplete = onComplete;
		
		// Infos to send to the database
		string eventId = EventManager.Instance.m_CurrentEvent.m_ID;
		int playerScore = EventManager.Instance.GetEventScoreOrTieBreaker(EventManager.Instance.m_CurrentEvent.m_EventRules.m_ScoringField);
		int playerTieBreaker = EventManager.Instance.GetEventScoreOrTieBreaker(EventManager.Instance.m_CurrentEvent.m_EventRules.m_TieBreakers);	
		EventManager.Event currentEvent = EventManager.Instance.GetEventFromID(eventId);		
		string l_ScoreDirection = currentEvent.m_EventRules.m_GoalDirection;
		string l_TieBreakerDirection = currentEvent.m_EventRules.m_TieBreakersDirection;

		dynamoGameServices.RecordGameResult(RecordToLeaderboardCallback, PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID, eventId, playerScore, playerTieBreaker, l_ScoreDirection, l_TieBreakerDirection);
	}
	
	private void RecordToLeaderboardCallback(bool success)
	{		
		if (onRecordToLeaderboardComplete != null)
		{
			onRecordToLeaderboardComplete();
		}
	}
	
	/// <summary>
	/// Games the over.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	private System.Action onGameOverComplete = null;

	/// <summary>
	/// Finishes the current game, recording the last played event only when the current event has
	/// an ID. If the event is completed and should be recorded, the final game data is sent without
	/// a callback for any game ID other than -1. A team or solo result is then recorded, and
	/// GameOverCallback waits for that record. Otherwise the callback runs at once.
	/// </summary>
	public void GameOver(System.Action onComplete = null)
	{
		onGameOverComplete = onComplete;

		/*In the case where the currentEvent was not found because the user pressed wait
		 * while the app was in the background*/
		if(string.IsNullOrEmpty(EventManager.Instance.m_CurrentEvent.m_ID) == false)
		{
			PlayerDataManager.Instance.m_MyPlayerInfos.m_LastEventPlayed = EventManager.Instance.m_CurrentEvent.m_ID;
		}
		
		// If the last event is completed
		if (EventManager.Instance.CheckIfEventCompleted() && EventManager.Instance.ShouldRecordToLeaderboard())
		{
			int l_GameID = GameDataManager.Instance.m_CurrentGameInfos.m_GameID;
			string l_GameData = GameDataManager.Instance.GetCurrentGameData(
				GameDataManager.Instance.m_CurrentGameInfos.m_GameType, 
				GameDataManager.Instance.m_CurrentGameInfos.m_FromPlayerID, 
				GameDataManager.Instance.m_CurrentGameInfos.m_ToFacebookID, 
				(int)GameDataManager.GAME_PROGRESS.END, 
				false).Print(false);

			if(l_GameID != -1)
			{
				// Request a command to update the game										
				dynamoGameServices.UpdateGame(null, l_GameID, l_GameData);	
			}

			// The Event ID
			string eventId = EventManager.Instance.m_CurrentEvent.m_ID;
			EventManager.Event currentEvent = EventManager.Instance.GetEventFromID(eventId);		
			string l_ScoreDirection = currentEvent.m_EventRules.m_GoalDirection;
			string l_TieBreakerDirection = currentEvent.m_EventRules.m_TieBreakersDirection;
			// if it's a team game
			if (GameDataManager.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.TEAM)
			{
				dynamoGameServices.RecordTeamGameResult(GameOverCallback, EventManager.Instance.m_CurrentEvent.m_ID, l_GameID, PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID, GetScore(eventId), GetTieBreaker(eventId));
			}
			else
			{
				dynamoGameServices.RecordGameResult(GameOverCallback, PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID, EventManager.Instance.m_CurrentEvent.m_ID, GetScore(eventId), GetTieBreaker(eventId), l_ScoreDirection, l_TieBreakerDirection);
			}
		}
		else
		{
			GameOverCallback(true);
		}
	}
	
	private void GameOverCallback(bool success)
	{
		if (onGameOverComplete != null)
		{
			onGameOverComplete();
		}
	}
	
	
	/// <summary>
	/// Gets the score.
	/// </summary>
	/// <returns>The score.</returns>
	private int GetScore(string eventId)
	{
		PlayerDataManager.PlayerInfos.PlayerEventInfos myEventInfos = PlayerDataManager.Instance.m_MyPlayerInfos.GetPlayerEventInfos(eventId);
		if (myEventInfos != null && myEventInfos.m_Completed)
		{
			return myEventInfos.m_EventScore;
		}
		return 0;
	}
	
	/// <summary>
	/// Gets the tie breaker.
	/// </summary>
	/// <returns>The tie breaker.</returns>
	private int GetTieBreaker(string eventId)
	{
		PlayerDataManager.PlayerInfos.PlayerEventInfos myEventInfos = PlayerDataManager.Instance.m_MyPlayerInfos.GetPlayerEventInfos(eventId);
		if (myEventInfos != null && myEventInfos.m_Completed)
		{
			return myEventInfos.m_EventTieBreaker;
		}
		return 0;
	}
	
	//--------
	// CONTENT
	//--------
	private System.Action<bool, string> onGetEventsComplete     = null;
	private System.Action<bool, string> onGetEventInfoComplete  = null;
	private System.Action<bool, string> onGetTOCComplete        = null;
	private System.Action<bool, string> onGetCluesComplete      = null;
	private System.Action<bool, string> onGetEventCluesComplete = null;

	public void GetEvents(System.Action<bool, string> onComplete)
	{
		onGetEventsComplete = onComplete;
		dynamoGameServices.GetEvents(GetEventsCallback);
	}

	private void GetEventsCallback(bool success, string info)
	{
		if (onGetEventsComplete != null)
		{
			onGetEventsComplete(success, info);
		}
	}

	public void GetEventInfo(string eventId, System.Action<bool, string> onComplete)
	{
		onGetEventInfoComplete = onComplete;
		dynamoGameServices.GetEventInfo(GetEventInfoCallback, eventId);
	}

	private void GetEventInfoCallback(bool success, string info)
	{
		if (onGetEventInfoComplete != null)
		{
			onGetEventInfoComplete(success, info);
		}
	}

	public void GetTOC(System.Action<bool, string> onComplete)
	{
		onGetTOCComplete = onComplete;
		dynamoGameServices.GetTOC(GetTOCCallback);
	}

	private void GetTOCCallback(bool success, string info)
	{
		if (onGetTOCComplete != null)
		{
			onGetTOCComplete(success, info);
		}
	}

	public void GetClues(int fromIndex, System.Action<bool, string> onComplete)
	{
		onGetCluesComplete = onComplete;
		dynamoGameServices.GetClues(GetCluesCallback, fromIndex);
	}

	private void GetCluesCallback(bool success, string info)
	{
		if (onGetCluesComplete != null)
		{
			onGetCluesComplete(success, info);
		}
	}

	public void GetEventClues(string eventId, System.Action<bool, string> onComplete)
	{
		onGetEventCluesComplete = onComplete;
		dynamoGameServices.GetEventClues(GetEventCluesCallback, eventId);
	}

	private void GetEventCluesCallback(bool success, string info)
	{
		if (onGetEventCluesComplete != null)
		{
			onGetEventCluesComplete(success, info);
		}
	}
	
	/// <summary>
	/// Reads a field of a reply record, or the default when it is absent.
	/// </summary>
	public static T ReadField<T>(Dictionary<string, object> record, string key, T defaultValue)
	{
		object value;
		if (record == null || !record.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		if (typeof(T) == typeof(DateTime))
		{
			return (T)(object)DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
		}
		if (value is T)
		{
			return (T)value;
		}
		return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
	}
	
	#endregion // PUBLIC METHODS


}
