using UnityEngine;
using System;

namespace Sony
{
	/// <summary>
	/// Single entry point for deeplink strings from push notifications, DeltaDNA image messages and
	/// Swrve buttons.
	/// </summary>
	public class Deeplinks : DeltaDNA.Singleton<Deeplinks>
	{
		/// <summary>
		/// If the game was NOT running, and the app was opened from a deeplink via a push notification this var will not be "none"
		/// </summary>
		public string launchDeeplink = "none";

		/// <summary>
		/// Ensures the launch deeplink runs once even if HUD start runs again.
		/// </summary>
		bool hasProcessedLaunchDeeplink;

		/// <summary>
		/// Call this from your HUD start to force any launch deeplinks to be processed (if they were not already handled)
		/// </summary>
		public static bool ProcessLaunchDeeplink()
		{
			if(Instance.launchDeeplink != "none" && !Instance.hasProcessedLaunchDeeplink)
			{
				// Set before Process so a call back into this method cannot run the same link
				// twice.
				Instance.hasProcessedLaunchDeeplink = true;

				Singleton<HudManager>.Instance.EnableButtons();

				Deeplinks.Process( Instance.launchDeeplink );

				return true;
			}
			return false;
		}
			
		/// <summary>
		/// ALL deeplink processing goes through here *AFTER* the gameplay has fully loaded
		/// If the game had to load first based on where the deeplink points to,
		/// then processing would get called from the HUDManager once the game loads
		/// </summary>
		public static void Process( string link )
		{
			Debug.Log( "\nProcessing deeplink: " + link );

			// Rewritten to "launchEvent<id>" only when the last event is known and not over;
			// otherwise the link matches nothing below and is ignored.
			if(link.Contains("replayLastEvent") && PlayerDataManager.Exists() && !string.IsNullOrEmpty(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastEventPlayed) && EventManager.Exists())
			{
				EventManager.Event lastEvent = Singleton<EventManager>.Instance.GetEventFromID( Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastEventPlayed );
				if(lastEvent != null && lastEvent.GetEventState() != EventManager.Event.EventState.Over)
				{
					link = link.Replace("replayLastEvent", "launchEvent"+Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastEventPlayed);
				}
			}

			// Checks use Contains and return early, so a link is handled by the first keyword it
			// contains; keep this order.
			if(link.Contains("launchEvent"))
			{
				MainMenuWindow mmw = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) as MainMenuWindow;
				if(mmw != null)
				{
					// e.g. "launchEvent_42" becomes "_42", then "42" once underscores are removed.
					string eventID = link.Replace("launchEvent", string.Empty);
					
					if(!string.IsNullOrEmpty(eventID))
					{
						eventID = eventID.Replace("_", string.Empty);
						Singleton<EventManager>.Instance.m_CurrentEvent = Singleton<EventManager>.Instance.GetEventFromID(eventID);

						Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.EventDetailsWindow);

						mmw.OnEventClicked();
					}
				}
				return;
			}

			if(link.Contains("leaderboards"))
			{
				// e.g. "leaderboards_42" gives event id "42".
				string eventID = link.Replace("leaderboards_", string.Empty);
				if(!string.IsNullOrEmpty(eventID))
				{
					Singleton<EventManager>.Instance.DemandLeaderboards( Singleton<EventManager>.Instance.GetEventFromID( eventID ), null, delegate() {

						Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.AchievementWindow);

					}, true );
				}
				return;
			}

			if(link.Contains("gameid"))
			{
				// e.g. "gameid:17" gives 17; a non-numeric remainder makes Convert.ToInt32 throw.
				int gameID = Convert.ToInt32( link.Replace("gameid:", string.Empty) );
				Singleton<HudManager>.Instance.FlowToMpGame(gameID);
				return;
			}

			// Remaining links must match exactly; unknown ones do nothing, and
			// "requestPushPermission" is accepted but takes no action.
			switch(link)
			{
				case "Email_CS":
				{
					EmailSupport();
					break;
				}
				case "Show_shop":
				{
					Singleton<HudManager>.Instance.OnClickShop();
					break;
				}
				case "Show_settings":
				{
					Singleton<HudManager>.Instance.OnClickSettings();
					break;
				}
				case "Show_store":
				{
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.sonypicturestelevision.jeopardyrunner");
					break;
				}
				case "Show_moregames":
				{
					Application.OpenURL("https://play.google.com/store/apps/developer?id=Sony+Pictures+Television");
					break;
				}
				case "requestPushPermission":
				{
					break;
				}
				case "connectFacebook":
				{
					Singleton<HudManager>.Instance.ConnectFacebook();
					break;
				}
				case "badges":
				{
					Singleton<HudManager>.Instance.OnClickLeaderboard();
					break;
				}
			}
		}

		public static void EmailSupport()
		{
			string subject = WWW.EscapeURL("Jeopardy! Dash");
			// EscapeURL encodes spaces as '+', which mail clients show literally in a mailto link,
			// so they become %20.
			subject = subject.Replace ("+","%20");

			string body = "Add any additional details of the issue here\n\nPlayer ID: " + PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID + "\nDevice Version: " + SystemInfo.deviceModel + "\nOS: " + SystemInfo.operatingSystem;
			body = WWW.EscapeURL(body);
			body = body.Replace ("+","%20");

			string email = "support@studio.example";

			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
		}

	}
}
