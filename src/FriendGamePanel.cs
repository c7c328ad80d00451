/*
 * Shows one friend game, either a team game or a head-to-head challenge, as a row in
 * FriendGameWindow, and decides what clicking that row does. SetupPanel stores the GameInfos and
 * resolves the event. SetPanelValues then works out whether the local player received or sent the
 * game, reads the opponent's score through CheckChallengerScore, and fills in the name, icon,
 * status sprite, countdown and score. Update counts m_TimeRemaining down each frame and marks the
 * game over once it runs out. Clicking a finished game opens a result popup; its button slides the
 * row away, records its streak ID with GameplayManager, notifies the window and destroys the
 * object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class FriendGamePanel : MonoBehaviour
{

    [Header("Map")]
    public TextMeshProUGUI m_ViewMapText;
    public Animator m_Animator;
    /// <summary>
    /// Tracks whether the map is showing; it starts closed and is flipped after every
    /// OnClick_ViewMAp call.
    /// </summary>
    bool m_Open = false;
    [HideInInspector]
    public FriendGameWindow m_FriendGamesWindow;
    [HideInInspector]
    public GameDataManager.GameInfos m_GameInfos;

    [Header("GameInfo")]
    public RawImage m_TargetEventPic;
    public TextMeshProUGUI m_Target_FirstName;
    public TextMeshProUGUI m_Target_CurrentGameStreak;
    public TextMeshProUGUI m_Target_Event;
    public TextMeshProUGUI m_Target_EventExpiration;
    public Image m_Target_StatusIcon;
    public Color m_NotPlayableColor;
    public Color m_PlayableColor;
    public GameObject m_HeartContainer;

    /// <summary>
    /// Seconds left before the game can no longer be played. SetPanelValues sets it and Update
    /// decrements it each frame, so it can end slightly below zero.
    /// </summary>
    double m_TimeRemaining;

    /// <summary>
    /// In team games these fields end up holding totals across all users; in a finished challenge
    /// they hold the local player's own values. ClickMap and CheckChallengeResult read them.
    /// </summary>
    int m_UserStreak = 0;
    int m_UserDollar = 0;
    float m_UserTime = 0;

    /// <summary>
    /// Filled by CheckChallengerScore from the opponent's entry in m_UsersInfos; compared against
    /// the user fields in CheckChallengeResult.
    /// </summary>
    int m_ChallengerStreak = 0;
    int m_ChallengerDollar = 0;
    float m_ChallengerTime = 0;

    EventManager.Event m_Event;

    /// <summary>
    /// True when the local player is the recipient (m_ToFacebookID equals their own ID) and false
    /// when they sent the game; SetPanelValues sets it on every setup.
    /// </summary>
    bool m_GameReceived = true;

    /// <summary>
    /// Fires the animator trigger for the current state and then flips m_Open, so the label always
    /// names what the next click will do.
    /// </summary>
    public void OnClick_ViewMAp()
    {
        if (m_Open)
        {
            m_Animator.SetTrigger("Close");
            m_ViewMapText.text = "view Map";
        }
        else
        {
            m_Animator.SetTrigger("Open");
            m_ViewMapText.text = "hide Map";
        }

        m_Open = !m_Open;

    }

    /// <summary>
    /// Counts down only while time is left and the game is not over. When the count reaches zero or
    /// below, GetTimeRemainingInHourMinuteSeconds has already written the Expired text and the
    /// not-playable colour, and the game is then flagged over. Example: 0.01 s left with a 0.016 s
    /// frame leaves -0.006, so later frames match neither branch and the label stays as it is.
    /// </summary>
    private void Update()
    {
        // The else-if branch covers games already flagged over while time is still positive, such
        // as finished games set up by SetPanelValues; it rewrites the result text every frame.
        if (m_TimeRemaining >= 0 && m_GameInfos.m_IsGameOver == 0)
        {
            m_TimeRemaining -= Time.deltaTime;
            m_Target_EventExpiration.text = GetTimeRemainingInHourMinuteSeconds(m_TimeRemaining);
            if (m_TimeRemaining <= 0)
            {
                m_GameInfos.m_IsGameOver = 1;
            }
        }
        else if (m_TimeRemaining >= 0 && m_GameInfos.m_IsGameOver == 1)
        {
            m_Target_EventExpiration.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Result);
        }
    }

    /// <summary>
    /// Returns false when the event ID is not known to EventManager or when SetPanelValues cannot
    /// find the opponent among the friends; in the second case the panel is still filled.
    /// </summary>
    public bool SetupPanel(GameDataManager.GameInfos i_GameInfos, FriendGameWindow i_FriendsGameWindow)
    {
        m_FriendGamesWindow = i_FriendsGameWindow;
        m_GameInfos = i_GameInfos;
        bool status = true;

        m_Event = Singleton<EventManager>.Instance.GetEventFromID(i_GameInfos.m_Event.m_ID);
        // The heart container starts hidden, so only a playable received game with an entry cost
        // shows it.
        m_HeartContainer.SetActive(false);

        if (m_Event != null)
        {
            status = SetPanelValues();
        }
        else
        {
            status = false;
        }
        return status;
    }

    /// <summary>
    /// Needs m_Event to be set, so SetupPanel must have found the event first. The white colour
    /// leaves the texture untinted.
    /// </summary>
    public void UpdateEventPic()
	{
        if (m_Event.m_EventIcon != null)
        {
            m_TargetEventPic.texture = m_Event.m_EventIcon;
            m_TargetEventPic.color = Color.white;
        }
    }

    /// <summary>
    /// Fills every visible field from m_GameInfos and m_Event. It returns false only when the
    /// opponent lookup fails.
    /// </summary>
    bool SetPanelValues()
    {
        bool status = true;
        int timeBeforeEventEnd = (int)Singleton<EventManager>.Instance.GetTimeBeforeEndOfEventInSeconds(m_Event);
        // Uses the game's own m_SecondsRemaining when the event ends later or is persistent or
        // special; otherwise it uses the event's end. Example: event ends in 3600 s and the game
        // has 7200 s, giving 3600; a persistent event with 7200 s on the game gives 7200.
        m_TimeRemaining = (timeBeforeEventEnd > m_GameInfos.m_SecondsRemaining || m_Event.GetEventType() == EventManager.Event.EventType.persistent || m_Event.GetEventType() == EventManager.Event.EventType.special) ? m_GameInfos.m_SecondsRemaining : timeBeforeEventEnd;

        m_GameReceived = true;
        m_Target_EventExpiration.text = GetTimeRemainingInHourMinuteSeconds((int)m_TimeRemaining);
        m_Target_EventExpiration.color = m_PlayableColor;

        PlayerDataManager.PlayerInfos infos;
        // If the game was addressed to the local player, the opponent is the sender
        // (m_FromPlayerID). Otherwise the local player sent it and the opponent is the recipient.
        if (m_GameInfos.m_ToFacebookID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID)
        {
            infos = Singleton<PlayerDataManager>.Instance.GetFriendFromFacebookID(m_GameInfos.m_FromPlayerID);
        }
        else
        {
            m_GameReceived = false;
            infos = Singleton<PlayerDataManager>.Instance.GetFriendFromFacebookID(m_GameInfos.m_ToFacebookID);
        }
        // Must run after m_GameReceived is decided, because that flag selects which m_UsersInfos
        // entry counts as the opponent.
        CheckChallengerScore();

        if (infos != null)
        {
            m_Target_FirstName.text = (infos.m_FirstName + " " + infos.m_LastName);
        }
        else
        {
            status = false;
        }

        // A missing icon is requested from LazyLoadingManager under the event ID, and
        // OnAssetLoaded applies it when it arrives.
        if (m_Event.m_EventIcon != null)
        {
            m_TargetEventPic.texture = m_Event.m_EventIcon;
            m_TargetEventPic.color = Color.white;
        }
        else
        {
            Singleton<LazyLoadingManager>.Instance.LoadAsset(m_TargetEventPic.transform.parent, m_Event.m_ID, OnAssetLoaded);
        }


        // For a team game, a received game is shown as playable, with the heart shown when
        // entering costs something. A sent game uses the inactive icon and the not-playable
        // colour.
        if (m_GameInfos.m_GameType == GameDataManager.GAME_TYPE.TEAM)
        {
            if (m_GameReceived)
            {
                m_Target_Event.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_TeamSent);
                m_Target_StatusIcon.sprite = Singleton<SpriteManager>.Instance.m_EventStatusIconPlayActive_Sprite;
                if (m_Event.m_EventRules.m_CostToEnter > 0)
                {
                    m_HeartContainer.SetActive(true);
                }
            }
            else
            {
                m_Target_Event.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_RelaySent);
                m_Target_StatusIcon.sprite = Singleton<SpriteManager>.Instance.m_EventStatusIconPlayInactive_Sprite;
                m_Target_EventExpiration.color = m_NotPlayableColor;
            }

            // A game that is finished or out of time gets the chest icon and no heart. It is
            // labelled Result, or Expired if time ran out before it was flagged over, and is then
            // flagged over so Update and OnButtonClicked treat it as finished.
            if (m_GameInfos.m_IsGameOver == 1 || m_TimeRemaining <= 0)
            {
                m_Target_StatusIcon.sprite = Singleton<SpriteManager>.Instance.m_EventStatusIconChestActive_Sprite;
                m_HeartContainer.SetActive(false);
                m_Target_EventExpiration.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Result);
                if (m_TimeRemaining <= 0 && m_GameInfos.m_IsGameOver == 0)
                {
                    m_Target_EventExpiration.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Expired);
                }
                m_Target_EventExpiration.color = m_NotPlayableColor;

                m_GameInfos.m_IsGameOver = 1;
            }

            // Sums the scores of every user entry. An entry without a "streak" key is skipped
            // entirely, even if it has dollarGained or gameTimer, and a value that does not parse
            // adds nothing. Example: two entries with streaks "3" and "5" give 8.
            int streak = 0;
            int dollar = 0;
            float time = 0;

            for (int i = 0; i < m_GameInfos.m_UsersInfos.Count; i++)
            {
                // Reset on each pass so a missing key leaves 0 in the field rather than the
                // previous entry's value.
                m_UserStreak = 0;
                m_UserDollar = 0;
                m_UserTime = 0;

                if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak"))
                {
                    if (int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["streak"], out m_UserStreak))
                    {
                        streak += m_UserStreak;
                    }

                    if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("dollarGained"))
                    {
                        if (int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["dollarGained"], out m_UserDollar))
                        {
                            dollar += m_UserDollar;
                        }
                    }

                    if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("gameTimer"))
                    {
                        if (float.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["gameTimer"], out m_UserTime))
                        {
                            time += m_UserTime;
                        }
                    }

                }

            }

            // Only the field matching the event's scoring type is overwritten with its total; the
            // other two keep whatever the last entry left in them.
            if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.streak)
            {
                m_UserStreak = streak;
                m_Target_CurrentGameStreak.text = m_UserStreak.ToString();
            }
            else if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.dollar)
            {
                m_UserDollar = dollar;
                m_Target_CurrentGameStreak.text = "$" + m_UserDollar;
            }
            else
            {
                m_UserTime = time;
                m_Target_CurrentGameStreak.text = GetTimeInStringFormat(m_UserTime);
            }
        }
        else//challenge
        {
            // For a challenge, a received game shows the invite text and the active play icon,
            // plus the heart when there is an entry cost. A sent game shows the inactive trophy.
            if (m_GameReceived)
            {
                m_Target_Event.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_InvitesChallenge);
                m_Target_StatusIcon.sprite = Singleton<SpriteManager>.Instance.m_EventStatusIconPlayActive_Sprite;
                if (m_Event.m_EventRules.m_CostToEnter > 0)
                {
                    m_HeartContainer.SetActive(true);
                }
            }
            else
            {
                m_Target_Event.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_ChallengeSent);
                m_Target_StatusIcon.sprite = Singleton<SpriteManager>.Instance.m_EventStatusIconTrophyInactive_Sprite;
                m_Target_EventExpiration.color = m_NotPlayableColor;
            }


            // A finished or expired challenge gets the same result or Expired handling as a team
            // game, but uses the trophy icon.
            if (m_GameInfos.m_IsGameOver == 1 || m_TimeRemaining <= 0)
            {
                m_Target_StatusIcon.sprite = Singleton<SpriteManager>.Instance.m_EventStatusIconTrophyActive_Sprite;
                m_HeartContainer.SetActive(false);
                m_Target_EventExpiration.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Result);
                if (m_TimeRemaining <= 0 && m_GameInfos.m_IsGameOver == 0)
                {
                    m_Target_EventExpiration.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Expired);
                }
                m_Target_EventExpiration.color = m_NotPlayableColor;

                m_GameInfos.m_IsGameOver = 1;


                // If no entry carries the local player's ID, the streak stays 0.
                m_UserStreak = 0;

                // Takes the local player's own score from the first entry whose facebookID matches
                // theirs, then stops searching.
                for (int i = 0; i < m_GameInfos.m_UsersInfos.Count; i++)
                {

                    if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("facebookID") && m_GameInfos.m_UsersInfos[i].m_Infos["facebookID"] == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID)
                    {
                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak"))
                        {
                            int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["streak"], out m_UserStreak);
                        }

                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("dollarGained"))
                        {
                            int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["dollarGained"], out m_UserDollar);
                        }

                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("gameTimer"))
                        {
                            float.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["gameTimer"], out m_UserTime);
                        }

                        break;
                    }

                }

                if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.streak)
                {
                    m_Target_CurrentGameStreak.text = m_UserStreak.ToString();
                }
                else if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.dollar)
                {
                    m_Target_CurrentGameStreak.text = "$" + m_UserDollar;
                }
                else
                {
                    m_Target_CurrentGameStreak.text = GetTimeInStringFormat(m_UserTime);
                }
            }
            else
            {
                // While the challenge is still running, the row shows the opponent's score read by
                // CheckChallengerScore.
                if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.streak)
                {
                    m_Target_CurrentGameStreak.text = m_ChallengerStreak.ToString();
                }
                else if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.dollar)
                {
                    m_Target_CurrentGameStreak.text = "$" + m_ChallengerDollar;
                }
                else
                {
                    m_Target_CurrentGameStreak.text = GetTimeInStringFormat(m_ChallengerTime);
                }
            }
        }

        return status;
    }

    /// <summary>
    /// A null texture is ignored and the current picture is kept. Otherwise the texture is stored
    /// on m_Event before UpdateEventPic applies it.
    /// </summary>
    void OnAssetLoaded(string i_AssetId, Texture2D i_Texture)
    {
        if (i_Texture != null)
        {
            m_Event.m_EventIcon = i_Texture;
            UpdateEventPic();
        }
    }

    /// <summary>
    /// Formats seconds as zero-padded HH:MM:SS with no wrap at 24 hours. Example: 3725.4 gives 1 h,
    /// floor(62.09 % 60) = 2 min and floor(5.4) = 5 s, so "01:02:05"; 90000 gives "25:00:00".
    /// </summary>
    string GetTimeRemainingInHourMinuteSeconds(double i_SecondsRemaining)
    {
        float seconds = (float)i_SecondsRemaining;
        // Besides returning the Expired text, this branch also turns the expiration label to the
        // not-playable colour.
        if (i_SecondsRemaining <= 0)
        {
            m_Target_EventExpiration.color = m_NotPlayableColor;
            return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Expired);
        }

        float hours = Mathf.Floor(seconds / 3600);
        float minutes = Mathf.Floor((seconds / 60) % 60);
        seconds = Mathf.Floor(seconds % 60);

        string hoursString = hours < 10 ? "0" + hours.ToString() : hours.ToString();
        string minutesString = minutes < 10 ? "0" + minutes.ToString() : minutes.ToString();
        string secondsString = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();

        return hoursString + ":" + minutesString + ":" + secondsString;
    }

    /// <summary>
    /// Runs only for challenges. When the game was received, the opponent's entry is the one whose
    /// facebookID equals m_FromPlayerID; when it was sent, the one equal to m_ToFacebookID. There
    /// is no break, so the last matching entry wins, and a failed parse sets the field to 0.
    /// </summary>
    void CheckChallengerScore()
    {
        if (m_GameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE)
        {
            for (int i = 0; i < m_GameInfos.m_UsersInfos.Count; i++)
            {
                if (m_GameReceived)
                {
                    if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("facebookID") && m_GameInfos.m_UsersInfos[i].m_Infos["facebookID"] == m_GameInfos.m_FromPlayerID)
                    {
                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak"))
                        {
                            int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["streak"], out m_ChallengerStreak);
                        }

                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("dollarGained"))
                        {
                            int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["dollarGained"], out m_ChallengerDollar);
                        }

                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("gameTimer"))
                        {
                            float.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["gameTimer"], out m_ChallengerTime);
                        }

                    }
                }
                else
                {
                    if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("facebookID") && m_GameInfos.m_UsersInfos[i].m_Infos["facebookID"] == m_GameInfos.m_ToFacebookID)
                    {
                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak"))
                        {
                            int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["streak"], out m_ChallengerStreak);
                        }

                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("dollarGained"))
                        {
                            int.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["dollarGained"], out m_ChallengerDollar);
                        }

                        if (m_GameInfos.m_UsersInfos[i].m_Infos.ContainsKey("gameTimer"))
                        {
                            float.TryParse(m_GameInfos.m_UsersInfos[i].m_Infos["gameTimer"], out m_ChallengerTime);
                        }
                    }
                }


            }
        }
    }

    /// <summary>
    /// Looks the event up again by ID and compares the local player's values with the opponent's.
    /// For streak and dollar the higher value wins; for time the lower wins; equal values tie.
    /// Example: user time 42.5 against 40 returns Lost.
    /// </summary>
    string CheckChallengeResult()
    {
        EventManager.Event gameEvent = Singleton<EventManager>.Instance.GetEventFromID(m_GameInfos.m_Event.m_ID);
        if (gameEvent.GetScoringField() == EventManager.ScoreOrTieBreaker.streak)
        {
            if (m_UserStreak > m_ChallengerStreak)
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Won);
            else if (m_ChallengerStreak > m_UserStreak)
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Lost);
            else
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Tie);
        }
        else if (gameEvent.GetScoringField() == EventManager.ScoreOrTieBreaker.dollar)
        {
            if (m_UserDollar > m_ChallengerDollar)
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Won);
            else if (m_ChallengerDollar > m_UserDollar)
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Lost);
            else
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Tie);
        }
        else
        {
            if (m_UserTime < m_ChallengerTime)
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Won);
            else if (m_ChallengerTime < m_UserTime)
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Lost);
            else
                return Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Tie);
        }
    }

    /// <summary>
    /// Takes seconds. ms is hundredths of a second and ds is tenths. Because the arguments are
    /// strings, the numeric format specifiers have no effect, so all padding comes from the manual
    /// "0" prefixes. t.Minutes is only the minutes component, so whole hours do not appear.
    /// </summary>
    string GetTimeInStringFormat(float i_Time)
    {
        System.TimeSpan t = System.TimeSpan.FromSeconds(i_Time);
        // Zero or negative input returns "0:00" directly.
        if (t.TotalSeconds <= 0)
            return "0:00";
        string min = t.Minutes.ToString();
        string sec = t.Seconds >= 10 ? t.Seconds.ToString() : "0" + t.Seconds.ToString();
        int ms = t.Milliseconds / 10;
        int ds = ms / 10;
        string msString = ms >= 10 ? ms.ToString() : "0" + ms.ToString();

        string finalTime = string.Empty;

        // Up to 60 s the result is "SS.hh", e.g. 8.5 gives "08.50". Under 600 s it is "M:SS.t",
        // e.g. 75.5 gives "1:15.5". Longer times are "M:SS".
        if (t.TotalSeconds <= 60)
        {
            finalTime = string.Format("{0:00}.{1:00}", sec, msString);
        }
        else if (t.TotalSeconds < 600)
        {
            finalTime = string.Format("{0:0}:{1:00}.{2:0}", min, sec, ds.ToString());
        }
        else
        {
            finalTime = string.Format("{0:00}:{1:00}", min, sec);
        }

        return finalTime;
    }



    /// <summary>
    /// A finished game opens the result popup and an ongoing received game starts play. An ongoing
    /// game the local player sent does nothing.
    /// </summary>
    public void OnButtonClicked()
    {
        if (m_GameInfos.m_IsGameOver == 1)
        {
            ClickMap();
        }
        else if (m_GameReceived)
        {
            PlayGame();
        }
    }

    /// <summary>
    /// The window handles starting the game, using this panel's data.
    /// </summary>
    public void PlayGame()
    {
        m_FriendGamesWindow.OnGamePanelSelected(this);
    }

    /// <summary>
    /// For a finished game, this builds the result text and shows it in a ConfirmationPopup whose
    /// button runs RemoveGame. Otherwise it opens the MapWindow for this panel and closes the
    /// friend games window.
    /// </summary>
    public void ClickMap()
    {
        if (m_GameInfos.m_IsGameOver == 1)
        {
            string resultString = string.Empty;

            // A challenge shows Won, Lost or Tie. A team game shows the total score in the event's
            // scoring unit.
            if (m_GameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE)
            {
                resultString = CheckChallengeResult();
            }
            else
            {
                if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.streak)
                {
                    resultString = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_TotalScore) + " " + m_UserStreak.ToString();
                }
                else if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.dollar)
                {
                    resultString = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_TotalScore) + " $" + m_UserDollar;
                }
                else
                {
                    resultString = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_TotalScore) + " " + GetTimeInStringFormat(m_UserTime);
                }
            }

            // The popup is added first and then fetched by ID, so GetWindow has to return the
            // instance AddWindow just created.
            Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.ConfirmationPopup);
            ConfirmationPopup resultWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ConfirmationPopup) as ConfirmationPopup;

            // The won flag is true only when the text equals the localized Won string, so team
            // games always pass false.
            bool won = resultString == Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Won);

            resultWindow.Setup(
                Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_FinalResult),
                resultString,
                Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_Button),
                string.Empty,
                won,
                false,
                RemoveGame);

        }
        else
        {
            // Setup receives this panel before the friend window closes.
            Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.MapWindow);
            MapWindow window = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MapWindow) as MapWindow;
            window.Setup(this);
            m_FriendGamesWindow.Close(true);
        }
    }

    /// <summary>
    /// Slides the row 25 units left and finishes in OnPanelDoneMoving. The streak ID is added to
    /// GameplayManager's ignore list at most once, because of the Contains check.
    /// </summary>
    void RemoveGame()
    {
        gameObject.GetComponent<MoveToTarget>().SetTarget(new Vector2(transform.position.x - 25, transform.position.y), OnPanelDoneMoving);
        if (!Singleton<GameplayManager>.Instance.m_StreakIdToIgnore.Contains(m_GameInfos.m_StreakId))
        {
            Singleton<GameplayManager>.Instance.m_StreakIdToIgnore.Add(m_GameInfos.m_StreakId);
        }
    }

    void OnPanelDoneMoving()
    {
        // The window is told before the object is destroyed, so it can drop this panel.
        m_FriendGamesWindow.PanelRemoved(this);
        Destroy(gameObject);
    }

}
