/*
 * Offers ways to gain lives: a Facebook login offer, a rewarded video shown only when an ad is
 * ready and allowed, and three shop items. The opener calls Setup with the life price and optional
 * callbacks, and may also call SetupGameInfo and SetComingFrom. When lives arrive, StartEvent
 * either runs the success callback or spends the lives, stores the game infos, starts a new game
 * and queues the question window. StateOutro_Exit opens that window once the closing animation
 * ends. m_InputDisabled blocks repeat taps while a login or video is in progress.
 */
using DaltaZo;
using System;
using TMPro;
using UnityEngine;

public class OutOfLivesPopup : Window
{
    [SerializeField]
    private TextMeshProUGUI m_Title;
    [SerializeField]
    private ShopPanel[]     m_ShopPanels;

    /// <summary>
    /// Stays None unless SetComingFrom is called, and only None makes the back button open the main
    /// menu.
    /// </summary>
    EventManager.ComingFrom m_ComingFrom = EventManager.ComingFrom.None;

    private int m_Price;
    private GameDataManager.GameInfos m_GameInfos;
    private Action m_Callback;
    private Action m_BackButtonCallback;

    /// <summary>
    /// Set only on the no-callback path of StartEvent. StateOutro_Exit compares it with None before
    /// opening anything.
    /// </summary>
    private WindowID.ID m_NextWindow;
    private bool m_InputDisabled;

    /// <summary>
    /// Mute settings saved before the Facebook login forces both sounds off, and restored in
    /// OnLoginSequenceCompleted.
    /// </summary>
    private bool m_MusicWasMuted;
    private bool m_SFXWasMuted;

    string purchaseOption = string.Empty;

    #region Window

    protected override void Awake()
    {
        base.Awake();

        m_Title.text = string.Empty;
    }

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        // Title
        m_Title.text = LocalizationManager.Instance.GetString(LocID.id_OutOfLivesPopup_Title);

        m_ShopPanels[0].Setup(null, OnConnectToFacebookClicked, LocalizationManager.Instance.GetString(LocID.id_OutOfLivesPopup_ConnectFacebookItemName), LocalizationManager.Instance.GetString(LocID.id_OutOfLivesPopup_ConnectFacebookDealName), LocalizationManager.Instance.GetString(LocID.id_OutOfLivesPopup_ConnectFacebookBtn), ShopPanel.IconType.Facebook);
                       
        // When no rewarded video is ready or allowed, the video panel is hidden and left without
        // setup.
        m_ShopPanels[1].gameObject.SetActive(Sony.Advertising.IsRewardedVideoReadyAndAllowed(AdReward.LIVES));
        if (m_ShopPanels[1].isActiveAndEnabled)
        {
            m_ShopPanels[1].Setup(null, OnWatchVideoClicked, LocalizationManager.Instance.GetString(LocID.id_OutOfLivesPopup_WatchVideoItemName), LocalizationManager.Instance.GetString(LocID.id_OutOfLivesPopup_WatchVideoDealName), LocalizationManager.Instance.GetString(LocID.id_OutOfLivesPopup_WatchVideoBtn), ShopPanel.IconType.Play);
        }
    
        m_ShopPanels[2].Setup(ShopManager.Instance.m_ShopItems[5], null, string.Empty, string.Empty, string.Empty, ShopPanel.IconType.None);
        m_ShopPanels[3].Setup(ShopManager.Instance.m_ShopItems[6], null, string.Empty, string.Empty, string.Empty, ShopPanel.IconType.None);
        m_ShopPanels[4].Setup(ShopManager.Instance.m_ShopItems[7], null, string.Empty, string.Empty, string.Empty, ShopPanel.IconType.None);

        // Facebook Login Reward
        if (PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookLogCount > 0)
        {
            m_ShopPanels[0].gameObject.SetActive(false);
        }
    }

    #endregion
    public void SetupGameInfo(GameDataManager.GameInfos i_GameInfos)
    {
        m_GameInfos = i_GameInfos;
    }

    public void Setup(int price, Action successCallback = null, Action backButtonCallback = null)
    {
        Sony.Analytics.DDNA_UI_Event("outOfLives_popupShown");
        m_Price = price;
        m_Callback = successCallback;
        m_BackButtonCallback = backButtonCallback;
    }

    public void SetComingFrom(EventManager.ComingFrom comingFrom)
    {
        m_ComingFrom = comingFrom;
    }

    void OnBuyCompleted()
    {
        m_InputDisabled = false;

        // Continues only if the player now holds enough lives for the price. For example, with a
        // price of 1 and 0 lives after a cancelled purchase, the popup stays open.
        if (PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount >= m_Price)
        {
            Sony.Analytics.DDNA_UI_Event("outOfLives_" + purchaseOption + "_purchaseCompleted");
                        
            StartEvent();
        }

        purchaseOption = string.Empty;
    }

    void StartEvent()
    {
        // With a success callback, the caller is left to spend lives and start the game, and this
        // popup only closes.
        if (m_Callback != null)
        {
            m_Callback();
        }
        else
        {
            // A price of zero or less starts the game without consuming lives.
            if (m_Price > 0)
            {
                PlayerDataManager.Instance.m_MyPlayerInfos.ConsumeLife(m_Price);
            }
        
            // The infos given to SetupGameInfo are stored as the saved game before the new game
            // starts.
            GameDataManager.Instance.m_SavedGameInfos = m_GameInfos;
           
            GameplayManager.Instance.StartNewGame();

            m_NextWindow = WindowID.ID.ShowQuestionWindow;
        }

        Close();
    }

    void OnConnectToFacebookClicked()
    {
        // Ignored while another action is in progress or when the device has no network.
        if(!m_InputDisabled && Application.internetReachability != NetworkReachability.NotReachable)
        {
            m_InputDisabled = true;

            m_MusicWasMuted = GameplayManager.Instance.MusicMuted;
            m_SFXWasMuted = GameplayManager.Instance.SfxMuted;

            GameplayManager.Instance.MusicMuted = true;
            GameplayManager.Instance.SfxMuted = true;

            FacebookManager.Instance.LoginSequence("fbLogin_outOfLivesPopup", OnLoginSequenceCompleted, FacebookManager.ComingFrom.OutOfLives);
        }
    }

    void OnLoginSequenceCompleted(bool connected)
    {
        GameplayManager.Instance.MusicMuted = m_MusicWasMuted;
        GameplayManager.Instance.SfxMuted = m_SFXWasMuted;

        m_InputDisabled = false;

        // A successful login leaves through the back-button path. A failed one keeps the popup
        // open with input re-enabled.
        if (connected)
        {
            OnBackButtonClicked();
        }
    }

    void OnWatchVideoClicked()
    {
        if (!m_InputDisabled)
        {
            ServerManager.Instance.StartLoad();

            m_InputDisabled = true;

            Sony.Analytics.DDNA_UI_Event("outOfLives_watchVideo_clicked");

            Action cb_success = () =>
            {
                ServerManager.Instance.EndLoad();

                // The video grants a single life before StartEvent runs.
                PlayerDataManager.Instance.m_MyPlayerInfos.AddLife(1);
                Sony.Analytics.DDNA_UI_Event("outOfLives_watchVideo_startEvent");
                StartEvent();
            };

            // On failure the loader ends and input is unlocked, so the player can try another
            // option.
            Action cb_fail = () =>
            {
                ServerManager.Instance.EndLoad();
                m_InputDisabled = false;
            };

            Sony.Advertising.ShowRewardedVideo(cb_success, cb_fail, AdReward.LIVES);
        }
    }

    public void OnBackButtonClicked()
    {
        if (!m_InputDisabled)
        {
            m_InputDisabled = true;

            // Only a popup with no recorded origin returns to the main menu. Other origins leave
            // navigation to the back callback.
            switch (m_ComingFrom)
            {
                case EventManager.ComingFrom.None:
                    WindowManager.Instance.AddWindow(WindowID.ID.MainMenuWindow);
                    break;

                default:
                    break;
            }

            if (m_BackButtonCallback != null)
            {
                m_BackButtonCallback();
            }

            Close(false);
        }
    }


    protected override void StateOutro_Exit()
    {
        // Runs as the outro finishes, so the next window is added and enabled only after this
        // popup has animated out.
        if (m_NextWindow != WindowID.ID.None)
        {
            WindowManager.Instance.AddWindow(m_NextWindow);
            Window window = WindowManager.Instance.GetWindow(m_NextWindow);
            window.SetEnable();
        }

        base.StateOutro_Exit();
    }

    /// <summary>
    /// Returning true reports the back press as handled.
    /// </summary>
    public override bool OnBackButton()
    {
        OnBackButtonClicked();
        return true;
    }
}
