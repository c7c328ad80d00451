/*
 * Displays the goal counters for the current event during play. UpdateGoals reads the event rules
 * and picks up to two goals from the scoring field and whichever limits are set. SetupEventTimer
 * then activates one timer item and plays the IN animation. The remaining methods show or hide the
 * panel and pass reset, pause and resume to every non-null item.
 */
using UnityEngine;
using DaltaZo;

public class EventTimerWindow : Window
{
	#region member
	[SerializeField] private EventTimerItem[] m_EventTimerItem = null;

	[Header ("Event Timer")]
	[SerializeField] private GameObject 	m_EventTimerGameObject	= null;
	[SerializeField] private Animator	m_TimerAnimator		= null;

	private System.DateTime			m_TimerInTime;
	#endregion

	protected override void Awake()
	{
		base.Awake();
		// Everything starts hidden, and SetupEventTimer reveals only the item it uses.
		m_EventTimerGameObject.SetActive(false);

		for (int i = 0; i < m_EventTimerItem.Length; ++i)
			m_EventTimerItem[i].gameObject.SetActive(false);
	}

	#region specific
	public void UpdateGoals()
	{
		EventTimerItem.EventGoals goal1 = EventTimerItem.EventGoals.None;
		EventTimerItem.EventGoals goal2 = EventTimerItem.EventGoals.None;

		EventManager.Event.EventRules eventRules = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules;

		// Enum.Parse throws if the scoring field is not one of the enum's names.
		EventManager.ScoreOrTieBreaker scoringField = (EventManager.ScoreOrTieBreaker)System.Enum.Parse(typeof(EventManager.ScoreOrTieBreaker), eventRules.m_ScoringField);

		switch (scoringField)
		{
			case EventManager.ScoreOrTieBreaker.streak:
				if (eventRules.m_TimeLimit > 0 && eventRules.m_WrongLimit > 0)
					SetGoals(EventTimerItem.EventGoals.Timer,EventTimerItem.EventGoals.Wrongs, ref goal1, ref goal2);
				else if (eventRules.m_WrongLimit > 0)
					SetSingleGoal(EventTimerItem.EventGoals.Wrongs, ref goal1);
				else if (eventRules.m_TimeLimit > 0)
					SetSingleGoal(EventTimerItem.EventGoals.Timer, ref goal1);
				break;

			// Example: dollar scoring with a streak limit of 10 and a wrong limit of 3 takes the
			// first branch, giving ClueCount and Wrongs. With only a time limit it gives Timer and
			// Dollars.
			case EventManager.ScoreOrTieBreaker.dollar:
				if (eventRules.m_StreakLimit > 0 && eventRules.m_WrongLimit > 0)
					SetGoals(EventTimerItem.EventGoals.ClueCount, EventTimerItem.EventGoals.Wrongs, ref goal1, ref goal2);
				else if (eventRules.m_TimeLimit > 0 && eventRules.m_WrongLimit > 0)
					SetGoals(EventTimerItem.EventGoals.Timer, EventTimerItem.EventGoals.Dollars, ref goal1, ref goal2);
				else if (eventRules.m_WrongLimit > 0)
					SetGoals(EventTimerItem.EventGoals.Dollars, EventTimerItem.EventGoals.Wrongs, ref goal1, ref goal2);
				else if (eventRules.m_TimeLimit > 0)
					SetGoals(EventTimerItem.EventGoals.Timer, EventTimerItem.EventGoals.Dollars, ref goal1, ref goal2);
				else if (eventRules.m_StreakLimit > 0)
					SetSingleGoal(EventTimerItem.EventGoals.ClueCount, ref goal1);
				break;
					
			// Time scoring with only a streak limit gets a single Timer goal. With no matching
			// limit, both goals stay None.
			case EventManager.ScoreOrTieBreaker.time:
				if (eventRules.m_StreakLimit > 0 && eventRules.m_WrongLimit > 0)
					SetGoals(EventTimerItem.EventGoals.Timer, EventTimerItem.EventGoals.Wrongs, ref goal1, ref goal2);
				else if (eventRules.m_DollarLimit > 0 && eventRules.m_WrongLimit > 0)
					SetGoals(EventTimerItem.EventGoals.Timer, EventTimerItem.EventGoals.Dollars, ref goal1, ref goal2);
				else if (eventRules.m_DollarLimit > 0)
					SetGoals(EventTimerItem.EventGoals.Timer, EventTimerItem.EventGoals.Dollars, ref goal1, ref goal2);
				else if (eventRules.m_StreakLimit > 0)
					SetSingleGoal(EventTimerItem.EventGoals.Timer, ref goal1);
				break;

			// Any other scoring field leaves both goals unset, so the timer fallback below
			// applies.
			default:
				break;
		}
			
		//if the first goal is not set, use a timer by default
		if (goal1 == EventTimerItem.EventGoals.None)
			goal1 = EventTimerItem.EventGoals.Timer;

		SetupEventTimer(goal1, goal2);
	}

	/// <summary>
	/// Fills the slot only while it is still None, so an earlier choice is never overwritten.
	/// </summary>
	void SetSingleGoal(EventTimerItem.EventGoals goal, ref EventTimerItem.EventGoals goal1)
	{
		if (goal1 == EventTimerItem.EventGoals.None)
			goal1 = goal;
	}

	/// <summary>
	/// Each slot is filled on its own, and only if it is still None.
	/// </summary>
	void SetGoals(EventTimerItem.EventGoals goal, EventTimerItem.EventGoals secondGoal, ref EventTimerItem.EventGoals goal1, ref EventTimerItem.EventGoals goal2)
	{
		if (goal1 == EventTimerItem.EventGoals.None)
			goal1 = goal;
		if (goal2 == EventTimerItem.EventGoals.None)
			goal2 = secondGoal;
	}

	public void SetupEventTimer (EventTimerItem.EventGoals goal1, EventTimerItem.EventGoals goal2 = EventTimerItem.EventGoals.None)
	{
		// Item 0 shows one goal and item 1 shows a pair. If the array is too short, setup is
		// skipped, but the panel still animates in.
		int index = 0;
		if (goal2 != EventTimerItem.EventGoals.None)
			index = 1;

		if (index < m_EventTimerItem.Length)
		{
			m_EventTimerItem[index].Setup(goal1, goal2);
			m_EventTimerItem[index].gameObject.SetActive(true);
		}

		m_EventTimerGameObject.SetActive(true);
		m_TimerAnimator.SetTrigger("IN");
	}

	public void ShowEventTimer(bool show)
	{
		if (show)
			m_TimerAnimator.SetTrigger("IN");
		else
			m_TimerAnimator.SetTrigger("OUT");
	}

	public void Reset ()
	{
		for (int i = 0; i < m_EventTimerItem.Length; ++i)
		{
			if(m_EventTimerItem[i]!=null)
				m_EventTimerItem[i].Reset();
		}
	}

	public void PauseAnim ()
	{
		for (int i = 0; i < m_EventTimerItem.Length; ++i)
		{
			if(m_EventTimerItem[i]!=null)
				m_EventTimerItem[i].PauseAnim();
		}
	}

	public void ResumeAnim ()
	{
		for (int i = 0; i < m_EventTimerItem.Length; ++i)
		{
			if(m_EventTimerItem[i]!=null)
				m_EventTimerItem[i].ResumeAnim();
		}
	}
	#endregion

	/// <summary>
	/// Returning false leaves the back button unhandled by this window.
	/// </summary>
	public override bool OnBackButton()
	{
		return false;
	}
}
