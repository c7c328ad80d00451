/*
 * Keeps the game's events and the state of the run being played. At Start it asks ServerData for
 * the event list, reads each JSON record through ReadEvent, files each event into one list by its
 * id, type, tutorial index, offline flag and end time, then loads the events' images one by one
 * before setting m_ContentDownloaded. StartEvent or ResumeEvent fills the current event's counters
 * and calls BeginRun. Update then advances the game timer and any time limit until EndEvent, and
 * stops both while a pause position is held. Completion, failure, scores, leaderboards and
 * countdown texts all read m_CurrentEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO.MiniJSON;
using UnityEngine;

// The events the player can play, the current one, and the timers and rules of the run in progress.
public class EventManager : Singleton<EventManager>
{
	/// <summary>
	/// Id reserved for the event kept in m_ConnectOnlineEvent; a downloaded record with this id
	/// replaces that placeholder instead of going into a list.
	/// </summary>
	public const string CONNECT_ONLINE_EVENT_ID = "ConnectOnline";

	/// <summary>
	/// Its names are the strings held in m_ScoringField; GetScoringField parses them by name, so a
	/// rule string has to match a name exactly, as in "dollar" or "time".
	/// </summary>
	public enum ScoreOrTieBreaker { streak, dollar, time, gameScore }
	public enum TimeStoppedPosition { DailyDoublePopup, DailyDoubleCheckpointPopup, EventResultPopup, EventCompletedPopup }
	/// <summary>
	/// Picks the layout in GetTimeLimitInStringFormat: whole mm:ss, or a layout that shows
	/// hundredths or tenths.
	/// </summary>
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
			/// <summary>
			/// A limit of 0 turns its check off: a wrong limit of 0 never fails the run and a
			/// dollar limit of 0 isn't required, while a streak limit of 0 is met at once (see
			/// CheckIfEventCompleted).
			/// </summary>
			public int m_StreakLimit;
			public int m_DollarLimit;
			public int m_WrongLimit;
			/// <summary>
			/// Seconds; BeginRun starts the countdown only when this is above 0.
			/// </summary>
			public float m_TimeLimit;
			public bool m_AllowSwap = true;
			public bool m_AllowRelay = true;
			public bool m_AllowPause = true;
			public bool m_AllowSaves = true;
			/// <summary>
			/// GetEventScoreOrTieBreaker reads these strings: "dollar" and "time" have their own
			/// scores, and any other string scores the streak.
			/// </summary>
			public string m_ScoringField = "streak";
			public string m_TieBreakers = "time";
			public string m_GoalDirection = "DESC";
			public string m_TieBreakersDirection = "ASC";

			/// <summary>
			/// Any value but exactly "ASC", the empty string included, counts as DESC.
			/// </summary>
			public Direction GetGoalDirection() { return m_GoalDirection == "ASC" ? Direction.ASC : Direction.DESC; }
		}

		public string m_ID = string.Empty;
		public string m_EventTitle = string.Empty;
		public string m_DescriptionShort = string.Empty;
		public string m_DescriptionLong = string.Empty;
		/// <summary>
		/// Raw text; GetEventType maps it to EventType and gives none for any string that isn't an
		/// EventType name.
		/// </summary>
		public string m_EventType = string.Empty;
		/// <summary>
		/// GetEventState, GetExpirationTime and DownloadEvents compare these three times with
		/// GameplayManager.GetCurrentTime.
		/// </summary>
		public DateTime m_StartTime;
		public DateTime m_EndTime;
		public DateTime m_PreviewStartTime;
		public int m_Order;
		/// <summary>
		/// -1 marks a normal event; 0 or more puts the event in m_TutorialEvents, unless it is the
		/// connect online event or an ftue event.
		/// </summary>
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
		public string m_IconUrl = string.Empty;
		public string m_FeaturedImageUrl = string.Empty;
		/// <summary>
		/// DownloadEvents fills both textures later from m_IconUrl and m_FeaturedImageUrl; each
		/// keeps its old value when its url is empty or its download fails.
		/// </summary>
		public Texture2D m_EventIcon;
		public Texture2D m_FeaturedImage1;
		public EventRules m_EventRules = new EventRules();
		/// <summary>
		/// The event's own clues; when this list is empty, DifficultyManager uses GameDataManager's
		/// available questions instead.
		/// </summary>
		public List<GameDataManager.Question> m_EventQuestionList = new List<GameDataManager.Question>();

		/// <summary>
		/// Counters of the current run, set by StartEvent and ResumeEvent.
		/// </summary>
		public int m_WrongAnswerAmount;
		public int m_SaveUsed;
		public int m_ClueAmount;
		public Action m_DollarChangedCallback;
		private int m_DollarGained;

		public int DollarGained
		{
			get { return m_DollarGained; }
			// Each set calls m_DollarChangedCallback, when there is one, even when the value is
			// unchanged, so the reset to 0 in StartEvent also reaches listeners.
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

		public EventType GetEventType()
		{
			EventType type;
			return Enum.TryParse(m_EventType, out type) ? type : EventType.none;
		}

		public bool IsTutorialEvent()
		{
			EventType type = GetEventType();
			return type == EventType.tutorial || type == EventType.ftue;
		}

		// The same reading of the dates as EventPanel.UpdateEventStatus.
		public EventState GetEventState()
		{
			// Persistent and tutorial events have no dated state and give None.
			if (GetEventType() == EventType.persistent || GetEventType() == EventType.tutorial)
			{
				return EventState.None;
			}

			DateTime timeNow = Singleton<GameplayManager>.Instance.GetCurrentTime();
			// Start is inclusive and end exclusive: at exactly the end time the event no longer
			// runs.
			bool running = m_StartTime <= timeNow && timeNow < m_EndTime;
			// Once the preview time has passed, a running event gives Completed or None, one not
			// yet started gives Preview, and one that has ended gives Over. Example: preview on
			// day 1, start on day 3, now day 2 gives Preview.
			if (m_PreviewStartTime <= timeNow)
			{
				if (running)
				{
					return Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.CheckForEventCompleted(this) ? EventState.Completed : EventState.None;
				}
				if (m_StartTime > timeNow)
				{
					return EventState.Preview;
				}
				// Only end < now gives Over; when now equals the end time the event isn't running,
				// hasn't yet passed its end, and so gives None.
				return m_EndTime < timeNow ? EventState.Over : EventState.None;
			}
			// Before the preview time a running event gives None and any other gives Inactive.
			return running ? EventState.None : EventState.Inactive;
		}

		public string GetExpirationTime()
		{
			DateTime timeNow = Singleton<GameplayManager>.Instance.GetCurrentTime();
			// An event not yet started gets the unlock countdown, an ended one the expired text,
			// and a running one a countdown only when it is timed.
			if (m_StartTime > timeNow)
			{
				return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Event_UnlocksIn) + " " + GetCountdown(m_StartTime - timeNow);
			}
			if (m_EndTime <= timeNow)
			{
				return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Event_Expired);
			}
			if (GetEventType() != EventType.timed)
			{
				return string.Empty;
			}
			// The localized text is a format string that takes the countdown as {0}, while the
			// unlock text above gets the countdown appended after a space.
			return string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenu_ExpireIn), GetCountdown(m_EndTime - timeNow));
		}

		/// <summary>
		/// Unlocked unless it is in Preview; a preview the player has unlocked also counts.
		/// </summary>
		public bool IsEventUnlocked() { return m_PreviewHasBeenUnlocked || GetEventState() != EventState.Preview; }
	}

	/// <summary>
	/// The event being played; ResumeEvent replaces it and Restart resets it to a blank event.
	/// </summary>
	public Event m_CurrentEvent = new Event();
	public Event m_TutorialCurrentEvent;
	/// <summary>
	/// The offline placeholder; DownloadEvents swaps in the server's record when one carries this
	/// id.
	/// </summary>
	public Event m_ConnectOnlineEvent = new Event { m_ID = CONNECT_ONLINE_EVENT_ID, m_ShowOffline = true };
	public List<Event> m_Events = new List<Event>();
	public List<Event> m_OfflineEvents = new List<Event>();
	public List<Event> m_CompletedEvents = new List<Event>();
	public List<Event> m_TutorialEvents = new List<Event>();

	/// <summary>
	/// Seconds of play, which Update advances; time scores use it in hundredths of a second.
	/// </summary>
	public float m_GameTimer;
	/// <summary>
	/// Seconds left of the time limit, counted down by Update and held at 0.
	/// </summary>
	public float m_TimeLimitTimer;
	public bool m_TimeLimitInFunction;
	/// <summary>
	/// Set again by BeginRun; while it is false the countdown stops and m_GameTimer keeps running.
	/// </summary>
	public bool m_UpdateTimeLimitTimer;
	public bool m_EventCompleted;
	public bool m_ContentDownloaded;
	public int m_TotalAnswerAmount;
	public int m_RightAnswerAmount;
	public Action m_WrongAnswerCallback;
	public Action m_NewClueCallback;

	private bool m_EventRunning;
	private bool m_DownloadingEventInfo;
	/// <summary>
	/// Each reason that the clock is stopped, held once; the clocks run only while this list is
	/// empty.
	/// </summary>
	private List<TimeStoppedPosition> m_TimeStoppedPositions = new List<TimeStoppedPosition>();

	private void Start()
	{
		InitEvents();
	}

	private void Update()
	{
		if (!m_EventRunning || m_TimeStoppedPositions.Count > 0)
		{
			return;
		}

		m_GameTimer += Time.deltaTime;
		if (m_TimeLimitInFunction && m_UpdateTimeLimitTimer && m_TimeLimitTimer > 0)
		{
			// Clamped at 0, so CheckEventFailCondition sees exactly 0 when time runs out. Example:
			// 0.02 s left and a 0.033 s frame leave 0.
			m_TimeLimitTimer = Mathf.Max(0, m_TimeLimitTimer - Time.deltaTime);
		}
	}

	#region CONTENT
	public Event GetEventFromID(string i_ID)
	{
		// The lists are searched in this order, then the tutorial current event, then the connect
		// online event; the first match wins, so a duplicate id found later is never returned.
		foreach (List<Event> events in new[] { m_Events, m_OfflineEvents, m_CompletedEvents, m_TutorialEvents })
		{
			Event found = events.Find(e => e.m_ID == i_ID);
			if (found != null)
			{
				return found;
			}
		}

		if (m_TutorialCurrentEvent != null && m_TutorialCurrentEvent.m_ID == i_ID)
		{
			return m_TutorialCurrentEvent;
		}
		return m_ConnectOnlineEvent.m_ID == i_ID ? m_ConnectOnlineEvent : null;
	}

	public void InitEvents()
	{
		// Stays false until the list has been read and every image load has ended; a failed or
		// unreadable reply leaves it false and leaves the old lists as they were.
		m_ContentDownloaded = false;
		StartCoroutine(DownloadEvents());
	}

	public void Restart()
	{
		// A blank current event, so no counters from the old run remain while the events are
		// fetched again.
		m_CurrentEvent = new Event();
		InitEvents();
	}

	private IEnumerator DownloadEvents()
	{
		string reply = null;
		bool answered = false;
		// The reply may arrive at once or on a later frame; the loop below waits for the flag
		// either way.
		Singleton<ServerData>.Instance.GetEvents((bool i_Success, string i_Info) =>
		{
			reply = i_Success ? i_Info : null;
			answered = true;
		});

		while (!answered)
		{
			yield return null;
		}

		// The reply has to be a JSON array; anything else, or a failed request, ends the coroutine
		// before any list is cleared.
		List<object> records = reply != null ? Json.Deserialize(reply) as List<object> : null;
		if (records == null)
		{
			yield break;
		}

		m_Events.Clear();
		m_OfflineEvents.Clear();
		m_CompletedEvents.Clear();
		m_TutorialEvents.Clear();
		m_TutorialCurrentEvent = null;

		// The time is read once for the whole batch, so every record is filed against the same
		// moment.
		DateTime timeNow = Singleton<GameplayManager>.Instance.GetCurrentTime();
		List<Event> allEvents = new List<Event>();
		foreach (object record in records)
		{
			Event newEvent = new Event();
			ReadEvent(newEvent, record as Dictionary<string, object>);
			allEvents.Add(newEvent);

			// The first matching check decides. An ftue event never goes into a list, even when it
			// has a tutorial index, and an offline event stays offline after its end time.
			// Example: tutorialIndex 2 with showOffline true goes to m_TutorialEvents.
			if (newEvent.m_ID == CONNECT_ONLINE_EVENT_ID)
			{
				m_ConnectOnlineEvent = newEvent;
			}
			else if (newEvent.GetEventType() == Event.EventType.ftue)
			{
				m_TutorialCurrentEvent = newEvent;
			}
			else if (newEvent.m_TutorialIndex >= 0)
			{
				m_TutorialEvents.Add(newEvent);
			}
			else if (newEvent.m_ShowOffline)
			{
				m_OfflineEvents.Add(newEvent);
			}
			else if (newEvent.m_EndTime <= timeNow)
			{
				m_CompletedEvents.Add(newEvent);
			}
			else
			{
				m_Events.Add(newEvent);
			}

			// The clues of an event with content are preloaded through ClueManager as the event is
			// read.
			if (newEvent.m_HasContent)
			{
				Singleton<ClueManager>.Instance.preloadCluesForEvent(newEvent.m_ID, new int[0]);
			}
		}

		// Images load one after another for every event read, the connect online and ftue events
		// included; each lambda captures its own loop variable, so each texture lands on its own
		// event.
		foreach (Event loadedEvent in allEvents)
		{
			yield return StartCoroutine(LoadTexture(loadedEvent.m_IconUrl, (Texture2D i_Texture) => loadedEvent.m_EventIcon = i_Texture));
			yield return StartCoroutine(LoadTexture(loadedEvent.m_FeaturedImageUrl, (Texture2D i_Texture) => loadedEvent.m_FeaturedImage1 = i_Texture));
		}

		m_ContentDownloaded = true;
	}

	public IEnumerator DownloadEventInfo(string i_EventID, Action i_Done)
	{
		// One info request at a time: a second call waits here until the first has finished.
		while (m_DownloadingEventInfo)
		{
			yield return null;
		}

		m_DownloadingEventInfo = true;
		bool answered = false;
		Singleton<ServerData>.Instance.GetEventInfo(i_EventID, (bool i_Success, string i_Info) =>
		{
			// The event is looked up when the reply arrives, and the record is read into that same
			// object, so every holder of it sees the new fields; an unknown id or a failed request
			// changes nothing, but the request still completes.
			Event eventToLoad = GetEventFromID(i_EventID);
			if (i_Success && eventToLoad != null)
			{
				ReadEvent(eventToLoad, Json.Deserialize(i_Info) as Dictionary<string, object>);
			}
			answered = true;
		});

		while (!answered)
		{
			yield return null;
		}

		m_DownloadingEventInfo = false;
		// i_Done runs after a success or a failure alike.
		if (i_Done != null)
		{
			i_Done();
		}
	}

	public IEnumerator LoadSingleEventGraphic(string i_EventID, GameObject i_Loader, Action<string, GameObject, Texture2D> i_Callback)
	{
		Event eventToLoad = GetEventFromID(i_EventID);
		Texture2D icon = null;
		// icon stays null for an unknown event, an empty url or a failed download; the callback
		// runs in every case.
		yield return StartCoroutine(LoadTexture(eventToLoad != null ? eventToLoad.m_IconUrl : null, (Texture2D i_Texture) => icon = i_Texture));
		i_Callback(i_EventID, i_Loader, icon);
	}

	private IEnumerator LoadTexture(string i_Url, Action<Texture2D> i_Done)
	{
		// i_Done isn't called for an empty url or a download error, so the caller's texture keeps
		// its old value.
		if (string.IsNullOrEmpty(i_Url))
		{
			yield break;
		}

		WWW www = new WWW(i_Url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			i_Done(www.texture);
		}
	}

	private static void ReadEvent(Event i_Event, Dictionary<string, object> i_Record)
	{
		// Most fields pass a fixed value as ReadField's third argument; id and topBarLevelAmount
		// pass the event's current value instead.
		i_Event.m_ID = ServerData.ReadField(i_Record, "id", i_Event.m_ID);
		i_Event.m_EventTitle = ServerData.ReadField(i_Record, "title", string.Empty);
		i_Event.m_DescriptionShort = ServerData.ReadField(i_Record, "descriptionShort", string.Empty);
		i_Event.m_DescriptionLong = ServerData.ReadField(i_Record, "descriptionLong", string.Empty);
		i_Event.m_EventType = ServerData.ReadField(i_Record, "eventType", string.Empty);
		i_Event.m_StartTime = ServerData.ReadField(i_Record, "startTime", DateTime.MinValue);
		i_Event.m_EndTime = ServerData.ReadField(i_Record, "endTime", DateTime.MaxValue);
		i_Event.m_PreviewStartTime = ServerData.ReadField(i_Record, "previewStartTime", DateTime.MinValue);
		i_Event.m_Order = ServerData.ReadField(i_Record, "order", 0);
		i_Event.m_TutorialIndex = ServerData.ReadField(i_Record, "tutorialIndex", -1);
		// windowToOpen has to name a WindowID.ID member exactly, because Enum.Parse reads it by
		// name.
		i_Event.m_WindowToOpen = (DaltaZo.WindowID.ID)Enum.Parse(typeof(DaltaZo.WindowID.ID), ServerData.ReadField(i_Record, "windowToOpen", "None"));
		i_Event.m_ShowOffline = ServerData.ReadField(i_Record, "showOffline", false);
		i_Event.m_Ignore = ServerData.ReadField(i_Record, "ignore", false);
		i_Event.m_HasContent = ServerData.ReadField(i_Record, "hasContent", false);
		i_Event.m_BronzeTarget = ServerData.ReadField(i_Record, "bronzeTarget", 0);
		i_Event.m_SilverTarget = ServerData.ReadField(i_Record, "silverTarget", 0);
		i_Event.m_GoldTarget = ServerData.ReadField(i_Record, "goldTarget", 0);
		i_Event.m_TopBarLevelAmount = ServerData.ReadField(i_Record, "topBarLevelAmount", i_Event.m_TopBarLevelAmount);
		i_Event.m_IconUrl = ServerData.ReadField(i_Record, "iconUrl", string.Empty);
		i_Event.m_FeaturedImageUrl = ServerData.ReadField(i_Record, "featuredImageUrl", string.Empty);

		Dictionary<string, object> rules = ServerData.ReadField<Dictionary<string, object>>(i_Record, "rules", null);
		// A new EventRules object replaces the old one whole, and each rule's third argument is
		// that new object's initial value, never the event's previous rules.
		Event.EventRules eventRules = new Event.EventRules();
		eventRules.m_CostToEnter = ServerData.ReadField(rules, "costToEnter", eventRules.m_CostToEnter);
		eventRules.m_CostToSave = ServerData.ReadField(rules, "costToSave", eventRules.m_CostToSave);
		eventRules.m_CostToRetry = ServerData.ReadField(rules, "costToRetry", eventRules.m_CostToRetry);
		eventRules.m_StreakLimit = ServerData.ReadField(rules, "streakLimit", eventRules.m_StreakLimit);
		eventRules.m_DollarLimit = ServerData.ReadField(rules, "dollarLimit", eventRules.m_DollarLimit);
		eventRules.m_WrongLimit = ServerData.ReadField(rules, "wrongLimit", eventRules.m_WrongLimit);
		eventRules.m_TimeLimit = ServerData.ReadField(rules, "timeLimit", eventRules.m_TimeLimit);
		eventRules.m_AllowSwap = ServerData.ReadField(rules, "allowSwap", eventRules.m_AllowSwap);
		eventRules.m_AllowRelay = ServerData.ReadField(rules, "allowRelay", eventRules.m_AllowRelay);
		eventRules.m_AllowPause = ServerData.ReadField(rules, "allowPause", eventRules.m_AllowPause);
		eventRules.m_AllowSaves = ServerData.ReadField(rules, "allowSaves", eventRules.m_AllowSaves);
		eventRules.m_ScoringField = ServerData.ReadField(rules, "scoringField", eventRules.m_ScoringField);
		eventRules.m_TieBreakers = ServerData.ReadField(rules, "tieBreakers", eventRules.m_TieBreakers);
		eventRules.m_GoalDirection = ServerData.ReadField(rules, "goalDirection", eventRules.m_GoalDirection);
		eventRules.m_TieBreakersDirection = ServerData.ReadField(rules, "tieBreakersDirection", eventRules.m_TieBreakersDirection);
		i_Event.m_EventRules = eventRules;
		// Set for every record read, whether it came from the list or from DownloadEventInfo.
		i_Event.m_HasBeenLoaded = true;
	}
	#endregion

	#region RUN
	public void StartEvent(bool i_IsRelayOrChallenge)
	{
		// A relay goes on from what GoToGame/InitTeamGame copied from the game; a challenge starts from zero with its time limit set by InitChallengeGame.
		if (!i_IsRelayOrChallenge || Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE)
		{
			// Reset for a normal start and for a challenge; a relay keeps its dollars, wrong
			// answers and game time.
			m_CurrentEvent.DollarGained = 0;
			m_CurrentEvent.m_WrongAnswerAmount = 0;
			m_GameTimer = 0;
		}

		if (!i_IsRelayOrChallenge)
		{
			// Only a normal start sets the limit; for a relay or a challenge, m_TimeLimitTimer
			// keeps the value it already holds.
			m_TimeLimitTimer = m_CurrentEvent.m_EventRules.m_TimeLimit;
		}

		// These counters are reset on every start, relays included.
		m_CurrentEvent.m_SaveUsed = 0;
		m_CurrentEvent.m_ClueAmount = 0;
		m_TotalAnswerAmount = 0;
		m_RightAnswerAmount = 0;
		BeginRun();
	}

	public void ResumeEvent(GameDataManager.GameInfos i_GameInfos)
	{
		// The saved game names its event by id; when that id is unknown, the current event object
		// stays and takes the saved counters.
		m_CurrentEvent = GetEventFromID(i_GameInfos.m_Event.m_ID) ?? m_CurrentEvent;
		// Set through the property, so the dollar callback runs.
		m_CurrentEvent.DollarGained = i_GameInfos.m_Event.DollarGained;
		m_CurrentEvent.m_WrongAnswerAmount = i_GameInfos.m_Event.m_WrongAnswerAmount;
		m_CurrentEvent.m_SaveUsed = i_GameInfos.m_Event.m_SaveUsed;
		m_CurrentEvent.m_ClueAmount = i_GameInfos.m_Event.m_ClueAmount;
		m_GameTimer = i_GameInfos.m_GameTimer;
		m_TimeLimitTimer = i_GameInfos.m_TimeRemaining;
		m_TotalAnswerAmount = i_GameInfos.m_TotalAnswerAmount;
		m_RightAnswerAmount = i_GameInfos.m_RightAnswerAmount;
		BeginRun();
	}

	private void BeginRun()
	{
		// BeginRun also clears every pause position, so a run never starts paused.
		m_TimeLimitInFunction = m_CurrentEvent.m_EventRules.m_TimeLimit > 0;
		m_UpdateTimeLimitTimer = true;
		m_EventCompleted = false;
		m_TimeStoppedPositions.Clear();
		m_EventRunning = true;
	}

	public void EndEvent()
	{
		m_EventRunning = false;
		m_TimeStoppedPositions.Clear();
	}

	public void PauseGame(TimeStoppedPosition i_Position)
	{
		// A position is held once, so a single ResumeGame with it frees it however many times
		// PauseGame was called.
		if (!m_TimeStoppedPositions.Contains(i_Position))
		{
			m_TimeStoppedPositions.Add(i_Position);
		}
	}

	public void ResumeGame(TimeStoppedPosition i_Position)
	{
		m_TimeStoppedPositions.Remove(i_Position);
	}

	// The goal of the rules: a streak (clues answered in a dollar event) and dollars to reach; an event without a limit is done by any run.
	public bool CheckIfEventCompleted()
	{
		Event.EventRules rules = m_CurrentEvent.m_EventRules;
		// A dollar-scored event counts the clues played, any other the streak. Example: streak
		// limit 10, dollar limit 5000, dollar scoring, 12 clues and 4000 dollars: not reached; at
		// 5000 dollars it is.
		int clues = m_CurrentEvent.GetScoringField() == ScoreOrTieBreaker.dollar ? m_CurrentEvent.m_ClueAmount : Singleton<GameplayManager>.Instance.m_Streak;
		bool reached = clues >= rules.m_StreakLimit && (rules.m_DollarLimit <= 0 || m_CurrentEvent.DollarGained >= rules.m_DollarLimit);
		// With both limits at 0 every run is reached, but m_EventCompleted is left as it was;
		// BeginRun is what clears it.
		if (reached && (rules.m_StreakLimit > 0 || rules.m_DollarLimit > 0))
		{
			m_EventCompleted = true;
		}
		return reached;
	}

	public bool CheckEventFailCondition()
	{
		Event.EventRules rules = m_CurrentEvent.m_EventRules;
		// A wrong limit of 0, or rules without a time limit, never fail the run.
		return (rules.m_WrongLimit > 0 && m_CurrentEvent.m_WrongAnswerAmount >= rules.m_WrongLimit)
			|| (m_TimeLimitInFunction && m_TimeLimitTimer <= 0);
	}

	public bool ShouldRecordToLeaderboard()
	{
		// Calls CheckIfEventCompleted, which can set m_EventCompleted as a side effect.
		return Application.internetReachability != NetworkReachability.NotReachable
			&& !m_CurrentEvent.m_ShowOffline && !m_CurrentEvent.IsTutorialEvent()
			&& CheckIfEventCompleted() && GetEventScoreOrTieBreaker(m_CurrentEvent.m_EventRules.m_ScoringField) > 0;
	}

	public int GetEventScoreOrTieBreaker(string i_Field)
	{
		switch (i_Field)
		{
			case "dollar":
				return m_CurrentEvent.DollarGained;
			case "time":
				// Hundredths of a second: 12.34 s gives 1234.
				return Mathf.RoundToInt(m_GameTimer * 100);
			default:
				// Any other field, streak and gameScore included, gives the streak.
				return Singleton<GameplayManager>.Instance.m_Streak;
		}
	}
	#endregion

	#region PLAYER RESULTS
	public int GetPlayerBestScoreForEvent(Event i_Event)
	{
		PlayerDataManager.PlayerInfos.PlayerEventInfos infos = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetPlayerEventInfos(i_Event.m_ID);
		return infos != null ? infos.m_EventScore : 0;
	}

	// As LeaderboardWindow shows it: time scores are in 1/100 s.
	public string GetMyBestText(Event i_Event)
	{
		float bestScore = GetPlayerBestScoreForEvent(i_Event);
		string unit = string.Empty;
		if (i_Event.GetScoringField() == ScoreOrTieBreaker.time)
		{
			// Example: a time score of 1234 is shown as 12.34s.
			bestScore /= 100.0f;
			unit = "s";
		}
		return string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Event_MyBest), bestScore + unit);
	}

	public int GetEventPlayerRank(string i_EventID)
	{
		return Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetRank(i_EventID);
	}

	public int GetEventPlayerClues(string i_EventID)
	{
		PlayerDataManager.PlayerInfos.PlayerEventInfos infos = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetPlayerEventInfos(i_EventID);
		return infos != null ? infos.m_SumOfStreak : 0;
	}

	public Medal GetEventMedal(string i_EventID)
	{
		PlayerDataManager.PlayerInfos.PlayerEventInfos infos = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetPlayerEventInfos(i_EventID);
		return infos != null ? (Medal)infos.m_Medal : Medal.None;
	}

	public void DemandLeaderboards(Event i_Event, Action i_OnLoaded, Action i_OnBack = null, bool i_ShowWindow = false)
	{
		PlayerDataManager players = Singleton<PlayerDataManager>.Instance;
		// Four requests: the leaderboard, the friends and team boards, and the rank. Only the
		// fourth reply to arrive ends the load and opens the window or runs the callback.
		int pendingReplies = 4;
		Action onReply = () =>
		{
			if (--pendingReplies > 0)
			{
				return;
			}

			Singleton<ServerManager>.Instance.EndLoad();
			if (i_ShowWindow)
			{
				Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.LeaderboardWindow);
				(Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.LeaderboardWindow) as LeaderboardWindow).Setup(i_Event, i_OnBack);
			}
			if (i_OnLoaded != null)
			{
				i_OnLoaded();
			}
		};

		Singleton<ServerManager>.Instance.StartLoad();
		Singleton<ServerData>.Instance.GetLeaderboard(i_Event.m_ID, (bool i_Success, string i_Rows, bool i_IsFriends, bool i_Show) =>
		{
			// A failed reply passes null rows and still counts toward the four.
			players.SetLeaderboardRows(players.m_LeaderBoardInfos, i_Success ? i_Rows : null);
			onReply();
		}, i_ShowWindow);
		Singleton<ServerData>.Instance.GetFriendLeaderboard(i_Event.m_ID, (bool i_Success, string i_Rows, bool i_IsFriends, bool i_Show) =>
		{
			players.SetLeaderboardRows(players.m_LeaderBoardFriendsInfos, i_Success ? i_Rows : null);
			onReply();
		}, i_ShowWindow);
		Singleton<ServerData>.Instance.GetTeamLeaderboard(i_Event.m_ID, (bool i_Success, string i_Rows, bool i_Show) =>
		{
			players.SetLeaderboardRows(players.m_LeaderboardRelayInfos, i_Success ? i_Rows : null);
			onReply();
		}, i_Event.m_EventRules.m_GoalDirection, i_Event.m_EventRules.m_TieBreakersDirection, i_ShowWindow);
		Singleton<ServerData>.Instance.GetRank(i_Event.m_ID, onReply);
	}
	#endregion

	#region TIME FORMAT
	public string GetTimeLimitInStringFormat(float i_Seconds, TimeLimit i_Format)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(i_Seconds);
		// Zero or negative time gives an empty string.
		if (timeSpan.TotalSeconds <= 0)
		{
			return string.Empty;
		}
		if (i_Format == TimeLimit.Second)
		{
			// Whole seconds as mm:ss: 75.8 gives 01:15.
			return GetTimeFromSeconds((int)i_Seconds);
		}

		int hundredths = timeSpan.Milliseconds / 10;
		if (timeSpan.TotalSeconds < 60)
		{
			// Under a minute, ss.hh: 7.25 gives 07.25.
			return string.Format("{0:00}.{1:00}", timeSpan.Seconds, hundredths);
		}
		if (timeSpan.TotalSeconds < 10 * 60)
		{
			// Under ten minutes, m:ss.t with a single tenths digit: 125.37 gives 2:05.3; from ten
			// minutes on, whole minutes and seconds: 754 gives 12:34.
			return string.Format("{0}:{1:00}.{2}", timeSpan.Minutes, timeSpan.Seconds, hundredths / 10);
		}
		return string.Format("{0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
	}

	public string GetTimeFromSeconds(int i_Seconds)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(Mathf.Max(0, i_Seconds));
		// Negative input shows 00:00; the minutes are total minutes, so 3700 gives 61:40.
		return string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
	}

	public string GetTimeBeforeEndOfEvent(Event i_Event = null)
	{
		Event eventToShow = i_Event ?? m_CurrentEvent;
		double seconds = GetTimeBeforeEndOfEventInSeconds(eventToShow);
		// Only a timed event with time left gets a countdown.
		if (eventToShow.GetEventType() != Event.EventType.timed || seconds <= 0)
		{
			return string.Empty;
		}
		return GetCountdown(TimeSpan.FromSeconds(seconds));
	}

	public double GetTimeBeforeEndOfEventInSeconds(Event i_Event)
	{
		return (i_Event.m_EndTime - Singleton<GameplayManager>.Instance.GetCurrentTime()).TotalSeconds;
	}

	private static string GetCountdown(TimeSpan i_Time)
	{
		// A day or more shows days and hours, as in 1d 05h; under a day it shows hh:mm:ss, so 5025
		// s gives 01:23:45.
		if (i_Time.TotalDays >= 1)
		{
			return string.Format("{0}d {1:00}h", (int)i_Time.TotalDays, i_Time.Hours);
		}
		return string.Format("{0:00}:{1:00}:{2:00}", i_Time.Hours, i_Time.Minutes, i_Time.Seconds);
	}
	#endregion
}
