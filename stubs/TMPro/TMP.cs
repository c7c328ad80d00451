// Part of the stand-in for TextMesh Pro: text components as plain data holders.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color) { topLeft = color; topRight = color; bottomLeft = color; bottomRight = color; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] VertexGradient m_fontColorGradient = new VertexGradient(Color.white);
        [SerializeField] int m_maxVisibleCharacters = 99999;

        /// <summary>
        /// Setters here only store the value; in TextMesh Pro they also mark the text for a new
        /// mesh.
        /// </summary>
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public VertexGradient colorGradient { get { return m_fontColorGradient; } set { m_fontColorGradient = value; } }
        public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; } }

        // An estimate: half the font size per character, rich-text tags left out.
        public float preferredWidth
        {
            get
            {
                int visible = 0;
                bool inTag = false;
                foreach (char c in m_text)
                {
                    if (c == '<') inTag = true;
                    else if (c == '>' && inTag) inTag = false;
                    else if (!inTag) visible++;
                }
                return visible * m_fontSize * 0.5f;
            }
        }
    }

    /// <summary>
    /// Draws nothing here, unlike TextMesh Pro, which renders the text.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text { }
}
