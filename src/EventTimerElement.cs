/*
 * Renders one goal indicator for the current event in gameplay. Depending on its goal it shows a
 * time limit or elapsed time, a dollar total, a streak or dollar target, a clue count, or a row of
 * wrong-answer icons. Setup picks the goal, subscribes to the EventManager callback that goal
 * needs, and draws the first value. OnDestroy removes the same subscription, chosen by the same
 * goal. Only the Timer goal polls every frame. The other goals update from the callbacks, or from
 * Reset, which redraws without subscribing again. All values come from
 * EventManager.Instance.m_CurrentEvent, which must be set before Setup.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class EventTimerElement : MonoBehaviour
{
    [SerializeField]
    [Header("Component")]
    private Transform              m_Container = null;

    [SerializeField]
    private Animator               m_TimerAnimator = null;

    [SerializeField]
    [Header("Text")]
    private TextMeshProUGUI        m_TimerText  = null;

    [SerializeField]
    private TextMeshProUGUI        m_DollarText = null;

    // Heart
    [SerializeField]
    [Header("Heart Icons")]
    private Sprite m_FullLifeSprite = null;

    [SerializeField]
    private Sprite m_EmptyLifeSprite = null;

    // Wrongs
    [SerializeField]
    [Header("Wrongs Icons")]
    private Sprite m_AvailableWrongSprite = null;

    [SerializeField]
    private Sprite m_OverWrongSprite = null;

    /// <summary>
    /// Selects which branch Setup, Update, Reset and OnDestroy take. Its default is the enum's
    /// first value, None, which draws nothing.
    /// </summary>
    private EventTimerItem.EventGoals m_Goal;
    /// <summary>
    /// Ensures the "ON" and "OFF" animator triggers each fire once per crossing rather than every
    /// frame.
    /// </summary>
    private bool m_TimerAnimActivated;

    /// <summary>
    /// The child Image of each pooled wrong-answer icon, in creation order. The index is compared
    /// against the wrong-answer count.
    /// </summary>
    List<Image> m_Image = new List<Image>();

    private void Awake()
    {
        m_TimerText.text  = string.Empty;
        m_DollarText.text = string.Empty;
        m_DollarText.colorGradient = GameplayManager.Instance.m_NormalDollarColor;
    }

    private void Update()
    {
        // Timer is the only goal with no change callback, so it is the only one refreshed per
        // frame.
        switch(m_Goal)
        {
            case EventTimerItem.EventGoals.Timer:
                {
                    UpdateTimeLimit();
                    break;
                }
        }
    }

    /// <summary>
    /// Unsubscribes only the callback Setup added for this goal. The Exists check avoids creating
    /// or touching EventManager when it is already gone.
    /// </summary>
    private void OnDestroy()
    {
        switch (m_Goal)
        {
            case EventTimerItem.EventGoals.Wrongs:
                {
                    if (EventManager.Exists())
                        EventManager.Instance.m_WrongAnswerCallback -= OnWrongCallback;

                    break;
                }
            case EventTimerItem.EventGoals.Dollars:
                {
                    if (EventManager.Exists())
                        EventManager.Instance.m_CurrentEvent.m_DollarChangedCallback -= DollarAdded;

                    break;
                }
            case EventTimerItem.EventGoals.ClueCount:
                {
                    if (EventManager.Exists())
                        EventManager.Instance.m_NewClueCallback -= UpdateClueCount;

                    break;
                }
        }
    }

    /// <summary>
    /// Redraws the current goal's value. It does not recreate wrong-answer icons or add callbacks,
    /// so it is only valid after Setup.
    /// </summary>
    public void Reset()
    {
        m_DollarText.colorGradient = GameplayManager.Instance.m_NormalDollarColor;

        switch (m_Goal)
        {
            case EventTimerItem.EventGoals.StreakGoal:
                {
                    m_DollarText.text = EventManager.Instance.m_CurrentEvent.m_EventRules.m_StreakLimit.ToString();
                    break;
                }
            case EventTimerItem.EventGoals.DollarGoal:
                {
                    m_DollarText.text = EventManager.Instance.m_CurrentEvent.m_EventRules.m_DollarLimit.ToString();
                    break;
                }
            case EventTimerItem.EventGoals.Dollars:
                {
                    DollarAdded();
                    break;
                }
            case EventTimerItem.EventGoals.Wrongs:
                {
                    SetupWrongs();
                    break;
                }
            case EventTimerItem.EventGoals.ClueCount:
                {
                    UpdateClueCount();
                    break;
                }
        }
    }

    /// <summary>
    /// Speed 0 freezes the timer animation in place. ResumeAnim restores normal speed.
    /// </summary>
    public void PauseAnim()
    {
        m_TimerAnimator.speed = 0;
    }

    public void ResumeAnim()
    {
        m_TimerAnimator.speed = 1;
    }

    /// <summary>
    /// The streak and dollar targets are static, so they are written once and get no callback.
    /// </summary>
    public void Setup(EventTimerItem.EventGoals goal)
    {
        m_Goal = goal;
        m_DollarText.colorGradient = GameplayManager.Instance.m_NormalDollarColor;

        switch (m_Goal)
        {
            case EventTimerItem.EventGoals.StreakGoal:
                {
                    m_DollarText.text = EventManager.Instance.m_CurrentEvent.m_EventRules.m_StreakLimit.ToString();
                    break;
                }
            case EventTimerItem.EventGoals.DollarGoal:
                {
                    m_DollarText.text = EventManager.Instance.m_CurrentEvent.m_EventRules.m_DollarLimit.ToString();
                    break;
                }
            case EventTimerItem.EventGoals.Dollars:
                {
                    EventManager.Instance.m_CurrentEvent.m_DollarChangedCallback += DollarAdded;

                    DollarAdded();

                    break;
                }
            case EventTimerItem.EventGoals.Wrongs:
                {
                    EventManager.Instance.m_WrongAnswerCallback += OnWrongCallback;

                    // Icons are created once here, then coloured by SetupWrongs. Reset only
                    // recolours them.
                    CreateWrongs();
                    SetupWrongs();
                    break;
                }
            case EventTimerItem.EventGoals.ClueCount:
                {
                    EventManager.Instance.m_NewClueCallback += UpdateClueCount;

                    UpdateClueCount();
                    break;
                }
        }
    }

    private void UpdateClueCount()
    {
        m_TimerText.text = "" + EventManager.Instance.m_CurrentEvent.m_ClueAmount;
    }

    /// <summary>
    /// While a time limit runs and time remains, the warning animation starts once 11 seconds or
    /// less remain (for example at 10.8). When the limit reaches zero, the animation is stopped and
    /// "00:00" is shown. With no limit, the elapsed game timer is shown instead.
    /// </summary>
    private void UpdateTimeLimit()
    {
        if (EventManager.Instance.m_TimeLimitInFunction && EventManager.Instance.m_TimeLimitTimer > 0)
        {
            TimeSpan ts = TimeSpan.FromSeconds(EventManager.Instance.m_TimeLimitTimer);

            if (!m_TimerAnimActivated && ts.TotalSeconds <= 10 + 1)
            {
                m_TimerAnimActivated = true;
                m_TimerAnimator.SetTrigger("ON");
            }
            
            m_TimerText.text    = EventManager.Instance.GetTimeLimitInStringFormat(EventManager.Instance.m_TimeLimitTimer, EventManager.TimeLimit.Second);
        }
        else if(EventManager.Instance.m_TimeLimitInFunction && EventManager.Instance.m_TimeLimitTimer <= 0)
        {
            if (m_TimerAnimActivated)
            {
                m_TimerAnimActivated = false;
                m_TimerAnimator.SetTrigger("OFF");
            }
            
            m_TimerText.text = "00:00";
        }
        else
            m_TimerText.text    = EventManager.Instance.GetTimeLimitInStringFormat(EventManager.Instance.m_GameTimer, EventManager.TimeLimit.Second);
    }

    /// <summary>
    /// A negative total switches to the negative colour gradient. For example, -50 shows "$-50" in
    /// that gradient, and 0 or more uses the normal one.
    /// </summary>
    private void DollarAdded()
    {
        if(EventManager.Instance.m_CurrentEvent.DollarGained >= 0)
        {
            m_DollarText.colorGradient = GameplayManager.Instance.m_NormalDollarColor;
        }
        else
        {
            m_DollarText.colorGradient = GameplayManager.Instance.m_NegativeDollarColor;
        }

        m_DollarText.text = "$" + EventManager.Instance.m_CurrentEvent.DollarGained;
    }

    /// <summary>
    /// Takes one "LifeIcon" from the pool per allowed wrong answer and parents it to the container
    /// at unit scale. A wrong limit of 0 creates none.
    /// </summary>
    private void CreateWrongs()
    {
        m_Image.Clear();

        for (int i = 0; i < EventManager.Instance.m_CurrentEvent.m_EventRules.m_WrongLimit; ++i)
        {
            var newLifeFX = PoolManager.Instance.GetObjectForType("LifeIcon", false);
            newLifeFX.transform.SetParent(m_Container);
            newLifeFX.transform.localScale = Vector3.one;

            m_Image.Add(newLifeFX.GetComponentInChildren<Image>());
        }
    }

    private void OnWrongCallback()
    {
        SetupWrongs(true);
    }

    /// <summary>
    /// Walks from the last icon to the first. Indices below m_WrongAnswerAmount get the available
    /// sprite and the rest get the over sprite. With the effect requested, only the highest such
    /// index plays OnWrong. For example, with 3 icons and an amount of 2, icons 0 and 1 are
    /// available, icon 2 is over, and icon 1 plays the effect.
    /// </summary>
    private void SetupWrongs(bool activateWrongFX = false)
    {
        bool endFX = false;

        for (int i = m_Image.Count - 1; i >= 0; --i)
        {
            if (i < EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount)
            {
                m_Image[i].sprite = m_AvailableWrongSprite;

                if(activateWrongFX && !endFX)
                {
                    endFX = true;

                    LifeIcon icon = m_Image[i].transform.parent.gameObject.GetComponent<LifeIcon>();
                    icon.OnWrong();
                }
            }
            else
                m_Image[i].sprite = m_OverWrongSprite;
        }
    }
}
