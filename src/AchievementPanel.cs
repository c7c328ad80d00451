/*
 * Shows one event's title, status text, icon and medal tier in a UI panel. SetupPanel stores the
 * event and refreshes the panel at once. When the event has not been loaded yet, it also starts a
 * download through EventManager that runs UpdateInfo again when it finishes. A click asks
 * EventManager for leaderboards when the device has a connection and opens the achievement window
 * once they arrive; otherwise it calls m_LostInternetCallback if one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DaltaZo;
using System;

[System.Serializable]
public class AchievementPanel : MonoBehaviour
{
	[SerializeField] private RawImage m_EventIcon;
	[SerializeField] private TextMeshProUGUI m_Title;
	[SerializeField] private TextMeshProUGUI m_ExpirationTime;

	[SerializeField] private GameObject m_BronzeMedal;
	[SerializeField] private GameObject m_SilverMedal;
	[SerializeField] private GameObject m_GoldMedal;

	/// <summary>
	/// UpdateInfo swaps this for the instance EventManager returns for the same ID.
	/// </summary>
	public EventManager.Event m_Event = null;
	public Action m_LostInternetCallback;

	public Transform m_EventIconParent
	{
		get{ return m_EventIcon.transform.parent; }
	}

	private void Awake()
	{
		m_BronzeMedal.SetActive(false);
		m_SilverMedal.SetActive(false);
		m_GoldMedal.SetActive(false);
	}

	public void SetupPanel(EventManager.Event i_Event)
	{
		m_Event = i_Event;
		if (!m_Event.m_HasBeenLoaded)
		{
			StartCoroutine(Singleton<EventManager>.Instance.DownloadEventInfo(m_Event.m_ID, UpdateInfo));
		}
		// This runs right away with whatever the event holds; a started download calls UpdateInfo
		// again as its completion callback.
		UpdateInfo();
		UpdateMedal();
	}

	private void UpdateMedal()
	{
		// Reset all medals
		m_BronzeMedal.SetActive(false);
		m_SilverMedal.SetActive(false);
		m_GoldMedal.SetActive(false);

		EventManager.Medal medal = Singleton<EventManager>.Instance.GetEventMedal(m_Event.m_ID);

		// Medals stack: Silver lights bronze and silver, Gold lights all three, and any other
		// value leaves all three hidden after the reset above.
		switch (medal)
		{
		case EventManager.Medal.Bronze:
			m_BronzeMedal.SetActive(true);
			break;

		case EventManager.Medal.Silver:
			m_BronzeMedal.SetActive(true);
			m_SilverMedal.SetActive(true);
			break;

		case EventManager.Medal.Gold:
			m_BronzeMedal.SetActive(true);
			m_SilverMedal.SetActive(true);
			m_GoldMedal.SetActive(true);
			break;
		}
	}

	private void UpdateInfo()
	{
		m_Event = Singleton<EventManager>.Instance.GetEventFromID(m_Event.m_ID);

		m_Title.text = m_Event.m_EventTitle;

		// The localized active label shows while the end time is still ahead, or always for
		// persistent events; past events show their end date as month/day/year.
		if (m_Event.m_EndTime > Singleton<GameplayManager>.Instance.GetCurrentTime() || m_Event.GetEventType() == EventManager.Event.EventType.persistent)
		{
			m_ExpirationTime.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Leaderboard_Active);
		}
		else
		{
			m_ExpirationTime.text = m_Event.m_EndTime.ToString("MM/dd/yyyy");
		}
		UpdateEventIcon();
	}

	public void OnClickEvent()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			Singleton<EventManager>.Instance.DemandLeaderboards(m_Event, null, OnDemandLeaderboardCallback, true);
		}
		else if (m_LostInternetCallback != null)
		{
			m_LostInternetCallback();
		}
	}


	private void OnDemandLeaderboardCallback()
	{
		Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.AchievementWindow);
	}

	public void UpdateEventIcon()
	{
		// Alpha is forced to 1 only once a texture exists, so the icon keeps its current alpha
		// until then.
		if (m_Event.m_EventIcon != null)
		{
			m_EventIcon.texture = m_Event.m_EventIcon;
			Color color = m_EventIcon.color;
			color.a = 1.0f;
			m_EventIcon.color = color;
		}
	}

	public void UnloadTexture()
	{
		// The texture shown by the RawImage is destroyed and the event's reference cleared, so
		// UpdateEventIcon does nothing until the event gets a new icon.
		if (m_Event.m_EventIcon != null)
		{
			Destroy(m_EventIcon.texture);
			m_Event.m_EventIcon = null;
		}
	}
	
}
