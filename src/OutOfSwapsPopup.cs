/*
 * Offers ways to get swaps: a rewarded video when one is ready and allowed, and three shop items.
 * Setup pauses the game and freezes time. Both exits, UseSwap after a reward and the back button,
 * unpause and restore a time scale of 1 before closing. The popup subscribes to the player-data
 * swap change event in Start and unsubscribes in OnDestroy.
 */
using System;
using TMPro;
using UnityEngine;
using DaltaZo;

public class OutOfSwapsPopup : Window
{
    [SerializeField]
    private TextMeshProUGUI m_Title;
    [SerializeField]
    private ShopPanel[]     m_ShopPanels;

    GameDataManager.GameInfos m_GameInfos;
    Action m_Callback;
    Action m_BackButtonCallback;

    bool m_InputDisabled;

    string purchaseOption = string.Empty;

    #region Window

    protected override void Awake()
    {
        base.Awake();

        m_Title.text = string.Empty;
    }

    #endregion

    #region MonoBehaviour

    void Start()
    {
        // Paired with the removal in OnDestroy. Without it, the destroyed popup would still be
        // called on swap changes.
        PlayerDataManager.Instance.m_SwapsChangedCallback += SwapChanged;

        // Title
        m_Title.text = LocalizationManager.Instance.GetString(LocID.id_OutOfSwapsPopup_Title);

        RefreshButton();

        m_ShopPanels[0].gameObject.SetActive(Sony.Advertising.IsRewardedVideoReadyAndAllowed(AdReward.SWAPS));
        if (m_ShopPanels[0].isActiveAndEnabled)
        {
            m_ShopPanels[0].Setup(null, OnWatchVideoClicked, LocalizationManager.Instance.GetString(LocID.id_OutOfSwapsPopup_WatchVideoItemName), LocalizationManager.Instance.GetString(LocID.id_OutOfSwapsPopup_WatchVideoDealName), LocalizationManager.Instance.GetString(LocID.id_OutOfSwapsPopup_WatchVideoBtn), ShopPanel.IconType.Play);
        }

        m_ShopPanels[1].Setup(ShopManager.Instance.m_ShopItems[0], null, string.Empty, string.Empty, string.Empty, ShopPanel.IconType.None);
        m_ShopPanels[2].Setup(ShopManager.Instance.m_ShopItems[1], null, string.Empty, string.Empty, string.Empty, ShopPanel.IconType.None);
        m_ShopPanels[3].Setup(ShopManager.Instance.m_ShopItems[2], null, string.Empty, string.Empty,  string.Empty, ShopPanel.IconType.None);
    }


    void OnDestroy()
    {
        // The data manager may already be gone, so the handler is removed only while it still
        // exists.
        if (PlayerDataManager.Exists())
        {
            PlayerDataManager.Instance.m_SwapsChangedCallback -= SwapChanged;
        }        
    }

    #endregion

    public void Setup(Action successCallback = null, Action backButtonCallback = null)
    {
        Sony.Analytics.DDNA_UI_Event("outOfSwaps_popupShown");

        GameplayManager.Instance.m_GamePaused = true;
        // A time scale of 0 stops time-scaled updates while the popup is open. Both exit paths set
        // it back to 1.
        Time.timeScale = 0f;

        m_Callback = successCallback;
        m_BackButtonCallback = backButtonCallback;
    }

    void SwapChanged()
    {
        RefreshButton();
    }

    void RefreshButton()
    {
       
    }

    void OnBuyCompleted()
    {
        m_InputDisabled = false;

        // Requires at least one swap in stock before using it.
        if (PlayerDataManager.Instance.m_MyPlayerInfos.m_SkipAmount >= 1)
        {
            Sony.Analytics.DDNA_UI_Event("outOfSwaps_" + purchaseOption + "_purchaseCompleted");

            UseSwap();
        }

        purchaseOption = string.Empty;
    }

    void UseSwap()
    {
        // The success callback runs before unpausing, so the caller acts while the game is still
        // frozen.
        if (m_Callback != null)
        {
            m_Callback.Invoke();
        }

        GameplayManager.Instance.m_GamePaused = false;
        Time.timeScale = 1f;

        Close(false);
    }

    void OnWatchVideoClicked()
    {
        if (!m_InputDisabled)
        {
            ServerManager.Instance.StartLoad();

            Sony.Analytics.DDNA_UI_Event("outOfSwaps_watchVideo_clicked");

            m_InputDisabled = true;

            Action cb_success = () =>
            {
                ServerManager.Instance.EndLoad();

                // The number of swaps granted comes from the REWARDEDVIDEO_SWAPS constant.
                PlayerDataManager.Instance.m_MyPlayerInfos.AddSkip(Sony.Analytics.SwapEarnedLocationType.REWARDEDVIDEO, GameConstants.ints["REWARDEDVIDEO_SWAPS"]);
                Sony.Analytics.DDNA_UI_Event("outOfSwaps_watchVideo_startEvent");
                UseSwap();
            };

            // On failure only the loader ends and input unlocks, and the game stays paused.
            Action cb_fail = () =>
            {
                ServerManager.Instance.EndLoad();
                m_InputDisabled = false;
            };

            Sony.Advertising.ShowRewardedVideo(cb_success, cb_fail, AdReward.SWAPS);
        }
    }

    public void OnBackButtonClicked()
    {
        if (!m_InputDisabled)
        {
            m_InputDisabled = true;

            // The back callback runs before the game is unpaused and time resumes.
            if (m_BackButtonCallback != null)
            {
                m_BackButtonCallback();
            }

            GameplayManager.Instance.m_GamePaused = false;
            Time.timeScale = 1f;

            Close(false);
        }
    }

    public override bool OnBackButton()
    {
        OnBackButtonClicked();
        return true;
    }



}
