/*
 * Reveals m_Text one character at a time by raising TextMeshPro's maxVisibleCharacters every
 * m_TypeWriterSpeed seconds. Once the count reaches the text length, it holds the full text for 2
 * seconds, hides everything and starts again, looping for as long as the component runs.
 */
using UnityEngine;
using TMPro;

public class TypeWriterLetter : MonoBehaviour
{
    private TextMeshProUGUI m_TMP;
    public string m_Text;

    private float m_TypeWriterCount;
    public float m_TypeWriterSpeed = 0.05f;

    private bool m_Reset;
    private float m_ResetCounter;

    private void Start()
    {
        m_TMP = GetComponent<TextMeshProUGUI>();
        m_TMP.text = m_Text;
        m_TMP.maxVisibleCharacters = 0;

        m_TypeWriterCount = 0;
        m_Reset = false;
        m_ResetCounter = 0;
    }

    private void Update()
    {
        if(m_Reset)
        {
            m_ResetCounter -= Time.deltaTime;
            if(m_ResetCounter <= 0)
            {
                m_Reset = false;
                m_TMP.maxVisibleCharacters = 0;
            }
        }
        else
        {
            m_TypeWriterCount -= Time.deltaTime;
            if (m_TypeWriterCount <= 0)
            {
                m_TypeWriterCount = m_TypeWriterSpeed;
                m_TMP.maxVisibleCharacters += 1;
                if (m_TMP.maxVisibleCharacters >= m_Text.Length)
                {
                    m_Reset = true;
                    m_ResetCounter = 2;
                }
            }
        }
    }
}
