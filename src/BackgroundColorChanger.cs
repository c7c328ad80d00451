/*
 * Fades a UI image from a start color to a middle color and then to an end color as
 * GameplayManager's m_PureStreak climbs past two thresholds. StartLerp, EndLerp and ResetLerp all
 * start a one-second fade back to the start color and zero the shared streak. The streak-driven
 * lerp only runs after that fade ends. Update runs one of two modes each frame, and
 * UpdateObjective picks which color segment and threshold the streak is measured against.
 */
using RenneVan;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundColorChanger : MonoBehaviour
{
    public Image m_BGImage;

    [Header("Threshold")]
    public int m_MidThreshold;
    public int m_EndThreshold;

    [Header("Colors")]
    public Color m_StartingColor;
    public Color m_MidColor;
    public Color m_EndingColor;

    /// <summary>
    /// The threshold that ends the current segment; UpdateObjective sets it to either
    /// m_MidThreshold or m_EndThreshold.
    /// </summary>
    private int m_CurrentThreshold;
    private Color m_CurrentColor = new Color();
    private Color m_ObjectiveColor = new Color();

    private bool m_LerpColor;
    private bool m_ResetLerp;
    /// <summary>
    /// Counts down from 1 to 0 during the reset fade and doubles as the lerp factor.
    /// </summary>
    private float m_ResetTimer = 1.0f;

    void Start()
    {
        m_BGImage.color = m_StartingColor;
        m_CurrentColor = m_StartingColor;
        m_ObjectiveColor = m_MidColor;
        m_CurrentThreshold = m_MidThreshold;
    }

    void Update()
    {
        if (m_LerpColor && !m_ResetLerp)
        {
            // The second segment measures from the mid threshold. With mid 10, end 20 and streak
            // 15, t = (15-10)/(20-10) = 0.5 between the mid and end colors.
            int startThreshold = m_CurrentThreshold == m_EndThreshold ? m_MidThreshold : 0;
            // Color.Lerp clamps t to 0..1, so a streak beyond the current threshold holds the
            // objective color until UpdateObjective switches segments.
            m_BGImage.color = Color.Lerp(m_CurrentColor, m_ObjectiveColor, (float)(GameplayManager.Instance.m_PureStreak - startThreshold) / (m_CurrentThreshold - startThreshold));
            UpdateObjective();
        }
        else if (m_ResetLerp)
        {
            m_ResetTimer -= Time.deltaTime;
            if(m_ResetTimer >= 0.0f)
            {
                // At timer 1 this shows the color captured in ResetLerp, and at 0 it shows the
                // start color.
                m_BGImage.color = Color.Lerp(m_StartingColor, m_CurrentColor, m_ResetTimer);
            }
            else
            {
                m_CurrentColor = m_StartingColor;
                m_ResetLerp = false; 
                // Re-selects the segment from the already-zeroed streak so the next lerp begins
                // from the start color.
                UpdateObjective();
            }
        }
    }

    void UpdateObjective()
    {
        if (GameplayManager.Instance.m_PureStreak < m_MidThreshold)
        {
            m_ObjectiveColor = m_MidColor;
            m_CurrentThreshold = m_MidThreshold;
        }
        else
        {
            m_CurrentColor = m_MidColor;
            m_ObjectiveColor = m_EndingColor;
            m_CurrentThreshold = m_EndThreshold;
        }
    }

    public void StartLerp()
    {
        // The reset fade runs first. The streak lerp is skipped while m_ResetLerp is true, even
        // though m_LerpColor is set.
        ResetLerp();
        m_LerpColor = true;
    }

    public void EndLerp()
    {
        m_LerpColor = false;
        ResetLerp();
    }

    /// <summary>
    /// Captures the displayed color as the fade origin and zeroes the streak that the lerp reads.
    /// </summary>
    public void ResetLerp()
    {
        m_ResetLerp = true;
        m_ResetTimer = 1.0f;
        m_CurrentColor = m_BGImage.color;
        m_ObjectiveColor = m_MidColor;
        m_CurrentThreshold = m_MidThreshold;
        GameplayManager.Instance.m_PureStreak = 0;
    }

}
