// Stand-in for the Swrve SDK (push notifications and in-app messages): its listener interfaces, and an SDK that starts and keeps nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Swrve
{
	public interface ISwrvePushNotificationListener
	{
		void OnNotificationReceived(Dictionary<string, object> notificationJson);
		void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
	}
}

namespace Swrve.Messaging
{
	public class SwrveMessageFormat { }

	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}
}

public class SwrveSDK
{
	public void Init(MonoBehaviour container, int appId, string apiKey)
	{
	}
}
