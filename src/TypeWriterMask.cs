/*
 * Word-wraps a string into a pool of lines and reveals them in order by widening each line's mask.
 * SetText runs Initialize, which wraps the text and hooks each used line's m_MaskEnded to
 * MaskEnded. Update grows only the current line by m_TypeWriterStep every m_TypeWriterSpeed
 * seconds. MaskEnded moves on to the next line and calls End after the last one, which raises
 * m_TypeWriterEnded. Start caches the RectTransform, so it must run before SetText.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class TypeWriterMask : MonoBehaviour
{
    public delegate void TypeWriterEnded();
    public TypeWriterEnded m_TypeWriterEnded;

	[Serializable]
	public class LineMask
	{
        public delegate void MaskEnded();
        public MaskEnded m_MaskEnded;

        public GameObject m_LineGO;
		public TextMeshProUGUI m_TMP;
		public RectTransform m_MaskRectTransform;
		private float m_SizeToGo;
		private bool m_Initialized;
		
		public void Disable()
		{
			m_LineGO.SetActive(false);
		}

		public void Enable(string i_Text)
		{
			m_LineGO.SetActive(true);
			m_TMP.text = i_Text;
			m_Initialized = false;
			Reset();
		}
		
		public void Reset()
		{
			m_Initialized = false;
			m_MaskRectTransform.sizeDelta = new Vector2(0, m_MaskRectTransform.sizeDelta.y);
		}

		public void Update(int i_Step)
		{
			if (!m_Initialized)
			{
				// preferredWidth stays 0 until TextMeshPro has laid out the new text, so the line
				// waits for layout before starting.
				if (m_TMP.preferredWidth != 0)
				{
					m_Initialized = true;
					// Assumes centred text in a 700-unit width. With preferredWidth 300, the mask
					// starts at the left margin of 200 and must reach 500.
					m_MaskRectTransform.sizeDelta = new Vector2( (700 - m_TMP.preferredWidth) / 2, m_MaskRectTransform.sizeDelta.y);
					m_SizeToGo = 700 - (700 - m_TMP.preferredWidth) / 2;
				}
			}
			else
			{
                float i_NewSize = m_MaskRectTransform.sizeDelta.x + i_Step;
                m_MaskRectTransform.sizeDelta = new Vector2(i_NewSize, m_MaskRectTransform.sizeDelta.y);
				// m_MaskEnded fires on every tick once the target is reached. The owner's handler
				// unsubscribes itself so it runs only once.
				if (i_NewSize >= m_SizeToGo)
				{
                    if(m_MaskEnded != null)
                        m_MaskEnded.Invoke();
                }
			}
		}
	}


	public string m_Text;
	public List<LineMask> m_ListLinesMask;
	private int m_CurrentLineMasking;
	private int m_LineToMask;

	public float m_TypeWriterSpeed;
    public int m_TypeWriterStep = 1;
	public int m_MaxCharacterPerLine;
	private float m_TypeWriterCount;
	private bool m_Active;	
	private RectTransform m_RectTransform;
	
	private void Start()
	{
		for(int i = 0; i < m_ListLinesMask.Count; i++)
		{
			m_ListLinesMask[i].Disable();
		}
		m_RectTransform = GetComponent<RectTransform>();
	}

	public void SetText(string i_Text)
	{
		m_Text = i_Text;
        Initialize();
	}
	
	private void Initialize()
    {
        List <string> i_Words = new List<string>(m_Text.Split(' '));
		string i_Line = string.Empty;
		m_LineToMask = 0;
		for (int i = 0; i < m_ListLinesMask.Count; i++)
		{
			m_ListLinesMask[i].Disable();
			// Unhooking every line first keeps handlers from piling up when SetText is called
			// again.
			m_ListLinesMask[i].m_MaskEnded -= MaskEnded;
		}
		while (i_Words.Count > 0)
		{
			// An empty line always takes the next word, so a word longer than
			// m_MaxCharacterPerLine gets a line of its own. m_ListLinesMask must have at least as
			// many entries as the lines produced, because AddLineMask indexes it directly.
			if (i_Line.Length == 0 || i_Line.Length+i_Words[0].Length+1 <= m_MaxCharacterPerLine)
			{
				i_Line = i_Line + i_Words[0] + " ";
				i_Words.RemoveAt(0);
			}
			else
			{
			    AddLineMask(i_Line);
			    i_Line = string.Empty;
			}
		}
		if (i_Line.Length > 0)
		{
			AddLineMask(i_Line);
		}
		
		m_Active = true;
		m_CurrentLineMasking = 0;
		m_TypeWriterCount = 0;

		// Each unused pool line shifts the block by 21 units from 35. With 4 entries and 2 used, y
		// becomes -7.
		m_RectTransform.anchoredPosition = new Vector2(0f, 35f - ((m_ListLinesMask.Count - m_LineToMask) * 21));
	}
	
	private void AddLineMask(string i_TextLine)
	{
		m_ListLinesMask[m_LineToMask].Enable(i_TextLine);
		m_ListLinesMask[m_LineToMask].m_MaskEnded += MaskEnded;
		m_LineToMask++;
	}

	private void Update()
	{
		if (m_Active)
		{
			m_TypeWriterCount -= Time.deltaTime;
			if (m_TypeWriterCount <= 0)
			{
				m_TypeWriterCount = m_TypeWriterSpeed;
				m_ListLinesMask[m_CurrentLineMasking].Update(m_TypeWriterStep);
			}
		}
	}

	private void MaskEnded()
	{
		// Unsubscribing stops the finished line's repeated m_MaskEnded calls from skipping ahead.
		m_ListLinesMask[m_CurrentLineMasking].m_MaskEnded -= MaskEnded;
		m_CurrentLineMasking++;
        if (m_CurrentLineMasking >= m_LineToMask)
		{
            End();
		}
	}

    private void End()
    {
        if (m_TypeWriterEnded != null)
        {
            m_TypeWriterEnded();
        }
        // Clearing m_Active stops Update before it indexes past the last used line.
        m_Active = false;
    }
}
