/*
 * Holds up to two goal indicators for the current event. In Awake it spawns one EventTimerElement
 * prefab under each configured parent. The first element gets goal 1 and the second gets goal 2,
 * and any further elements get no goal. Reset, PauseAnim and ResumeAnim fan out to every element,
 * skipping destroyed ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventTimerItem : MonoBehaviour
{
    public enum EventGoals
    {
        None,
        Timer,
        Wrongs,
        Dollars,
        StreakGoal,
        DollarGoal,
        ClueCount
    }

    [SerializeField]
    private Transform[]              m_EventTimerParents = null;

    private List<EventTimerElement>  m_EventTimerElements = new List<EventTimerElement>();

    private EventGoals m_Goal1 = EventGoals.None;
    private EventGoals m_Goal2 = EventGoals.None;

    private void Awake()
    {
        // The prefab is loaded from Resources, so its path must exist there.
        var prefab = Resources.Load<GameObject>("Panel/EventTimerElement");
        for (int i = 0; i < m_EventTimerParents.Length; i++)
        {
            var copyTimerElement = GameObject.Instantiate(prefab);
            copyTimerElement.transform.SetParent(m_EventTimerParents[i]);
            copyTimerElement.transform.localScale    = Vector3.one;
            copyTimerElement.transform.localPosition = Vector3.zero;

            m_EventTimerElements.Add(copyTimerElement.GetComponent<EventTimerElement>());
        }

        // Runs with both goals still None unless Setup was called earlier, so Awake leaves the
        // elements blank until Setup is called.
        UpdateGoals();
    }

    public void Reset()
    {
        for (int i = 0; i < m_EventTimerElements.Count; i++)
        {
            if(m_EventTimerElements[i] != null)
            {
                m_EventTimerElements[i].Reset();
            }
        }
    }

    public void PauseAnim()
    {
        for (int i = 0; i < m_EventTimerElements.Count; i++)
        {
            if (m_EventTimerElements[i] != null)
            {
                m_EventTimerElements[i].PauseAnim();
            }
        }
    }

    public void ResumeAnim()
    {
        for (int i = 0; i < m_EventTimerElements.Count; i++)
        {
            if (m_EventTimerElements[i] != null)
            {
                m_EventTimerElements[i].ResumeAnim();
            }
        }
    }

    public void Setup(EventGoals goal1, EventGoals goal2)
    {
        m_Goal1 = goal1;
        m_Goal2 = goal2;

        UpdateGoals();
    }

    /// <summary>
    /// With a single parent only goal 1 is shown, and goal 2 is ignored.
    /// </summary>
    private void UpdateGoals()
    {
        if (m_EventTimerElements.Count >= 1)
            m_EventTimerElements[0].Setup(m_Goal1);

        if (m_EventTimerElements.Count >= 2)
            m_EventTimerElements[1].Setup(m_Goal2);
    }
}
