using DaltaZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/**
 * @brief Store pop up class
 */
public class ShopWindow : Window
{
    [SerializeField]
    private TextMeshProUGUI m_Title;

	[SerializeField]
    private ShopPanel[] m_ShopPanels;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
        m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Store_Title);
    }

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		//Register application connection callbacks (MUST BE DONE HERE SO YOU RECEIVE CONNECTION RESPONSES)
		Singleton<ApplicationManager>.Instance.m_DisconnectionCallback += OnDisconnect;

		// Panels are filled in item order. Items beyond the panel count are skipped, and extra
		// panels are never set up.
		for (int i = 0; i < Singleton<ShopManager>.Instance.m_ShopItems.Count; ++i)
        {
            if (m_ShopPanels.Length > i)
            {
				m_ShopPanels[i].Setup(Singleton<ShopManager>.Instance.m_ShopItems[i]);
            }
        }

		// HUD buttons are restored before Init runs.
		ShowButtons(true);
        Init();
	}

	/// <summary>
	/// Destroys manager flow
	/// </summary>
	void OnDestroy()
	{
		// Only do this if ApplicationManager still exists, because in some cases we could let go of the reference
		if (Singleton<ApplicationManager>.Exists())
		{
			//Unregister the callbacks
			Singleton<ApplicationManager>.Instance.m_DisconnectionCallback -= OnDisconnect;
		}
	}

	/// <summary>
	/// Callback when disconnect
	/// </summary>
	private void OnDisconnect()
	{
		Singleton<ServerManager>.Instance.LogNoConnectionError("Internet Connection", Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_NoInternet));
		// A disconnect leaves the shop by the same path as pressing back.
		OnBackBtn();
	}

	/// <summary>
	/// Shows the buttons.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void ShowButtons(bool show)
	{
        Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Swap, show);
        Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Setting, show);
		// Receives the same flag as the show calls above.
		Singleton<HudManager>.Instance.DisableSwapBtn(show);

        if (show)
		{
			Singleton<HudManager>.Instance.RestoreButtons();
		}
		else
		{
			Singleton<HudManager>.Instance.RemoveButtons();
		}
	}

	/// <summary>
	/// Sets the coming from.
	/// </summary>
	/// <param name="comingFrom">The coming from.</param>
	private EventManager.ComingFrom m_ComingFrom = EventManager.ComingFrom.None;
    /// <summary>
    /// m_ComingFrom picks the window OnBackBtn opens. None goes to the main menu.
    /// </summary>
    public void SetComingFrom(EventManager.ComingFrom comingFrom)
    {
        m_ComingFrom = comingFrom;
    }

	/// <summary>
	/// Raises the back button event.
	/// </summary>
	private bool m_LeavingScreen = false;
	public void OnBackBtn()
	{
		// This guard is never reset, so each instance leaves only once, even if back and a
		// disconnect both arrive.
		if (!m_LeavingScreen)
		{
			m_LeavingScreen = true;

			ShowButtons(false);

		    switch (m_ComingFrom)
		    {
		        // The pause popup is set up again, its buttons are shown and the HUD settings
		        // button is re-enabled.
		        case EventManager.ComingFrom.PausePopup:
                    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.PausePopup);
                    PausePopup pausePopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup;
                    if (pausePopup != null)
		            {
		                pausePopup.Setup();
                        pausePopup.ShowButtons(true);
		            }
                    Singleton<HudManager>.Instance.EnableButton(HudManager.ButtonId.Setting, true);
                    break;

                case EventManager.ComingFrom.MainMenuWindow:
		        default:
                    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
                    break;
            }

		    // This window closes only after the target window has been added.
		    Close(false);
		}
	}

    /// <summary>
    /// Callback when the device back button is pressed
    /// </summary>
    /// <returns>Anything not true indicated the caller did not handle the event.</returns>
    public override bool OnBackButton()
    {
        OnBackBtn();
        return true;
    }
}
