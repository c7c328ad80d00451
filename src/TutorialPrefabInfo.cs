/*
 * Describes one serializable tutorial step. Its enum-like settings are stored as strings and
 * converted on demand with Enum.Parse, and the Enum attribute marks which enum each string names.
 * TestTrigger decides whether the step fires for a given trigger, optionally requiring a count to
 * match.
 */
using System;

[Serializable]
public class TutorialPrefabInfo
{
	public enum CallbackEnum
	{
		None,
		SmallEventDetail,
		EventDetail,
		MainMenu,
		NotifyMe,
		Close,
		Swap,
		RefillHearts,
		SignInFacebook,
		EventCompleted,
		EventResult,
		Revive,
		Relay,
		Wrong
	}

	public string m_BubbleMessage;
	public string m_ButtonOneMessage;
	public string m_ButtonTwoMessage;
	
	/// <summary>
	/// Stored as CallbackEnum member names and converted to values through GetCallback.
	/// </summary>
	[Enum(typeof(CallbackEnum))] 				public string m_CallBackOne;
	[Enum(typeof(CallbackEnum))] 				public string m_CallBackTwo;

	[Enum(typeof(CallbackEnum))] 				public string m_OnClosePanelCallback = "Close";
	/// <summary>
	/// A value of -1 means the step fires on any matching trigger, with no count check.
	/// </summary>
	public int m_TriggerAmount = -1;
	public bool m_ShowBG;
	
	[Enum(typeof(TutorialManager.TutorialPrefabType))] 	public string m_TutorialPrefabType;
	[Enum(typeof(TutorialManager.TutorialType))] 		public string m_TutorialType;
	[Enum(typeof(TutorialManager.TutorialTrigger))] 	public string m_TutorialTrigger;
	
	[Enum(typeof(TutorialManager.IconType))] public string m_IconType;
	public bool m_ShowButton2;

	public TutorialManager.IconType GetIconType()
	{
		return (TutorialManager.IconType)Enum.Parse(typeof(TutorialManager.IconType), m_IconType);
	}

	public CallbackEnum GetCallback(string callback)
	{
		// Enum.Parse throws for a string that names no member, so each enum string must match a
		// member name exactly, including case.
		return (CallbackEnum)Enum.Parse(typeof(CallbackEnum), callback);
	}

	public bool TestTrigger(TutorialManager.TutorialTrigger trigger)
	{
		if (GetTutorialTrigger() == trigger)
		{
			if (m_TriggerAmount != -1)
			{
				switch(trigger)
				{
					case TutorialManager.TutorialTrigger.Wrongs:
						// For example, with m_TriggerAmount 2 this returns true only when the
						// current event has exactly 2 wrong answers.
						return m_TriggerAmount == EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount;

					case TutorialManager.TutorialTrigger.EventCompletedCount:
						return m_TriggerAmount == PlayerDataManager.Instance.m_MyPlayerInfos.m_EventCompleted;

					case TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook:
						if (PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookLogCount > 0)
							return m_TriggerAmount == PlayerDataManager.Instance.m_MyPlayerInfos.m_EventCompleted;
						// Reaching a break, or any trigger not listed in this switch, falls
						// through to the final false.
						break;

					case TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook:
						if (PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookLogCount == 0)
							return m_TriggerAmount == PlayerDataManager.Instance.m_MyPlayerInfos.m_EventCompleted;
						break;
				}
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	public TutorialManager.TutorialTrigger GetTutorialTrigger()
	{
		return (TutorialManager.TutorialTrigger)Enum.Parse(typeof(TutorialManager.TutorialTrigger), m_TutorialTrigger);
	}

	public TutorialManager.TutorialPrefabType GetTutorialPrefabType()
	{
		return (TutorialManager.TutorialPrefabType)Enum.Parse(typeof(TutorialManager.TutorialPrefabType), m_TutorialPrefabType);
	}

	public TutorialManager.TutorialType GetTutorialType()
	{
		return (TutorialManager.TutorialType)Enum.Parse(typeof(TutorialManager.TutorialType), m_TutorialType);
	}

	public bool IsTutorialEventType()
	{
		TutorialManager.TutorialType type = GetTutorialType();
		// Only DelayedEvent and Instant count as event tutorials.
		return type == TutorialManager.TutorialType.DelayedEvent || type == TutorialManager.TutorialType.Instant;
	}
}
