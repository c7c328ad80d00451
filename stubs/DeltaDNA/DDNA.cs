// Stand-in for the deltaDNA SDK: accepts events; engagements complete with no content.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_Instance;

		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = FindObjectOfType<T>();
					if (s_Instance == null)
					{
						s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return s_Instance;
			}
		}
	}

	public class DDNA : Singleton<DDNA>
	{
		public void RequestEngagement(Engagement engagement, Action<Engagement> onCompleted, Action<Exception> onError) { }
		public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback) { }
	}

	public class Engagement
	{
		public Engagement(string decisionPoint) { DecisionPoint = decisionPoint; }
		public string DecisionPoint { get; private set; }
		public int StatusCode { get; private set; }
		public string Raw { get; private set; }
		public Dictionary<string, object> JSON { get; private set; }
		public Engagement AddParam(string key, object value) { return this; }
	}

	public class ImageMessage
	{
		public class EventArgs
		{
			public string ID;
			public string ActionValue;
		}

		public event Action OnDidReceiveResources;
		public event Action<string> OnDidFailToReceiveResources;
		public event Action<EventArgs> OnDismiss;
		public event Action<EventArgs> OnAction;

		public static ImageMessage Create(Engagement engagement) { return null; }
		public void Show() { }
		public void FetchResources() { }
	}
}
