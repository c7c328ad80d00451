// Part of the stand-in for Unity: uGUI (UnityEngine.UI, .EventSystems, .Events) as plain data holders; taps come from EngineRuntime.Player.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners set in the Inspector (a target object and a method name) are serialized; Invoke sends them the call too.
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
        }

        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void InvokePersistent(object arg0)
        {
            foreach (PersistentCall call in m_PersistentCalls)
            {
                // The call goes by SendMessage to the target's GameObject, so every script there
                // with that method receives it. Unity calls only the stored target object.
                GameObject target = call.m_Target as GameObject ?? ((Component)call.m_Target).gameObject;
                target.SendMessage(call.m_MethodName, arg0, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // Listeners added by code are runtime state: not serialized, not cloned.
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        List<UnityAction<T0>> Listeners { get { return m_Listeners ?? (m_Listeners = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners.ToArray()) call(arg0);
            // Here code-added listeners run before the Inspector ones. Unity runs the persistent
            // calls first.
            InvokePersistent(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class PointerEventData
    {
        internal PointerEventData() { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
        public Camera pressEventCamera { get { return null; } }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : UIBehaviour { }

    // A tap turns it on or off and reports the new state to onValueChanged.
    public class Toggle : Selectable, EventSystems.IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : Events.UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        /// <summary>
        /// Setting isOn here never calls onValueChanged. Unity's setter invokes it whenever the
        /// value changes.
        /// </summary>
        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }

        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            // The click always flips the state. Unity ignores clicks that are not the left button,
            // or when the toggle is inactive or not interactable.
            m_IsOn = !m_IsOn;
            m_OnValueChanged.Invoke(m_IsOn);
        }
    }

    // Setting a normalized position reports the new one to onValueChanged, as the real one does after it moves.
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        Vector2 m_NormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { SetNormalizedPosition(new Vector2(value, m_NormalizedPosition.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value)); }
        }

        void SetNormalizedPosition(Vector2 position)
        {
            if (position.x == m_NormalizedPosition.x && position.y == m_NormalizedPosition.y) return;
            m_NormalizedPosition = position;
            m_OnValueChanged.Invoke(position);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinWidth = -1f;
        [SerializeField] float m_PreferredWidth = -1f;

        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { }
}
