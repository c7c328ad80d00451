// Stand-in for the Swrve SDK (push notifications and in-app messages): keeps the app it is started for and the events it is given.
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
	public int m_AppId;
	public string m_ApiKey;
	public MonoBehaviour m_Container;

	public void Init(MonoBehaviour container, int appId, string apiKey)
	{
		m_Container = container;
		m_AppId = appId;
		m_ApiKey = apiKey;
	}
}
