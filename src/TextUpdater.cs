/*
 * Shows an integer on a legacy Text or a TextMeshPro label and animates it toward new targets.
 * RefreshValue sets the start, target and easing constants. LateUpdate then computes the value
 * from elapsed wall-clock time, plays a sound each time the shown integer changes, and fires the
 * stored callback once the target is reached. The callback overload of InitValues must run first,
 * because it finds the label and sets the starting value.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextUpdater : MonoBehaviour
{
    public delegate void Callback();

    private Callback m_Callback;

    private Text m_ValueLabel;
    private TextMeshProUGUI m_ValueLabelTMP;
    private string m_TextWithValue = string.Empty;

    private bool m_UpdatingValue = false;

    private int m_GotoValue;

    private int m_StartingValue;
    private int m_Gain;

    private System.DateTime m_StartingTime;

    private float m_RequiredTime;
    float m_MinAnimTime = 1f;
    float m_MaxAnimTime = 2f;
    float m_ScaleAnimTime = 64f;
    float m_EquationPower = 2f;
    float m_EquationExponent = 6f;

    private float m_ATanValue;
    private float m_ATanValue2;

    private int m_CurrentValue;
    
    #region Properties

    public int CurrentValue
    {
        get { return m_CurrentValue; }
    }

    #endregion


    public void SetupSpeed(float min, float max, float scale = 64f)
    {
        m_MinAnimTime = min;
        m_MaxAnimTime = max;
        m_ScaleAnimTime = scale;
    }

    public void InitValues(string currentValue)
    {
        m_ValueLabel = GetComponent<Text>();
        if (m_ValueLabel == null)
            m_ValueLabelTMP = GetComponent<TextMeshProUGUI>();

        if (m_ValueLabel != null)
            m_ValueLabel.text = currentValue;
        else if (m_ValueLabelTMP != null)
            m_ValueLabelTMP.text = currentValue;
    }

    public void InitValues(Callback callback, int currentValue, string i_TextWithValue = "")
    {
        m_Callback = callback;

        m_ValueLabel = GetComponent<Text>();
        if (m_ValueLabel == null)
            m_ValueLabelTMP = GetComponent<TextMeshProUGUI>();


        m_CurrentValue = currentValue;
        m_GotoValue = m_CurrentValue;
        m_TextWithValue = i_TextWithValue;

        UpdateCurrentValue();
    }

    void LateUpdate()
    {
        if (m_GotoValue != m_CurrentValue)
        {
            int direction = 1;
            if (m_GotoValue < m_StartingValue)
                direction = -1;

            // DateTime.Now is wall-clock time, so the animation ignores Time.timeScale.
            float timeElapsed = (float)((System.DateTime.Now - m_StartingTime).TotalMilliseconds / 1000d);

            int beforeCurrentValue = m_CurrentValue;

            // The value is start + gain·atan(t·k)/atan(T·k), which reaches the full gain at t = T.
            // It rises quickly at first and then slows. The int cast truncates toward zero.
            m_CurrentValue = (int)((direction * (m_Gain * Mathf.Atan(timeElapsed * m_ATanValue)) / m_ATanValue2) + m_StartingValue);

            if(beforeCurrentValue != m_CurrentValue)
            {
                Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sj_sfx_numbers_in, null);
            }


            // The final snap guarantees the exact target once the required time has passed.
            if (timeElapsed >= m_RequiredTime)
                m_CurrentValue = m_GotoValue;

            UpdateCurrentValue();
        }
        else
        {
            // m_UpdatingValue makes the callback fire once per animation, not every frame after
            // arrival.
            if (m_UpdatingValue)
            {
                m_UpdatingValue = false;
                if (m_Callback != null)
                    m_Callback();
            }
        }
    }

    void UpdateCurrentValue()
    {
        if (m_ValueLabel != null)
            m_ValueLabel.text = m_TextWithValue + m_CurrentValue.ToString();
        else if (m_ValueLabelTMP != null)
            m_ValueLabelTMP.text = m_TextWithValue + m_CurrentValue.ToString();
    }

    public void RefreshValue(int i_Value)
    {
        m_GotoValue = i_Value;

        m_StartingValue = m_CurrentValue;

        CalculateTime();

        int distanceToDestination = Mathf.Abs(m_GotoValue - m_StartingValue);

        // The steepness k is 2 raised to log10 of the distance, capped at 2^6. A distance of 1000
        // gives k = 2^3 = 8, so larger jumps ease more sharply.
        m_ATanValue = Mathf.Pow(m_EquationPower, Mathf.Min(m_EquationExponent, Mathf.Log10(distanceToDestination)));

        m_ATanValue2 = Mathf.Atan(m_RequiredTime * m_ATanValue);

        if (m_GotoValue > m_CurrentValue)//step by step
        {
            m_UpdatingValue = true;
            return;
        }

        //Down
        if (m_CurrentValue > m_GotoValue)//step by step
        {
            m_UpdatingValue = true;
            return;
        }

        // A target equal to the current value fires the callback immediately, inside this call.
        if (m_GotoValue == m_CurrentValue)
        {
            if (m_Callback != null)
                m_Callback();
        }
    }

    private void CalculateTime()
    {
        m_StartingTime = System.DateTime.Now;

        if (m_GotoValue >= m_StartingValue)
            m_Gain = m_GotoValue - m_StartingValue;
        else
            m_Gain = m_StartingValue - m_GotoValue;

        // The duration moves between min and max by the log, in base m_ScaleAnimTime, of gain over
        // start. With min 1, max 2 and scale 64, going from 100 to 200 gives ratio 1 and 1.5 s,
        // while a gain of 6400 from 100 gives ratio 64 and 2 s. A start of 0 is treated as 1.
        m_RequiredTime = m_MinAnimTime + (m_MaxAnimTime - m_MinAnimTime) * Mathf.Clamp01(0.5f * (Mathf.Log((float)m_Gain / Mathf.Max(1, m_StartingValue)) / Mathf.Log(m_ScaleAnimTime)) + 0.5f);

    }
}
