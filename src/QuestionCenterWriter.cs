/*
 * Word-wraps a string across a fixed pool of lines, uppercasing each line, and moves the block so
 * the used lines sit centred. SetText resets the per-line limit to m_MaxCharacterPerLine and runs
 * Initialize, which fills lines through AddLine. If the words overflow the pool, ReInit widens the
 * limit by two characters and wraps again until everything fits. Awake caches the RectTransform,
 * so it must run before SetText.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class QuestionCenterWriter : MonoBehaviour
{
    [Serializable]
	public class Line
	{
		public GameObject m_LineGO;
		public TextMeshProUGUI m_TMP;
		
		public void Disable()
		{
			m_LineGO.SetActive(false);
		}
		
		public void Enable(string i_Text)
		{
			m_LineGO.SetActive(true);
			m_TMP.text = i_Text.ToUpper();
		}
		
		public void Reset()
		{
			m_TMP.text = string.Empty;
		}
	}

	public string m_Text;
	public List<Line> m_ListLines;
	private int m_ActiveLines;

    public int m_MaxCharacterPerLine;
    private int m_CharacterPerLine;

    RectTransform m_RectTransform;

	private void Awake()
	{
		for(int i = 0; i < m_ListLines.Count; i++)
		{
			m_ListLines[i].Disable();
		}
        m_RectTransform = GetComponent<RectTransform>();
    }
	
	public void Reset()
	{
		for(int i = 0; i < m_ListLines.Count; i++)
		{
			m_ListLines[i].Reset();
		}
	}
	
	public void SetText(string i_Text)
	{
        m_CharacterPerLine = m_MaxCharacterPerLine;
        m_Text = i_Text;
        Initialize();
	}
	
	private void Initialize()
	{
        Reset();
        List<string> words = new List<string>(m_Text.Split(' '));
		string line = string.Empty;
		m_ActiveLines = 0;
        bool b_Reset = false;
		while (words.Count > 0)
		{
			// A word fits when the line, the word and one trailing space stay within the limit.
			// With a limit of 10, "HELLO BIG WORLD" gives "HELLO BIG " (exactly 10) and then
			// "WORLD ".
			if (line.Length+words[0].Length+1 <= m_CharacterPerLine)
			{
				line = line + words[0] + " ";
				words.RemoveAt(0);
			}
			else
			{
				AddLine(line);
				line = string.Empty;
                // After every pool entry is used, the remaining words are dropped and b_Reset asks
                // for a retry with a wider limit. A word longer than the limit fills lines with
                // empty text until this point is reached.
                if (m_ActiveLines >= m_ListLines.Count)
                {
                    words.Clear();
                    b_Reset = true;
                }
            }
		}
		if (line.Length > 0)
		{
			AddLine(line);
		}

		// Each unused line moves the block down 22 units. With 4 lines and 2 in use, y becomes
		// -44.
		m_RectTransform.anchoredPosition = new Vector2(0, (m_ListLines.Count- m_ActiveLines) * -22);

        if (b_Reset)
        {
            ReInit();
        }
	}

    private void GetSmallerFontSize()
    {
        float f_SmallerFontSize = 36;
        for (int i = 0; i < m_ListLines.Count; i++)
        {
            if (m_ListLines[i].m_TMP.fontSize < f_SmallerFontSize)
            {
                f_SmallerFontSize = m_ListLines[i].m_TMP.fontSize;
            }
        }

        for (int i = 0; i < m_ListLines.Count; i++)
        {
            m_ListLines[i].m_TMP.fontSize = f_SmallerFontSize;
        }
    }

    private void ReInit()
    {
        m_CharacterPerLine += 2;
        Initialize();
    }
	
	private void AddLine(string i_TextLine)
	{
		m_ListLines[m_ActiveLines].Enable(i_TextLine);
		m_ActiveLines++;
	}
}
