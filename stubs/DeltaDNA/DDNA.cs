// Stand-in for the deltaDNA SDK (4.x): records the events it is given; engagements, which nothing answers here,
// complete on the next frame with no content (JSON and Raw null), so no image message is made.
using System;
using System.Collections;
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
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						s_Instance = go.AddComponent<T>();
					}
				}
				return s_Instance;
			}
		}
	}

	public class DDNA : Singleton<DDNA>
	{
		public readonly List<KeyValuePair<string, Dictionary<string, object>>> m_Events = new List<KeyValuePair<string, Dictionary<string, object>>>();
		public readonly List<Engagement> m_Engagements = new List<Engagement>();

		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
			// Events are only kept in m_Events here, whereas the deltaDNA SDK queues them for
			// upload.
			m_Events.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, eventParams));
		}

		public void RequestEngagement(Engagement engagement, Action<Engagement> onCompleted, Action<Exception> onError)
		{
			// onError is never called here: every engagement completes through onCompleted one
			// frame later, with StatusCode, Raw and JSON unset. The deltaDNA SDK reports failed
			// requests through onError.
			StartCoroutine(Complete(engagement, () => onCompleted(engagement)));
		}

		public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
		{
			StartCoroutine(Complete(engagement, () => callback(engagement.JSON)));
		}

		private IEnumerator Complete(Engagement i_Engagement, Action i_Done)
		{
			m_Engagements.Add(i_Engagement);
			yield return null;
			i_Done();
		}
	}

	public class Engagement
	{
		public Engagement(string decisionPoint)
		{
			DecisionPoint = decisionPoint;
			Parameters = new Dictionary<string, object>();
		}

		public string DecisionPoint { get; private set; }
		public Dictionary<string, object> Parameters { get; private set; }
		public int StatusCode { get; private set; }
		public string Raw { get; private set; }
		public Dictionary<string, object> JSON { get; private set; }

		public Engagement AddParam(string key, object value)
		{
			Parameters[key] = value;
			return this;
		}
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

		// A message needs an image in the engagement's answer; the engagements here answer nothing.
		public static ImageMessage Create(Engagement engagement)
		{
			return null;
		}

		public void Show() { }
		public void FetchResources() { }
	}
}
