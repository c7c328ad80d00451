// Stand-in for the game's server (events, clues, relays and challenges, results and leaderboards), in process: an
// in-memory store seeded from the data files in GameServer/Data when the component wakes, then changed by the calls.
// Each call answers at once. Leaderboards and ranks are computed from the results held, by the directions given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class JeopardyDashGameServices : MonoBehaviour
{
	// A relay or challenge: its players (sender first), the game data as the last client sent it, and the server's own counts.
	private class Game
	{
		public int m_ID;
		public List<string> m_Players = new List<string>();
		public string m_GameData;
		public int m_TotalTime;
		public int m_Legs;
		public DateTime m_ExpiresOn;
	}

	// A player's best result in an event, or a team game's result.
	private class Result
	{
		public string m_EventID;
		public string m_PlayerID;
		public int m_GameID;
		public int m_Score;
		public int m_TieBreaker;
	}

	internal static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	private JsonArray m_Events;
	private JsonArray m_Clues;
	private JsonObject m_EventClues;
	private string m_CluesModifiedOn;
	private double m_GameLifetimeHours;
	private readonly Dictionary<string, JsonObject> m_Players = new Dictionary<string, JsonObject>();
	private readonly List<Game> m_Games = new List<Game>();
	private readonly List<Result> m_Results = new List<Result>();
	private readonly List<Result> m_TeamResults = new List<Result>();

	internal Dictionary<string, JsonObject> Players { get { return m_Players; } }

	public static DateTime GetNetworkTime()
	{
		return DateTime.UtcNow;
	}

	private void Awake()
	{
		string folder = Path.Combine(AppContext.BaseDirectory, "GameServer", "Data");
		m_Events = (JsonArray)Read(folder, "Events.json");
		foreach (JsonObject e in m_Events)
		{
			e["iconUrl"] = Url(folder, (string)e["iconUrl"]);
			e["featuredImageUrl"] = Url(folder, (string)e["featuredImageUrl"]);
		}
		JsonObject clues = (JsonObject)Read(folder, "Clues.json");
		m_CluesModifiedOn = (string)clues["lastModifiedOn"];
		m_Clues = (JsonArray)clues["clues"];
		m_EventClues = (JsonObject)Read(folder, "EventClues.json");
		foreach (JsonObject player in (JsonArray)Read(folder, "Players.json"))
		{
			m_Players[(string)player["m_PlayerID"]] = player;
			foreach (JsonObject info in (JsonArray)player["m_EventInfos"])
			{
				if ((bool)info["m_Completed"])
				{
					m_Results.Add(new Result { m_EventID = (string)info["m_EventID"], m_PlayerID = (string)player["m_PlayerID"], m_Score = (int)info["m_EventScore"], m_TieBreaker = (int)info["m_EventTieBreaker"] });
				}
			}
		}
		JsonObject games = (JsonObject)Read(folder, "Games.json");
		m_GameLifetimeHours = (double)games["gameLifetimeHours"];
		foreach (JsonObject g in (JsonArray)games["games"])
		{
			m_Games.Add(new Game
			{
				m_ID = (int)g["gameid"], m_Players = { (string)g["fromPlayerId"], (string)g["toPlayerId"] },
				m_GameData = g["gamedata"].ToJsonString(s_Json), m_TotalTime = (int)g["totalTimeToAnswer"],
				m_Legs = (int)g["legs"], m_ExpiresOn = DateTime.Parse((string)g["expiresOn"], null, System.Globalization.DateTimeStyles.RoundtripKind)
			});
		}
		foreach (JsonObject r in (JsonArray)games["teamResults"])
		{
			m_TeamResults.Add(new Result { m_EventID = (string)r["eventId"], m_GameID = (int)r["gameId"], m_PlayerID = (string)r["playerId"], m_Score = (int)r["score"], m_TieBreaker = (int)r["tieBreaker"] });
		}
	}

	private static JsonNode Read(string i_Folder, string i_File)
	{
		return JsonNode.Parse(File.ReadAllText(Path.Combine(i_Folder, i_File)));
	}

	// Pictures beside the data are served from where they lie.
	private static string Url(string i_Folder, string i_Link)
	{
		return string.IsNullOrEmpty(i_Link) || Uri.IsWellFormedUriString(i_Link, UriKind.Absolute) ? i_Link : new Uri(Path.Combine(i_Folder, i_Link)).AbsoluteUri;
	}

	private static string ArrayOf(IEnumerable<JsonNode> i_Nodes)
	{
		return "[" + string.Join(",", i_Nodes.Select(n => n.ToJsonString(s_Json))) + "]";
	}

	#region Content

	public void GetEvents(Action<bool, string> cb)
	{
		cb(true, m_Events.ToJsonString(s_Json));
	}

	public void GetEventInfo(Action<bool, string> cb, string eventId)
	{
		JsonNode e = FindEvent(eventId);
		cb(e != null, e != null ? e.ToJsonString(s_Json) : null);
	}

	public void GetTOC(Action<bool, string> cb)
	{
		JsonObject toc = new JsonObject
		{
			["lastTOCIndex"] = m_Clues.Count - 1,
			["lastModifiedOn"] = m_CluesModifiedOn,
			["numberOfClues"] = m_Clues.Count,
			["size"] = Encoding.UTF8.GetByteCount(ArrayOf(m_Clues))
		};
		cb(true, toc.ToJsonString(s_Json));
	}

	public void GetClues(Action<bool, string> cb, int fromIndex)
	{
		cb(true, ArrayOf(m_Clues.Skip(Math.Max(0, fromIndex))));
	}

	public void GetEventClues(Action<bool, string> cb, string eventId)
	{
		JsonArray clues = m_EventClues[eventId ?? string.Empty] as JsonArray;
		cb(FindEvent(eventId) != null, clues != null ? clues.ToJsonString(s_Json) : "[]");
	}

	public void UpdateClueStats(Action<bool> cb, int clueId, string correct)
	{
		JsonObject clue = m_Clues.Concat(m_EventClues.SelectMany(p => (JsonArray)p.Value)).Cast<JsonObject>().FirstOrDefault(c => (int)c["id"] == clueId);
		bool known = clue != null && (correct == "correct" || correct == "incorrect");
		if (known)
		{
			string key = correct == "correct" ? "numCorrect" : "numIncorrect";
			clue[key] = Math.Max(0, (int)clue[key]) + 1;
		}
		if (cb != null)
		{
			cb(known);
		}
	}

	private JsonNode FindEvent(string i_EventID)
	{
		return m_Events.FirstOrDefault(e => (string)e["id"] == i_EventID);
	}

	#endregion

	#region Games

	public void GetMyGames(Action<bool, string> cb, string playerId, bool onlyStale)
	{
		DateTime now = GetNetworkTime();
		List<JsonNode> records = new List<JsonNode>();
		foreach (Game game in m_Games)
		{
			int secondsRemaining = (int)Math.Clamp((game.m_ExpiresOn - now).TotalSeconds, 0, int.MaxValue);
			if (game.m_Players.Contains(playerId) && (secondsRemaining == 0) == onlyStale)
			{
				JsonArray players = new JsonArray(game.m_Players.Select(id => (JsonNode)new JsonObject { ["playerId"] = id, ["swrveIds"] = new JsonArray() }).ToArray());
				records.Add(new JsonObject { ["gameid"] = game.m_ID, ["secondsremaining"] = secondsRemaining, ["totalTimeToAnswer"] = game.m_TotalTime,
					["ownerlevel"] = game.m_Legs, ["gamedata"] = JsonNode.Parse(game.m_GameData), ["players"] = players });
			}
		}
		cb(true, ArrayOf(records));
	}

	// Hands a game on (a new one when gameId is -1): the game data is kept as sent, and the game expires a lifetime from now.
	public void TransferGame(Action<bool, int> cb, string eventId, string fromPlayerId, string toPlayerId, bool isTeam, string gameDataJson, int newStreak, int gameTimeMs, int gameId)
	{
		Game game = m_Games.Find(g => g.m_ID == gameId);
		if (game == null && gameId != -1)
		{
			cb(false, gameId);
			return;
		}
		if (game == null)
		{
			game = new Game { m_ID = m_Games.Count == 0 ? 1 : m_Games.Max(g => g.m_ID) + 1 };
			m_Games.Add(game);
		}
		foreach (string player in new[] { fromPlayerId, toPlayerId })
		{
			if (!game.m_Players.Contains(player))
			{
				game.m_Players.Add(player);
			}
		}
		game.m_GameData = gameDataJson;
		game.m_TotalTime += gameTimeMs;
		game.m_Legs++;
		game.m_ExpiresOn = GetNetworkTime().AddHours(m_GameLifetimeHours);
		cb(true, game.m_ID);
	}

	public void UpdateGame(Action<bool> cb, int gameId, string gameDataJson)
	{
		Game game = m_Games.Find(g => g.m_ID == gameId);
		if (game != null)
		{
			game.m_GameData = gameDataJson;
		}
		if (cb != null)
		{
			cb(game != null);
		}
	}

	#endregion

	#region Results and leaderboards

	// A player's result is kept when it beats the one held for that event.
	public void RecordGameResult(Action<bool> cb, string playerId, string eventId, int score, int tieBreaker, string scoreDirection, string tieBreakerDirection)
	{
		bool recorded = !string.IsNullOrEmpty(playerId) && !string.IsNullOrEmpty(eventId);
		if (recorded)
		{
			Result mine = new Result { m_EventID = eventId, m_PlayerID = playerId, m_Score = score, m_TieBreaker = tieBreaker };
			Result held = m_Results.Find(r => r.m_EventID == eventId && r.m_PlayerID == playerId);
			if (held == null)
			{
				m_Results.Add(mine);
			}
			else if (Order(mine, held, scoreDirection, tieBreakerDirection) < 0)
			{
				m_Results[m_Results.IndexOf(held)] = mine;
			}
		}
		cb(recorded);
	}

	// A team game's result is its latest one (the relay's total grows with each leg).
	public void RecordTeamGameResult(Action<bool> cb, string eventId, int gameId, string playerId, int score, int tieBreaker)
	{
		m_TeamResults.RemoveAll(r => r.m_EventID == eventId && r.m_GameID == gameId);
		m_TeamResults.Add(new Result { m_EventID = eventId, m_GameID = gameId, m_PlayerID = playerId, m_Score = score, m_TieBreaker = tieBreaker });
		cb(true);
	}

	public void GetRank(Action<bool, string> cb, string eventId, int score, int tieBreaker, string scoreDirection, string tieBreakerDirection)
	{
		int better = CountBefore(m_Results.FindAll(r => r.m_EventID == eventId), new Result { m_Score = score, m_TieBreaker = tieBreaker }, scoreDirection, tieBreakerDirection);
		cb(true, new JsonObject { ["rank"] = better }.ToJsonString(s_Json));
	}

	// The event's board, or only the listed players' ("'id1','id2'").
	public void GetLeaderboard(Action<bool, string, bool, bool> cb, bool show, string eventId, string scoreDirection, string tieBreakerDirection, string playerIds)
	{
		string[] ids = (playerIds ?? string.Empty).Split(',').Select(id => id.Trim().Trim('\'')).Where(id => id.Length > 0).ToArray();
		List<Result> results = m_Results.FindAll(r => r.m_EventID == eventId && (ids.Length == 0 || ids.Contains(r.m_PlayerID)));
		cb(true, Rows(results, scoreDirection, tieBreakerDirection, 0, results.Count, false), ids.Length > 0, show);
	}

	// The count rows around where the given score stands.
	public void GetLeaderboardSurrounding(Action<bool, string, bool> cb, int score, int tieBreaker, string eventId, string scoreDirection, string tieBreakerDirection, bool show, int count)
	{
		List<Result> results = m_Results.FindAll(r => r.m_EventID == eventId);
		int position = CountBefore(results, new Result { m_Score = score, m_TieBreaker = tieBreaker }, scoreDirection, tieBreakerDirection);
		cb(true, Rows(results, scoreDirection, tieBreakerDirection, Math.Max(0, position - count / 2), count, false), show);
	}

	public void GetTeamLeaderboard(Action<bool, string, bool> cb, string eventId, string scoreDirection, string tieBreakerDirection, bool show)
	{
		List<Result> results = m_TeamResults.FindAll(r => r.m_EventID == eventId);
		cb(true, Rows(results, scoreDirection, tieBreakerDirection, 0, results.Count, true), show);
	}

	// Best first; a row's rank is the number of results strictly better than it.
	private string Rows(List<Result> i_Results, string i_ScoreDirection, string i_TieBreakerDirection, int i_Skip, int i_Count, bool i_Team)
	{
		List<Result> sorted = new List<Result>(i_Results);
		sorted.Sort((a, b) => Order(a, b, i_ScoreDirection, i_TieBreakerDirection));
		JsonArray rows = new JsonArray();
		foreach (Result r in sorted.Skip(i_Skip).Take(i_Count))
		{
			JsonObject player;
			m_Players.TryGetValue(r.m_PlayerID, out player);
			JsonObject row = new JsonObject
			{
				["playerId"] = r.m_PlayerID,
				["facebookId"] = player != null ? (string)player["m_FacebookID"] : string.Empty,
				["handle"] = player != null ? (string)player["m_PlayerHandle"] : string.Empty,
				["firstName"] = player != null ? (string)player["m_FirstName"] : string.Empty,
				["lastName"] = player != null ? (string)player["m_LastName"] : string.Empty,
				["score"] = r.m_Score,
				["tieBreaker"] = r.m_TieBreaker,
				["rank"] = CountBefore(sorted, r, i_ScoreDirection, i_TieBreakerDirection)
			};
			if (i_Team)
			{
				row["gameId"] = r.m_GameID;
			}
			rows.Add(row);
		}
		return rows.ToJsonString(s_Json);
	}

	// How many of the results rank strictly before that one.
	private static int CountBefore(List<Result> i_Results, Result i_Result, string i_ScoreDirection, string i_TieBreakerDirection)
	{
		return i_Results.Count(r => Order(r, i_Result, i_ScoreDirection, i_TieBreakerDirection) < 0);
	}

	// Below zero when a ranks before b: by score, then by tie-breaker, each lower first when its direction is "ASC".
	private static int Order(Result a, Result b, string i_ScoreDirection, string i_TieBreakerDirection)
	{
		int byScore = i_ScoreDirection == "ASC" ? a.m_Score.CompareTo(b.m_Score) : b.m_Score.CompareTo(a.m_Score);
		return byScore != 0 ? byScore : i_TieBreakerDirection == "ASC" ? a.m_TieBreaker.CompareTo(b.m_TieBreaker) : b.m_TieBreaker.CompareTo(a.m_TieBreaker);
	}

	#endregion
}
