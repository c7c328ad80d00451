/*
 * Drives the settings pop-up, which has a settings screen and an about screen. Awake registers
 * connection callbacks, fills the labels and sets the ranking button's state. The sound, music,
 * Facebook, ranking and back handlers act on shared singleton managers and then refresh this
 * window's labels. The ranking button's disabled state is recomputed whenever the network connects
 * or disconnects and after a Facebook login. OnDestroy removes the callbacks and saves all data.
 */
using System;
using System.Collections;
using System.Text;
using DaltaZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/**
 * @brief Settings pop up class
 */
public class SettingsWindow : Window
{
    /// <summary>
    /// Shown and hidden as a pair with m_ScreenAbout by OnShowAboutScreen, so only one of the two
    /// screens is active at a time.
    /// </summary>
    public GameObject m_ScreenSettings;
    public GameObject m_ScreenAbout;

    [Header("Settings")]
    public EventButton m_ButtonLogin;
    /// <summary>
    /// Its disabled flag combines network reachability, remaining tutorial events and the
    /// leaderboard option, and it is recomputed in several places below.
    /// </summary>
    public EventButton m_ButtonRanking;
    public GameObject m_ButtonBack;
    /// <summary>
    /// Its visibility follows the same leaderboard option as m_ButtonRanking.
    /// </summary>
    public GameObject m_BlankBtn;
    public TextMeshProUGUI m_TitleText;
    public TextMeshProUGUI m_TitleAboutText;
    public TextMeshProUGUI m_SoundText;
    public TextMeshProUGUI m_MusicText;
    public TextMeshProUGUI m_FacebookText;

    [Header("About")]
    public Text credits;
    public GameObject m_ButtonTerms;
    public GameObject m_ButtonPrivacy;
    public Text m_VersionText;

    /// <summary>
    /// Awake called when the object constructed
    /// </summary>
    protected override void Awake()
    {
        // The callbacks are added here and removed in OnDestroy. If a handler is added without its
        // matching removal, the manager keeps calling into a destroyed window.
        base.Awake();

        m_ButtonBack.SetActive(true);

	    //Register application connection callbacks (MUST BE DONE HERE SO YOU RECEIVE CONNECTION RESPONSES)
	    Singleton<ApplicationManager>.Instance.m_ConnectionCallback += OnConnect;
	    Singleton<ApplicationManager>.Instance.m_DisconnectionCallback += OnDisconnect;

	    m_TitleAboutText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_AboutTitle);
        m_TitleText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_Title);

        // Starts a coroutine, so the Facebook label is set about 0.1 s later rather than during
        // Awake.
        RefreshLoginButtons();
        RefreshMusic();
        RefreshSound();

        // Setup credits year
        credits.text = credits.text.Replace("YYYY", Singleton<GameplayManager>.Instance.GetCurrentTime().Year.ToString());

        // The version number and the build time go on two lines of the same label.
        m_VersionText.text = "Build " + CurrentBundleVersion.version;
        m_VersionText.text += "\n" + CurrentBundleVersion.buildTime;

        // If the leaderboard option is off, the button is hidden and also marked disabled by the
        // check below.
        m_ButtonRanking.gameObject.SetActive(Singleton<OptionsManager>.Instance.m_ShowLeaderboard);
        m_BlankBtn.SetActive(Singleton<OptionsManager>.Instance.m_ShowLeaderboard);

        // Disables the button if any one of the three conditions holds. Otherwise the button keeps
        // whatever disabled value it already had.
        if (Application.internetReachability == NetworkReachability.NotReachable || Singleton<TutorialManager>.Instance.IsThereTutorialEventRemaining() || !Singleton<OptionsManager>.Instance.m_ShowLeaderboard)
        {
            m_ButtonRanking.disabled = true;
        }

        // Passing false opens the window on the settings screen and skips the about-screen
        // analytics event.
        OnShowAboutScreen(false);
    }

    /// <summary>
    /// Destroys manager flow and save on exit
    /// </summary>
    public void OnDestroy()
    {
        // The Exists checks keep teardown from calling managers that have already gone. Data is
        // saved every time this window is destroyed.
        if (Singleton<ApplicationManager>.Exists())
        {
            Singleton<ApplicationManager>.Instance.m_ConnectionCallback -= OnConnect;
            Singleton<ApplicationManager>.Instance.m_DisconnectionCallback -= OnDisconnect;
        }

        if (Singleton<SaveGameManager>.Exists())
        {
            Singleton<SaveGameManager>.Instance.SaveAllData();
        }
    }

    /// <summary>
    /// Called on reconnect, so reachability is known to be back. Example: no tutorial events
    /// remaining and leaderboard shown gives disabled = false.
    /// </summary>
    private void OnConnect()
    {
        m_ButtonRanking.disabled = Singleton<TutorialManager>.Instance.IsThereTutorialEventRemaining() || !Singleton<OptionsManager>.Instance.m_ShowLeaderboard;
    }

    private void OnDisconnect()
    {
        // Logs the loss of connection and turns off ranking until OnConnect runs again.
        Singleton<ServerManager>.Instance.LogNoConnectionError("Internet Connection", Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_NoInternet));
        m_ButtonRanking.disabled = true;
    }

    /// <summary>
    /// Setups the specified coming from.
    /// </summary>
    /// <param name="comingFrom">The coming from.</param>
    private EventManager.ComingFrom m_ComingFrom = EventManager.ComingFrom.None;
    /// <summary>
    /// The stored value picks which window OnBackBtn reopens. The default None falls through to the
    /// main menu.
    /// </summary>
    public void Setup(EventManager.ComingFrom comingFrom)
    {
        m_ComingFrom = comingFrom;
    }

    /// <summary>
    /// Callback when sound btn pressed
    /// </summary>
    public void OnSoundBtn()
    {
        // Flips the mute flag first, so the refresh and the event name both show the new state.
        // The suffix is the localized On or Off text.
        Singleton<GameplayManager>.Instance.SfxMuted = !Singleton<GameplayManager>.Instance.SfxMuted;
        RefreshSound();

        // Analytics
        string eventName = "SettingsSound_" + (!Singleton<GameplayManager>.Instance.SfxMuted ? Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_On) : Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_Off));
        Singleton<SonyGames>.Instance.SwrveNamedEvent(eventName);
        Sony.Analytics.DDNA_UI_Event(eventName);
    }

    /// <summary>
    /// Callback when the profile button is pushed
    /// </summary>
    public void OnProfileBtnClicked()
    {
        // Open profile window
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ProfileWindow);

        // Close settings window
        Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.SettingsWindow);

        // Analytics
        Singleton<SonyGames>.Instance.SwrveNamedEvent("Profile_button");
        Sony.Analytics.DDNA_UI_Event("profile_button");
    }

    /// <summary>
    /// Callback when ranking btn pressed
    /// </summary>
    public void OnRankingBtnClicked()
    {
        // Opens the achievements window, closes the main menu if it is open, then closes this
        // pop-up.
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.AchievementWindow);

        Window mainmenu = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow);
        if (mainmenu != null) mainmenu.Close(true);
        Close(true);
    }

    /// <summary>
    /// Callback when facebook btn pressed
    /// </summary>
    public void OnFacebookBtnClicked()
    {
        // One button serves both actions. It logs in when no user is logged in, and otherwise asks
        // for logout confirmation.
        if (!Singleton<FacebookManager>.Instance.IsUserLoggedIn())
        {
            OnConnectFacebook();
        }
        else
        {
            OnLogOff();
        }
    }

    private void RefreshSound()
    {
        // The on/off word sits inside a rich-text color tag, so only that word is colored.
        m_SoundText.text = "sound : <color=#00F4FFFF>" + (!Singleton<GameplayManager>.Instance.SfxMuted ? Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_On) : Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_Off)) + "</color>";
    }

    /// <summary>
    /// Callback when music btn pressed
    /// </summary>
    public void OnMusicBtn()
    {
        Singleton<GameplayManager>.Instance.MusicMuted = !Singleton<GameplayManager>.Instance.MusicMuted;
        RefreshMusic();

        // Analytics
        string eventName = "SettingsBGM_" + (!Singleton<GameplayManager>.Instance.MusicMuted ? Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_On) : Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_Off));
        Singleton<SonyGames>.Instance.SwrveNamedEvent(eventName);
        Sony.Analytics.DDNA_UI_Event(eventName);
    }

    private void RefreshMusic()
    {
        m_MusicText.text = "music : <color=#00F4FFFF>" + (!Singleton<GameplayManager>.Instance.MusicMuted ? Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_On) : Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_Off)) + "</color>";
    }

    private void RefreshLoginButtons()
    {
        // Run as a coroutine on this component, so it stops if the window is destroyed before the
        // delay ends.
        StartCoroutine(RefreshLoginButtonsasync());
    }

    private IEnumerator RefreshLoginButtonsasync()
    {
        // Text read straight after RefreshLoginButtons returns still shows the old label.
        yield return new WaitForSeconds(0.1f);

        // Update Facebook
        m_FacebookText.text = !Singleton<FacebookManager>.Instance.IsUserLoggedIn() ? Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_LogIn) : Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_LogOut);

        // Check network connection
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Only ever sets disabled to true. Nothing in this method re-enables the login button
            // when the network is reachable.
            m_ButtonLogin.disabled = true;
        }
    }

    /// <summary>
    /// Callback when back btn pressed
    /// </summary>
    public void OnBackBtn()
    {
        // A first back press on the about screen only returns to the settings screen.
        if (m_ShowAboutScreen)
        {
            OnShowAboutScreen(false);
            return;
        }

        // When the main menu window already exists, nothing happens here, yet OnBackButton still
        // reports the press as handled.
        if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) == null)
        {
            m_ButtonBack.SetActive(false);
            Close(false);

            switch (m_ComingFrom)
            {
                // MainMenuWindow, None and any other value all reopen the main menu and restore
                // its buttons.
                case EventManager.ComingFrom.MainMenuWindow:
                default:
                    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
                    (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow).RestoreButtons();
                    break;

                // Returns to the shop when the window was opened from it.
                case EventManager.ComingFrom.ShopWindow:
                    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ShopWindow);
                    break;
            }
        }
    }

    /// <summary>
    /// Logs the off.
    /// </summary>
    public void OnLogOff()
    {
        // Only opens the confirmation pop-up. The actual logout happens in LogOff.
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LogoutConfirmPopup);
    }

    public void LogOff()
    {
        // OnLogOffComplete runs as the callback once the Facebook logout finishes.
        Singleton<FacebookManager>.Instance.Logout(OnLogOffComplete);
    }

    /// <summary>
    /// Clears the cached game, friend and leaderboard-friend lists, then refreshes the login label
    /// and the HUD's social state.
    /// </summary>
    private void OnLogOffComplete()
    {
        // Clear out all cached information
        Singleton<GameDataManager>.Instance.m_GamesInfos.Clear();
        Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Clear();
        Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos.Clear();

        RefreshLoginButtons();
        Singleton<HudManager>.Instance.RefreshSocial();

        // Close friend game window
        if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.FriendGameWindow) != null)
        {
            // The as-cast can yield null, which is checked. The main menu is still added in that
            // case.
            FriendGameWindow friendGameWindow = (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.FriendGameWindow) as FriendGameWindow);
            if (friendGameWindow != null) friendGameWindow.Close(true);
            
            // Open main menu window
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
        }
    }

    public void OnShowAboutScreen(bool doShow)
    {
        // This flag also routes OnBackBtn.
        m_ShowAboutScreen = doShow;

        // Analytics
        if (m_ShowAboutScreen)
        {
            Singleton<SonyGames>.Instance.SwrveNamedEvent("SettingsAbout_button");
            Sony.Analytics.DDNA_UI_Event("settingsAbout_button");
        }

        // The two screens always take opposite states.
        m_ScreenSettings.SetActive(!m_ShowAboutScreen);
        m_ScreenAbout.SetActive(m_ShowAboutScreen);
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public void OpenTermsOfService()
    {
        Application.OpenURL("http://www.studio.example/corp/tos.html");

        // Analytics
        Sony.Analytics.DDNA_UI_Event("settingsAbout_TOS_button");
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://www.studio.example/corp/privacy.html");

        // Analytics
        Sony.Analytics.DDNA_UI_Event("settingsAbout_PP_button");
    }

    /// <summary>
    /// False until Awake calls OnShowAboutScreen(false), which keeps it false.
    /// </summary>
    private bool m_ShowAboutScreen;

    #region Facebook Login

    // Variables that will be used to later restore the original user settings for SFX and music. 
    // These are bypassed when the facebook login is active so we don't loop each other's sounds.
    private bool m_MusicWasMuted;
	private bool m_SFXWasMuted;

	/// <summary>
	/// Saves the current mute flags before forcing both to muted for the login flow.
	/// OnLoginSequenceCompleted restores them.
	/// </summary>
	public void OnConnectFacebook()
	{
	    // Disable the user volumes when the login flow starts.
	    m_MusicWasMuted = Singleton<GameplayManager>.Instance.MusicMuted;
		m_SFXWasMuted = Singleton<GameplayManager>.Instance.SfxMuted;
		Singleton<GameplayManager>.Instance.MusicMuted = true;
		Singleton<GameplayManager>.Instance.SfxMuted = true;
        Singleton<FacebookManager>.Instance.LoginSequence("fbLogin_settings", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Profile);

		// Analytics
		Singleton<SonyGames>.Instance.SwrveNamedEvent("Settings_FBLogin_button");
		Sony.Analytics.DDNA_UI_Event("settings_fbLogin_button");
	}

	private void OnLoginSequenceCompleted(bool connected)
	{
	    // Restore the user volumes
        Singleton<GameplayManager>.Instance.MusicMuted = m_MusicWasMuted;
		// Restores both flags whether or not the login succeeded.
		Singleton<GameplayManager>.Instance.SfxMuted = m_SFXWasMuted;

	    // If the user logged in successfully
	    if (connected)
	    {
	        // Refresh login UI
	        RefreshLoginButtons();
	        // The HUD update, EndLoad and the ranking recompute run only when connected is true.
	        Singleton<HudManager>.Instance.GetMyPlayerSuccess(true);

	        // Stop loading
	        Singleton<ServerManager>.Instance.EndLoad();

            // Enable ranking button unless tutorial events remain or the leaderboard is off
	        m_ButtonRanking.disabled = Singleton<TutorialManager>.Instance.IsThereTutorialEventRemaining() || !Singleton<OptionsManager>.Instance.m_ShowLeaderboard;
	    }
	}

	#endregion

	#region Support

	/// <summary>
	/// Builds a mailto link whose subject and body are URL-escaped.
	/// </summary>
	private void OnSupportClicked()
	{
		// Setup the subject
		string subject = WWW.EscapeURL("Jeopardy");
		// EscapeURL turns spaces into "+", and a literal "+" is escaped as "%2B", so this replace
		// affects only the spaces and makes them "%20".
		subject = subject.Replace("+", "%20");

		// Setup the body of the email
		string body = "Add any additional details of the issue here\n\n"
		              + "Player ID: " + Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID + "\n"
		              + "Device Version: " + SystemInfo.deviceModel + "\n"
		              + "OS: " + SystemInfo.operatingSystem;
		// The body carries the player ID, device model and OS, and is escaped the same way as the
		// subject.
		body = WWW.EscapeURL(body);
		body = body.Replace("+", "%20");

		// Setup the email address
		string emailAddress = "gamesupport@support.example";

		// Open the client email app
		Application.OpenURL("mailto:" + emailAddress + "?subject=" + subject + "&body=" + body);
    }

    #endregion Support

    /// <summary>
    /// Sends the device back button through the on-screen back logic and returns true to mark the
    /// press as handled.
    /// </summary>
    public override bool OnBackButton()
    {
        OnBackBtn();
        return true;
    }
}
