using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The events the player can play, the current one, and the timers and rules of the run in progress.
public class EventManager : Singleton<EventManager>
{
	public enum ScoreOrTieBreaker { streak, dollar, time, gameScore }
	public enum TimeStoppedPosition { DailyDoublePopup, DailyDoubleCheckpointPopup, EventResultPopup, EventCompletedPopup }
	public enum TimeLimit { Second, MilliSecond }
	public enum ComingFrom { None, MainMenuWindow, ShopWindow, PausePopup, EventResultPopup }
	public enum Medal { None, Bronze, Silver, Gold }
	public enum Direction { ASC, DESC }

	[Serializable]
	public class Event
	{
		public enum EventType { none, persistent, permanent, timed, special, tutorial, ftue }
		public enum EventState { Default, None, Completed, Inactive, Over, Preview }

		[Serializable]
		public class EventRules
		{
			public int m_CostToEnter;
			public int m_CostToSave;
			public int m_CostToRetry;
			public int m_StreakLimit;
			public int m_DollarLimit;
			public int m_WrongLimit;
			public float m_TimeLimit;
			public bool m_AllowSwap = true;
			public bool m_AllowRelay = true;
			public bool m_AllowPause = true;
			public bool m_AllowSaves = true;
			public string m_ScoringField = "streak";
			public string m_TieBreakers = "time";
			public string m_GoalDirection = "DESC";
			public string m_TieBreakersDirection = "ASC";

			public Direction GetGoalDirection() { return m_GoalDirection == "ASC" ? Direction.ASC : Direction.DESC; }
		}

		public string m_ID = string.Empty;
		public string m_EventTitle = string.Empty;
		public string m_DescriptionShort = string.Empty;
		public string m_DescriptionLong = string.Empty;
		public string m_EventType = string.Empty;
		public DateTime m_StartTime;
		public DateTime m_EndTime;
		public DateTime m_PreviewStartTime;
		public int m_Order;
		public int m_TutorialIndex = -1;
		public DaltaZo.WindowID.ID m_WindowToOpen = DaltaZo.WindowID.ID.None;
		public bool m_ShowOffline;
		public bool m_Ignore;
		public bool m_HasContent;
		public bool m_HasBeenLoaded;
		public bool m_PreviewHasBeenUnlocked;
		public int m_BronzeTarget;
		public int m_SilverTarget;
		public int m_GoldTarget;
		public int m_TopBarLevelAmount = 5;
		public Texture2D m_EventIcon;
		public Texture2D m_FeaturedImage1;
		public EventRules m_EventRules = new EventRules();
		public List<GameDataManager.Question> m_EventQuestionList = new List<GameDataManager.Question>();

		public int m_WrongAnswerAmount;
		public int m_SaveUsed;
		public int m_ClueAmount;
		public Action m_DollarChangedCallback;
		private int m_DollarGained;

		public int DollarGained
		{
			get { return m_DollarGained; }
			set
			{
				m_DollarGained = value;
				if (m_DollarChangedCallback != null)
				{
					m_DollarChangedCallback();
				}
			}
		}

		public Event() { }

		public ScoreOrTieBreaker GetScoringField() { return (ScoreOrTieBreaker)Enum.Parse(typeof(ScoreOrTieBreaker), m_EventRules.m_ScoringField); }
		public EventType GetEventType() { return EventType.none; }
		public EventState GetEventState() { return EventState.Default; }
		public string GetExpirationTime() { return string.Empty; }
		public bool IsEventUnlocked() { return true; }
	}

	public Event m_CurrentEvent = new Event();
	public Event m_TutorialCurrentEvent;
	public Event m_ConnectOnlineEvent = new Event();
	public List<Event> m_Events = new List<Event>();
	public List<Event> m_OfflineEvents = new List<Event>();
	public List<Event> m_CompletedEvents = new List<Event>();
	public List<Event> m_TutorialEvents = new List<Event>();

	public float m_GameTimer;
	public float m_TimeLimitTimer;
	public bool m_TimeLimitInFunction;
	public bool m_UpdateTimeLimitTimer;
	public bool m_EventCompleted;
	public bool m_ContentDownloaded;
	public int m_TotalAnswerAmount;
	public int m_RightAnswerAmount;
	public Action m_WrongAnswerCallback;
	public Action m_NewClueCallback;

	public Event GetEventFromID(string i_ID) { return null; }
	public void InitEvents() { }
	public void Restart() { }
	public IEnumerator DownloadEventInfo(string i_EventID, Action i_Done) { yield break; }
	public IEnumerator LoadSingleEventGraphic(string i_EventID, GameObject i_Loader, Action<string, GameObject, Texture2D> i_Callback) { yield break; }
	public void StartEvent(bool i_IsRelayOrChallenge) { }
	public void ResumeEvent(GameDataManager.GameInfos i_GameInfos) { }
	public void EndEvent() { }
	public void PauseGame(TimeStoppedPosition i_Position) { }
	public void ResumeGame(TimeStoppedPosition i_Position) { }
	public bool CheckIfEventCompleted() { return false; }
	public bool CheckEventFailCondition() { return false; }
	public bool ShouldRecordToLeaderboard() { return false; }
	public int GetEventScoreOrTieBreaker(string i_Field) { return 0; }
	public int GetPlayerBestScoreForEvent(Event i_Event) { return 0; }
	public string GetMyBestText(Event i_Event) { return string.Empty; }
	public int GetEventPlayerRank(string i_EventID) { return 0; }
	public int GetEventPlayerClues(string i_EventID) { return 0; }
	public Medal GetEventMedal(string i_EventID) { return Medal.None; }
	public void DemandLeaderboards(Event i_Event, Action i_OnLoaded, Action i_OnBack = null, bool i_ShowWindow = false) { }
	public string GetTimeLimitInStringFormat(float i_Seconds, TimeLimit i_Format) { return string.Empty; }
	public string GetTimeFromSeconds(int i_Seconds) { return string.Empty; }
	public string GetTimeBeforeEndOfEvent(Event i_Event = null) { return string.Empty; }
	public double GetTimeBeforeEndOfEventInSeconds(Event i_Event) { return 0; }
}
