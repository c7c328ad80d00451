/*
 * Loads clues from ServerData into GameDataManager and hands them out to events. On Start a
 * coroutine fetches the table of contents, then reads clues page by page by offset until it has
 * numberOfClues. It grows the answered flags to match and sorts each clue into the available or
 * answered list; m_TOCLoaded turns true only at the end. Events with their own content get their
 * clues through a queue that one coroutine works off. Lookups draw from an event's own list or the
 * shared pool and return new Question objects built from the ones found.
 */
using System.Collections;
using System.Collections.Generic;
using DRAVATRO.MiniJSON;
using UnityEngine;

// The clues of the events: the global pool and each event's own clues.
public class ClueManager : Singleton<ClueManager>
{
	/// <summary>
	/// Stays false after any failed or empty reply, so callers polling it wait for a complete read.
	/// </summary>
	public bool m_TOCLoaded;

	/// <summary>
	/// Event ids waiting for a fetch, oldest first; it also stops an id that is still waiting from
	/// being queued twice.
	/// </summary>
	private List<string> m_EventCluesToLoad = new List<string>();
	/// <summary>
	/// True while LoadEventClues runs, so at most one loader coroutine exists at a time.
	/// </summary>
	private bool m_LoadingEventClues;

	private void Start()
	{
		StartCoroutine(LoadTOC());
	}

	public void Restart()
	{
		// Cleared before the new read starts, so callers wait for it instead of seeing the last
		// read as done.
		m_TOCLoaded = false;
		StartCoroutine(LoadTOC());
	}

	// The table of contents, then the global pool from clue 0; the answered flags (indexed by clue id) are kept.
	private IEnumerator LoadTOC()
	{
		Dictionary<string, object> toc = null;
		bool answered = false;
		// The callback only sets locals that the loop below polls each frame; answered is set on
		// failure too, so the wait always ends once ServerData calls back.
		Singleton<ServerData>.Instance.GetTOC((bool i_Success, string i_Info) =>
		{
			toc = i_Success ? Json.Deserialize(i_Info) as Dictionary<string, object> : null;
			answered = true;
		});

		while (!answered)
		{
			yield return null;
		}

		// A failed reply, or one that is not a JSON object, stops here with m_TOCLoaded still
		// false and the lists untouched.
		if (toc == null)
		{
			yield break;
		}

		GameDataManager gameData = Singleton<GameDataManager>.Instance;
		int numberOfClues = ServerData.ReadField(toc, "numberOfClues", 0);
		List<GameDataManager.Question> clues = new List<GameDataManager.Question>();
		// The offset passed is clues.Count, so each request starts after the clues already read;
		// with 250 clues and 100 a page the offsets are 0, 100 and 200. An empty page ends the
		// read rather than asking for the same offset forever.
		while (clues.Count < numberOfClues)
		{
			List<GameDataManager.Question> page = null;
			answered = false;
			Singleton<ServerData>.Instance.GetClues(clues.Count, (bool i_Success, string i_Info) =>
			{
				page = i_Success ? ReadClues(i_Info) : null;
				answered = true;
			});

			while (!answered)
			{
				yield return null;
			}

			if (page == null || page.Count == 0)
			{
				yield break;
			}
			clues.AddRange(page);
		}

		// The flag list only grows, so flags saved from earlier games keep their places; every
		// clue id must be below its length, since ids index it.
		while (gameData.m_QuestionIsAnswered.Count < numberOfClues)
		{
			gameData.m_QuestionIsAnswered.Add(false);
		}

		gameData.InitializeLists();
		foreach (GameDataManager.Question clue in clues)
		{
			(gameData.m_QuestionIsAnswered[clue.m_ID] ? gameData.m_AnsweredQuestions : gameData.m_AvailableQuestions).Add(clue);
		}
		// A table of contents without lastTOCIndex leaves the current value unchanged.
		gameData.m_LastTOCIndex = ServerData.ReadField(toc, "lastTOCIndex", gameData.m_LastTOCIndex);
		m_TOCLoaded = true;
	}

	/// <summary>
	/// Returns null when the reply is not a JSON array. Each missing field takes the default shown:
	/// id -1, value 0, difficulty as the constructor set it, stats INCORRECT_STATS_VALUE.
	/// </summary>
	private static List<GameDataManager.Question> ReadClues(string i_Reply)
	{
		List<object> records = Json.Deserialize(i_Reply) as List<object>;
		if (records == null)
		{
			return null;
		}

		List<GameDataManager.Question> clues = new List<GameDataManager.Question>();
		foreach (object item in records)
		{
			Dictionary<string, object> record = item as Dictionary<string, object>;
			GameDataManager.Question clue = new GameDataManager.Question();
			clue.m_ID = ServerData.ReadField(record, "id", -1);
			clue.m_Value = ServerData.ReadField(record, "value", 0);
			clue.m_Difficulty = ServerData.ReadField(record, "difficulty", clue.m_Difficulty);
			clue.m_Category = ServerData.ReadField(record, "category", string.Empty);
			clue.m_Clue = ServerData.ReadField(record, "clue", string.Empty);
			clue.m_Phrase = ServerData.ReadField(record, "phrase", string.Empty);
			clue.m_IsDailyDouble = ServerData.ReadField(record, "isDailyDouble", false);
			clue.m_Grade = ServerData.ReadField(record, "grade", string.Empty);
			clue.m_NumCorrectAnswer = ServerData.ReadField(record, "numCorrect", GameDataManager.Question.INCORRECT_STATS_VALUE);
			clue.m_NumIncorrectAnswer = ServerData.ReadField(record, "numIncorrect", GameDataManager.Question.INCORRECT_STATS_VALUE);
			clue.m_AnswersChoice = new List<GameDataManager.AnswerChoice>();
			foreach (object answerItem in ServerData.ReadField(record, "answers", new List<object>()))
			{
				Dictionary<string, object> answer = answerItem as Dictionary<string, object>;
				GameDataManager.AnswerChoice choice = new GameDataManager.AnswerChoice();
				choice.m_Index = ServerData.ReadField(answer, "index", 0);
				choice.m_IsCorrect = ServerData.ReadField(answer, "correct", false);
				choice.m_AnswerChoice = ServerData.ReadField(answer, "text", string.Empty);
				clue.m_AnswersChoice.Add(choice);
			}
			clues.Add(clue);
		}
		return clues;
	}

	// The clues an event draws from: its own when it has content, else the pool not yet answered.
	private List<GameDataManager.Question> GetEventClues(string i_EventID)
	{
		EventManager.Event clueEvent = Singleton<EventManager>.Instance.GetEventFromID(i_EventID);
		if (clueEvent != null && clueEvent.m_EventQuestionList.Count > 0)
		{
			// Returns the event's list itself, not a copy.
			return clueEvent.m_EventQuestionList;
		}
		return Singleton<GameDataManager>.Instance.m_AvailableQuestions;
	}

	// A clue of that difficulty, at random, not one of the run's coming or answered clues; when the pool has none left of
	// that difficulty, one answered in an earlier game; null if there is none.
	public GameDataManager.Question GetAClueForAnEvent(string i_EventID, int i_Difficulty)
	{
		GameDataManager gameData = Singleton<GameDataManager>.Instance;
		// A clue qualifies when its difficulty matches and it is neither the current clue, a
		// coming one nor one answered this run. A null list counts as empty.
		System.Predicate<GameDataManager.Question> free = clue =>
			clue.m_Difficulty == i_Difficulty
			&& (gameData.m_CurrentQuestion == null || gameData.m_CurrentQuestion.m_ID != clue.m_ID)
			&& (gameData.m_ComingQuestions == null || !gameData.m_ComingQuestions.Exists(coming => coming != null && coming.m_ID == clue.m_ID))
			&& (gameData.m_QuestionsAnswered == null || !gameData.m_QuestionsAnswered.Exists(done => done != null && done.m_ID == clue.m_ID));
		List<GameDataManager.Question> clues = GetEventClues(i_EventID);
		List<GameDataManager.Question> candidates = clues.FindAll(free);
		// The fall back to clues answered in earlier games only happens when drawing from the
		// pool, never from an event's own list.
		if (candidates.Count == 0 && clues == gameData.m_AvailableQuestions)
		{
			candidates = gameData.m_AnsweredQuestions.FindAll(free);
		}

		if (candidates.Count == 0)
		{
			return null;
		}
		return new GameDataManager.Question(candidates[Random.Range(0, candidates.Count)]);
	}

	public GameDataManager.Question getClueForEvent(string i_EventID, int i_ClueID)
	{
		// The id is looked up in the event's clues or the pool first, then among the answered
		// clues; null if neither has it.
		GameDataManager.Question clue = GetEventClues(i_EventID).Find(eventClue => eventClue.m_ID == i_ClueID)
			?? Singleton<GameDataManager>.Instance.m_AnsweredQuestions.Find(answeredClue => answeredClue.m_ID == i_ClueID);
		return clue != null ? new GameDataManager.Question(clue) : null;
	}

	// An event with its own content gets its clues once, one event at a time; the pool's clues are always in.
	public void preloadCluesForEvent(string i_EventID, int[] i_ClueIDs)
	{
		EventManager.Event clueEvent = Singleton<EventManager>.Instance.GetEventFromID(i_EventID);
		// Skipped for unknown events, events without their own content, events whose clues are
		// already loaded, and ids already queued.
		if (clueEvent == null || !clueEvent.m_HasContent || clueEvent.m_EventQuestionList.Count > 0 || m_EventCluesToLoad.Contains(i_EventID))
		{
			return;
		}

		m_EventCluesToLoad.Add(i_EventID);
		// A loader that is already running picks up the new id, because it loops until the queue
		// is empty.
		if (!m_LoadingEventClues)
		{
			StartCoroutine(LoadEventClues());
		}
	}

	private IEnumerator LoadEventClues()
	{
		m_LoadingEventClues = true;
		while (m_EventCluesToLoad.Count > 0)
		{
			// The id is only peeked here and removed after the reply, so a request for the same id
			// during the fetch is refused by the Contains check.
			string eventID = m_EventCluesToLoad[0];
			bool answered = false;
			Singleton<ServerData>.Instance.GetEventClues(eventID, (bool i_Success, string i_Info) =>
			{
				EventManager.Event clueEvent = Singleton<EventManager>.Instance.GetEventFromID(eventID);
				List<GameDataManager.Question> clues = i_Success ? ReadClues(i_Info) : null;
				// On failure the event's list stays empty and its id leaves the queue, so a later
				// preload call can queue it again.
				if (clueEvent != null && clues != null)
				{
					clueEvent.m_EventQuestionList = clues;
				}
				answered = true;
			});

			while (!answered)
			{
				yield return null;
			}
			m_EventCluesToLoad.RemoveAt(0);
		}
		m_LoadingEventClues = false;
	}
}
