// Stand-in for the Swrve SDK (push notifications and in-app messages): its listener interfaces, and an SDK that keeps the
// listeners it is handed and, when it starts on a phone opened from a push (EngineRuntime.Player.Push), hands that push on.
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
	public Swrve.Messaging.ISwrveMessageListener GlobalMessageListener;
	public Swrve.Messaging.ISwrveCustomButtonListener GlobalCustomButtonListener;
	public Swrve.ISwrvePushNotificationListener PushNotificationListener;

	public void Init(MonoBehaviour container, int appId, string apiKey)
	{
		if (!string.IsNullOrEmpty(EngineRuntime.Player.Push) && PushNotificationListener != null)
		{
			PushNotificationListener.OnOpenedFromPushNotification(new Dictionary<string, object> { { "deeplink", EngineRuntime.Player.Push } });
		}
	}
}
