// Part of the stand-in for Unity: rendering data holders (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public sealed class Camera : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    // Blank placeholders: images are never decoded.
    public class Texture : Object
    {
        [SerializeField] int m_Width;
        [SerializeField] int m_Height;

        protected Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }
        /// <summary>
        /// Unity allocates pixel storage of this size, but this stub keeps only the two numbers.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    [Serializable]
    public sealed class GUIStyle { }
}
