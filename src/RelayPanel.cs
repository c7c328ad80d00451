/*
 * Shows a list of friend rows that the player can pass the current game to, as a challenge or as a
 * team relay, and sends the game to whichever row is tapped. SetFriends stores the friend list and
 * Refresh rebuilds the rows from pooled prefabs, subscribing to each row's select callback.
 * FriendClickedReceived records the pick, writes the player and friend entries into the current
 * game's user list through AddGameInformation via OnSendBtn, and asks the server to transfer the
 * game. One m_DisableButton flag guards the back, continue and invite actions against repeated
 * taps until a callback or Refresh clears it. A lost connection, from the app-wide disconnect
 * event or from a tap with no network, leads to a popup or to the back callback.
 */
using RenneVan;
using DaltaZo;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RelayPanel : MonoBehaviour
{
#region _Public_Variables
    /// <summary>
    /// Effect prefab spawned for a team relay pick, parented under the window root and placed at
    /// the tapped row's world position.
    /// </summary>
    public GameObject m_FxRelay;

    [Header("Components")]
    [SerializeField] private VerticalLayoutGroup m_Grid;
    /// <summary>
    /// Only the prefab's name is used, as the key for fetching row instances from the pool manager.
    /// </summary>
    [SerializeField] private GameObject m_ChallengePrefab;

    [Header("Buttons")]
    [SerializeField] private EventButton m_InviteFriendBtn;
    [SerializeField] private EventButton m_ContinueBtn;

    [Header("Text")]
    public TextMeshProUGUI m_ChallengeTitleText;
    public TextMeshProUGUI m_FriendsBtnTxt;
    public TextMeshProUGUI m_ContinueBtnTxt;

    /// <summary>
    /// Receives m_HasSendGame, so the owner learns whether any game was sent from this panel before
    /// leaving.
    /// </summary>
    public Action<bool> m_BackCallback;
    /// <summary>
    /// When set, Continue hands control to this instead of asking the HUD to send the player home.
    /// </summary>
    public Action m_ContinueCallback;
    /// <summary>
    /// Chooses challenge or team behaviour for row setup, the title text and the transfer call; for
    /// any other value OnSendBtn sends nothing and Refresh leaves the title unchanged.
    /// </summary>
    public GameDataManager.GAME_TYPE m_GameTypeToSend;
#endregion

#region _Private_Variables
    /// <summary>
    /// Set once any friend row is picked and passed to the back callback.
    /// </summary>
    private bool m_HasSendGame;
    /// <summary>
    /// Set only by a team send; after it, row taps are ignored, so a relay goes to a single friend
    /// while challenges can go to several.
    /// </summary>
    private bool m_RelaySent;
    /// <summary>
    /// Shared tap guard: set when an action starts and cleared by Refresh, OnContinueBackCallback,
    /// InviteFriendsCallback or TransferSuccessful.
    /// </summary>
    private bool m_DisableButton = false;
    /// <summary>
    /// Rows currently on screen, in the order they were built; rows are removed from here when they
    /// are destroyed.
    /// </summary>
    private List<ChallengePanel> m_ChallengePanel = new List<ChallengePanel>();
    /// <summary>
    /// Every friend picked on this panel, handed to the confirmation popup after a successful team
    /// transfer.
    /// </summary>
    private List<PlayerDataManager.PlayerInfos> m_SelectedFriends = new List<PlayerDataManager.PlayerInfos>();
    /// <summary>
    /// Rows are built from this list, and picked friends are removed from it.
    /// </summary>
    private List<PlayerDataManager.PlayerInfos> m_Friends = new List<PlayerDataManager.PlayerInfos>();
#endregion

    void Awake()
    {
        // Buttons start enabled and labels blank until Start fills in the localized text.
        m_InviteFriendBtn.disabled = false;
        m_ContinueBtn.disabled = false;
        m_FriendsBtnTxt.text = string.Empty;
        m_ContinueBtnTxt.text = string.Empty;
    }

    void Start()
    {
        // Unsubscribed in OnDestroy so the app manager does not call into a destroyed panel.
        ApplicationManager.Instance.m_DisconnectionCallback += OnDisconnect;
        m_FriendsBtnTxt.text = LocalizationManager.Instance.GetString(LocID.id_Relay_Friends);
        m_ContinueBtnTxt.text = LocalizationManager.Instance.GetString(LocID.id_Relay_Continue);
    }

    private void OnDestroy()
    {
        // Skips the unsubscribe when the manager singleton no longer exists, for example during
        // shutdown.
        if (ApplicationManager.Exists())
           ApplicationManager.Instance.m_DisconnectionCallback -= OnDisconnect;
    }

    public void OnBackButtonClicked()
    {
        // The guard is not cleared on this path, so after one back tap the back, continue and
        // invite actions stay blocked until Refresh or another callback resets it.
        if (!m_DisableButton)
        {
            m_DisableButton = true;

            if(m_BackCallback != null)
                m_BackCallback(m_HasSendGame);
        }
    }

    public void OnClickContinue() 
    {
        if (!m_DisableButton) 
        {
            m_DisableButton = true;
           
            if(m_ContinueCallback != null)
            {
                m_ContinueCallback();
            }
            else
            {
                // Without a continue callback the HUD sends the player home, and
                // OnContinueBackCallback re-enables the buttons when it reports back.
                HudManager.Instance.OnSendHome(this.OnContinueBackCallback);
            }
        }
    }

    private void OnContinueBackCallback()
    {
        m_DisableButton = false;
    }
    
    public void SetFriends(List<PlayerDataManager.PlayerInfos> friends)
    {
        // Keeps the caller's list reference rather than a copy, so friends removed on a pick also
        // disappear from the caller's list.
        m_Friends = friends;
        Refresh();   
    }    

    public void OnInviteFriendsButtonClicked()
    {
        if (!m_DisableButton)
        {
            // With no network the invite dialog is not opened and the back path runs instead.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                m_DisableButton = true;
                // The guard is cleared in InviteFriendsCallback whatever the dialog's result.
                FacebookManager.Instance.ShowInviteFriends(InviteFriendsCallback);
            }
            else
                OnBackButtonClicked();
        }
    }

    public void Refresh()
    {
        // Rebuilding resets the guard, so any action that was blocked becomes available again.
        m_DisableButton = false;
        PlayerDataManager.Instance.ReOrderFriendsSolo();

        // Old rows must go first, or the grid would show duplicates of friends that are rebuilt
        // below.
        ClearBoard();
        for (int i = 0; i < m_Friends.Count; i++)
        {
            // Friends without a player ID get no row; the index passed to the row is still the
            // friend's position, so with friends 0, 1, 2 and an empty ID at 1 the rows get indices
            // 0 and 2.
            if (!string.IsNullOrEmpty(m_Friends[i].m_PlayerID))                          
            {
                GameObject panel = PoolManager.Instance.GetObjectForType(m_ChallengePrefab.name, false);
                RectTransform rect = panel.GetComponent<RectTransform>();
                ChallengePanel challengePanel = panel.GetComponent<ChallengePanel>();
                // Every subscription here is removed in ClearBoard or RemovePanel before the row
                // is destroyed.
                challengePanel.m_SelectCallback += FriendClickedReceived;

                // After reparenting, the local transform is reset so the vertical layout group
                // alone decides where the row sits.
                rect.SetParent(m_Grid.transform);
                rect.localScale = Vector3.one;
                rect.localRotation = Quaternion.identity;
                rect.localPosition = Vector3.zero;
               
                challengePanel.SetupPanel(m_GameTypeToSend == GameDataManager.GAME_TYPE.CHALLENGE);
                challengePanel.SetPlayerInfos(m_Friends[i], i);   
                m_ChallengePanel.Add(challengePanel);
            }         
        }
        // Only challenge and team set a title; any other game type keeps whatever text was there.
        switch (m_GameTypeToSend)
        {
            case GameDataManager.GAME_TYPE.CHALLENGE:
                m_ChallengeTitleText.text = LocalizationManager.Instance.GetString(LocID.id_Challenge_Title);
                break;
            case GameDataManager.GAME_TYPE.TEAM:
                m_ChallengeTitleText.text = LocalizationManager.Instance.GetString(LocID.id_Pass_Title);
                break;
        }
    }

    /// <summary>
    /// Shows a no-connection popup; when the pass-to-friend confirmation popup is not open, closing
    /// it runs the back path, otherwise closing it does nothing further.
    /// </summary>
    private void OnDisconnect()
    {
        Window popup = WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPassToFriendPopup);
       
        WindowManager.Instance.AddWindow(WindowID.ID.ConfirmationPopup, null);

        Action popupClosedView = null;

        if (popup == null)
            popupClosedView = () => OnBackButtonClicked();
        
        // The popup is fetched after AddWindow so the newly added instance is the one configured.
        var popupRelay = WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPopup) as ConfirmationPopup;

        popupRelay.Setup(
              LocalizationManager.Instance.GetString(LocID.id_Relay_NoConnection_Title),
              LocalizationManager.Instance.GetString(LocID.id_Relay_NoConnection_Description),
              LocalizationManager.Instance.GetString(LocID.id_Relay_NoConnection_Button),
              string.Empty,
              false,
              false,
              popupClosedView);
    }

    private void InviteFriendsCallback(FacebookManager.CBRESULT ao_FbResult, string i_Error)
    {
        // The invite result and error are ignored; the callback only re-enables the buttons.
        m_DisableButton = false;
    }

    private void FriendClickedReceived(ChallengePanel i_ActivePanel)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!m_RelaySent)
            {
                // Finds the tapped row by reference among the rows on screen; a panel not in the
                // list is ignored.
                for (int i = 0; i < m_ChallengePanel.Count; i++)
                {
                    if (m_ChallengePanel[i] == i_ActivePanel)
                    {
                        // Skips are added to the player's own info on every pick, challenge or
                        // team, with the amount read from the RELAY_SWAPS constant.
                        PlayerDataManager.Instance.m_MyPlayerInfos.AddSkip(Sony.Analytics.SwapEarnedLocationType.RELAY, GameConstants.ints["RELAY_SWAPS"]);
                        m_HasSendGame = true;


                        if (m_GameTypeToSend == GameDataManager.GAME_TYPE.TEAM)
                        {
                            GameObject relay_Anim = Instantiate(m_FxRelay);
                            relay_Anim.transform.SetParent(WindowManager.Instance.m_WindowRoot);
                            relay_Anim.transform.localScale = Vector3.one;
                            relay_Anim.transform.position = m_ChallengePanel[i].transform.position;
                        }

                        // Recorded before sending, so TransferSuccessful sees this friend in the
                        // list it passes to the popup.
                        m_SelectedFriends.Add(m_ChallengePanel[i].m_FriendInfos);

                        OnSendBtn(m_ChallengePanel[i].m_FriendInfos);
                       
                        ChallengePanel movingPanel = m_ChallengePanel[i];
                        // The index is looked up when the move finishes, not now, because other
                        // rows may have been removed meanwhile and shifted the list.
                        Action moveToTheLeftCallback = () => RemovePanel(m_ChallengePanel.IndexOf(movingPanel));
                      
                        Vector3 targetPos;
                  
                        // The target is the move target's current position plus 25 units along x.
                        targetPos = m_ChallengePanel[i].m_MoveToTarget.transform.position + new Vector3(25, 0, 0);
                        
                   
                        m_ChallengePanel[i].m_MoveToTarget.SetTarget(targetPos, moveToTheLeftCallback);
                        
                        // Removes only the first friend with the same FacebookID from the shared
                        // friend list.
                        for (int j = 0; j < m_Friends.Count ; j++)
                        {
                            if(m_Friends[j].m_FacebookID == m_ChallengePanel[i].m_FriendInfos.m_FacebookID)
                            {
                                m_Friends.RemoveAt(j);
                                break;
                            }
                        }
                        // Stops after the tapped row; later rows are not examined.
                        break;
                    }
                }
            }
        }
        else
            OnBackButtonClicked();           
    }

    /// <summary>
    /// Unsubscribes, destroys the row's object and removes it from the list; index must be within
    /// the list or the indexer throws.
    /// </summary>
    private void RemovePanel(int index)
    {
        m_ChallengePanel[index].m_SelectCallback -= FriendClickedReceived;

        GameObject panel = m_ChallengePanel[index].gameObject;
        Destroy(panel);
        m_ChallengePanel.Remove(m_ChallengePanel[index]);
    }

    private void OnSendBtn(PlayerDataManager.PlayerInfos i_PlayerInfo)
    {
        // A challenge clears the user list first, so the game carries only the player and this
        // friend; repeated challenges each start fresh.
        if (m_GameTypeToSend == GameDataManager.GAME_TYPE.CHALLENGE)
        {
            GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Clear();
            AddGameInformation(i_PlayerInfo);
            ServerData.Instance.TransferGame(i_PlayerInfo.m_PlayerID, i_PlayerInfo.m_FacebookID, i_PlayerInfo.m_SwrveIDs, false, null);
 
        }
        else if (m_GameTypeToSend == GameDataManager.GAME_TYPE.TEAM)
        {
            // A team send keeps the existing user list, so each relay appends to the chain, and
            // blocks further picks before the server replies.
            m_RelaySent = true;
            AddGameInformation(i_PlayerInfo);

            // Only the team transfer passes a completion callback; a challenge transfer gets no
            // reply handling here.
            ServerData.Instance.TransferGame(i_PlayerInfo.m_PlayerID, i_PlayerInfo.m_FacebookID, i_PlayerInfo.m_SwrveIDs, true, TransferSuccessful);
        }    
    }

    /// <summary>
    /// Only For Relay When Transfer is Successful. Used As An Action For ServerData.Instance.TransferGame Callback
    /// </summary>
    private void TransferSuccessful()
    {
        // The guard is cleared, but invite and continue are switched off, leaving the confirmation
        // popup as the way forward.
        m_DisableButton = false;

        m_InviteFriendBtn.disabled = true;
        m_ContinueBtn.disabled = true;

        WindowManager.Instance.AddWindow(WindowID.ID.ConfirmationPassToFriendPopup, null);
        ConfirmPassToFriendPopup popup = WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPassToFriendPopup) as ConfirmPassToFriendPopup;
        // The popup receives every friend picked so far, not only the latest.
        popup.SetupConfirm(m_GameTypeToSend, m_SelectedFriends);
    }


    /// <summary>
    /// Matches the first selected friend by reference, removes that row, marks a send and opens the
    /// more-challenges popup; needs at least one selected friend, or indexing element 0 throws.
    /// </summary>
    private void ReturnChallengeSuccess()
    {
        m_DisableButton = false;
        for (int i = 0; i < m_ChallengePanel.Count; i++)
        {
            if (m_ChallengePanel[i].m_FriendInfos == m_SelectedFriends[0])
            {
                RemovePanel(i);
                break;
            }
        }

        m_HasSendGame = true;

        WindowManager.Instance.AddWindow(WindowID.ID.ConfirmationPassToFriendPopup, null);
        ConfirmPassToFriendPopup popup = WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPassToFriendPopup) as ConfirmPassToFriendPopup;
        popup.SetupMoreChallenge(m_SelectedFriends[0]);
    }

    private void ClearBoard()
    {
        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
        for (int i = m_ChallengePanel.Count - 1; i >= 0 ; i--)
        {
            m_ChallengePanel[i].m_SelectCallback -= FriendClickedReceived;

            GameObject panel = m_ChallengePanel[i].gameObject;
            Destroy(panel);
            m_ChallengePanel.RemoveAt(i);
        }
    }

    /// <summary>
    /// Appends the player's and friend's entries to the current game's user list.
    /// currentStreakForRelay first sums the streak of every existing entry; then only the last
    /// entry is checked, and if any of its values equals the player's FacebookID it is updated in
    /// place, otherwise a fresh entry for the player is added. The friend's entry is always
    /// appended last with zeroed stats.
    /// </summary>
    private void AddGameInformation(PlayerDataManager.PlayerInfos i_FriendInfo)
    {
        bool firstPlayerAdded = true;

        int currentStreakForRelay = 0;
        for (int i = 0; i < GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Count; i++)
        {
            if (GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak"))
            {
                currentStreakForRelay += int.Parse(GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos["streak"]);
            }
        }

        if (GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Count > 0)
        {
            GameDataManager.GameInfos.UsersInfos userInfo = GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Count - 1];
            //If User Already Playing This Event
            
            if (m_GameTypeToSend == GameDataManager.GAME_TYPE.CHALLENGE)
            {
                // ContainsValue matches the FacebookID under any key, not only facebookID.
                if (userInfo.m_Infos.ContainsValue(PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID))
                {
                    //Streak Information For Asynchroneous
                    if (!userInfo.m_Infos.ContainsKey("streak"))
                        userInfo.m_Infos.Add("streak", GameplayManager.Instance.m_Streak.ToString());
                    else
                    {
                        // In a challenge the stored streak is overwritten with the live streak,
                        // not incremented.
                        currentStreakForRelay = GameplayManager.Instance.m_Streak;
                        userInfo.m_Infos["streak"] = currentStreakForRelay.ToString();
                    }

                    //Dollars For Asynchroneous
                    if (!userInfo.m_Infos.ContainsKey("dollarGained"))
                        userInfo.m_Infos.Add("dollarGained", EventManager.Instance.m_CurrentEvent.DollarGained.ToString());
                    else
                        userInfo.m_Infos["dollarGained"] = EventManager.Instance.m_CurrentEvent.DollarGained.ToString();

                    //EventTimer For Asynchroneous
                    if (!userInfo.m_Infos.ContainsKey("timeRemaining"))
                        userInfo.m_Infos.Add("timeRemaining", EventManager.Instance.m_TimeLimitTimer.ToString());
                    else
                        userInfo.m_Infos["timeRemaining"] = EventManager.Instance.m_TimeLimitTimer.ToString();

                    //GameTimer For Timed
                    if (!userInfo.m_Infos.ContainsKey("gameTimer"))
                        userInfo.m_Infos.Add("gameTimer", EventManager.Instance.m_GameTimer.ToString());
                    else
                        userInfo.m_Infos["gameTimer"] = EventManager.Instance.m_GameTimer.ToString();

                    firstPlayerAdded = false;
                }
            }
            else
            {
                if (userInfo.m_Infos.ContainsValue(PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID))
                {
                    //Streak Information For Asynchroneous
                    if (!userInfo.m_Infos.ContainsKey("streak"))
                    {
                        // First team entry: not resumed stores live streak minus the game's
                        // starting streak, e.g. 12 - 5 = 7; resumed stores the whole live streak.
                        if (!GameDataManager.Instance.m_GameIsResumed)
                            userInfo.m_Infos.Add("streak", (GameplayManager.Instance.m_Streak - GameDataManager.Instance.m_CurrentGameInfos.m_CurrentStreak).ToString());
                        else
                            userInfo.m_Infos.Add("streak", GameplayManager.Instance.m_Streak.ToString());
                       
                        userInfo.m_Infos.Add("dollarGained", EventManager.Instance.m_CurrentEvent.DollarGained.ToString());
                        userInfo.m_Infos.Add("timeRemaining", EventManager.Instance.m_TimeLimitTimer.ToString());
                        userInfo.m_Infos.Add("gameTimer", EventManager.Instance.m_GameTimer.ToString());
                    }
                    else
                    {
                        if (!GameDataManager.Instance.m_GameIsResumed)
                        {
                            // Adds only what was earned since the team total was recorded: entries
                            // with streak 3 and 4 sum to 7, live streak 10 gives delta 3, so the
                            // last entry goes from 4 to 7.
                            int delta = GameplayManager.Instance.m_Streak - currentStreakForRelay;
                            userInfo.m_Infos["streak"] = (int.Parse(userInfo.m_Infos["streak"]) + delta).ToString();
                        }
                        else
                            userInfo.m_Infos["streak"] = (int.Parse(userInfo.m_Infos["streak"]) + GameDataManager.Instance.m_QuestionsAnswered.Count).ToString();

                        userInfo.m_Infos["dollarGained"] = EventManager.Instance.m_CurrentEvent.DollarGained.ToString();
                        userInfo.m_Infos["timeRemaining"] = EventManager.Instance.m_TimeLimitTimer.ToString();
                        userInfo.m_Infos["gameTimer"] = EventManager.Instance.m_GameTimer.ToString();
                    }
                    
                    firstPlayerAdded = false;
                }
            }
        }

        // Reached when the list was empty or the last entry does not belong to the player.
        if (firstPlayerAdded)
        {
            // A new player entry carries no timeRemaining key, unlike an updated one.
            GameDataManager.GameInfos.UsersInfos userInfo = new GameDataManager.GameInfos.UsersInfos();
            userInfo.m_Infos.Add("playerid", PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID);
            userInfo.m_Infos.Add("facebookID", PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID);
            userInfo.m_Infos.Add("city", PlayerDataManager.Instance.m_MyPlayerInfos.m_City);
            userInfo.m_Infos.Add("firstName", PlayerDataManager.Instance.m_MyPlayerInfos.m_FirstName);
            userInfo.m_Infos.Add("flastName", PlayerDataManager.Instance.m_MyPlayerInfos.m_LastName);
            userInfo.m_Infos.Add("latitude", PlayerDataManager.Instance.m_MyPlayerInfos.m_Latitude.ToString());
            userInfo.m_Infos.Add("longitude", PlayerDataManager.Instance.m_MyPlayerInfos.m_Longitude.ToString());
            userInfo.m_Infos.Add("pictureLink", PlayerDataManager.Instance.m_MyPlayerInfos.m_PicLink);
            userInfo.m_Infos.Add("streak", GameplayManager.Instance.m_Streak.ToString());
            userInfo.m_Infos.Add("dollarGained", EventManager.Instance.m_CurrentEvent.DollarGained.ToString());
            userInfo.m_Infos.Add("gameTimer", EventManager.Instance.m_GameTimer.ToString());

            GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Add(userInfo);
        }

        // The friend starts with streak, dollars and timer all "0" as strings.
        GameDataManager.GameInfos.UsersInfos friendUserInfo = new GameDataManager.GameInfos.UsersInfos();
        friendUserInfo.m_Infos.Add("playerid", i_FriendInfo.m_PlayerID);
        friendUserInfo.m_Infos.Add("facebookID", i_FriendInfo.m_FacebookID);
        friendUserInfo.m_Infos.Add("city", i_FriendInfo.m_City);
        friendUserInfo.m_Infos.Add("firstName", i_FriendInfo.m_FirstName);
        friendUserInfo.m_Infos.Add("flastName", i_FriendInfo.m_LastName);
        friendUserInfo.m_Infos.Add("latitude", i_FriendInfo.m_Latitude.ToString());
        friendUserInfo.m_Infos.Add("longitude", i_FriendInfo.m_Longitude.ToString());
        friendUserInfo.m_Infos.Add("pictureLink", i_FriendInfo.m_PicLink);
        friendUserInfo.m_Infos.Add("streak", "0");
        friendUserInfo.m_Infos.Add("dollarGained", "0");
        friendUserInfo.m_Infos.Add("gameTimer", "0");

        GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Add(friendUserInfo);
    }
}
