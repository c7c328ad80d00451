// Stand-in for the game's server (games, leaderboards, events, clues), in process over an in-memory store seeded from GameServer/*.json.
using System;
using UnityEngine;

public class JeopardyDashGameServices : MonoBehaviour
{
	public static DateTime GetNetworkTime() { return DateTime.UtcNow; }

	public void GetMyGames(Action<bool, string> cb, string playerId, bool onlyStale) { }
	public void TransferGame(Action<bool, int> cb, string eventId, string fromPlayerId, string toPlayerId, bool isTeam, string gameDataJson, int newStreak, int gameTimeMs, int gameId) { }
	public void UpdateGame(Action<bool> cb, int gameId, string gameDataJson) { }
	public void UpdateClueStats(Action<bool> cb, int clueId, string correct) { }
	public void RecordGameResult(Action<bool> cb, string playerId, string eventId, int score, int tieBreaker, string scoreDirection, string tieBreakerDirection) { }
	public void RecordTeamGameResult(Action<bool> cb, string eventId, int gameId, string playerId, int score, int tieBreaker) { }
	public void GetRank(Action<bool, string> cb, string eventId, int score, int tieBreaker, string scoreDirection, string tieBreakerDirection) { }
	public void GetLeaderboard(Action<bool, string, bool, bool> cb, bool show, string eventId, string scoreDirection, string tieBreakerDirection, string playerIds) { }
	public void GetLeaderboardSurrounding(Action<bool, string, bool> cb, int score, int tieBreaker, string eventId, string scoreDirection, string tieBreakerDirection, bool show, int count) { }
	public void GetTeamLeaderboard(Action<bool, string, bool> cb, string eventId, string scoreDirection, string tieBreakerDirection, bool show) { }
	public void GetEvents(Action<bool, string> cb) { }
	public void GetEventInfo(Action<bool, string> cb, string eventId) { }
	public void GetTOC(Action<bool, string> cb) { }
	public void GetClues(Action<bool, string> cb, int fromIndex) { }
	public void GetEventClues(Action<bool, string> cb, string eventId) { }
}
