/*
 * Hooks into the Swrve listeners. While an in-app message is up, every EventButton is disabled,
 * and dismissing the message re-enables them. Custom button actions go straight to
 * Deeplinks.Process. A deeplink from a push launch is only stored for later processing.
 */
using UnityEngine;
using System.Collections.Generic;

using Sony;
using Swrve;
using Swrve.Messaging;

public class SwrveMessageListener : ISwrveMessageListener
{
	/// <summary>
	/// Tracks the buttons this listener disabled; OnDismiss re-enables them and empties the list.
	/// </summary>
	List<EventButton> buttons = new List<EventButton>();

	public void OnShow(SwrveMessageFormat format)
	{
		var allButtons = MonoBehaviour.FindObjectsOfType<EventButton>();
		for(int i=0; i<allButtons.Length; i++)
		{
			buttons.Add(allButtons[i]);
			allButtons[i].enabled = false;
		}
	}

	/// <summary>
	/// Catches buttons created after OnShow; the Contains check skips buttons already disabled.
	/// </summary>
	public void OnShowing(SwrveMessageFormat format)
	{
		var allButtons = MonoBehaviour.FindObjectsOfType<EventButton>();
		if(allButtons != null)
		{
			for(int i=0; i<allButtons.Length; i++)
			{
				if(!buttons.Contains(allButtons[i]))
				{
					buttons.Add(allButtons[i]);
					allButtons[i].enabled = false;
				}
			}
		}
	}

	public void OnDismiss(SwrveMessageFormat format)
	{
		for(int i=0; i<buttons.Count; i++)
		{
			buttons[i].enabled = true;
		}
		buttons.Clear();
	}
}

public class SwrveButtonListener : ISwrveCustomButtonListener
{
	public void OnAction(string customAction)
	{ 
		Sony.Deeplinks.Process( customAction );
	}
}

public class SwrvePushNotificationListener : ISwrvePushNotificationListener
{
	// iOS/Android only
	public void OnNotificationReceived(Dictionary<string, object> notificationJson)
	{

	}

	public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
	{
		if(notificationJson.ContainsKey("deeplink"))
		{
			// Stored rather than processed, because the game may not be loaded yet.
			// Deeplinks.ProcessLaunchDeeplink handles it later.
			Deeplinks.Instance.launchDeeplink = notificationJson["deeplink"].ToString();
		}
	}
}
