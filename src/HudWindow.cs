/*
 * Drives the heads-up bar shown in menus and in play. It tracks which buttons should be visible in
 * m_ButtonsShown, animates the top and bottom button groups in and out, and routes each button
 * press through the WindowManager singleton to the window or popup it opens. m_ButtonsDisabled is
 * the shared gate: click handlers ignore input while it is true, it starts true, and it is cleared
 * by EnableButtons, by the end of the buttons' in-animation, or when a confirmation popup hands
 * focus back. Network and swap changes arrive through callbacks that Start subscribes and
 * OnDestroy removes. Opening the shop waits for two asynchronous replies, a store-sale request and
 * a purchase connection, before the window is added.
 */
using Sony;
using DaltaZo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This class manage the Hud windows
/// </summary>
public class HudWindow : Window
{
#region JSON_TOKEN_NODE

    /// <summary>
    /// Field names looked up in the store-sale response. Each swap or life pack key fills a fixed
    /// slot of ShopManager.m_ShopItems in OnRequestStoreSaleReceived.
    /// </summary>
    private const string TokenParameters = "parameters";
    private const string TokenSwapPack1 = "iapSale_swappack1";
    private const string TokenSwapPack2 = "iapSale_swappack2";
    private const string TokenSwapPack3 = "iapSale_swappack3";
    private const string TokenLifePack1 = "iapSale_lifepack1";
    private const string TokenLifePack2 = "iapSale_lifepack2";
    private const string TokenLifePack3 = "iapSale_lifepack3";
#endregion

#region Serialized member variables

    //Social
    [SerializeField]
    private TextMeshProUGUI m_SocialValue;
    /// <summary>
    /// Badge behind the social count. Its active state is what shows or hides the count, and
    /// GetMyGameSuccess also uses its null check to decide whether to replay the title animation.
    /// </summary>
    [SerializeField]
    private GameObject m_SocialValueBgGo;

    //Swap
    [SerializeField]
    private TextMeshProUGUI m_SwapValue;
    /// <summary>
    /// Switched on in OnClickSwap when a swap is spent, and switched off again by
    /// OnSwapAnimFinished.
    /// </summary>
    [SerializeField]
    private GameObject m_FXSwapUsed;
    /// <summary>
    /// Turned off by OnAddSwapAnimFinished; nothing in this class turns it on.
    /// </summary>
    [SerializeField]
    private GameObject m_FXAddSwap;

    [Header("Buttons")]
    [SerializeField]
    private EventButton m_BtnHome;
    [SerializeField]
    private EventButton m_BtnLeaderBoard;
    [SerializeField]
    private EventButton m_BtnSocial;
    [SerializeField]
    private EventButton m_BtnSetting;
    [SerializeField]
    private EventButton m_BtnShop;
    [SerializeField]
    private EventButton m_BtnSwap;
    /// <summary>
    /// Label showing the player's swap count. OnUpdateSwaps hides it rather than clearing it when
    /// the current event forbids swaps.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_SkipAmount;
    [SerializeField]
    private EventButton m_BtnPause;
    /// <summary>
    /// Overlay shown by OnUpdateSwaps when the current event's rules do not allow swaps.
    /// </summary>
    [SerializeField]
    private GameObject m_SwapLock;
    /// <summary>
    /// Overlay shown by SetupEventSpecificality when the event forbids pausing; nothing here hides
    /// it again.
    /// </summary>
    [SerializeField]
    private GameObject m_PauseLock;

    [Header("Animator")]
    //For the animation
    [SerializeField]
    private Animator m_TopAnimator;
    /// <summary>
    /// Trigger names on the top animator. ShowTopHud resets the opposite trigger before setting
    /// one, so a stale trigger from the other direction is not left pending.
    /// </summary>
    [SerializeField, AnimatorParameter("m_TopAnimator")]
    private string m_TopInTrigger;
    [SerializeField, AnimatorParameter("m_TopAnimator")]
    private string m_TopOutTrigger;
    [SerializeField]
    private Animator m_BotAnimator;
    [SerializeField, AnimatorParameter("m_BotAnimator")]
    private string m_BotInTrigger;
    [SerializeField, AnimatorParameter("m_BotAnimator")]
    private string m_BotOutTrigger;
    /// <summary>
    /// Animator for the swap tutorial effect. Its in-trigger is set only from
    /// OnButtonsAnimInFinished, after StartSwapTutorial has been called.
    /// </summary>
    [SerializeField]
    private Animator m_FxTutoSwapAnimator;
    [SerializeField, AnimatorParameter("m_FxTutoSwapAnimator")]
    private string m_FxTutoSwapInTrigger;
#endregion

#region Private member variables

    /// <summary>
    /// One visibility flag per HudManager.ButtonId, indexed by the enum value. ShowTopHud and
    /// ShowBotHud read it to decide whether a group animates in at all, and UpdateButtons copies it
    /// onto each button's parent object.
    /// </summary>
    [FollowEnum(typeof(HudManager.ButtonId))]
    [SerializeField]
    private List<bool> m_ButtonsShown = new List<bool>();
    /// <summary>
    /// Starts true, so every click handler ignores input until EnableButtons or the end of the
    /// in-animation clears it. OnSendHome and OnButtonsAnimOutStarted set it back to true.
    /// </summary>
    private bool m_ButtonsDisabled = true;

    /// <summary>
    /// Mute states saved by ConnectFacebook before it mutes everything for the login sequence.
    /// OnLoginSequenceCompleted restores them.
    /// </summary>
    private bool m_MusicWasMuted;
    private bool m_SFXWasMuted;
    /// <summary>
    /// Set when the social button had to start a login. GetMyGameSuccess then reopens the social
    /// window once and clears the flag.
    /// </summary>
    private bool m_ConnectFromFriendGame = false; //see if we have to reconnect to facebook after a connection lost
    /// <summary>
    /// Request consumed by OnButtonsAnimInFinished, so the tutorial effect plays after the next
    /// in-animation rather than immediately.
    /// </summary>
    private bool m_StartSwapTutorial = false;

    /// <summary>
    /// Pending-reply flags for the shop. Each is set before its request goes out and cleared in its
    /// reply handler, and AttemptToOpenShop opens the shop only once both are false.
    /// </summary>
    private bool m_RequestStoreSaleQueried = false;
    private bool m_PurchaseConnectedQueried = false;

    /// <summary>
    /// Stored by OnSendHome and invoked from OnFocusRegain when the leave confirmation is
    /// dismissed. It is overwritten on every OnSendHome call, even one that the button gate
    /// rejects.
    /// </summary>
    private Action m_Callback = null;
#endregion

#region Unity functions

    protected override void Awake()
    {
        base.Awake();

        //To be sure it's empty
        m_SocialValue.text = string.Empty;
        m_SwapValue.text = string.Empty;

        // Appends one false flag per ButtonId. Flags already serialized into the list keep the
        // lowest indices, so afterwards the list holds at least AMOUNT entries.
        for(int i=0;i<(int)HudManager.ButtonId.AMOUNT;++i)
        {
            m_ButtonsShown.Add(false);
        }
    }

    private void Start()
    {
        // These subscriptions are paired with the removals in OnDestroy. The connection callbacks
        // toggle the three network-dependent buttons.
        Singleton<ApplicationManager>.Instance.m_ConnectionCallback += OnConnectionGain;
        Singleton<ApplicationManager>.Instance.m_DisconnectionCallback += OnConnectionLost;

        Singleton<PlayerDataManager>.Instance.m_SwapsChangedCallback += OnUpdateSwaps;
        // Seeds the swap label now; later changes arrive through OnUpdateSwaps.
        UpdateSwapAmount();        

        m_BtnLeaderBoard.gameObject.SetActive(Singleton<OptionsManager>.Instance.m_ShowLeaderboard);

        // If the device is offline at startup, leaderboard, social and shop start disabled because
        // they need the network. They stay disabled until OnConnectionGain.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_BtnLeaderBoard.disabled = true;
            m_BtnSocial.disabled = true;
            m_BtnShop.disabled = true;
        }

        RefreshSocial();
    }
    //method used to init the menu hud, get called from the maneger.
    public void InitMenuHud()
    {
        // Deferred to a coroutine because neither the player fetch nor the title-animation request
        // may have arrived yet.
        StartCoroutine(WaitForPlayerFetched());
    }

    /// <summary>
    /// Polls once per frame until ApplicationManager raises either flag. If both are set, the fetch
    /// wins, and GetMyPlayerSuccess plays the title animation itself, so it starts once on this
    /// path.
    /// </summary>
    private IEnumerator WaitForPlayerFetched()
    {
        while( !Singleton<ApplicationManager>.Instance.doPlayTitleAnim &&
               !Singleton<ApplicationManager>.Instance.doGetMyPlayerSuccess)
        {
            yield return null;
        }

        if (Singleton<ApplicationManager>.Instance.doGetMyPlayerSuccess)
        {
            GetMyPlayerSuccess();
        }
        else if (Singleton<ApplicationManager>.Instance.doPlayTitleAnim)
        {
            PlayTitleAnim();
        }
    }

    //Clean up the singletons used in this class before destroying itself
    private void OnDestroy()
    {
        // Unsubscribes only from managers that still exist, since during teardown either singleton
        // may already be gone.
        if(Singleton<ApplicationManager>.Exists())
        {
            Singleton<ApplicationManager>.Instance.m_ConnectionCallback -= OnConnectionGain;
            Singleton<ApplicationManager>.Instance.m_DisconnectionCallback -= OnConnectionLost;
        }

        if(Singleton<PlayerDataManager>.Exists())
        {
            Singleton<PlayerDataManager>.Instance.m_SwapsChangedCallback -= OnUpdateSwaps;
        }
    }
#endregion

#region Public functions

    public void EnableButtons()
    {
        m_ButtonsDisabled = false;
    }

    public void DisableButtons()
    {
        m_ButtonsDisabled = true;
    }

    public void StartSwapTutorial()
    {
        // Only records the request; the effect is triggered later in OnButtonsAnimInFinished.
        m_StartSwapTutorial = true;
    }
    /// <summary>
    /// This function Setup the Event specificality in the hud window.
    /// </summary>
    public void SetupEventSpecificality()
    {
        // Locks pause for events that forbid it. It then reuses OnUpdateSwaps to apply the same
        // event's swap rule to the swap button and label.
        if (!Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowPause)
        {
            m_PauseLock.gameObject.SetActive(true);
        }
        OnUpdateSwaps();
    }

    /// <summary>
    /// This function manage the social and the tutorial.
    /// Update the social count.
    /// </summary>
    public void RefreshSocial()
    {
        //Reset the labels in case there are any invalid states
        if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookLogCount == 0)
        {
            // A player with no recorded login sees the badge with a fixed count of 1 rather than a
            // game count.
            m_SocialValueBgGo.SetActive(true);
            m_SocialValue.text = "1";
        }
        else
        {
            // When logged in, only the badge visibility changes here: it is shown when at least
            // one game is known. The number keeps whatever GetMyGameSuccess last wrote.
            bool isLoggedIn = Singleton<FacebookManager>.Instance.IsUserLoggedIn();
            m_SocialValueBgGo.SetActive(isLoggedIn && Singleton<GameDataManager>.Instance.m_GamesInfos.Count > 0);
        }
    }

    public void RemoveButtons()
    {
        // Hides both groups unconditionally. The flags in m_ButtonsShown are left untouched, so
        // RestoreButtons brings back the same set.
        ShowTopHud(false);
        ShowBotHud(false);
    }

    public IEnumerator RestoreButtons()
    {
        // Coroutine, so the groups animate back in at the end of the current frame rather than at
        // the moment of the call.
        yield return new WaitForEndOfFrame();
        ShowTopHud(true);
        ShowBotHud(true);

        // When offline, the social button is disabled again once the groups return.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_BtnSocial.disabled = true;
        }

        int amount = 0;
        if (Singleton<GameDataManager>.Instance.m_GamesInfos != null)
        {
            for (int i = 0; i < Singleton<GameDataManager>.Instance.m_GamesInfos.Count; ++i)
            {
                if (Singleton<GameDataManager>.Instance.m_GamesInfos[i].m_ToFacebookID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID &&
                    Singleton<GameDataManager>.Instance.m_GamesInfos[i].m_IsGameOver != 1 )
                {
                    amount++;
                }
            }
        }
    }

    //Get my player success
    public void GetMyPlayerSuccess(bool success = true)
    {
        // Marks the player data as fetched first, whatever the login state.
        Singleton<PlayerDataManager>.Instance.m_PlayerDataFetched = true;

        //Getting ready for the animation
        if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
        {
            if (Singleton<GameDataManager>.Instance.m_GamesInfos != null)
            {
                // Clears the list before refetching, so the results of the new fetch are not mixed
                // with the old list.
                Singleton<GameDataManager>.Instance.m_GamesInfos.Clear();
            }

            // Two fetches run in sequence. The false call goes first, then
            // GetMyPlayerSuccessStaleGame issues the true call, whose reply lands in
            // GetMyGameSuccess. Without a login there is nothing to fetch, so the loading state
            // ends at once.
            Singleton<ServerData>.Instance.GetMyGames(false, GetMyPlayerSuccessStaleGame);
        }
        else
        {
            Singleton<ServerManager>.Instance.EndLoad();
        }

        // Runs on both paths; GetMyGameSuccess may start it again once the games arrive.
        PlayTitleAnim();
    }

    private void GetMyPlayerSuccessStaleGame()
    {
        Singleton<ServerData>.Instance.GetMyGames(true, GetMyGameSuccess);
    }

    public void BackToMainMenu()
    {
        bool saveSuccessful = false;
        if(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.SOLO)
        {  
            // Solo games save only when the run passed the checkpoint streak it started from.
            // Example: starting at 2 and reaching 4 makes 4 the new start and saves. Staying at 2
            // saves nothing, and saveSuccessful stays false.
            if(Singleton<GameplayManager>.Instance.m_LastCheckpointStreak > Singleton<GameplayManager>.Instance.m_StartingCheckpointStreak)
            {
                Singleton<GameplayManager>.Instance.m_StartingCheckpointStreak = Singleton<GameplayManager>.Instance.m_LastCheckpointStreak;
                saveSuccessful = Singleton<GameDataManager>.Instance.SaveGameFromCheckpoint();
            }            
        }

        //Resume game so any wait commands will be executed
        Time.timeScale = 1.0f;

        //End event
        Singleton<EventManager>.Instance.EndEvent();

        // Both windows are looked up before either is closed, because the save popup's callback
        // closes them later.
        ShowQuestionWindow showQuestionWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
        PausePopup pausePopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup;

        if(pausePopup != null)
            pausePopup.ShowButtons(false);

        // After a save, closing is deferred to the GameSavedPopup callback. Without a save, the
        // game over is sent and the windows close at once.
        if(saveSuccessful)
        {
            Action saveCleanupCallback = () =>
            {
                if (showQuestionWindow != null)
                    showQuestionWindow.BackToMainMenu();
                if (pausePopup != null)
                    pausePopup.Close(false);
            };

            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.GameSavedPopup);
            (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.GameSavedPopup) as GameSavedPopup).Setup(saveCleanupCallback);
        }
        else
        {
            if (showQuestionWindow != null)
            {
                showQuestionWindow.SendGameOver();
                showQuestionWindow.BackToMainMenu();
            }

            if (pausePopup != null)
                pausePopup.Close(false);
        }
    }
#endregion

#region Animation

    //Show/Hide methods
    public void ShowTopHud(bool show)
    {
        if(m_TopAnimator != null)
        {
            if(show)
            {
                m_TopAnimator.ResetTrigger(m_TopOutTrigger);
                // Animates in only if at least one button from Home through Leaderboard is flagged
                // shown, which relies on the ButtonId order grouping the top buttons there. With
                // none shown, the out trigger is still reset but no in trigger is set, so the
                // group stays hidden.
                for (int i = (int)HudManager.ButtonId.Home; i <= (int)HudManager.ButtonId.Leaderboard; ++i)
                {
                    if (m_ButtonsShown[i])
                    {
                        m_TopAnimator.SetTrigger(m_TopInTrigger);
                        break;
                    }
                }
            }
            else
            {
                // Hiding is unconditional, whatever the flags say.
                m_TopAnimator.ResetTrigger(m_TopInTrigger);
                m_TopAnimator.SetTrigger(m_TopOutTrigger);
            }
        }
    }

    public void ShowBotHud(bool show)
    {
        if (m_BotAnimator != null)
        {
            if (show)
            {
                m_BotAnimator.ResetTrigger(m_BotOutTrigger);
                // Same rule for the bottom group, over Pause through Shop.
                for (int i = (int)HudManager.ButtonId.Pause; i <= (int)HudManager.ButtonId.Shop; ++i)
                {
                    if (m_ButtonsShown[i])
                    {
                        m_BotAnimator.SetTrigger(m_BotInTrigger);
                        break;
                    }
                }
            }
            else
            {
                m_BotAnimator.ResetTrigger(m_BotInTrigger);
                m_BotAnimator.SetTrigger(m_BotOutTrigger);
            }
        }
    }

    //Setting specific button to be shown or not
    public void ShowButton(HudManager.ButtonId button, bool show)
    {
        // Ignores out-of-range ids silently. The flag takes effect only when ShowTopHud,
        // ShowBotHud or UpdateButtons next reads it.
        if (m_ButtonsShown.Count > (int)button)
        {
            m_ButtonsShown[ (int)button] = show;
        }
    }

    //Setting specific button to be enable or not. (Used to prevent inaccessible button)
    public void EnableButton(HudManager.ButtonId button, bool enabled)
    {
        // Network-bound buttons stay disabled while offline even when enabled is true. Swap stays
        // disabled when the current event forbids swaps.
        switch(button)
        {
            case HudManager.ButtonId.Home:
                m_BtnHome.disabled = !enabled;
                break;

            case HudManager.ButtonId.Leaderboard:
                m_BtnLeaderBoard.disabled = !enabled || Application.internetReachability == NetworkReachability.NotReachable;
                break;

            case HudManager.ButtonId.Pause:
                m_BtnPause.disabled = !enabled;
                break;

            case HudManager.ButtonId.Setting:
                m_BtnSetting.disabled = !enabled;
                break;

            case HudManager.ButtonId.Shop:
                m_BtnShop.disabled = !enabled || Application.internetReachability == NetworkReachability.NotReachable;
                break;

            case HudManager.ButtonId.Social:
                m_BtnSocial.disabled = !enabled || Application.internetReachability == NetworkReachability.NotReachable;
                break;

            case HudManager.ButtonId.Swap:
                m_BtnSwap.disabled = !enabled || !Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowSwap;
                break;
        }
    }

    void UpdateSwapAmount()
    {
        // The text comes preformatted from the player info.
        m_SkipAmount.text = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetSwapAmountAsString();
    }
#endregion

#region Private functions

    private void PlayTitleAnim()
    {
        StartCoroutine(PlayTitleAnimCR());
    }

    private IEnumerator PlayTitleAnimCR()
    {
        // Checks every 0.1 s while DeltaEngagements.IsHoldingForIAM is set. It then plays the
        // title animation only if the main menu window is open.
        while(Sony.DeltaEngagements.IsHoldingForIAM)
        {
            yield return new WaitForSeconds(0.1f);
        }

        MainMenuWindow mainMenuWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
        if (mainMenuWindow != null)
        {
            mainMenuWindow.PlayTitleAnim();
        }
    }
    //Launch an active game
    private void GetMyGameSuccess()
    {
        // Counts incoming friend games for the social badge. A game counts when it has time left,
        // is addressed to this player, comes from a known friend, is not over, and its streak is
        // not in m_StreakIdToIgnore.
        int count = 0;
        if (Singleton<GameDataManager>.Instance.m_GamesInfos != null)
        {
            for (int i = 0; i < Singleton<GameDataManager>.Instance.m_GamesInfos.Count; ++i)
            {
                GameDataManager.GameInfos currentInfo = Singleton<GameDataManager>.Instance.m_GamesInfos[i];
                EventManager.Event currentEvent = Singleton<EventManager>.Instance.GetEventFromID(currentInfo.m_Event.m_ID);
                
                int eventTime = (int)Singleton<EventManager>.Instance.GetTimeBeforeEndOfEventInSeconds(currentEvent);
                int timer = eventTime > currentInfo.m_SecondsRemaining ? currentInfo.m_SecondsRemaining : eventTime;
                //return the seconds remaining, whichever is the smallest between the time left in the event and the time before the streak's timeout
                timer = currentEvent.GetEventType() == EventManager.Event.EventType.persistent ||
                        currentEvent.GetEventType() == EventManager.Event.EventType.none ? currentInfo.m_SecondsRemaining : timer;
                // Example: the event ends in 300 s and the game has 900 s, so timer is 300. For
                // persistent or none events the event end is ignored, and timer is 900. A result
                // of 0 or less skips the game.
                if (timer <= 0)// don't take in account expired game
                {
                    continue;
                }
                if (Singleton<GameDataManager>.Instance.m_GamesInfos[i].m_ToFacebookID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID &&
                    Singleton<PlayerDataManager>.Instance.GetFriendFromFacebookID(Singleton<GameDataManager>.Instance.m_GamesInfos[i].m_FromPlayerID) != null &&
                    Singleton<GameDataManager>.Instance.m_GamesInfos[i].m_IsGameOver != 1 && !Singleton<GameplayManager>.Instance.m_StreakIdToIgnore.Contains(Singleton<GameDataManager>.Instance.m_GamesInfos[i].m_StreakId))
                {
                    count++;
                }
            }
        }

        // A positive count also re-enables the social button and writes the number. With zero,
        // only the badge hides, and the old text stays.
        if (count > 0)
        {
            if (m_SocialValueBgGo != null)
            {
                m_SocialValueBgGo.SetActive(true);

                m_BtnSocial.disabled = false;
                m_SocialValue.text = count.ToString();
            }
        }
        else
        {
            if (m_SocialValueBgGo != null)
            {
                m_SocialValueBgGo.SetActive(false);
            }
        }

        // Ends the loading state once the badge has been updated.
        Singleton<ServerManager>.Instance.EndLoad();

        if(m_SocialValueBgGo != null)
        {
            PlayTitleAnim();
        }        

        // A social tap that first had to log in resumes here, once, with the games now loaded.
        if (m_ConnectFromFriendGame)
        {
            OnClickSocial();
        }
        m_ConnectFromFriendGame = false;
    }

    private void LeaveGame(Action callback)
    {
        // Ends the game and records a leaderboard result when the event asks for one. It then
        // hands callback to EndStreak, which decides when it runs.
        Singleton<GameplayManager>.Instance.EndGame();
        if (Singleton<EventManager>.Instance.ShouldRecordToLeaderboard())
        {
            Singleton<ServerData>.Instance.RecordToLeaderboard(null);
        }

        Singleton<ApplicationManager>.Instance.EndStreak(callback);
    }

    private void OnFxTutoSwapCompleted()
    {
        // Forwards the end of the tutorial effect to the question window, if one is open.
        ShowQuestionWindow showQuestionWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
        if (showQuestionWindow != null)
        {
            showQuestionWindow.OnTutoSwapCompletedCallback();
        }
    }
#endregion

#region Button animations

    private void UpdateButtons()
    {
        // Applies m_ButtonsShown directly, without animation, by activating each button's parent
        // object. It walks the whole list, so entries past the last ButtonId match no case and are
        // skipped.
        for(int i=0;i<m_ButtonsShown.Count;++i)
        {
            switch((HudManager.ButtonId)i)
            {
                case HudManager.ButtonId.Home:
                    m_BtnHome.transform.parent.gameObject.SetActive(m_ButtonsShown[i]);
                    break;
                case HudManager.ButtonId.Leaderboard:
                    m_BtnLeaderBoard.transform.parent.gameObject.SetActive(m_ButtonsShown[i]);
                    break;
                case HudManager.ButtonId.Pause:
                    m_BtnPause.transform.parent.gameObject.SetActive(m_ButtonsShown[i]);
                    break;
                case HudManager.ButtonId.Setting:
                    m_BtnSetting.transform.parent.gameObject.SetActive(m_ButtonsShown[i]);
                    break;
                case HudManager.ButtonId.Shop:
                    m_BtnShop.transform.parent.gameObject.SetActive(m_ButtonsShown[i]);
                    break;
                case HudManager.ButtonId.Social:
                    m_BtnSocial.transform.parent.gameObject.SetActive(m_ButtonsShown[i]);
                    break;
                case HudManager.ButtonId.Swap:
                    m_BtnSwap.transform.parent.gameObject.SetActive(m_ButtonsShown[i]);
                    break;
            }
        }
    }

    //Callback functions
    private void OnButtonsAnimInFinished()
    {
        // Input opens only once the buttons have finished animating in. A pending swap tutorial
        // starts at the same moment and is cleared so it plays once.
        m_ButtonsDisabled = false;
        if (m_StartSwapTutorial)
        {
            m_StartSwapTutorial = false;
            m_FxTutoSwapAnimator.SetTrigger(m_FxTutoSwapInTrigger);
        }
    }

    private void OnButtonsAnimOutStarted()
    {
        // Input closes as soon as the buttons start leaving.
        m_ButtonsDisabled = true;
    }

    private void OnSwapAnimFinished()
    {
        m_FXSwapUsed.SetActive(false);
    }

    private void OnAddSwapAnimFinished()
    {
        m_FXAddSwap.SetActive(false);
    }

    public void OnUpdateSwaps()
    {
        UpdateSwapAmount();

        // The disallowed branch also disables the swap button. The allowed branch leaves its
        // disabled state as it was, so re-enabling goes through EnableButton.
        if (!Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowSwap)
        {
            m_SwapLock.gameObject.SetActive(true);
            m_BtnSwap.disabled = true;
            m_SkipAmount.enabled = false;
        }
        else
        {
            m_SwapLock.gameObject.SetActive(false);
            m_SkipAmount.enabled = true;
        }
    }

    //Connection Part
    private void OnConnectionLost()
    {
        m_BtnLeaderBoard.disabled = true;
        m_BtnSocial.disabled = true;
        m_BtnShop.disabled = true;
    }

    private void OnConnectionGain()
    {
        // Re-enables the three network buttons without regard to what EnableButton last set.
        m_BtnLeaderBoard.disabled = false;
        m_BtnSocial.disabled = false;
        m_BtnShop.disabled = false;
    }
#endregion

#region button interactions
    public void OnSendHome(Action callback = null)
    {
        m_Callback = callback;
        //prevent spaming
        if (m_ButtonsDisabled == false)
        {
            // Stays true until OnFocusRegain, EnableButtons or the next in-animation reopens
            // input, so a second tap is dropped.
            m_ButtonsDisabled = true;

            //If in checkpoint mode, confirm to leave (save status dev request)
            Window checkpointLimitPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.DDCheckpointPopup);//CheckpointLimitPopup
            if (checkpointLimitPopup != null)
            {
                //Swrve Named Event
                Singleton<SonyGames>.Instance.SwrveNamedEvent("CheckpointQuit_button");
                Sony.Analytics.DDNA_UI_Event("checkpointQuit_button");
                // With a checkpoint popup open, leaving goes straight through BackToMainMenu
                // without a confirmation.
                BackToMainMenu();
            }
            else if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventResultPopup) != null)
            {
                // The popup closes only inside the callback handed to EndStreak, after the streak
                // has ended.
                Action onAdClosed = () =>
                {
                Sony.Analytics.DDNA_UI_Event("eventResult_home_button");
                    EventResultPopup eventResultPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventResultPopup) as EventResultPopup;
                    if (eventResultPopup != null)
                    {
                        eventResultPopup.CloseWindow("OUT");
                    }
                };

                LeaveGame(onAdClosed);
            }
            else if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventContinuePopup) != null)
            {
                Action onAdClosed = () =>
                {
                Sony.Analytics.DDNA_UI_Event("eventContinue_home_button");
                    EventContinuePopup eventContinuePopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventContinuePopup) as EventContinuePopup;
                    if (eventContinuePopup != null)
                    {
                        eventContinuePopup.CloseWindow(false, "OUT");
                    }
                };

                LeaveGame(onAdClosed);
            }
            else if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType != GameDataManager.GAME_TYPE.SOLO)
            {
                // Multiplayer games close the pause popup and ask for confirmation. Confirming
                // runs PauseQuitCallback; cancelling runs OnFocusRegain.
                Window pausePopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup);
                if (pausePopup != null)
                {
                    pausePopup.Close(false);
                }
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ConfirmPassToFriend);
                (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ConfirmPassToFriend) as ConfirmPassToFriend).Setup(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType, PauseQuitCallback, OnFocusRegain);
            }
            else
            {
                // Solo games get a generic confirmation with the same two outcomes.
                Sony.Analytics.DDNA_UI_Event("pause_home_button");
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ConfirmationPopup);
                (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ConfirmationPopup) as ConfirmationPopup)
                    .Setup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Pause_LeaveConfirmation_Title),
                    Singleton<LocalizationManager>.Instance.GetString(LocID.id_Pause_LeaveConfirmation_Description),
                    Singleton<LocalizationManager>.Instance.GetString(LocID.id_Pause_LeaveConfirmation_ButtonLabel),
                    string.Empty, false, true, PauseQuitCallback, OnFocusRegain);
            }
        }
    }

    public void OnClickHome()
    {
        OnSendHome();
    }

    private void OnFocusRegain()
    {   
        // On a cancelled leave, input opens again and the pause popup is rebuilt if the
        // confirmation replaced it. Then the callback stored by OnSendHome runs.
        m_ButtonsDisabled = false;

        //Add Pause Popup again since we are showing a confirmation popuip
        if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) == null)
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.PausePopup);
            PausePopup pausePopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup;
            if (pausePopup != null)
            {
                pausePopup.Setup();
            }
        }

        if (m_Callback != null)
        {
            m_Callback();
        }
    }

    void PlayAdAndContinue(AdLocation location, Action callback)
    {
        Advertising.RequestInterstitial(location, callback);
        Advertising.ShowInterstitial();
    }

    private void PauseQuitCallback()
    {
        Action onAdClosed = () =>
        {
            BackToMainMenu();
        };

        // BackToMainMenu runs only after EndStreak calls back.
        LeaveGame(onAdClosed);

        // An interstitial is also requested when the clues since the last ad reach the configured
        // frequency and the configured placement is the quit location. Example: with frequency 3,
        // three clues qualify and two do not. Closing the ad removes the input lock window.
        if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_CluesSinceLastAd >= GameConstants.ints["ADS_DISPLAY_FREQUENCY"] &&
            GameConstants.ints["ADS_DISPLAY_PLACEMENT"] == (int) AdLocation.QUIT)
        {
            Advertising.RequestInterstitial(AdLocation.QUIT, () =>
            {
                Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.InputLockWindow);
            });
            Advertising.ShowInterstitial();
        }
    }

    public void OnClickSocial()
    {
        //Social button prevent spaming
        if ( m_ButtonsDisabled == false && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.FriendGameWindow) == null)
        {
            // Logged in with games loaded: opens the friend game window and takes down the main
            // menu, or the HUD groups when no main menu is open.
            if (Singleton<FacebookManager>.Instance.IsUserLoggedIn() == true)
            {
                if (Singleton<GameDataManager>.Instance.m_GamesInfos != null)
                {
                //Swrve Named Event
                Singleton<SonyGames>.Instance.SwrveNamedEvent("Friendgame_button");
                Sony.Analytics.DDNA_UI_Event("friendgame_button");
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.FriendGameWindow);
                    MainMenuWindow mainMenuWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
                    if (mainMenuWindow != null)
                    {
                        mainMenuWindow.ShowButtons(false);
                    }
                    else 
                    {
                        RemoveButtons();
                    }
                    Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.MainMenuWindow);
                }
                else
                {
                    // Games not loaded yet: runs the same two fetches as at login.
                    // GetMyGameSuccess updates the badge but opens the window only if
                    // m_ConnectFromFriendGame is set.
                    Singleton<ServerData>.Instance.GetMyGames(false, null);
                    Singleton<ServerData>.Instance.GetMyGames(true, GetMyGameSuccess);
                }
            }
            else //not connected -> connect to facebook.
            {
                // Logged out: starts the login and remembers to reopen social afterwards.
                m_ConnectFromFriendGame = true;
                ConnectFacebook();
            }
        }
    }

    // [HACK] Used by extra menu
    public IEnumerator FlowToMpGame(int gameId)
    {
        // Checks once per frame until a FriendGameWindow exists in the scene, then launches the
        // given game in it. OnClickSocial may first have to log in or fetch games.
        OnClickSocial();

        FriendGameWindow window = null;
        while(window == null)
        {
            window = FindObjectOfType<FriendGameWindow>();
            yield return null;
        }

        window.LaunchGameByID(gameId);
    }

    public void OnClickSwap()
    {
        if (m_ButtonsDisabled == false)
        {
            //if there are skips left
            if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_SkipAmount > 0)
            {
                ShowQuestionWindow showQuestionWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
                if (showQuestionWindow != null)
                {
                    // A swap already in progress is not interrupted. The effect is shown just
                    // before the question window performs the swap.
                    if (!showQuestionWindow.IsSwapping())
                    {
                        m_FXSwapUsed.SetActive(true);                                            
                        showQuestionWindow.Swap();
                    }
                }
            }
            else
            {
                // With no swaps left, the popup is handed OnClickSwap as its callback.
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.OutOfSwapsPopup);

                OutOfSwapsPopup popup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.OutOfSwapsPopup) as OutOfSwapsPopup;
                if (popup != null)
                {
                    popup.Setup(OnClickSwap);
                }
            }
        }
    }

    public void OnClickPause()
    {
        //Pause is not already in the stack
        if(m_ButtonsDisabled == false && 
           Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) == null && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventResultPopup) == null &&
           Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowPause)
        {
            // Pause and swap flags are cleared before RemoveButtons, so those two are excluded
            // when the groups later animate back in.
            Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Pause, false);
            Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Swap, false);

            RemoveButtons();

            if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) == null)
            {
                ShowQuestionWindow showQuestionWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
                if (showQuestionWindow != null)
                {
                    // Stops the question window's shatter effect before the pause popup opens over
                    // it.
                    showQuestionWindow.StopShatterFX();
                }
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.PausePopup);

                PausePopup pausePopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup;

                if(pausePopup != null)
                    pausePopup.Setup();
            }
        }
    }

    public void OnClickSettings()
    {
        if(m_ButtonsDisabled == false && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.SettingsWindow) == null)
        {
            //Swrve Named Event
            Singleton<SonyGames>.Instance.SwrveNamedEvent("Settings_button");
            Sony.Analytics.DDNA_UI_Event("settings_button");
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.SettingsWindow);

            SettingsWindow settingsWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.SettingsWindow) as SettingsWindow;

            // Coming from the main menu: hides and removes it, and tells settings where it came
            // from. Otherwise the HUD groups are hidden.
            MainMenuWindow mainMenuWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
            if (mainMenuWindow != null)
            {
                mainMenuWindow.ShowButtons(false);
                Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.MainMenuWindow);
                if (settingsWindow != null)
                {
                    settingsWindow.Setup(EventManager.ComingFrom.MainMenuWindow);
                }
            }
            else
            {
                RemoveButtons();
            }

            // Runs after the main-menu check, so when the shop is open too, its ComingFrom value
            // replaces the earlier one.
            ShopWindow shopWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShopWindow) as ShopWindow;
            if (shopWindow != null)
            {
                shopWindow.ShowButtons(false);
                Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.ShopWindow);
                if (settingsWindow != null)
                {
                    settingsWindow.Setup(EventManager.ComingFrom.ShopWindow);
                }
            }
        }
    }

    public void OnClickShop()
    {
        if (m_ButtonsDisabled == false && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShopWindow) == null)
        {
            // Two asynchronous replies gate the shop. They are the store-sale answer in
            // OnRequestStoreSaleReceived and, when not connected, the purchase connection in
            // PurchaseConnected. Each reply clears its flag and calls AttemptToOpenShop.
            Singleton<ServerManager>.Instance.StartLoad();
            m_RequestStoreSaleQueried = true;
            Sony.DeltaEngagements.RequestStoreSale();

            //if in mainMenu
            if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) != null)
            {
                Sony.Analytics.DDNA_UI_Event("mainmenu_shop_button");
            }
            else
            {
                //Swrve Named Event
                Singleton<SonyGames>.Instance.SwrveNamedEvent("LoseShop_button");
                Sony.Analytics.DDNA_UI_Event("loseShop_button");
            }
            if (Singleton<PurchaseManager>.Instance != null)
            {
                if (!Singleton<PurchaseManager>.Instance.IsConnected())
                {
                    Singleton<ServerManager>.Instance.StartLoad();
                    m_PurchaseConnectedQueried = true;
                    Singleton<PurchaseManager>.Instance.Connect(PurchaseConnected);

                }
                else
                {
                    // This attempt opens nothing while the store-sale reply is still pending; the
                    // reply handler's attempt does.
                    AttemptToOpenShop();
                }
            }
        }
    }

    private void OpenShop()
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ShopWindow);
        ShopWindow shopWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShopWindow) as ShopWindow;

        // Closing the main menu or the pause popup records where the shop came from. Coming from
        // pause also disables the settings button.
        MainMenuWindow mainMenuWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
        if (mainMenuWindow != null)
        {
            mainMenuWindow.ShowButtons(false);
            mainMenuWindow.Close(false);

            if (shopWindow != null)
            {
                shopWindow.SetComingFrom(EventManager.ComingFrom.MainMenuWindow);
            }
        }

        PausePopup pausePopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup;
        if (pausePopup != null)
        {
            pausePopup.ShowButtons(false);
            if (shopWindow != null)
            {
                shopWindow.SetComingFrom(EventManager.ComingFrom.PausePopup);
            }
            pausePopup.Close(false);
            Singleton<HudManager>.Instance.EnableButton(HudManager.ButtonId.Setting, false);
        }
    }

    private void AttemptToOpenShop()
    {
        // Called from OnClickShop and from both reply handlers. Only the call that finds both
        // flags cleared ends loading and opens the shop.
        if (!m_RequestStoreSaleQueried &&
            !m_PurchaseConnectedQueried)
        {
            Singleton<ServerManager>.Instance.EndLoad();
            OpenShop();
        }
    }

    public void OnRequestStoreSaleReceived(JSONObject response)
    {
        m_RequestStoreSaleQueried = false;
        //sales are not set, use server default min amounts
        if (response == null)
        {
            // With no response, slots 0 and 1 are reset to no sale. An empty value splits into one
            // part, which takes the default branch in SetupShopData.
            for (int i = 0; i < 2; i++)
            {
                SetupShopData(string.Empty, i);
            }
        }
        else
        {
            if (response.HasField(TokenParameters))
            {
                JSONObject json = response.GetField(TokenParameters);
                // Swap packs fill slots 0 to 2 and life packs fill slots 5 to 7; a missing key
                // leaves that slot unchanged. The printed value may carry surrounding quotes,
                // which SetupShopData strips.
                if (json.HasField(TokenSwapPack1))
                {
                    string value = json.GetField(TokenSwapPack1).Print(false);

                    SetupShopData(value, 0);
                }
                if (json.HasField(TokenSwapPack2))
                {
                    string value = json.GetField(TokenSwapPack2).Print(false);

                    SetupShopData(value, 1);
                }
                if (json.HasField(TokenSwapPack3))
                {
                    string value = json.GetField(TokenSwapPack3).Print(false);

                    SetupShopData(value, 2);
                }
                if (json.HasField(TokenLifePack1))
                {

                    string value = json.GetField(TokenLifePack1).Print(false);

                    SetupShopData(value, 5);
                }
                if (json.HasField(TokenLifePack2))
                {

                    string value = json.GetField(TokenLifePack2).Print(false);

                    SetupShopData(value, 6);
                }
                if (json.HasField(TokenLifePack3))
                {

                    string value = json.GetField(TokenLifePack3).Print(false);

                    SetupShopData(value, 7);
                }
            }
        }
        AttemptToOpenShop();
    }

    /// <summary>
    /// Parses a sale value of the form amount-color-text into one ShopManager slot. Example:
    /// "40-C-Big-Sale", with C a DealBannerColor member name, loses its quotes and splits into 40,
    /// C, Big and Sale. That gives old amount 40, color C and banner text Big-Sale, with the
    /// trailing parts rejoined by '-'.
    /// </summary>
    private static void SetupShopData(string value, int shopDataIndex)
    {
        //remove quotes
        if (!string.IsNullOrEmpty(value) && value[0] == '"')
        {
            value = value.Remove(0, 1);
        }
        if (!string.IsNullOrEmpty(value) && value[value.Length - 1] == '"')
        {
            value = value.Remove(value.Length - 1, 1);
        }

        //Get the data from the value
        char split = '-';
        string[] sectionStrings = (value ?? string.Empty).Split(split);
        //extreme edge case
        if (sectionStrings.Length >= 3)
        {
            // A non-numeric amount, or a color name that Enum.Parse cannot match, throws. The
            // catch then resets the slot to the same defaults.
            try
            {
                int oldAmount = int.Parse(sectionStrings[0]);
                string bannerColorString = sectionStrings[1];
                string bannerTextString = sectionStrings[2];

                //fill bannerTextString with the rest of the strings
                for (int i = 3; i < sectionStrings.Length; i++)
                {
                    bannerTextString += split + sectionStrings[i];
                }
                Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_OldAmount = oldAmount;
                Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_BannerColor = (ShopManager.DealBannerColor)Enum.Parse(typeof(ShopManager.DealBannerColor), bannerColorString);
                Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_BannerText = bannerTextString;
            }
            catch (Exception)
            {
                Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_OldAmount = 0;
                Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_BannerColor = ShopManager.DealBannerColor.none;
                Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_BannerText = string.Empty;
            }
        }
        else//default sales
        {
            Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_OldAmount = 0;
            Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_BannerColor = ShopManager.DealBannerColor.none;
            Singleton<ShopManager>.Instance.m_ShopItems[shopDataIndex].m_BannerText = string.Empty;
        }
    }

    private void PurchaseConnected(PurchaseManager.OPERATION_STATE ao_State, string ao_Information, string ao_SndInfo)
    {
        // The state and info arguments are ignored; any reply clears the flag and lets the shop
        // open.
        m_PurchaseConnectedQueried = false;
        AttemptToOpenShop();
    }

    public void OnClickLeaderboard()
    {
        //Leaderboard button prevent spaming
        if (m_ButtonsDisabled == false)
        {
            //Swrve Named Event
            Singleton<SonyGames>.Instance.SwrveNamedEvent("Leaderboards_button");
            Sony.Analytics.DDNA_UI_Event("leaderboards_button");

            // Opens the achievement window and takes down the main menu, or the HUD groups when
            // there is no main menu.
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.AchievementWindow);
            MainMenuWindow mainMenuWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
            if (mainMenuWindow != null)
            {
                mainMenuWindow.ShowButtons(false);
            }
            else
            {
                RemoveButtons();
            }

            Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.MainMenuWindow);
        }

    }

    /// <summary>
    /// Connect the player to facebook.
    /// </summary>
    public void ConnectFacebook()
    {
        // Saves the current mute states before muting, so the login callback can restore exactly
        // what the player had rather than forcing sound on.
        m_MusicWasMuted = Singleton<GameplayManager>.Instance.MusicMuted;
        m_SFXWasMuted = Singleton<GameplayManager>.Instance.SfxMuted;
        Singleton<GameplayManager>.Instance.MusicMuted = true;
        Singleton<GameplayManager>.Instance.SfxMuted = true;


        Singleton<FacebookManager>.Instance.LoginSequence("fbLogin_HUD", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Inbox);

        //Swrve Named Event
        Singleton<SonyGames>.Instance.SwrveNamedEvent("FBLogin_button");
        Sony.Analytics.DDNA_UI_Event("fbLogin_button");
    }

    private void OnLoginSequenceCompleted(bool connected)
    {

        Singleton<GameplayManager>.Instance.MusicMuted = m_MusicWasMuted;
        Singleton<GameplayManager>.Instance.SfxMuted = m_SFXWasMuted;

        // Only a successful login ends the loading state and replays the title animation; a failed
        // one just restores sound.
        if (connected)
        {
            Singleton<ServerManager>.Instance.EndLoad();
            PlayTitleAnim();
        }
    }
#endregion

#region Window

    public override bool OnBackButton()
    {
        // Returns false for every back press.
        return false;
    }
#endregion
}
