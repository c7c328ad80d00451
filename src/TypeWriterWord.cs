/*
 * Reveals m_Text one word at a time by adding each word's length plus one space to TextMeshPro's
 * maxVisibleCharacters every m_TypeWriterSpeed seconds. Start calls Reset, so the loop begins with
 * a 2-second hidden pause. After the last word, Reset reloads the words and holds the full text
 * for 2 seconds before hiding it and repeating.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class TypeWriterWord : MonoBehaviour
{
    private TextMeshProUGUI m_TMP;
    public string m_Text;
    private List<string> m_WordList;

    private float m_TypeWriterCount;
    public float m_TypeWriterSpeed = 0.5f;

    private bool m_Reset;
    private float m_ResetCounter;

    private void Start()
    {
        m_TMP = GetComponent<TextMeshProUGUI>();
        m_TMP.text = m_Text;
        m_TMP.maxVisibleCharacters = 0;

        m_TypeWriterCount = 0;
        Reset();
    }

    private void Update()
    {
        if (m_Reset)
        {
            m_ResetCounter -= Time.deltaTime;
            if (m_ResetCounter <= 0)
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

                // For "HI THERE", the first tick shows 3 characters and the second shows 6 more.
                int letterPerWord = m_WordList[0].Length + 1;
                m_WordList.RemoveAt(0);
                m_TMP.maxVisibleCharacters += letterPerWord;

                if (m_WordList.Count <= 0)
                {
                    Reset();
                }
            }
        }
    }
    private void Reset()
    {
        m_Reset = true;
        m_ResetCounter = 2;
        // Splitting on single spaces gives empty entries for doubled spaces, and each of these
        // still reveals one character.
        m_WordList = new List<string>(m_Text.Split(' '));
    }
}
