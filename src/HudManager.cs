/*
 * Passes HUD requests from the rest of the game to the HudWindow. The HudWindow property adds and
 * fetches the window whenever the cached reference is null, so any method can be called before
 * Start. Buttons are hidden and restored under two separate flags, one for ordinary removal and
 * one for DDNA removal, and restoring only happens when both flags allow it. ReloadMainMenu runs a
 * coroutine that closes the main menu, hides the buttons, waits two seconds, restarts the event
 * and clue managers and reopens the main menu.
 */
using System.Collections;

/// <summary>
/// Manager in charge of the HUD
/// </summary>
public class HudManager : Singleton<HudManager>
{
    #region enum

    /// <summary>
    /// Bottom-bar buttons run from BTN_BOT_START to BTN_BOT_STOP (0 to 4), and top-bar buttons from
    /// BTN_TOP_START to BTN_TOP_STOP (5 to 6). These markers are aliases, so Swap equals
    /// BTN_BOT_START, and AMOUNT is 7.
    /// </summary>
    public enum ButtonId
    {
        BTN_BOT_START = 0,
        Swap = BTN_BOT_START,
        Pause = 1,
        Shop = 2,
        Setting = 3,
        Home = 4,
        BTN_BOT_STOP = Home,
        BTN_TOP_START = 5,
        Social = BTN_TOP_START,
        Leaderboard = 6,
        BTN_TOP_STOP = Leaderboard,
        AMOUNT = 7
    }

    #endregion

    #region Members

    /// <summary>
    /// Reference to HudWindow
    /// </summary>
    private HudWindow m_HudWindow = null;
    /// <summary>
    /// Is HUD buttons show
    /// </summary>
    private bool m_ShowingButtons = true;
    /// <summary>
    /// Separate from m_ShowingButtons so that a DDNA hide and an ordinary hide do not undo each
    /// other.
    /// </summary>
    private bool m_DDNAShowingButtons = true;

    /// <summary>
    /// Property to HudWindow and check if its null
    /// </summary>
    private HudWindow HudWindow
    {
        get
        {
            // Adds the window again and re-fetches it whenever the cached reference is null.
            if (m_HudWindow == null)
            {
                Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.HudWindow);
                m_HudWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.HudWindow) as HudWindow;
            }

            return m_HudWindow;
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Start Hud
    /// </summary>
    void Start()
    {
        Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.HudWindow);
        m_HudWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.HudWindow) as HudWindow;
    }

    public void UpdateSwaps()
    {
        HudWindow.OnUpdateSwaps();
    }

    public void ReloadMainMenu()
    {
        StartCoroutine(ReloadMainMenuAsync());
    }

    public void OnRequestStoreSaleReceived(JSONObject response)
    {
        HudWindow.OnRequestStoreSaleReceived(response);
    }

    public void EnableButtons()
    {
        HudWindow.EnableButtons();
    }

    public void DisableButtons()
    {
        HudWindow.DisableButtons();
    }

    /// <summary>
    /// Does the same as UpdateSwaps.
    /// </summary>
    public void UpdateSwap()
    {
        HudWindow.OnUpdateSwaps();
    }

    public void ShowButton(ButtonId button, bool show)
    {
        HudWindow.ShowButton(button, show);
    }

    public void EnableButton(ButtonId button, bool enabled)
    {
        HudWindow.EnableButton(button, enabled);
    }

    public void StartSwapTutorial()
    {
        HudWindow.StartSwapTutorial();
    }

    /// <summary>
    /// InitMenuHud --> color; text
    /// </summary>
    public void InitMenuHud()
    {
        HudWindow.InitMenuHud();
    }

    /// <summary>
    /// ConnectFacebook
    /// </summary>
    public void ConnectFacebook()
    {
        HudWindow.ConnectFacebook();
    }

    /// <summary>
    /// OnClickSocial
    /// </summary>
    public void OnClickSocial()
    {
        HudWindow.OnClickSocial();
    }

    public void FlowToMpGame(int gameId)
    {
        // The coroutine runs on the HudWindow itself rather than on this manager.
        HudWindow.StartCoroutine(HudWindow.FlowToMpGame(gameId));
    }

    public void OnClickLeaderboard()
    {
        HudWindow.OnClickLeaderboard();
    }

    public void OnClickSettings()
    {
        HudWindow.OnClickSettings();
    }

    public void OnClickShop()
    {
        HudWindow.OnClickShop();
    }

    public void OnSendHome(System.Action callback = null)
    {
        HudWindow.OnSendHome(callback);
    }

    public void OnClickSwap()
    {
        HudWindow.OnClickSwap();
    }

    public void OnClickPause()
    {
        HudWindow.OnClickPause();
    }

    /// <summary>
    /// RefreshSocial
    /// </summary>
    public void RefreshSocial()
    {
        HudWindow.RefreshSocial();
    }

    public void DDNARemoveButtons()
    {
        m_DDNAShowingButtons = false;
        HudWindow.RemoveButtons();
    }

    /// <summary>
    /// Example: after both RemoveButtons and DDNARemoveButtons, calling DDNARestoreButtons leaves
    /// the buttons hidden until RestoreButtons is also called.
    /// </summary>
    public void DDNARestoreButtons()
    {
        m_DDNAShowingButtons = true;
        if (m_ShowingButtons)
            StartCoroutine(HudWindow.RestoreButtons());
    }

    /// <summary>
    /// RemoveButtons
    /// </summary>
    public void RemoveButtons()
    {
        m_ShowingButtons = false;
        HudWindow.RemoveButtons();
    }

    /// <summary>
    /// RestoreButtons
    /// </summary>
    public void RestoreButtons()
    {
        m_ShowingButtons = true;
        // The buttons only return when the DDNA flag also allows it.
        if(m_DDNAShowingButtons)
            StartCoroutine(HudWindow.RestoreButtons());
    }

    /// <summary>
    /// GetMyPlayerSuccess
    /// </summary>
    public void GetMyPlayerSuccess(bool success = true)
    {
        HudWindow.GetMyPlayerSuccess(success);
    }

    public void SetupEventSpecificality()
    {
        HudWindow.SetupEventSpecificality();
    }

    public void BackToMainMenu()
    {
        HudWindow.BackToMainMenu();
    }

    /// <summary>
    /// Despite the name, the Pause button is enabled only when i_Activate is false and the current
    /// event's rules allow pausing. For example, with i_Activate false and m_AllowPause false, it
    /// stays disabled.
    /// </summary>
    public void DisablePauseBtn(bool i_Activate)
    {
        Singleton<HudManager>.Instance.EnableButton(HudManager.ButtonId.Pause, !i_Activate && Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowPause);
    }

    /// <summary>
    /// Same rule as DisablePauseBtn, applied to the Swap button and m_AllowSwap.
    /// </summary>
    public void DisableSwapBtn(bool i_Activate)
    {
        Singleton<HudManager>.Instance.EnableButton(HudManager.ButtonId.Swap, !i_Activate && Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowSwap);
    }

    IEnumerator ReloadMainMenuAsync()
    {
        Singleton<ServerManager>.Instance.StartLoad();
        var mainMenuWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow);
        if (mainMenuWindow != null)
        {
            mainMenuWindow.Close(false);
        }
        Singleton<HudManager>.Instance.RemoveButtons();

        // The two-second wait separates closing the old menu from restarting the managers and
        // opening the new one.
        yield return new UnityEngine.WaitForSeconds(2.0f);
        Singleton<EventManager>.Instance.Restart();
        Singleton<ClueManager>.Instance.Restart();
        Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.MainMenuWindow);
        yield return null;
    }

    #endregion
}
