/*
 * Snaps a ScrollRect to evenly spaced panels and reports panel changes, motion and the end of each
 * snap. Setup turns the item count into m_GapPercentage, the normalized distance between panels.
 * ScrollRect.onValueChanged then feeds UpdatePanel, which calls SetCurrentPanel to raise
 * m_OnPanelChanged and refresh the dots. A drag release, a side click or SetPanel sets
 * m_TargetScrollPosition and m_StartReposition, and Update eases toward that target before firing
 * m_OnRepositionComplete. Update also compares the content position with the previous frame to
 * raise m_OnMotion. Awake wires the components, but the panel maths needs Setup to have run so
 * that m_GapPercentage is nonzero.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    public delegate void Callback();
    public delegate void PanelCallback(int i_PreviousPanel, int i_CurrentPanel);
    public delegate void PositionCallback(Vector2 i_DeltaPos);
    public enum Direction
    {
        HORIZONTAL,
        VERTICAL
    }
    #region VARIABLES
    [Header("SCROLL RECT")]
    public bool m_EnableAutoCenter = true;
    public Callback m_OnRepositionComplete;
    public PositionCallback m_OnMotion;
    public PanelCallback m_OnPanelChanged;
    /// <summary>
    /// When this is nonzero, a released drag keeps gliding until its speed falls to this value, and
    /// only then snaps. When it is zero, the snap is decided as soon as the drag ends.
    /// </summary>
    [Tooltip("Auto Center when the minimum velocity has been reached. (Set to 0 for instant auto center)")]
    public float m_MinVelocityThreshold;
    public RectTransform m_Content;
    [Header("NEXT/PREVIOUS")]
    public bool m_EnableNextPrevious;
    [Header("DOTS")]
    public bool m_EnableDots;
    public GameObject m_DotPrefab;
    public Transform m_DotsTransform;
    public Sprite m_SelectedDot;
    public Sprite m_UnselectedDot;
    private RectTransform m_ScrollRectTransform;
    private Direction m_Direction;
    private bool m_HasBeenInitialized;
    private bool m_StartReposition;
    private bool m_HasBeenClicked;
    private bool m_HasBeenReleased;
    public int m_ItemCount;
    /// <summary>
    /// Starts at -1 so that Setup's first SetCurrentPanel(0) counts as a change.
    /// </summary>
    private int m_CurrentPanel = -1;
    private int m_BeginDragPanel;
    private int m_PreviousPanel;
    private Vector2 m_DeltaPos;
    private Vector2 m_PreviousPosition;
    private float m_TargetScrollPosition;
    private float m_GapPercentage;
    private float m_CurrentVelocity;
    private float m_ItemWidth;
    private float m_TotalPadding;
    private float m_Spacing;
    public float m_ScrollRepositionSpeed = 5f;
    public float m_ClickPercentage = 0.25f;
    /// <summary>
    /// Compared with ScrollRect.velocity in units per second. A faster release moves one panel even
    /// if the drag did not cross into the next panel's band.
    /// </summary>
    private float m_ForceThreshold = 600f;
    private ScrollRect m_ScrollRect;
    private GameObject m_CreatedDot;
    private System.Collections.Generic.List<Image> m_DotsList = new System.Collections.Generic.List<Image>();
    #endregion
    #region Properties
    public int CurrentPanel
    {
        get { return m_CurrentPanel; }
    }
    public ScrollRect ScrollRect
    {
        get { return m_ScrollRect; }
    }
    public RectTransform Content
    {
        get { return m_ScrollRect.content; }
    }
    public Vector2 DeltaPosition
    {
        get { return m_DeltaPos; }
    }
    #endregion
    #region Panel Methods
    public bool ShouldShowPanelAtIndex(int index)
    {
        // Dividing the normalized position by the gap gives a fractional panel index. With 5 items
        // the gap is 0.25, so position 0.3 becomes 1.2.
        float panelPosition = (m_Direction == Direction.HORIZONTAL ? m_ScrollRect.horizontalNormalizedPosition : m_ScrollRect.verticalNormalizedPosition) / m_GapPercentage;

        // Values within 0.001 of a whole number are snapped to it. Then, at an exact panel, floor
        // and ceil agree and only that panel is shown.
        if (Mathf.Abs(panelPosition - Mathf.Floor(panelPosition)) < 0.001f)
        {
            panelPosition = Mathf.Floor(panelPosition);
        }

        if (Mathf.Abs(panelPosition - Mathf.Ceil(panelPosition)) < 0.001f)
        {
            panelPosition = Mathf.Ceil(panelPosition);
        }

        // True for the two panels on either side of the position. At 1.2 these are panels 1 and 2,
        // and at 2.0 only panel 2.
        return index == Mathf.Ceil(panelPosition) || index == Mathf.Floor(panelPosition);
    }

    public float PanelDistanceFromMiddle(int index)
    {
        float panelPosition = (m_Direction == Direction.HORIZONTAL ? m_ScrollRect.horizontalNormalizedPosition : m_ScrollRect.verticalNormalizedPosition) / m_GapPercentage;

        if (Mathf.Abs(panelPosition - Mathf.Floor(panelPosition)) < 0.001f)
        {
            panelPosition = Mathf.Floor(panelPosition);
        }

        if (Mathf.Abs(panelPosition - Mathf.Ceil(panelPosition)) < 0.001f)
        {
            panelPosition = Mathf.Ceil(panelPosition);
        }

        // For a position of 1.2 and index 2, this returns 0.8.
        return Mathf.Abs(panelPosition - index);
    }

    #endregion
    #region UnityFunctions
    private void Awake()
    {
        SetComponents();
    }
    private void OnEnable()
    {
        m_TargetScrollPosition = 0;
        // Clears leftover fling speed and resets the target so a re-enabled view does not resume
        // an old snap.
        m_ScrollRect.velocity = Vector2.zero;
    }
    private void Update()
    {
        if (m_StartReposition)
        {
            float f_CurrentPosition;
            if (m_Direction == Direction.HORIZONTAL)
            {
                // Lerp by speed times deltaTime covers a fixed fraction of the remaining distance
                // each frame, so the motion slows as it nears the target.
                m_ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(m_ScrollRect.horizontalNormalizedPosition, m_TargetScrollPosition, m_ScrollRepositionSpeed * Time.deltaTime);
                f_CurrentPosition = m_ScrollRect.horizontalNormalizedPosition;
            }
            else
            {
                m_ScrollRect.verticalNormalizedPosition = Mathf.Lerp(m_ScrollRect.verticalNormalizedPosition, m_TargetScrollPosition, m_ScrollRepositionSpeed * Time.deltaTime);
                f_CurrentPosition = m_ScrollRect.verticalNormalizedPosition;
            }

            // The snap finishes within 0.0001. Clearing the click and release flags here lets the
            // next drag or click be handled normally.
            if (Mathf.Abs(f_CurrentPosition - m_TargetScrollPosition) <= 0.0001f)
            {
                m_StartReposition = false;
                m_HasBeenClicked = false;
                m_HasBeenReleased = false;
                if (m_OnRepositionComplete != null)
                    m_OnRepositionComplete();
            }
        }
        else if (m_MinVelocityThreshold != 0 && m_HasBeenReleased)
        {
            if (m_Direction == Direction.HORIZONTAL)
            {
                m_CurrentVelocity = Mathf.Abs(m_ScrollRect.velocity.x);
            }
            else
            {
                m_CurrentVelocity = Mathf.Abs(m_ScrollRect.velocity.y);
            }
            // In threshold mode, the snap target is whichever panel UpdatePanel last chose while
            // the content was still gliding.
            if (m_CurrentVelocity <= m_MinVelocityThreshold)
            {
                SetPanelPercentage(m_CurrentPanel);
                m_StartReposition = true;
            }

        }

        //Launch motion callback if the scrollrect is moving
        m_DeltaPos.x = m_Content.anchoredPosition.x - m_PreviousPosition.x;
        m_DeltaPos.y = m_Content.anchoredPosition.y - m_PreviousPosition.y;
        if (m_DeltaPos.sqrMagnitude > 0f)
        {
            if (m_OnMotion != null)
                m_OnMotion(m_DeltaPos);
        }

        // Stored after the comparison, so the next frame's delta covers exactly one frame of
        // movement.
        m_PreviousPosition = m_Content.anchoredPosition;
    }
    private void SetCurrentPanel(int i_Current)
    {
        //Set Current and previous Panels
        m_PreviousPanel = m_CurrentPanel;
        m_CurrentPanel = i_Current;

        //If Previous panel is not the current panel, send new panel to callback if it's not null
        if (m_PreviousPanel != m_CurrentPanel && m_OnPanelChanged != null)
        {
            // Mathf.Clamp lifts the initial -1 to 0, so the first change reports previous 0,
            // current 0 when Setup selects panel 0.
            m_OnPanelChanged(Mathf.Clamp(m_PreviousPanel, 0, m_PreviousPanel), m_CurrentPanel);
        }

        //Update Dots Sprites if enabled
        if (m_EnableDots)
        {
            for (int i = 0; i < m_DotsList.Count; i++)
            {
                if (i != i_Current)
                {
                    m_DotsList[i].sprite = m_UnselectedDot;
                }
                else
                {
                    m_DotsList[i].sprite = m_SelectedDot;
                }
            }
        }
    }
    private void UpdatePanel(Vector2 i_Position)
    {
        //Update current panel based on position and total Gapercentage for each panel
        float f_Position = m_Direction == Direction.HORIZONTAL ? i_Position.x : i_Position.y;
        for (int i = 0; i < m_ItemCount; i++)
        {
            // Panel i owns the band from half a gap below i·gap to half a gap above it. With gap
            // 0.25, position 0.3 lies in (0.125, 0.375], so it is panel 1. Overscroll outside
            // every band leaves the current panel unchanged.
            if (f_Position > i * m_GapPercentage - m_GapPercentage * 0.5f && f_Position <= i * m_GapPercentage + m_GapPercentage * 0.5f)
            {
                if (i != m_CurrentPanel)
                {
                    SetCurrentPanel(i);
                }
            }
        }
    }

    private void SetPanelPercentage(int i_Panel, bool i_Instant = false)
    {
        //If instant, set current percentage to the scrollrect and force update current panel
        if (i_Instant)
        {
            if (m_Direction == Direction.HORIZONTAL)
            {
                // An instant jump writes the position directly and sets the panel now. This
                // triggers onValueChanged, which may also call UpdatePanel.
                m_ScrollRect.horizontalNormalizedPosition = i_Panel * m_GapPercentage;
            }
            else
            {
                m_ScrollRect.verticalNormalizedPosition = i_Panel * m_GapPercentage;
            }

            SetCurrentPanel(i_Panel);
        }
        else
        {
            m_StartReposition = true;
        }
        //set target percentage to go to
        m_TargetScrollPosition = i_Panel * m_GapPercentage;
    }
    private void ResetDelay()
    {
        // Zeroes both axes and the velocity, whichever direction the view scrolls.
        m_ScrollRect.horizontalNormalizedPosition = 0;
        m_ScrollRect.verticalNormalizedPosition = 0;
        m_ScrollRect.velocity = Vector2.zero;
    }
    #endregion
    #region PublicFunctions
    //Public
    public void Setup(int itemCount = -1)
    {
        if (!m_HasBeenInitialized)
        {
            SetComponents();
        }
        // -1 means every child of the content counts as an item.
        if (itemCount == -1)
        {
            m_ItemCount = m_Content.childCount;
        }
        else
        {
            m_ItemCount = itemCount;
        }

        // With 5 items the gap is 1/4 = 0.25. Max(1, ...) keeps the gap at 1 for zero or one item
        // instead of dividing by zero or a negative number.
        m_GapPercentage = 1.0f / Mathf.Max(1.0f, (float)m_ItemCount - 1);
        // Each call to Setup adds another listener and another set of dots.
        m_ScrollRect.onValueChanged.AddListener(UpdatePanel);

        //Get Layout Group
        HorizontalOrVerticalLayoutGroup layoutGroup = m_Content.GetComponent<HorizontalOrVerticalLayoutGroup>();

        //Initialize Total Padding
        m_TotalPadding = layoutGroup.padding.left + layoutGroup.padding.right;

        //Initialize Spacing
        m_Spacing = layoutGroup.spacing;

        //Get Item Width (All the same so only first)
        if (m_Content.childCount > 0)
        {
            // Only the first child's LayoutElement minWidth is read, so SetPosition assumes every
            // item shares that width.
            m_ItemWidth = m_Content.GetChild(0).GetComponent<LayoutElement>().minWidth;
        }

        //Create Dot for every element
        if (m_EnableDots)
        {
            for (int i = 0; i < m_ItemCount; i++)
            {
                m_CreatedDot = GameObject.Instantiate(m_DotPrefab);
                m_CreatedDot.transform.SetParent(m_DotsTransform, false);
                m_DotsList.Add(m_CreatedDot.GetComponent<Image>());
            }
        }

        SetCurrentPanel(0);
        m_ScrollRect.horizontalNormalizedPosition = 0;
        m_ScrollRect.verticalNormalizedPosition = 0;
    }
    public void SetPosition(int i_Panel, float i_Offset = 0)
    {
        // Horizontal pixel offset for a panel: (panel - 1)·(width + spacing) - padding plus
        // i_Offset. With width 200, spacing 20, padding 40 and panel 3, this is 400. The offset is
        // then clamped to the scrollable range and applied negated, and y is kept.
        m_DeltaPos.x = (i_Panel - 1) * (m_ItemWidth + m_Spacing) - m_TotalPadding;
        m_DeltaPos.x += i_Offset;
        m_DeltaPos.x = Mathf.Clamp(m_DeltaPos.x, 0, m_Content.sizeDelta.x - m_ScrollRectTransform.sizeDelta.x);
        m_DeltaPos.y = m_Content.anchoredPosition.y;
        m_Content.anchoredPosition = -m_DeltaPos;
    }
    public void SetPanel(int i_Panel, bool i_Instant = false)
    {
        // Out-of-range panels are ignored without raising any callback.
        if (i_Panel < 0 || i_Panel >= m_ItemCount)
            return;

        SetCurrentPanel(i_Panel);
        SetPanelPercentage(i_Panel, i_Instant);
        if (i_Instant)
            m_PreviousPosition = m_Content.anchoredPosition;
    }
    public void SetComponents()
    {
        m_HasBeenInitialized = true;
        m_ScrollRect = GetComponent<ScrollRect>();
        m_ScrollRectTransform = m_ScrollRect.GetComponent<RectTransform>();
        if (m_Content == null)
        {
            m_Content = m_ScrollRect.content;
        }

        // Any horizontally scrolling ScrollRect is treated as horizontal, even if vertical
        // scrolling is also on.
        m_Direction = m_ScrollRect.horizontal == true ? Direction.HORIZONTAL : Direction.VERTICAL;
        m_PreviousPosition = m_Content.anchoredPosition;
    }
    public void Reset(bool i_Instant = false)
    {
        if (i_Instant)
            ResetDelay();
        else
            Invoke("ResetDelay", 0.02f);
    }
    public bool MinLimitReached()
    {
        return m_CurrentPanel == 0;
    }
    public bool MaxLimitReached()
    {
        return m_CurrentPanel == m_ItemCount - 1;
    }
    public void GoToNext()
    {
        // Only the target changes here. The caller must set m_StartReposition, and the current
        // panel updates later through UpdatePanel as the position passes into the next band.
        if (m_CurrentPanel < m_ItemCount - 1)
            m_TargetScrollPosition = (m_CurrentPanel + 1) * m_GapPercentage;
    }
    public void GoToPrevious()
    {
        if (m_CurrentPanel > 0)
            m_TargetScrollPosition = (m_CurrentPanel - 1) * m_GapPercentage;
    }

    #endregion
    #region InterfaceFunctions
    public void OnPointerClick(PointerEventData i_EventData)
    {
        //Handle Previous/Next click
        if (m_EnableNextPrevious)
        {
            //create vector containing distance between start and end of drag, if more than 10 pixels, then it is a drag.
            float i_ClickDistancePercentage;
            Vector2 i_DragResult = i_EventData.pressPosition - i_EventData.position;
            // A pointer that moved 10 pixels or less between press and release counts as a click
            // rather than a drag.
            if (i_DragResult.magnitude <= 10.0f)
            {
                //check if click was in left 25%(previous) or right 25%(next) and check if panel is not out of bounds
                Vector2 i_LocalPosition;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ScrollRectTransform, i_EventData.position, i_EventData.pressEventCamera, out i_LocalPosition);
                // Converts the click to a fraction of the view's width from its left edge. With
                // m_ClickPercentage at 0.25, a fraction up to 0.25 goes back, one of 0.75 or more
                // goes forward, and the middle does nothing.
                i_ClickDistancePercentage = (i_LocalPosition.x - m_ScrollRectTransform.rect.x) / m_ScrollRectTransform.rect.width;
                if (i_ClickDistancePercentage <= m_ClickPercentage)
                {
                    // Marking the click stops OnEndDrag from replacing the target this click set.
                    m_HasBeenClicked = true;
                    m_StartReposition = true;
                    GoToPrevious();
                }
                else if (i_ClickDistancePercentage >= 1.0f - m_ClickPercentage)
                {
                    m_HasBeenClicked = true;
                    m_StartReposition = true;
                    GoToNext();
                }
            }
        }
    }
    public void OnBeginDrag(PointerEventData i_EventData)
    {
        m_HasBeenReleased = false;
        if (m_EnableAutoCenter)
        {
            // A press that has moved more than 2 pixels cancels any snap in progress and records
            // the starting panel for the fling check in OnEndDrag.
            if ((i_EventData.pressPosition - i_EventData.position).magnitude > 2.0f)
            {
                m_StartReposition = false;
                m_HasBeenClicked = false;
                m_BeginDragPanel = m_CurrentPanel;
            }
        }
    }
    public void OnEndDrag(PointerEventData i_EventData)
    {
        if (m_EnableAutoCenter && !m_HasBeenClicked)
        {
            if (m_MinVelocityThreshold == 0)
            {
                // The fling check only applies when the drag did not already move the panel. A
                // fast leftward release (negative x velocity) advances, and a fast rightward one
                // goes back, within bounds.
                if (m_BeginDragPanel == m_CurrentPanel)
                {
                    if (Mathf.Abs(m_ScrollRect.velocity.x) >= m_ForceThreshold)
                    {
                        if (m_ScrollRect.velocity.x <= 0 && m_CurrentPanel < m_ItemCount - 1)
                        {
                            // m_CurrentPanel is changed directly, not through SetCurrentPanel, so
                            // this step updates neither m_OnPanelChanged nor the dots.
                            m_CurrentPanel++;
                        }
                        else if (m_ScrollRect.velocity.x > 0 && m_CurrentPanel > 0)
                        {
                            m_CurrentPanel--;
                        }
                    }
                }
                m_StartReposition = true;
                SetPanelPercentage(m_CurrentPanel);
            }
            else
            {
                // In threshold mode, Update waits for the glide to slow before snapping.
                m_HasBeenReleased = true;
            }
        }
    }
    #endregion
}
