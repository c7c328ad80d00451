using System;
using DaltaZo;
using UnityEngine;

// The launcher scene's object: wakes the scene's managers, opens the splash, fetches the player and watches the connection.
public class ApplicationManager : Singleton<ApplicationManager>
{
	public Action m_ConnectionCallback;
	public Action m_DisconnectionCallback;

	public bool doPlayTitleAnim = false;
	public bool doGetMyPlayerSuccess = false;

	private bool m_Connected;
	private MonoBehaviour[] m_SceneManagers;

	public override void Awake()
	{
		base.Awake();
		// Their Starts run in this order before the splash's: the save file, then the managers that register with it
		m_SceneManagers = new MonoBehaviour[]
		{
			Singleton<SaveGameManager>.Instance,
			Singleton<LocalizationManager>.Instance,
			Singleton<WindowManager>.Instance,
			Singleton<RenneVan.AudioManager>.Instance,
			Singleton<PoolManager>.Instance,
			Singleton<OptionsManager>.Instance,
			Singleton<GameplayManager>.Instance,
			Singleton<GameDataManager>.Instance,
			Singleton<PlayerDataManager>.Instance,
			Singleton<LifeManager>.Instance,
			Singleton<ServerData>.Instance,
			Singleton<ServerManager>.Instance,
			Singleton<EventManager>.Instance,
			Singleton<ClueManager>.Instance,
			Singleton<PurchaseManager>.Instance,
			Singleton<FacebookManager>.Instance,
			Singleton<SwrveFrontend>.Instance,
			Singleton<HudManager>.Instance,
			Singleton<TutorialManager>.Instance,
		};
		m_Connected = IsConnected();
	}

	private void Start()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.SplashWindow);
#if DRAVATRO_CHEATMENUS
		// Cheat builds open the cheat screen over the splash; closing it leaves the menu
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CheatWindow);
#endif
		if (m_Connected)
		{
			Singleton<ServerData>.Instance.GetMyPlayerInfos(OnGetMyPlayerInfos);
		}
		else
		{
			doPlayTitleAnim = true;
		}
	}

	private void Update()
	{
		if (m_Connected != IsConnected())
		{
			m_Connected = !m_Connected;
			Action callback = m_Connected ? m_ConnectionCallback : m_DisconnectionCallback;
			if (callback != null)
			{
				callback();
			}
		}
	}

	private bool IsConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	private void OnGetMyPlayerInfos(bool i_Success)
	{
		doGetMyPlayerSuccess = i_Success;
		doPlayTitleAnim = !i_Success;
	}

	// The end of a streak: an interstitial first when one is due, then the callback.
	public void EndStreak(Action i_OnAdClosed)
	{
		PlayerDataManager.PlayerInfos player = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos;
		if (!player.m_SkipAds && player.m_CluesSinceLastAd >= GameConstants.ints["ADS_DISPLAY_FREQUENCY"])
		{
			player.m_CluesSinceLastAd = 0;
			Sony.Advertising.RequestInterstitial((AdLocation)GameConstants.ints["ADS_DISPLAY_PLACEMENT"], i_OnAdClosed);
			Sony.Advertising.ShowInterstitial();
		}
		else
		{
			i_OnAdClosed();
		}
	}
}
