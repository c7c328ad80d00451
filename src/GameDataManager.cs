/*
 * Holds the state of one trivia game session. It keeps pools of questions grouped by difficulty,
 * the queue of upcoming questions, the answered list, and the game record (GameInfos), which is
 * turned into JSON and rebuilt from it. Each mode's Init or Resume method resets the pools and
 * fills them from the event's question list or the general list. It then calls GetNewQuestion,
 * which asks DifficultyManager for a difficulty per upcoming streak step and takes clues from
 * ClueManager or the local pools. Answered questions move from m_AvailableQuestions to
 * m_AnsweredQuestions and are recycled once the first list is empty. Game records go to a text
 * file under the persistent data path and come back through CreateGameInfos, while the answered
 * flags go through the binary save callbacks registered in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A single shared instance, reached as Singleton&lt;GameDataManager&gt;.Instance, the same way it
/// reaches the other managers. Many fields are public lists that the mode setup methods replace
/// with new instances rather than clear, so a reference kept to an old list stops following the
/// game.
/// </summary>
public class GameDataManager : Singleton<GameDataManager>
{
    /// <summary>
    /// Written to JSON as its integer value under TokenGameType and cast back in CreateGameInfos,
    /// so these numbers must stay stable for saved files to read back correctly.
    /// </summary>
    public enum GAME_TYPE
    {
        SOLO = 0,
        TEAM = 1,
        CHALLENGE = 2
    }

    public enum GAME_PROGRESS { IN_PROGRESS = 0, END = 1 }

    /// <summary>
    /// Appended to Application.persistentDataPath; the save file is SavedGame.txt inside this
    /// folder, and each file method builds that path the same way.
    /// </summary>
    public const string m_SavedGamePath = "/SavedGame";

    #region SERIAL'd JSON KEY NAMES
    /// <summary>
    /// Keys shared by the JSON writers in this class and by CreateGameInfos. Renaming one changes
    /// the text written to the save file, and files written before the change would no longer
    /// supply that field when read back.
    /// </summary>
    public const string TokenCategory = "category";
    public const string TokenValue = "value";
    public const string TokenClue = "clue";
    public const string TokenCorrect = "correct";
	public const string TokenDifficulty = "difficulty";
	public const string TokenQuestionList = "questionlist";
    public const string TokenDashStartingPoints = "dashStartingPoints";
    public const string TokenCurrentStreak = "currentstreak";
    public const string TokenStreakId = "streakId";
    public const string TokenGameType = "gameType";
    public const string TokenOwnerLevel = "ownerlevel";
    public const string TokenIsGameOver = "isgameover";
    public const string TokenPlayingUsers = "users";
	public const string TokenFacebookID = "facebookID";
    public const string TokenCity = "city";
    public const string TokenFirstName = "firstName";
    public const string TokenLastName = "flastName";
    public const string TokenLatitude = "latitude";
    public const string TokenLongitude = "longitude";
    public const string TokenPictureLink = "pictureLink";
    public const string TokenStreak = "streak";
    public const string TokenDollarGained = "dollarGained";
    public const string TokenTimeRemaining = "timeRemaining";
    public const string TokenEventID = "eventID";
    public const string TokenSaveUsed = "saveUsed";
    public const string TokenWrongAnswer = "wrongAnswer";
    public const string TokenClueCount = "clueCount";
    public const string TokenClueAmount = "clueAmount";
    public const string TokenTotalAnswerAmount = "totalAnswerAmount";
    public const string TokenRightAnswerAmount = "rightAnswerAmount";
    public const string TokenGameTimer = "gameTimer";
    public const string TokenPlayers = "players";
    public const string TokenTimeToAnswer = "timeToAnswer";
    public const string TokenSwrveIds = "swrveIds";
    public const string TokenEvent = "event";
    #endregion

    /// <summary>
    /// A clue with its category, value and answer choices. Compare treats two questions as the same
    /// by value, category and clue text, so copies and questions rebuilt from JSON, which keep m_ID
    /// -1, still match pool entries.
    /// </summary>
    [System.Serializable]
	public class Question
	{
		/// <summary>
		/// Both answer counters start at INCORRECT_STATS_VALUE, a sentinel kept apart from a real
		/// count of zero.
		/// </summary>
		public Question()
		{
			m_NumCorrectAnswer = Question.INCORRECT_STATS_VALUE;
			m_NumIncorrectAnswer = Question.INCORRECT_STATS_VALUE;
		}

		/// <summary>
		/// Makes a deep copy: the answer choices are cloned one by one, so removing choices from
		/// the copy through GetCorrectChoice or GetRandomChoice leaves the source question intact.
		/// m_Grade is not copied, and the source must have a non-null m_AnswersChoice list.
		/// </summary>
		public Question(Question i_Question)
		{
			m_ID = i_Question.m_ID;
			m_Value = i_Question.m_Value;
			m_Difficulty = i_Question.m_Difficulty;
			m_Category = i_Question.m_Category;
			m_Phrase = i_Question.m_Phrase;
			m_Clue = i_Question.m_Clue;
			m_IsDailyDouble = i_Question.m_IsDailyDouble;
			m_AnswersChoice = new List<AnswerChoice>();

			for(int i = 0; i < i_Question.m_AnswersChoice.Count; ++i)
			{
				m_AnswersChoice.Add(new AnswerChoice(i_Question.m_AnswersChoice[i]));
			}

			m_NumCorrectAnswer = i_Question.m_NumCorrectAnswer;
			m_NumIncorrectAnswer = i_Question.m_NumIncorrectAnswer;
		}

		/// <summary>
		/// -1 marks a question without an ID. PickRandomQuestion never puts such a question on the
		/// ignore list, and RemoveQuestion matches long-lived list entries by this ID when the
		/// event has no content of its own.
		/// </summary>
		public int m_ID = -1;
		public int m_Value;
		/// <summary>
		/// Used as the key of m_QuestionsAvailable, so it decides which bucket a question lands in
		/// and is searched in.
		/// </summary>
		public int m_Difficulty = 1;
		public string m_Category;
		public string m_Phrase;
		public string m_Clue;
		public bool m_IsDailyDouble;
		public List<AnswerChoice> m_AnswersChoice;

		public string m_Grade;

		public int m_NumCorrectAnswer;
		public int m_NumIncorrectAnswer;
		public static int INCORRECT_STATS_VALUE = -1000;

		/// <summary>
		/// ID and difficulty are left out of the match, so a question parsed from JSON without an
		/// ID still finds its pool entry.
		/// </summary>
		public bool Compare(Question i_QuestionToCompare)
		{
			if( i_QuestionToCompare.m_Value == m_Value &&
				i_QuestionToCompare.m_Category == m_Category &&
				i_QuestionToCompare.m_Clue == m_Clue)
				return true;
			return false;
		}

		/// <summary>
		/// m_NumCorrectAnswer is an int and GetTotalQuestion returns a float, so the division runs
		/// in floating point. With 3 correct and 1 incorrect, 3 / 4 = 0.75, times 100, rounds to
		/// 75. A correct count of zero returns 0 before any division.
		/// </summary>
		public int GetQuestionCorrectPercent()
		{
			if(m_NumCorrectAnswer == 0)
				return 0;

			return Mathf.RoundToInt((m_NumCorrectAnswer/GetTotalQuestion())*100);
		}

		/// <summary>
		/// Returned as a float so that the division in GetQuestionCorrectPercent keeps its
		/// fraction.
		/// </summary>
		public float GetTotalQuestion()
		{
			return m_NumCorrectAnswer + m_NumIncorrectAnswer;
		}
	}

	public enum GradeType
	{
		KIDS,
		TEEN,
		COLLEGE,
		CELEBRITY,
		REGULAR,
		CHAMPIONS,
	};

	public enum RESPONSE_TYPE
	{
		CORRECT = 0,
		WRONG = 1,
		SKIP = 2,
		PASS = 3,
		TIMEOUT = 4,
		SPENDLIFE = 5
	}

	/// <summary>
	/// One option of a question. m_Index identifies the option independently of its position in the
	/// list, and that position shifts when choices are removed.
	/// </summary>
	[System.Serializable]
	public class AnswerChoice
	{
		public AnswerChoice(){}
		public AnswerChoice(AnswerChoice i_AnswerChoice) 
		{
			m_Index = i_AnswerChoice.m_Index;
			m_IsCorrect = i_AnswerChoice.m_IsCorrect;
			m_AnswerChoice = i_AnswerChoice.m_AnswerChoice;
		}
		public int m_Index;
		public bool m_IsCorrect;
		public string m_AnswerChoice;

		public void DebugPrint()
		{
		}
	}

	/// <summary>
	/// GetRandomQuestion indexes this list with a random number from 0 to 9, so it needs at least
	/// ten entries; each entry is used as a difficulty key of m_QuestionsAvailable.
	/// </summary>
	public List<int> m_AllPossibleValue;
	public List<int> m_QuestionValuePerStreak;
	/// <summary>
	/// Persisted by SaveGame and LoadGame, and set to -1 by ResetData.
	/// </summary>
	[HideInInspector]
	public int m_LastTOCIndex;
    public const int AMOUNT_OF_CLUES = 3;

	//currentGameInfo
	[HideInInspector]
	public GameInfos m_CurrentGameInfos;
	/// <summary>
	/// Per-game pool of question copies keyed by difficulty, rebuilt by every Init and Resume
	/// method through FillQuestions. Questions leave it as they are asked, and buckets found empty
	/// are dropped.
	/// </summary>
	public Dictionary<int, List<Question>> m_QuestionsAvailable;
    /// <summary>
    /// Questions already asked in this game, in order. Its Count is written as the current streak,
    /// and its entries form the question list of the JSON payloads.
    /// </summary>
    public List<Question> m_QuestionsAnswered;
    public Question m_CurrentQuestion;
	public bool m_GameIsResumed;
    /// <summary>
    /// The challenger's questions in asked order, resolved against the pools by
    /// FillChallengeQuestions; it stays null until a challenge game is set up.
    /// </summary>
    private List<Question> m_ChallengeQuestions;

    private List<Question> m_EventQuestions;

	/// <summary>
	/// Long-lived pool kept across games. RemoveQuestion moves entries from it to
	/// m_AnsweredQuestions, and ResetQuestionList moves them all back once this list is empty.
	/// </summary>
	public List<Question> m_AvailableQuestions = new List<Question>();
    public List<Question> m_AnsweredQuestions = new List<Question>();
	/// <summary>
	/// Flags indexed by question ID and persisted in binary by SaveGame. RemoveQuestion sets the
	/// flag of the question it moves, and ResetQuestionList clears all of them.
	/// </summary>
	public List<bool> m_QuestionIsAnswered = new List<bool>();
    /// <summary>
    /// Queue of upcoming questions. GetNewQuestion, GetSingleQuestion and
    /// UpdateComingQuestionForRelay each set m_CurrentQuestion to its first entry.
    /// </summary>
    public List<Question> m_ComingQuestions = new List<Question>();
    /// <summary>
    /// IDs already placed in the queue being built. PickRandomQuestion skips them so the same clue
    /// is not queued twice, and GetNewQuestion starts it empty.
    /// </summary>
    private List<int> m_IgnoreList = new List<int>();

    /// <summary>
    /// Records parsed by CreateGameInfos that are not the saved game, at most one per m_GameID,
    /// kept that way by AddRegularGameInfos.
    /// </summary>
    public System.Collections.Generic.List<GameInfos> m_GamesInfos;
	/// <summary>
	/// Record rebuilt from the save file or from the checkpoint; DeleteSavedGame sets it to null.
	/// </summary>
	public GameInfos m_SavedGameInfos;

	/// <summary>
	/// In-memory snapshot built by SaveGameState and written to disk by SaveGameFromCheckpoint. It
	/// starts as a JSON null, so nothing is written before a snapshot is taken.
	/// </summary>
	public JSONObject m_CheckpointSaveState = new JSONObject(JSONObject.Type.NULL);

    /// <summary>
    /// Registers the load, save and reset callbacks with the save manager under the runtime type
    /// name. That key must stay the same for data saved earlier to reach LoadGame.
    /// </summary>
    private void Start()
    {        
        Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
    }

    /// <summary>
    /// Reset callback: sets the stored index to -1 and clears every answered flag while keeping the
    /// flag list's length.
    /// </summary>
    public void ResetData()
    {
		m_LastTOCIndex = -1;
        ResetQuestionAnswered();
    }

	/// <summary>
	/// Replaces both lists with new empty ones; m_QuestionIsAnswered is not touched.
	/// </summary>
	public void InitializeLists()
	{
		m_AvailableQuestions = new List<Question>();
		m_AnsweredQuestions = new List<Question>();
	}

    /// <summary>
    /// Writes the stored index first and the answered flags second; LoadGame must read them back in
    /// exactly this order.
    /// </summary>
    public void SaveGame(System.IO.BinaryWriter ao_OutputStream)
    {
        DravatroSerialization.DravatroSerializer<int>.Write(ao_OutputStream, m_LastTOCIndex);
        DravatroSerialization.DravatroSerializer<List<bool>, bool>.Write(ao_OutputStream, m_QuestionIsAnswered);
    }

    /// <summary>
    /// Reads in the order SaveGame writes. Files with a version below 4 carry one extra bool after
    /// the flags, which is read and discarded so the reader ends past all of this object's data.
    /// </summary>
    public void LoadGame(System.IO.BinaryReader ao_InputStream)
    {
        DravatroSerialization.DravatroSerializer<int>.Read(ao_InputStream, ref m_LastTOCIndex);
        DravatroSerialization.DravatroSerializer<List<bool>, bool>.Read(ao_InputStream, ref m_QuestionIsAnswered);
		if(Singleton<SaveGameManager>.Instance.GetCurrentFileVersion() < 4)
		{
			bool removedFlag = false;
			DravatroSerialization.DravatroSerializer<bool>.Read(ao_InputStream, ref removedFlag);
		}
    }

    /// <summary>
    /// Sets each flag to false in place, keeping the count that the ID lookups in RemoveQuestion
    /// rely on.
    /// </summary>
    private void ResetQuestionAnswered()
    {
        for(int i = 0; i < m_QuestionIsAnswered.Count; ++i)
        {
            m_QuestionIsAnswered[i] = false;
        }
    }
    #region SOLO MODE

    /// <summary>
    /// Starts a fresh solo game: a new GameInfos with a new streak ID, the scoring field from the
    /// current event, and no saved game or checkpoint. The per-game pool is left empty here. When
    /// the difficulty comes back as -1, GetRandomQuestion refills the pool from
    /// m_AvailableQuestions; otherwise clues come from ClueManager.
    /// </summary>
    public void InitSoloGame()
	{
		// Game infos setup
		m_CurrentGameInfos = new GameInfos();
        m_CurrentGameInfos.m_ScoringField = Singleton<EventManager>.Instance.m_CurrentEvent.GetScoringField();
		DeleteSavedGame();
		m_CheckpointSaveState.Clear();
		m_GameIsResumed = false;

		// Question setup
		m_QuestionsAnswered = new List<Question>();
       m_QuestionsAvailable = new Dictionary<int, List<Question>>();

        m_ComingQuestions = new List<Question>();
		m_IgnoreList = new List<int>();

        // Runs before GetNewQuestion, which asks DifficultyManager for a difficulty for each
        // streak step.
        Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();
        GetNewQuestion(false, false);
	}

	/// <summary>
	/// Resumes a solo game from a stored record. The streak is set to the number of asked
	/// questions, so the new queue starts at the step after them. The pool is filled from the
	/// event's list when it has entries, else from m_AvailableQuestions. Asked questions are added
	/// to m_QuestionsAnswered but are not removed from the pool.
	/// </summary>
	public void ResumeSoloGame(GameInfos i_GameInfos)
	{
		m_CurrentGameInfos = i_GameInfos;
        m_CurrentQuestion = null;
        Singleton<GameplayManager>.Instance.m_Streak = m_CurrentGameInfos.m_QuestionAsked.Count;
        DeleteSavedGame();
		m_CheckpointSaveState.Clear();
		m_GameIsResumed = true;
        
		// Question setup
		m_QuestionsAnswered = new List<Question>();
		m_QuestionsAvailable = new Dictionary<int, List<Question>>();

		FillQuestions(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList.Count <= 0 ? m_AvailableQuestions : Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList);

		for(int i = 0; i < i_GameInfos.m_QuestionAsked.Count; ++i)
		{
			m_QuestionsAnswered.Add(i_GameInfos.m_QuestionAsked[i]);
		}

		Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();
        GetNewQuestion(false, false);
	}

	#endregion

	#region TEAMMODE

	/// <summary>
	/// Sets up a team game, fresh or resumed. The event's wrong-answer count restarts at 0, and
	/// both EventManager timers are taken from the record. The pool is filled, then
	/// RemoveAvailablesQuestion moves the pool entries matching each asked question except the last
	/// into m_QuestionsAnswered.
	/// </summary>
	public void InitTeamGame(GameInfos i_GameInfos, bool i_Resuming = false)
	{
		// Game infos setup
		m_CurrentGameInfos = i_GameInfos;
		m_CurrentQuestion = null;
		DeleteSavedGame();
		m_CheckpointSaveState.Clear();
		m_GameIsResumed = i_Resuming;
		Singleton<EventManager>.Instance.m_CurrentEvent.m_WrongAnswerAmount = 0;

        Singleton<EventManager>.Instance.m_GameTimer = m_CurrentGameInfos.m_GameTimer;
        Singleton<EventManager>.Instance.m_TimeLimitTimer = m_CurrentGameInfos.m_TimeRemaining;

		// Question setup
		m_QuestionsAnswered = new List<Question>();
		m_QuestionsAvailable = new Dictionary<int, List<Question>>();


		FillQuestions(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList.Count <= 0 ? m_AvailableQuestions : Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList);
		RemoveAvailablesQuestion(m_CurrentGameInfos.m_QuestionAsked);
		

		Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();

        // A fresh game builds the queue first. When the record carries clue IDs, the first queued
        // entry is replaced by the event clue named by the first ID, so the team plays that clue
        // first.
        if(!i_Resuming)
        {
            GetNewQuestion(false, false);

            if(m_CurrentGameInfos.m_ClueIds.Length > 0)
            {
                m_ComingQuestions[0] = Singleton<ClueManager>.Instance.getClueForEvent(m_CurrentGameInfos.m_Event.m_ID, m_CurrentGameInfos.m_ClueIds[0]);
            }

            m_CurrentQuestion = m_ComingQuestions[0];
        }
        else
        {
            // On resume, the asked questions are appended to m_QuestionsAnswered before a new
            // queue is built, so the streak-based difficulties and the payloads count them.
            for(int i = 0; i < m_CurrentGameInfos.m_QuestionAsked.Count; ++i)
            {
                m_QuestionsAnswered.Add(m_CurrentGameInfos.m_QuestionAsked[i]);
            }

            GetNewQuestion(false, false);
		}
	}

	/// <summary>
	/// Replaces the first queued question with the event clue named by m_ClueIds[0] and shows it;
	/// both the queue and the clue ID array must be non-empty.
	/// </summary>
	public void UpdateComingQuestionForRelay()
	{
		m_ComingQuestions[0] = Singleton<ClueManager>.Instance.getClueForEvent(m_CurrentGameInfos.m_Event.m_ID, m_CurrentGameInfos.m_ClueIds[0]);
		m_CurrentQuestion = m_ComingQuestions[0];
	}
	#endregion

	#region CHALLENGEMODE

	/// <summary>
	/// Valid only after FillChallengeQuestions has run; before that the list is null and reading
	/// the count throws.
	/// </summary>
	public int m_ChallengeQuestionCount
	{
		get
		{
            return m_ChallengeQuestions.Count;
		}
	}

	/// <summary>
	/// Sets up a challenge game from the challenger's record. The time limit comes from the event
	/// looked up by the record's event ID, while the pool comes from the current event's list.
	/// FillChallengeQuestions must run after FillQuestions, because it resolves the challenger's
	/// questions by taking them out of the filled pool. It must also run before GetNewQuestion,
	/// which reads m_ChallengeQuestions.
	/// </summary>
	public void InitChallengeGame(GameInfos i_GameInfos)
	{
		// Game infos setup
		m_CurrentGameInfos = i_GameInfos;
		m_CurrentQuestion = null;
		DeleteSavedGame();
		m_CheckpointSaveState.Clear();
		m_GameIsResumed = false;
		EventManager.Event currentEvent = Singleton<EventManager>.Instance.GetEventFromID(m_CurrentGameInfos.m_Event.m_ID);
		Singleton<EventManager>.Instance.m_TimeLimitTimer = currentEvent.m_EventRules.m_TimeLimit;
		
		// Question setup
		m_QuestionsAnswered = new List<Question>();
		m_QuestionsAvailable = new Dictionary<int, List<Question>>();

		FillQuestions(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList.Count <= 0 ? m_AvailableQuestions : Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList);
		Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();
        FillChallengeQuestions(i_GameInfos.m_QuestionAsked);
        GetNewQuestion(false, false);
	}

	/// <summary>
	/// Resumes a challenge at the challenger question after the stored streak: with m_CurrentStreak
	/// 2 and five challenge questions, index 3 is shown next. When that index is out of range, a
	/// new queue is built instead. When it is in range, m_ComingQuestions is not rebuilt.
	/// </summary>
	public void ResumeChallengeGame(GameInfos i_GameInfos)
	{
		m_CurrentGameInfos = i_GameInfos;
		m_CurrentQuestion = null;
		DeleteSavedGame();
		m_CheckpointSaveState.Clear();
		m_GameIsResumed = true;

		// Question setup
		m_QuestionsAnswered = new List<Question>();
		m_QuestionsAvailable = new Dictionary<int,List<Question>>();
		FillQuestions(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList.Count <= 0 ? m_AvailableQuestions : Singleton<EventManager>.Instance.m_CurrentEvent.m_EventQuestionList);
		Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();
		FillChallengeQuestions(i_GameInfos.m_QuestionAsked);
		
		for(int i = 0; i < i_GameInfos.m_QuestionAsked.Count; ++i)
		{
			m_QuestionsAnswered.Add(i_GameInfos.m_QuestionAsked[i]);
		}

		if(m_ChallengeQuestions.Count > 0 && i_GameInfos.m_CurrentStreak + 1 < m_ChallengeQuestions.Count)
		{
			m_CurrentQuestion = m_ChallengeQuestions[i_GameInfos.m_CurrentStreak + 1];
		}

		if(m_CurrentQuestion == null)
		{
            GetNewQuestion(false, false);
		}
	}
    #endregion

    #region STRIP AND FILL LIST
    /// <summary>
    /// Resolves each asked question first against the pool, taking it out, and then against
    /// m_AnsweredQuestions by clue text, and stores a copy. A question found in neither place is
    /// skipped, so the entries after it move up one index.
    /// </summary>
    private void FillChallengeQuestions(List<Question> i_ChallengesQuestions)
    {
        m_ChallengeQuestions = new List<Question>();

        for(int i = 0; i < i_ChallengesQuestions.Count; ++i)
        {
            Question clue = GetSpecificQuestion(i_ChallengesQuestions[i]);
            if(clue != null)
            {
                m_ChallengeQuestions.Add(new Question(clue));
            }
            else
            {
                clue = GetSpecificQuestionFromAnswered(i_ChallengesQuestions[i]);
                if(clue != null)
                {
                    m_ChallengeQuestions.Add(new Question(clue));
                }
            }
        }
    }

	/// <summary>
	/// Only replaces the queue with a new empty list.
	/// </summary>
	private void FillTeamQuestions()
	{
		m_ComingQuestions = new List<Question>();
	}

	/// <summary>
	/// Walks every asked question except the last, because the loop stops at Count - 1. Each pool
	/// entry that matches is moved into m_QuestionsAnswered, scanning the bucket backward so that
	/// RemoveAt does not skip entries. With three asked questions, only the first two are taken
	/// out.
	/// </summary>
	private void RemoveAvailablesQuestion(List<Question> i_QuestionsAsked)
	{
        for (int i = 0; i < i_QuestionsAsked.Count - 1; ++i)
		{
            Question askedQ = i_QuestionsAsked[i];
            if (m_QuestionsAvailable.ContainsKey(askedQ.m_Difficulty))
            {
                for (int j = m_QuestionsAvailable[askedQ.m_Difficulty].Count - 1; j >= 0; --j)
                {
                    if(m_QuestionsAvailable[askedQ.m_Difficulty][j].Compare(askedQ))
                    {
                        m_QuestionsAnswered.Add(m_QuestionsAvailable[askedQ.m_Difficulty][j]);
                        m_QuestionsAvailable[askedQ.m_Difficulty].RemoveAt(j);
                    }
                }
            }
		}
	}

	/// <summary>
	/// Drops every entry of m_QuestionsAnswered that matches an asked question of the record, again
	/// leaving out the last asked one. GetCurrentGameData calls it before the streak count is
	/// written.
	/// </summary>
	private void RemoveTeamQuestions()
	{
	    for (int i = 0; i < m_CurrentGameInfos.m_QuestionAsked.Count - 1; ++i)
		{
            Question askedQ = m_CurrentGameInfos.m_QuestionAsked[i];
            for(int j = m_QuestionsAnswered.Count -1; j >= 0; --j )
            {
                if(m_QuestionsAnswered[j].Compare(askedQ))
                {
                    m_QuestionsAnswered.RemoveAt(j);
                }
            }
		}
	}

	/// <summary>
	/// Searches the bucket of the question's difficulty from the end, then removes and returns the
	/// first Compare match. It returns null when the bucket is missing or has no match, so a
	/// question stored under another difficulty is not found.
	/// </summary>
	private Question GetSpecificQuestion(Question i_GetQuestion)
	{
        if (m_QuestionsAvailable.ContainsKey(i_GetQuestion.m_Difficulty))
        {
            for(int i = m_QuestionsAvailable[i_GetQuestion.m_Difficulty].Count -1; i >= 0 ; --i)
            {
                if(m_QuestionsAvailable[i_GetQuestion.m_Difficulty][i].Compare(i_GetQuestion))
                {
                    Question askedQ = m_QuestionsAvailable[i_GetQuestion.m_Difficulty][i];
                    m_QuestionsAvailable[i_GetQuestion.m_Difficulty].RemoveAt(i);
                    return askedQ;
                }
            }
        }

        return null;
	}

    /// <summary>
    /// Matches on clue text only and returns the entry without removing it, so repeated lookups can
    /// return the same question.
    /// </summary>
    private Question GetSpecificQuestionFromAnswered(Question i_GetQuestion)
    {
        for(int i = m_AnsweredQuestions.Count - 1; i >= 0; --i)
        {
            if(m_AnsweredQuestions[i].m_Clue == i_GetQuestion.m_Clue)
            {
                Question askedQ = m_AnsweredQuestions[i];
                return askedQ;
            }
        }
        
        return null;
    }

	/// <summary>
	/// Adds a copy of each question to the bucket of its difficulty, creating buckets on first use.
	/// Buckets are appended to, not cleared, and each caller in this class passes it a new or empty
	/// dictionary.
	/// </summary>
	private void FillQuestions(List<Question> i_AllQuestions)
	{
		for(int i = 0; i < i_AllQuestions.Count; ++i)
		{
			if(!m_QuestionsAvailable.ContainsKey(i_AllQuestions[i].m_Difficulty))
			{
				m_QuestionsAvailable.Add(i_AllQuestions[i].m_Difficulty, new List<Question>());
			}

			m_QuestionsAvailable[i_AllQuestions[i].m_Difficulty].Add(new Question(i_AllQuestions[i]));
		}
	}

	#endregion

    #region EVENT MODE

   public void DebugPrint()
	{
        for(int i = 0; i < m_ComingQuestions.Count; ++i)
        {
		}

        for(int i = 0; i < m_IgnoreList.Count; ++i)
        {
        }
	}

    /// <summary>
    /// Replaces the first queued question with a clue for the next streak step and shows it; the
    /// queue must already hold an entry.
    /// </summary>
    public void GetSingleQuestion()
    {
        int currentStreak = Singleton<GameplayManager>.Instance.m_Streak;
        int currentDifficulty = Singleton<DifficultyManager>.Instance.GetDifficulty(currentStreak + 1);

        m_ComingQuestions[0] = GetClueForDifficulty(currentDifficulty);

        m_CurrentQuestion = m_ComingQuestions[0];
    }

    /// <summary>
    /// Adds one clue for the next streak step to the queue, as long as it holds fewer than five.
    /// </summary>
    public void AddLastQuestion()
    {
        int currentStreak = Singleton<GameplayManager>.Instance.m_Streak;
        int currentDifficulty = Singleton<DifficultyManager>.Instance.GetDifficulty(currentStreak + 1);
        if(m_ComingQuestions.Count < 5)
        {
             m_ComingQuestions.Add(GetClueForDifficulty(currentDifficulty));
        }
    }

    /// <summary>
    /// Records the shown question as answered, then takes it out of the pools through
    /// RemoveQuestion.
    /// </summary>
    public void RemoveQuestionFromList()
    {
        m_QuestionsAnswered.Add(m_CurrentQuestion); 
        RemoveQuestion(m_CurrentQuestion);
    }

	/// <summary>
	/// Rebuilds the whole queue of i_QuestionAmount entries. Entry i is for streak m_Streak + i and
	/// asks for the difficulty of the step after it: with m_Streak 3 and the default 5,
	/// difficulties for steps 4 to 8 are requested. Challenge games replay the challenger's
	/// question at that streak unless a skip or life was used or the list has run out. A difficulty
	/// of -1 draws from a random pool bucket. The first entry becomes the current question, so the
	/// amount must be at least 1.
	/// </summary>
	public void GetNewQuestion(bool i_LastQuestionAnsweredCorrectly = false, bool i_IsSkipOrLife = false, int i_QuestionAmount = 5)
    {
        m_ComingQuestions = new List<Question>();        
        m_IgnoreList = new List<int>();

        for(int i = 0; i < i_QuestionAmount; ++i)
        {
            int currentStreak = Singleton<GameplayManager>.Instance.m_Streak + i;
            int currentDifficulty = Singleton<DifficultyManager>.Instance.GetDifficulty(currentStreak + 1);

            if(m_CurrentGameInfos.m_GameType == GAME_TYPE.CHALLENGE)
            {
                if(i_IsSkipOrLife || currentStreak >= m_ChallengeQuestions.Count)
                {
                    m_ComingQuestions.Add(GetClueForDifficulty(currentDifficulty));
                }
                else
                {
                    Question clueForChallenge = m_ChallengeQuestions[currentStreak];

                    if(clueForChallenge != null)
                    {
                        m_ComingQuestions.Add(clueForChallenge);
                        m_IgnoreList.Add(clueForChallenge.m_ID);
                    }
                    else
                    {
                        m_ComingQuestions.Add(GetClueForDifficulty(currentDifficulty));
                    }
                }
            }
            else if(currentDifficulty == -1)
            {
                // GetRandomQuestion writes into position i itself, or appends, instead of the Add
                // used by the other branches.
                GetRandomQuestion(i);
            }
            else
            {
                m_ComingQuestions.Add(GetClueForDifficulty(currentDifficulty));
            }
        }
		m_CurrentQuestion = m_ComingQuestions[0];
    }

	/// <summary>
	/// Asks ClueManager for a clue of the given difficulty and steps down one level each time it
	/// gets none. Starting from 2, it tries 2, 1 and 0 and then returns null. A start below 0 gets
	/// exactly one try.
	/// </summary>
	private Question GetClueForDifficulty(int difficulty)
	{
		Question tempQuestion = null;

		while(tempQuestion == null)
		{
			tempQuestion = Singleton<ClueManager>.Instance.GetAClueForAnEvent(Singleton<EventManager>.Instance.m_CurrentEvent.m_ID, difficulty);
			
			if(--difficulty < 0)
			{
				break;
			}
		}
		
		return tempQuestion;
	}

	/// <summary>
	/// Picks from the bucket of the given difficulty, recursing when it cannot. An empty bucket is
	/// dropped and a missing one skipped, and each time DifficultyManager is asked again for the
	/// difficulty of the next streak step. When the dictionary has no buckets left,
	/// ResetQuestionList recycles the long-lived lists instead of picking.
	/// </summary>
	private void CheckForQuestionList(int i_Difficulty, int i_QuestionIndex, int i_Streak)
	{
        if (m_QuestionsAvailable.Count > 0)
        {
            if (m_QuestionsAvailable.ContainsKey(i_Difficulty))
            {
                if (m_QuestionsAvailable[i_Difficulty].Count == 0)
                {
                    Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();
                    m_QuestionsAvailable.Remove(i_Difficulty);
                    int difficulty = Singleton<DifficultyManager>.Instance.GetDifficulty(i_Streak + 1);
                    CheckForQuestionList(difficulty, i_QuestionIndex, i_Streak);
                }
                else
                {
                    PickRandomQuestion(m_QuestionsAvailable[i_Difficulty], i_QuestionIndex, i_Difficulty);
                }
            }
            else
            {
                Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();
                int difficulty = Singleton<DifficultyManager>.Instance.GetDifficulty(i_Streak + 1);
                CheckForQuestionList(difficulty, i_QuestionIndex, i_Streak);
            }
        }
        else
        {
            ResetQuestionList();
        }
	}

	/// <summary>
	/// Picks one of the first ten entries of m_AllPossibleValue at random as a difficulty key, and
	/// removes the bucket under it if that bucket is empty. On a miss, it refills the pool from
	/// m_AvailableQuestions once the dictionary is empty, then calls itself again with a new random
	/// key.
	/// </summary>
	private void GetRandomQuestion(int i_QuestionIndex)
	{
		bool found = false;
		int random = UnityEngine.Random.Range(0, 10);
        
		if (m_QuestionsAvailable.ContainsKey(m_AllPossibleValue[random]))
		{
			if (m_QuestionsAvailable[m_AllPossibleValue[random]].Count > 0)
			{
                PickRandomQuestion(m_QuestionsAvailable[m_AllPossibleValue[random]], i_QuestionIndex, m_AllPossibleValue[random]);
				found = true;
			}
			else
			{
				m_QuestionsAvailable.Remove(m_AllPossibleValue[random]);
			}
		}

        if(!found)
        {
            if (m_QuestionsAvailable.Count == 0)
            {
                FillQuestions(m_AvailableQuestions);
            }
            GetRandomQuestion(i_QuestionIndex);
            return;
        }
	}

    /// <summary>
    /// Draws at random from copies of the bucket, so striking candidates does not touch the pool.
    /// An entry whose ID is already queued is struck and another one drawn. The chosen question
    /// goes to position i_QuestionIndex, or is appended when the queue is shorter.
    /// </summary>
    private void PickRandomQuestion(List<Question> i_QuestionList, int i_QuestionIndex, int i_Difficulty)
    {
        List<Question> tempQuestionsCopy = new List<Question>();

        for (int i = 0; i < i_QuestionList.Count; ++i)
        {
            tempQuestionsCopy.Add(new Question(i_QuestionList[i]));
        }

        bool found = false;
        while (!found)
        {
            if (tempQuestionsCopy.Count > 0)
            {
                Question tempQuestion;
                int rand = UnityEngine.Random.Range(0, tempQuestionsCopy.Count);
                tempQuestion = tempQuestionsCopy[rand];
                if (tempQuestion.m_ID == -1 || !m_IgnoreList.Contains(tempQuestion.m_ID))
                {
                    if (m_ComingQuestions.Count > i_QuestionIndex)
                    {
                        m_ComingQuestions[i_QuestionIndex] = tempQuestion;
                    }
                    else
                    {
                        m_ComingQuestions.Add(tempQuestion);
                    }

                    // To make sure that clues are unique
                    if (tempQuestion.m_ID >= 0 && tempQuestion.m_ID < m_QuestionIsAnswered.Count)
                    {
                        m_IgnoreList.Add(tempQuestion.m_ID);
                    }

                    found = true;
                }
                else
                {
                    tempQuestionsCopy.RemoveAt(rand);
                }
            }
			else
			{
                // When every candidate has been struck, DifficultyManager is asked for another
                // difficulty. If it offers the same one, or one with no non-empty bucket, the same
                // bucket is drawn from again with the ignore list cleared, so a repeat is allowed
                // rather than leaving the slot without a question.
                tempQuestionsCopy = new List<Question>();
                Singleton<DifficultyManager>.Instance.CheckForInvalidDifficulty();
                int difficulty = Singleton<DifficultyManager>.Instance.GetDifficulty(i_Difficulty);
                if (difficulty == i_Difficulty || !m_QuestionsAvailable.ContainsKey(difficulty) || m_QuestionsAvailable[difficulty].Count == 0)
                {
                    // No other difficulty to take from: the clues already coming may come again
                    m_IgnoreList.Clear();
                    difficulty = i_Difficulty;
                }
                i_Difficulty = difficulty;
                for (int i = 0; i < m_QuestionsAvailable[difficulty].Count; ++i)
				{
                    tempQuestionsCopy.Add(new Question(m_QuestionsAvailable[difficulty][i]));
				}
			}
        }
    }

    /// <summary>
    /// Does what RemoveQuestionFromList does, but for a question other than the one shown.
    /// </summary>
    public void ForceRemoveQuestion(Question i_Question)
    {
        m_QuestionsAnswered.Add(i_Question);
        RemoveQuestion(i_Question);
    }

	/// <summary>
	/// Removes every Compare match from the pool bucket, then updates the long-lived lists. Without
	/// event content, the entry with the same ID is moved to the answered list and its flag set, so
	/// the ID must be a valid index into m_QuestionIsAnswered. With content, the exact object is
	/// moved, since List.Remove uses reference equality for this class. Once m_AvailableQuestions
	/// is empty, everything is recycled.
	/// </summary>
	private void RemoveQuestion(Question i_Question)
	{
        if(m_QuestionsAvailable.ContainsKey(i_Question.m_Difficulty))
        {
            for(int i = m_QuestionsAvailable[i_Question.m_Difficulty].Count - 1; i >= 0; --i)
            {
                if(m_QuestionsAvailable[i_Question.m_Difficulty][i].Compare(i_Question))
                {
                    m_QuestionsAvailable[i_Question.m_Difficulty].RemoveAt(i);
                }
            }
        }

		if(!Singleton<EventManager>.Instance.m_CurrentEvent.m_HasContent)
		{
            for (int i = 0; i < m_AvailableQuestions.Count; ++i)
			{
				if (m_AvailableQuestions[i].m_ID == i_Question.m_ID)
				{
					m_AnsweredQuestions.Add(m_AvailableQuestions[i]);
					m_AvailableQuestions.RemoveAt(i);
					m_QuestionIsAnswered[i_Question.m_ID] = true;
					break;
				}
			}
		}
		else
        {
			m_AnsweredQuestions.Add(i_Question);
			m_AvailableQuestions.Remove(i_Question);
		}

        if(m_AvailableQuestions.Count <= 0)
        {
            ResetQuestionList();
        }
    }

    /// <summary>
    /// Moves every answered question back into the available list in answer order and clears all
    /// flags, so a used-up list starts over.
    /// </summary>
    private void ResetQuestionList()
    {
        m_AvailableQuestions.Clear();

        for(int i = 0; i < m_AnsweredQuestions.Count; ++i)
        {
            m_AvailableQuestions.Add(m_AnsweredQuestions[i]);
        }

        m_AnsweredQuestions.Clear();
        
        ResetQuestionAnswered();
    }

	/// <summary>
	/// Returns the correct choice and removes it from the shown question's choices, so a second
	/// call finds none and returns null.
	/// </summary>
	public AnswerChoice GetCorrectChoice()
	{
		for (int i = 0; i < m_CurrentQuestion.m_AnswersChoice.Count; ++i)
		{
			if (m_CurrentQuestion.m_AnswersChoice[i].m_IsCorrect)
			{
				AnswerChoice returnAnswer = m_CurrentQuestion.m_AnswersChoice[i];
				m_CurrentQuestion.m_AnswersChoice.RemoveAt(i);
				return returnAnswer;
			}
		}

		return null;
	}

	/// <summary>
	/// Removes and returns a random choice. The choice list must be non-empty, because
	/// Random.Range(0, 0) yields 0 and indexing an empty list throws.
	/// </summary>
	public AnswerChoice GetRandomChoice()
	{
		int randomIndex = UnityEngine.Random.Range(0, m_CurrentQuestion.m_AnswersChoice.Count);
		AnswerChoice returnAnswer = m_CurrentQuestion.m_AnswersChoice[randomIndex];
		m_CurrentQuestion.m_AnswersChoice.RemoveAt(randomIndex);
		return returnAnswer;
	}

	/// <summary>
	/// Returns the correct choice without removing it. With no correct choice, the first one is
	/// returned, which needs at least one choice.
	/// </summary>
	public AnswerChoice GetGoodChoice()
	{
		for (int i = 0; i < m_CurrentQuestion.m_AnswersChoice.Count; ++i)
		{
			if (m_CurrentQuestion.m_AnswersChoice[i].m_IsCorrect)
			{
				return m_CurrentQuestion.m_AnswersChoice[i];
			}
		}

		return m_CurrentQuestion.m_AnswersChoice[0];
	}

	/// <summary>
	/// Looks choices up by m_Index rather than by list position, so the result stays right after
	/// other choices were removed; an index not present counts as wrong.
	/// </summary>
	public bool CheckAnswer(int i_Index)
	{
		for (int i = 0; i < m_CurrentQuestion.m_AnswersChoice.Count; ++i)
		{
			if (m_CurrentQuestion.m_AnswersChoice[i].m_Index == i_Index)
			{
				return m_CurrentQuestion.m_AnswersChoice[i].m_IsCorrect;
			}
		}

		return false;
	}
    #endregion

    #region JSON GENERATION

    /// <summary>
    /// Builds the game payload sent to another player. Turning a team game into a challenge first
    /// prunes m_QuestionsAnswered with RemoveTeamQuestions, which must happen before the count is
    /// written as the current streak. Question IDs are included only while the game is not over
    /// (i_GameOver 0), and m_CurrentQuestion must then be set.
    /// </summary>
    public JSONObject GetCurrentGameData(GAME_TYPE i_GameType, string i_FromFacebookID, string i_ToFacebookID, int i_GameOver, bool i_LastQuestionCorrect = false)
	{
		JSONObject tempGameData = JSONObject.Create(JSONObject.Type.OBJECT);
        tempGameData.AddField(TokenGameType, (int)i_GameType);
		tempGameData.AddField("fromfacebookid", i_FromFacebookID);
		tempGameData.AddField("tofacebookid", i_ToFacebookID);
        tempGameData.AddField(TokenIsGameOver, i_GameOver);
        tempGameData.AddField(TokenStreakId, m_CurrentGameInfos.m_StreakId);
        tempGameData.AddField(TokenGameTimer, m_CurrentGameInfos.m_GameTimer);
        tempGameData.AddField(TokenTimeRemaining, m_CurrentGameInfos.m_TimeRemaining);

        if(i_GameType == GAME_TYPE.CHALLENGE && m_CurrentGameInfos.m_GameType == GAME_TYPE.TEAM)
        {
            RemoveTeamQuestions();
        }

        tempGameData.AddField(TokenCurrentStreak, m_QuestionsAnswered.Count);

        if(i_GameOver == 0)
        {
            tempGameData.AddField(TokenQuestionList, GetQuestionList(i_LastQuestionCorrect));
        }

        tempGameData.AddField(TokenPlayingUsers, GetGameUserList());
        tempGameData.AddField(TokenEvent, GetCurrentEventInfos());

		return tempGameData;
	}

    /// <summary>
    /// Each starting point becomes its own JSON entry with a startPoint field; CreateGameInfos
    /// reads the same startPoint field back from each list entry.
    /// </summary>
    public JSONObject GetDashModeStartPoints()
    {
        JSONObject tempJSONList = JSONObject.Create(JSONObject.Type.OBJECT);

        for(int i = 0; i < m_CurrentGameInfos.m_DashModeStartingPoints.Count; ++i)
        {
            JSONObject tempStartingJSON = JSONObject.Create(JSONObject.Type.NUMBER);
            tempStartingJSON.AddField("startPoint", m_CurrentGameInfos.m_DashModeStartingPoints[i]);
            tempJSONList.Add(tempStartingJSON);
        }

        return tempJSONList;
    }

    /// <summary>
    /// Builds the save payload. The streak ID and timers come from m_CurrentGameInfos, while the
    /// type and player IDs come from the argument. Questions are written as full objects through
    /// GetAllQuestionList rather than as IDs, and CreateGameInfos rebuilds them from those objects.
    /// </summary>
    public JSONObject GetCurrentGameDataForSave(GameInfos i_GameInfos, int i_GameOver, bool i_KeepLastQuestion = true)
    {
        JSONObject tempGameData = JSONObject.Create(JSONObject.Type.OBJECT);
        tempGameData.AddField(TokenStreakId, m_CurrentGameInfos.m_StreakId);
        tempGameData.AddField(TokenGameTimer, m_CurrentGameInfos.m_GameTimer);
        tempGameData.AddField(TokenTimeRemaining, m_CurrentGameInfos.m_TimeRemaining);
        tempGameData.AddField(TokenGameType, (int)i_GameInfos.m_GameType);
        tempGameData.AddField("fromfacebookid", i_GameInfos.m_FromPlayerID);
        tempGameData.AddField("tofacebookid", i_GameInfos.m_ToFacebookID);
        tempGameData.AddField(TokenIsGameOver, i_GameOver);

        if(i_GameOver == 0)
        {
            tempGameData.AddField(TokenQuestionList, GetAllQuestionList(i_KeepLastQuestion));
        }

        tempGameData.AddField(TokenCurrentStreak, m_QuestionsAnswered.Count);
        tempGameData.AddField(TokenPlayingUsers, GetGameUserList());
        tempGameData.AddField(TokenEvent, GetCurrentEventInfos());
        return tempGameData;
    }

    /// <summary>
    /// IDs of every answered question followed by the shown one; CreateGameInfos reads entries that
    /// parse as integers into m_ClueIds.
    /// </summary>
    private JSONObject GetQuestionList(bool i_LastQuestionCorrect = false)
    {
        JSONObject tempList = JSONObject.Create(JSONObject.Type.ARRAY);
        for (int i = 0; i < m_QuestionsAnswered.Count; ++i)
        {
            tempList.Add(m_QuestionsAnswered[i].m_ID);
        }
        tempList.Add(m_CurrentQuestion.m_ID);

        return tempList;
    }

    /// <summary>
    /// In a challenge, each challenger question is written with correct 1 up to index
    /// m_QuestionsAnswered.Count and 0 beyond it: with 2 answered out of 5, indices 0 to 2 get 1
    /// and indices 3 and 4 get 0. Answered questions past the challenger's list follow, and only
    /// then is the shown question added. Otherwise all answered questions are written, then the
    /// shown one when i_AddLastQuestion is set.
    /// </summary>
    private JSONObject GetAllQuestionList(bool i_AddLastQuestion)
    {
        JSONObject tempList = JSONObject.Create(JSONObject.Type.ARRAY);

        if(m_ChallengeQuestions != null && m_ChallengeQuestions.Count > 0)
        {
            for(int i = 0; i < m_ChallengeQuestions.Count; i++)
            {
                tempList.Add(GetQuestionJsonData(m_ChallengeQuestions[i], m_QuestionsAnswered.Count < i ? 0 : 1));
            }

            if(m_QuestionsAnswered.Count > m_ChallengeQuestions.Count)
            {
                for(int i = m_ChallengeQuestions.Count; i < m_QuestionsAnswered.Count; ++i)
                {
                    tempList.Add(GetQuestionJsonData(m_QuestionsAnswered[i], 1));
                }

                if(i_AddLastQuestion)
                {
                    tempList.Add(GetQuestionJsonData(m_CurrentQuestion, 1));
                }
            }
        }
        else
        {
            for(int i = 0; i < m_QuestionsAnswered.Count; ++i)
            {
                tempList.Add(GetQuestionJsonData(m_QuestionsAnswered[i], 1));
            }

            if(i_AddLastQuestion)
            {
                tempList.Add(GetQuestionJsonData(m_CurrentQuestion, 1));
            }
        }

        return tempList;
    }

    /// <summary>
    /// Category and clue pass through EscapeClues, and CreateGameInfos reverses this with
    /// PlaceClues.
    /// </summary>
    private JSONObject GetQuestionJsonData(Question i_Question, int i_Correct)
    {
        JSONObject tempQuestion = JSONObject.Create(JSONObject.Type.OBJECT);
        tempQuestion.AddField(TokenCategory, EscapeClues(i_Question.m_Category));
        tempQuestion.AddField(TokenValue, i_Question.m_Value);
        tempQuestion.AddField(TokenClue, EscapeClues(i_Question.m_Clue));
        tempQuestion.AddField(TokenCorrect, i_Correct);
        tempQuestion.AddField(TokenDifficulty, i_Question.m_Difficulty);

        return tempQuestion;
    }

	/// <summary>
	/// playerid is copied only when present, as are the streak, dollar and timer entries. The
	/// identity, city, name and picture entries are read with the indexer, which throws
	/// KeyNotFoundException for a user missing any of them.
	/// </summary>
	private JSONObject GetGameUserList()
    {
		JSONObject tempUserArray = JSONObject.Create(JSONObject.Type.ARRAY);
		for (int i = 0; i < m_CurrentGameInfos.m_UsersInfos.Count; ++i)
        {
			JSONObject tempUser = JSONObject.Create(JSONObject.Type.OBJECT);
			if (m_CurrentGameInfos.m_UsersInfos[i].m_Infos.ContainsKey("playerid"))
			{
				tempUser.AddField(BaseCommand.TokenPlayerID, m_CurrentGameInfos.m_UsersInfos[i].m_Infos["playerid"]);
			}
			tempUser.AddField(TokenFacebookID, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenFacebookID]);
			tempUser.AddField(TokenCity, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenCity]);
			tempUser.AddField(TokenFirstName, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenFirstName]);
			tempUser.AddField(TokenLastName, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenLastName]);
			tempUser.AddField(TokenPictureLink, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenPictureLink]);

			if (m_CurrentGameInfos.m_UsersInfos[i].m_Infos.ContainsKey(TokenStreak))
			{
				tempUser.AddField(TokenStreak, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenStreak]);
			}

            if (m_CurrentGameInfos.m_UsersInfos[i].m_Infos.ContainsKey(TokenDollarGained))
            {
                tempUser.AddField(TokenDollarGained, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenDollarGained]);
            }

            if (m_CurrentGameInfos.m_UsersInfos[i].m_Infos.ContainsKey(TokenGameTimer))
            {
                tempUser.AddField(TokenGameTimer, m_CurrentGameInfos.m_UsersInfos[i].m_Infos[TokenGameTimer]);
            }
            
			tempUserArray.Add(tempUser);
        }
        return tempUserArray;
    }

    /// <summary>
    /// Snapshot of the current event's counters and the EventManager timers. CreateGameInfos reads
    /// the time and timer fields back, and there they override the values given at the gamedata
    /// level.
    /// </summary>
    public JSONObject GetCurrentEventInfos()
    {
        JSONObject tempEventInfos = JSONObject.Create(JSONObject.Type.OBJECT);
        tempEventInfos.AddField(TokenEventID, Singleton<EventManager>.Instance.m_CurrentEvent.m_ID);
        tempEventInfos.AddField(TokenSaveUsed, Singleton<EventManager>.Instance.m_CurrentEvent.m_SaveUsed);
        tempEventInfos.AddField(TokenWrongAnswer, Singleton<EventManager>.Instance.m_CurrentEvent.m_WrongAnswerAmount);
        tempEventInfos.AddField(TokenClueAmount, Singleton<EventManager>.Instance.m_CurrentEvent.m_ClueAmount);
        tempEventInfos.AddField(TokenDollarGained, Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained);
        tempEventInfos.AddField(TokenTimeRemaining, Singleton<EventManager>.Instance.m_TimeLimitTimer);
        tempEventInfos.AddField(TokenGameTimer, Singleton<EventManager>.Instance.m_GameTimer);
        tempEventInfos.AddField(TokenTotalAnswerAmount, Singleton<EventManager>.Instance.m_TotalAnswerAmount);
        tempEventInfos.AddField(TokenRightAnswerAmount, Singleton<EventManager>.Instance.m_RightAnswerAmount);

        return tempEventInfos;
    }	
    #endregion

    #region JSON MANAGE OF DATA
    /// <summary>
    /// Escapes quotes first, then apostrophes: It's "x" becomes It&amp;apos;s \"x\". Neither
    /// replacement produces the other's target, so the order does not change the result. The string
    /// must be non-null.
    /// </summary>
    public string EscapeClues(string i_String)
	{
		return EscapeApostrophe(EscapeQuotes(i_String));
	}

	/// <summary>
	/// Reverses EscapeClues: \" becomes a plain quote again, then &amp;apos; becomes an apostrophe.
	/// </summary>
	public string PlaceClues(string i_String)
	{
		return PlaceApostrophe(PlaceQuotes(i_String));
	}

	public string EscapeApostrophe(string i_String)
	{
		return i_String.Replace("\'", "&apos;");
	}

	public string PlaceApostrophe(string i_String)
	{
		return i_String.Replace("&apos;", "\'");
	}

	public string EscapeQuotes(string i_String)
	{
		return i_String.Replace("\"", "\\\"");
	}

	public string PlaceQuotes(string i_String)
	{
		return i_String.Replace("\\\"", "\"");
	}

	/// <summary>
	/// Record of one game as sent between players and kept on disk; CreateGameInfos builds it from
	/// JSON, and the payload builders write it back out.
	/// </summary>
	[System.Serializable]
	public class GameInfos
	{
		/// <summary>
		/// Each new record gets a fresh GUID streak ID, which CreateGameInfos keeps unless the JSON
		/// carries one. m_SecondsRemaining stays at int.MaxValue when no value is supplied, and
		/// m_ClueIds starts as an empty array so Length checks work before parsing.
		/// </summary>
		public GameInfos()
		{
			m_StreakId = System.Guid.NewGuid().ToString();
			m_TotalTimePlayed = 0;
			m_QuestionAsked = new List<Question>();
			m_OwnerLevel = 0;
			m_GameID = -1;
			m_GameType = GAME_TYPE.SOLO;
			m_FromPlayerID = string.Empty;
			m_ToFacebookID = string.Empty;
			m_IsGameOver = 0;
			m_UsersInfos = new List<UsersInfos>();
			m_CurrentStreak = 0;
			m_swrveids = new List<string>();
            m_DashModeStartingPoints = new List<int>();
            m_SecondsRemaining = int.MaxValue;
            m_Event = new EventManager.Event();
            m_GameTimer = 0;
            m_CurrentEventID = string.Empty;
            m_TimeRemaining = 0;
            m_TotalAnswerAmount = 0;
            m_RightAnswerAmount = 0;
            m_ClueIds = new int[0];
		}

        /// <summary>
        /// Player fields stored as strings under the same keys used in the JSON.
        /// </summary>
        [System.Serializable]
        public class UsersInfos
        {
            public Dictionary<string, string> m_Infos = new Dictionary<string, string>();

            /// <summary>
            /// Looks for an already loaded picture: first the local player's, then each friend's in
            /// list order, matching on the TokenFacebookID entry. Returns null when none is loaded.
            /// The entry must exist, or the indexer throws.
            /// </summary>
            public Texture2D GetExistingTexture()
            {
                //check session
                if(m_Infos[TokenFacebookID].ToString() == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID)
                {
                    if(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_ProfilePic != null)
                    {
                        return Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_ProfilePic;
                    }
                }

                for(int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; ++i)
                {
                    if(m_Infos[TokenFacebookID].ToString() == Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_FacebookID)
                    {
                        if(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_ProfilePic != null)
                        {
                            return Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_ProfilePic;
                        }
                    }
                }
                return null;
            }
        }

        public string m_StreakId;
		public int m_TotalTimePlayed;
		public List<Question> m_QuestionAsked;
		public int m_OwnerLevel;
		public int m_GameID;
        public GameDataManager.GAME_TYPE m_GameType;
        public EventManager.ScoreOrTieBreaker m_ScoringField;
        public string m_FromPlayerID;
		public string m_ToFacebookID;
		public int m_IsGameOver;
		public List<UsersInfos> m_UsersInfos;
		public int m_CurrentStreak;
		public List<string> m_swrveids;
        public List<int> m_DashModeStartingPoints;
        public int m_SecondsRemaining;
        public string m_CurrentEventID;
        public EventManager.Event m_Event;

        #region EventInfos
        /// <summary>
        /// Filled from both the gamedata and event objects by CreateGameInfos; InitTeamGame copies
        /// m_GameTimer and m_TimeRemaining into EventManager.
        /// </summary>
        public float m_GameTimer;
        public float m_TimeRemaining;
        public int m_TotalAnswerAmount;
        public int m_RightAnswerAmount;
        /// <summary>
        /// One slot per entry of the question list; entries that are question objects leave their
        /// slot at 0.
        /// </summary>
        public int[] m_ClueIds;
        #endregion

		/// <summary>
		/// Debug text; clue IDs are joined with no separator, so 12 and 3 print as 123.
		/// </summary>
		public string Print()
		{
            string tempString = "TotalTimePlayed : " + m_TotalTimePlayed.ToString() + " // ";
			tempString += "Clue : ";
            for(int i = 0; i < m_ClueIds.Length; ++i)
            {
                tempString += m_ClueIds[i].ToString();
            }
            tempString += " // ";

            for(int i = 0; i < m_QuestionAsked.Count; ++i)
            {
                tempString += "Question : " + i.ToString() + " * Category : " + m_QuestionAsked[i].m_Category + " * Clue : " + m_QuestionAsked[i].m_Clue + " * Value : " + m_QuestionAsked[i].m_Value.ToString() + " // ";

            }
            
            tempString += " // OwnerLevel : " + m_OwnerLevel.ToString() + " // ";
            tempString += "GameID : " + m_GameID.ToString() + " // ";
            tempString += "FromPlayerID : " + m_FromPlayerID.ToString() + " // ";
            tempString += "ToPlayerID : " + m_ToFacebookID.ToString() + " // ";
            tempString += "IsGameOver : " + m_IsGameOver.ToString() + " // ";
            tempString += "CurrentStreak : " + m_CurrentStreak.ToString();

            return tempString;
        }
	}

	/// <summary>
	/// Parses a game record in this order: top-level IDs and times, then the gamedata object with
	/// its question list, dash points, event counters and users, then the player ID lists and owner
	/// level. Missing fields keep the constructor defaults. Saved records replace m_SavedGameInfos;
	/// all others are merged into m_GamesInfos.
	/// </summary>
	public void CreateGameInfos(JSONObject i_Json, bool i_IsSavedGame = false)
	{
		GameInfos tGameInfo = new GameInfos();
		// Numbers are read by printing the field and parsing the text. A non-integer value throws
		// out of this method, since only the question list below is inside a try block.
		JSONObject fieldJson = i_Json.GetField("gameid");
		if (fieldJson != null)
		{
			tGameInfo.m_GameID = int.Parse(fieldJson.Print(false));
		}

		fieldJson = i_Json.GetField("totalTimeToAnswer");
		if (fieldJson != null)
		{
			tGameInfo.m_TotalTimePlayed = int.Parse(fieldJson.Print(false));
		}

		fieldJson = i_Json.GetField("secondsremaining");
		if (fieldJson != null)
		{
			tGameInfo.m_SecondsRemaining = int.Parse(fieldJson.Print(false));
		}
		
		JSONObject gameDataJson = i_Json.GetField("gamedata");
		if (gameDataJson != null)
		{
			JSONObject gameStreakId = gameDataJson.GetField(TokenStreakId);
			if(gameStreakId != null)
			{
				tGameInfo.m_StreakId = gameStreakId.str;
			}

            JSONObject gameTimer = gameDataJson.GetField(TokenGameTimer);
            if(gameTimer != null)
            {
                // InvariantCulture makes a value such as 1.5 parse the same way on every device
                // locale.
                tGameInfo.m_GameTimer = float.Parse(gameTimer.Print(false), System.Globalization.CultureInfo.InvariantCulture);
            }

            JSONObject timeRemaining = gameDataJson.GetField(TokenTimeRemaining);
            if(timeRemaining != null)
            {
                tGameInfo.m_TimeRemaining = float.Parse(timeRemaining.Print(false), System.Globalization.CultureInfo.InvariantCulture);
            }

            JSONObject gameTypeJson = gameDataJson.GetField(TokenGameType);
            if (gameTypeJson != null)
            {
                tGameInfo.m_GameType = (GAME_TYPE)int.Parse(gameTypeJson.Print(false));
            }

			JSONObject fromPlayerJson = gameDataJson.GetField("fromfacebookid");
			if (fromPlayerJson != null)
			{
				tGameInfo.m_FromPlayerID = fromPlayerJson.str;
			}

            JSONObject currentEventIDJson = gameDataJson.GetField("currentEventID");
            if(currentEventIDJson != null)
            {
                tGameInfo.m_CurrentEventID = currentEventIDJson.str;
            }

			JSONObject toPlayerJson = gameDataJson.GetField("tofacebookid");
			if (toPlayerJson != null)
			{
				tGameInfo.m_ToFacebookID = toPlayerJson.str;
			}

			JSONObject isGameOverJson = gameDataJson.GetField(TokenIsGameOver);
			if (isGameOverJson != null)
			{
				tGameInfo.m_IsGameOver = int.Parse(isGameOverJson.Print(false));
			}

            JSONObject currentStreakJson = gameDataJson.GetField(TokenCurrentStreak);
			if (currentStreakJson != null)
			{
				tGameInfo.m_CurrentStreak = int.Parse(currentStreakJson.Print(false));
			}
            
            JSONObject questionAskedJson = gameDataJson.GetField(TokenQuestionList);
            if(questionAskedJson != null)
            {
                List<JSONObject> tempQuestions = questionAskedJson.list;
                if(tempQuestions != null)
                {
                    // If any question object lacks a field or holds a bad number, the method
                    // returns at once, so the record is dropped and neither list is updated.
                    try
                    {
                        tGameInfo.m_ClueIds = new int[tempQuestions.Count];
                        for(int i = 0; i < tempQuestions.Count; ++i)
                        {
                            int tempID = -1;
                            // An entry that prints as an integer is a question ID; anything else
                            // is read as a question object, with the escaped category and clue
                            // restored.
                            if(int.TryParse(tempQuestions[i].Print(false), out tempID))
                            {
                                tGameInfo.m_ClueIds[i] = tempID;
                            }
                            else
                            {
                                tGameInfo.m_QuestionAsked.Add(new Question { m_Category = PlaceClues(tempQuestions[i].GetField(TokenCategory).str), m_Value = int.Parse(tempQuestions[i].GetField(TokenValue).Print(false)),
                                    m_Clue = PlaceClues(tempQuestions[i].GetField(TokenClue).str), m_Difficulty = int.Parse(tempQuestions[i].GetField(TokenDifficulty).Print(false)) });
                            }
                        }
                    }
                    catch(Exception)
                    {
                        return;
                    }
                }
            }

            JSONObject dashPointsJson = gameDataJson.GetField(TokenDashStartingPoints);

            if(dashPointsJson != null)
            {
                List<JSONObject> tempQuestions = dashPointsJson.list;
                // Every entry must carry a startPoint field; a missing one fails when its value is
                // printed.
                for(int i = 0; i < tempQuestions.Count; ++i)
                {
                    JSONObject startPointJson = tempQuestions[i].GetField("startPoint");

                    tGameInfo.m_DashModeStartingPoints.Add(int.Parse(startPointJson.Print(false)));
                }
            }

            JSONObject eventInfosJson = gameDataJson.GetField(TokenEvent);

            if(eventInfosJson != null)
            {
                EventManager.Event tempEvent = new EventManager.Event();

                JSONObject eventIDJson = eventInfosJson.GetField(TokenEventID);
                if(eventIDJson != null)
                {
                    // The ID is printed as JSON and its quotes stripped, so string and numeric IDs
                    // both become plain text.
                    tempEvent.m_ID = eventIDJson.Print(false).Replace("\"", string.Empty);
                }

                JSONObject saveUsedJson = eventInfosJson.GetField(TokenSaveUsed);
                if(saveUsedJson != null)
                {
                    tempEvent.m_SaveUsed = int.Parse(saveUsedJson.Print(false));
                }

                JSONObject clueAmountJson = eventInfosJson.GetField(TokenClueAmount);
                if(clueAmountJson != null)
                {
                    tempEvent.m_ClueAmount = int.Parse(clueAmountJson.Print(false));
                }

                JSONObject wrongAnswerJson = eventInfosJson.GetField(TokenWrongAnswer);
                if(wrongAnswerJson != null)
                {
                    tempEvent.m_WrongAnswerAmount = int.Parse(wrongAnswerJson.Print(false));
                }

                JSONObject dollarGainedJson = eventInfosJson.GetField(TokenDollarGained);
                if(dollarGainedJson != null)
                {
                    tempEvent.DollarGained = int.Parse(dollarGainedJson.Print(false));
                }

                // These event-level values are read after the gamedata-level ones and take their
                // place when both are present.
                timeRemaining = eventInfosJson.GetField(TokenTimeRemaining);
                if(timeRemaining != null)
                {
                    tGameInfo.m_TimeRemaining = float.Parse(timeRemaining.Print(false), System.Globalization.CultureInfo.InvariantCulture);
                }

                gameTimer = eventInfosJson.GetField(TokenGameTimer);
                if(gameTimer != null)
                {
                    tGameInfo.m_GameTimer = float.Parse(gameTimer.Print(false), System.Globalization.CultureInfo.InvariantCulture);
                }

                JSONObject totalAnswerAmount = eventInfosJson.GetField(TokenTotalAnswerAmount);
                if(totalAnswerAmount != null)
                {
                    tGameInfo.m_TotalAnswerAmount = int.Parse(totalAnswerAmount.Print(false));
                }

                JSONObject rightAnswerAmount = eventInfosJson.GetField(TokenRightAnswerAmount);
                if(rightAnswerAmount != null)
                {
                    tGameInfo.m_RightAnswerAmount = int.Parse(rightAnswerAmount.Print(false));
                }

                tGameInfo.m_Event = tempEvent;
            }

			JSONObject usersJson = gameDataJson.GetField(TokenPlayingUsers);
			// Running sum of the users' streaks that parse as integers; a non-numeric streak is
			// stored but adds nothing.
			int totalTeamScore = 0;
			if (usersJson != null)
			{
				List<JSONObject> usersList = usersJson.list;
				for (int i = 0; i < usersList.Count; ++i)
				{
					GameInfos.UsersInfos user = new GameInfos.UsersInfos();
					
					JSONObject userData = usersList[i];
					JSONObject user_FacebookIDJson = userData.GetField(TokenFacebookID);
					if (user_FacebookIDJson != null)
					{
						user.m_Infos.Add(TokenFacebookID, user_FacebookIDJson.str);
					}
					
					JSONObject user_CityJson = userData.GetField(TokenCity);
					if (user_CityJson != null)
					{
						user.m_Infos.Add(TokenCity, user_CityJson.str);
					}
					
					JSONObject user_FirstNameJson = userData.GetField(TokenFirstName);
					if (user_FirstNameJson != null)
					{
						user.m_Infos.Add(TokenFirstName, user_FirstNameJson.str);
					}
					
					JSONObject user_LastNameJson = userData.GetField(TokenLastName);
					if (user_LastNameJson != null)
					{
						user.m_Infos.Add(TokenLastName, user_LastNameJson.str);
					}
					
					JSONObject user_PictureLinkJson = userData.GetField(TokenPictureLink);
					if (user_PictureLinkJson != null)
					{
						user.m_Infos.Add(TokenPictureLink, user_PictureLinkJson.str);
					}
					
					JSONObject user_StreakJson = userData.GetField(TokenStreak);
					if (user_StreakJson != null)
					{
						user.m_Infos.Add(TokenStreak, user_StreakJson.str);
						int score = 0;
						if (int.TryParse (user_StreakJson.str, out score))
						{
							totalTeamScore += score;
						}
					}
                    
                    JSONObject user_DollarGainedJson = userData.GetField(TokenDollarGained);
                    if (user_DollarGainedJson != null)
                    {
                        user.m_Infos.Add(TokenDollarGained, user_DollarGainedJson.str);
                    }

                    JSONObject user_GameTimerJson = userData.GetField(TokenGameTimer);
                    if(user_GameTimerJson != null)
                    {
                        user.m_Infos.Add(TokenGameTimer, user_GameTimerJson.str);
                    }

					// The best team score is compared with the running sum after each user:
					// streaks 4 and 6 give 4 and then 10, so a stored best of 7 ends at 10.
					if (totalTeamScore > Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_BestTeamGame)
					{
						Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_BestTeamGame = totalTeamScore;
					}
					tGameInfo.m_UsersInfos.Add(user);
				}
			}
		}
		
		JSONObject playersJson = i_Json.GetField(TokenPlayers);
		if (playersJson != null)
		{
			List<JSONObject> playersList = playersJson.list;
			for (int i = 0; i < playersList.Count; ++i)
			{
				JSONObject player = playersList[i];

				JSONObject swrveIdsJson = player.GetField(TokenSwrveIds);
				if (swrveIdsJson != null)
				{
					List<JSONObject> swrveIdsList = swrveIdsJson.list;
					for (int j = 0; j < swrveIdsList.Count; ++j)
					{
						// Each ID is kept once, compared by its JSON text.
						if (!tGameInfo.m_swrveids.Contains(swrveIdsList[j].ToString()))
						{
							tGameInfo.m_swrveids.Add(swrveIdsList[j].ToString());
						}
					}
				}
			}
		}
		
		JSONObject ownerLevelJson = i_Json.GetField(TokenOwnerLevel);
		if (ownerLevelJson != null)
		{
			tGameInfo.m_OwnerLevel = int.Parse(ownerLevelJson.Print(false));
		}


		if (!i_IsSavedGame)
		{
			AddRegularGameInfos(tGameInfo);
		}
		else
		{
			AddSavedGameInfos(tGameInfo);
		}
	}

	/// <summary>
	/// Replaces the record with the same m_GameID or appends a new one. Records parsed without a
	/// gameid all keep -1, so each one replaces the last.
	/// </summary>
	private void AddRegularGameInfos(GameInfos i_GameInfos)
	{
		bool doesExists = false;
		for (int i = 0; i < m_GamesInfos.Count; ++i)
		{
			if (m_GamesInfos[i].m_GameID == i_GameInfos.m_GameID)
			{
				doesExists = true;
				m_GamesInfos[i] = i_GameInfos;
				break;
			}
		}
		
		if (!doesExists)
		{
			m_GamesInfos.Add(i_GameInfos);
		}
	}

	/// <summary>
	/// Writes the current game to the save file in the shape CreateGameInfos reads
	/// (totalTimeToAnswer, gamedata, gameid), then parses that JSON back so m_SavedGameInfos
	/// matches what is on disk. The shown question is included in the question list.
	/// </summary>
	public void SaveCurrentGame()
    {
        JSONObject tempJSON = JSONObject.Create(JSONObject.Type.OBJECT);
        tempJSON.AddField("totalTimeToAnswer", m_CurrentGameInfos.m_TotalTimePlayed);
		tempJSON.AddField("gamedata", GetCurrentGameDataForSave(m_CurrentGameInfos, 0, true));
		tempJSON.AddField("gameid", m_CurrentGameInfos.m_GameID);
		tempJSON.AddField("gameover", m_CurrentGameInfos.m_IsGameOver);
        FileInfo tempFileStream = new FileInfo(Application.persistentDataPath + m_SavedGamePath + "/" + "SavedGame.txt");
        tempFileStream.Directory.Create();
        using (TextWriter tw = tempFileStream.CreateText())
        {
            // The cast to object makes the TextWriter write the JSON object's ToString output.
            tw.Write((object)tempJSON);
            tw.Close();
        }

		CreateGameInfos(tempJSON, true);
    }

	/// <summary>
	/// Takes an in-memory snapshot without touching disk. Given a record, that record's time, IDs
	/// and type are used, and the shown question is left out of the question list.
	/// </summary>
	public void SaveGameState(GameInfos i_Infos = null)
	{
		m_CheckpointSaveState.Clear();
		m_CheckpointSaveState = JSONObject.Create(JSONObject.Type.OBJECT);
		if(i_Infos == null)
		{
			m_CheckpointSaveState.AddField("totalTimeToAnswer", m_CurrentGameInfos.m_TotalTimePlayed);
			m_CheckpointSaveState.AddField("gamedata", GetCurrentGameDataForSave(m_CurrentGameInfos, 0, true));
			m_CheckpointSaveState.AddField("gameid", m_CurrentGameInfos.m_GameID);
			m_CheckpointSaveState.AddField("gameover", m_CurrentGameInfos.m_IsGameOver);
		}
		else
		{
			m_CheckpointSaveState.AddField("totalTimeToAnswer", i_Infos.m_TotalTimePlayed);
			m_CheckpointSaveState.AddField("gamedata", GetCurrentGameDataForSave(i_Infos, 0, false));
			m_CheckpointSaveState.AddField("gameid", i_Infos.m_GameID);
			m_CheckpointSaveState.AddField("gameover", i_Infos.m_IsGameOver);
		}
	}

	/// <summary>
	/// Writes the last snapshot to the save file and parses it back as the saved record. Returns
	/// false while the snapshot is a JSON null, as it is before the first SaveGameState.
	/// </summary>
	public bool SaveGameFromCheckpoint()
	{
		if(m_CheckpointSaveState != null && !m_CheckpointSaveState.IsNull)
		{
			FileInfo tempFileStream = new FileInfo(Application.persistentDataPath + m_SavedGamePath + "/" + "SavedGame.txt");
			tempFileStream.Directory.Create();
			using (TextWriter tw = tempFileStream.CreateText())
			{
				tw.Write((object)m_CheckpointSaveState);
				tw.Close();
			}
			
			CreateGameInfos(m_CheckpointSaveState, true);
			return true;
		}

		return false;
	}

    #endregion

    #region SAVED GAME

    /// <summary>
    /// Stores the record and adds one to its streak when the streak is not a multiple of the
    /// event's m_TopBarLevelAmount: with an amount of 5, a streak of 7 leaves remainder 2 and
    /// becomes 8, while 10 stays 10.
    /// </summary>
    private void AddSavedGameInfos(GameInfos i_GameInfos)
	{
        m_SavedGameInfos = i_GameInfos;
        int tempStreak = m_SavedGameInfos.m_CurrentStreak % Singleton<EventManager>.Instance.m_CurrentEvent.m_TopBarLevelAmount;
        m_SavedGameInfos.m_CurrentStreak += tempStreak == 0 ? 0 : 1;
	}
    

	/// <summary>
	/// Coroutine: waits until the end of the frame, then reads the save file whole and parses it as
	/// the saved record. Any exception is caught and the load ends quietly.
	/// </summary>
	public IEnumerator LoadCurrentGame()
	{
		yield return new WaitForEndOfFrame();
		
		try
		{
			if(File.Exists(Application.persistentDataPath + m_SavedGamePath + "/" + "SavedGame.txt"))
			{
				FileInfo tempFileStream = new FileInfo(Application.persistentDataPath + m_SavedGamePath + "/" + "SavedGame.txt");
				if(tempFileStream != null)
				{
					StreamReader reader = tempFileStream.OpenText();
					string tempString = reader.ReadToEnd();
					reader.Close();
					JSONObject tempData = JSONObject.Create(tempString, -2, false, false);
					CreateGameInfos(tempData, true);
				}
			}
		}
		catch(Exception)
		{
		}
	}

    /// <summary>
    /// Deletes the save file and forgets the saved record; FileInfo.Delete does nothing when the
    /// file is absent. Every mode setup method calls this, so starting or resuming a game discards
    /// the previous save.
    /// </summary>
    public void DeleteSavedGame()
    {
        try
        {
            FileInfo tempFileStream = new FileInfo(Application.persistentDataPath + m_SavedGamePath + "/" + "SavedGame.txt");
            if(tempFileStream != null)
            {
                tempFileStream.Delete();
            }
        }
        catch(Exception)
        {
        }

        m_SavedGameInfos = null;
    }
    #endregion

    #region CHALLENGE
    /// <summary>
    /// The challenger's streak, parsed from their user entry. It is 0 for non-challenge games, a
    /// missing challenger or entry, or non-numeric text.
    /// </summary>
    public int GetChallengerStreak()
    {
        GameInfos curGameInfos = m_CurrentGameInfos;
		if(curGameInfos.m_GameType == GAME_TYPE.CHALLENGE)
		{
            int tempStreak = 0;
            GameInfos.UsersInfos tempChallenger = GetChallenger();

            if(tempChallenger != null && tempChallenger.m_Infos.ContainsKey(TokenStreak))
            {
                int.TryParse(tempChallenger.m_Infos[TokenStreak], out tempStreak);
                return tempStreak;
            }
		}
        return 0;
    }

	/// <summary>
	/// The challenger's dollar amount, with the same fallbacks to 0 as GetChallengerStreak.
	/// </summary>
	public int GetChallengerDollar()
    {
        GameInfos curGameInfos = m_CurrentGameInfos;
        if(curGameInfos.m_GameType == GAME_TYPE.CHALLENGE)
        {
            int tempDollar = 0;
            GameInfos.UsersInfos tempChallenger = GetChallenger();

            if(tempChallenger != null && tempChallenger.m_Infos.ContainsKey(TokenDollarGained))
            {
                int.TryParse(tempChallenger.m_Infos[TokenDollarGained], out tempDollar);
                return tempDollar;
            }
        }
        return 0;
    }

    /// <summary>
    /// The challenger's game time, 0 when the game is not a challenge or the entry is missing or
    /// unreadable.
    /// </summary>
    public float GetChallengerTime()
    {
        GameInfos curGameInfos = m_CurrentGameInfos;
        if(curGameInfos.m_GameType == GAME_TYPE.CHALLENGE)
        {
            float tempTime = 0;
            GameInfos.UsersInfos tempChallenger = GetChallenger();

            if(tempChallenger != null && tempChallenger.m_Infos.ContainsKey(TokenGameTimer))
            {
                float.TryParse(tempChallenger.m_Infos[TokenGameTimer], out tempTime);
                return tempTime;
            }
        }
        return 0;
    }

    /// <summary>
    /// The challenger's first name, or an empty string when there is none.
    /// </summary>
    public string GetChallengerName()
    {
        GameInfos curGameInfos = m_CurrentGameInfos;
		if(curGameInfos.m_GameType == GAME_TYPE.CHALLENGE)
		{
            GameInfos.UsersInfos tempChallenger = GetChallenger();
			if(tempChallenger != null && tempChallenger.m_Infos.ContainsKey(TokenFirstName))
			{
				return tempChallenger.m_Infos[TokenFirstName];
			}
		}
		return string.Empty;
    }

	/// <summary>
	/// The challenger is the user whose TokenFacebookID entry equals m_FromPlayerID, the sender of
	/// the record; returns null when no user matches.
	/// </summary>
	private GameInfos.UsersInfos GetChallenger()
	{
		GameInfos curGameInfos = m_CurrentGameInfos;
		for(int i = 0; i < curGameInfos.m_UsersInfos.Count; ++i)
		{
			if(curGameInfos.m_UsersInfos[i].m_Infos.ContainsKey(TokenFacebookID) &&
			   curGameInfos.m_UsersInfos[i].m_Infos[TokenFacebookID] == curGameInfos.m_FromPlayerID)
			{
				return curGameInfos.m_UsersInfos[i];
			}
		}
		return null;
	}

    /// <summary>
    /// Compares the player's result with the challenger's using the event's scoring field. A higher
    /// streak or more dollars wins, and for time a lower game timer wins. A tie is never better, so
    /// 8 against 8 returns false, and any other scoring field returns false.
    /// </summary>
    public bool CheckChallengeResult(EventManager.Event i_Event)
    {
        GameInfos challengeInfo = m_CurrentGameInfos;

        bool isBetter = false;
		if(challengeInfo.m_GameType == GAME_TYPE.CHALLENGE)
        {
            int challengerStreak = GetChallengerStreak();
            int challengerDollar = GetChallengerDollar();
            float challengerTime = GetChallengerTime();

            switch(i_Event.GetScoringField())
            {
                case EventManager.ScoreOrTieBreaker.streak:
                    if(Singleton<GameplayManager>.Instance.m_Streak > challengerStreak)
                    {
                        isBetter = true;
                    }
                    else if(Singleton<GameplayManager>.Instance.m_Streak == challengerStreak)
                    {
                        isBetter = false;
                    }
                    else
                    {
                        isBetter = false;
                    }
                    break;
                case EventManager.ScoreOrTieBreaker.dollar:
                    if(Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained > challengerDollar)
                    {
                        isBetter = true;
                    }
                    else if(Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained == challengerDollar)
                    {
                        isBetter = false;
                    }
                    else
                    {
                        isBetter = false;
                    }
                    break;
                case EventManager.ScoreOrTieBreaker.time:
                    if(Singleton<EventManager>.Instance.m_GameTimer < challengerTime)
                    {
                        isBetter = true;
                    }
                    else if(Singleton<EventManager>.Instance.m_GameTimer == challengerTime)
                    {
                        isBetter = false;
                    }
                    else
                    {
                        isBetter = false;
                    }
                    break;
                
            }
        }
        return isBetter;
    }
    #endregion
}
