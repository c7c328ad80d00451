// Part of the stand-in for Unity: the object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EngineRuntime;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        internal string m_ObjectName = "";
        internal bool m_Destroyed;
        internal bool m_IsAsset;            // loaded by Resources (a prefab's objects included): not destroyable
        internal bool m_Placeholder;        // stands for art or layout a prefab file leaves out: Destroy ignores it

        public string name
        {
            get { Component c = this as Component; return c != null && (object)c.m_GameObject != null ? c.m_GameObject.m_ObjectName : m_ObjectName; }
            set { Component c = this as Component; if (c != null && (object)c.m_GameObject != null) c.m_GameObject.m_ObjectName = value; else m_ObjectName = value; }
        }

        internal static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null) return false;
            return this == o;
        }

        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Copy of an asset that is not a GameObject or a Component (sprites, clips…).
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static void Destroy(Object obj) { Loop.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            // The flag is set on any GameObject, root or child. Unity acts only on root
            // GameObjects and ignores a child with a warning.
            GameObject go = target as GameObject ?? (target is Component c ? c.m_GameObject : null);
            if ((object)go != null) go.m_DontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return Serializer.Instantiate(original); }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject root in Loop.s_Roots.ToArray()) Loop.Collect(root, found, false);
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Scene;              // made in the scene, not an asset or a placeholder
        internal bool m_Dying;
        internal bool m_DontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }

        internal GameObject(string name, bool rect, bool scene)
        {
            m_ObjectName = name ?? "";
            m_Scene = scene;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (scene) Loop.s_Roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        // Active in a scene hierarchy, not being destroyed: what gets messages.
        internal bool IsLive
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; ; t = t.m_Parent)
                {
                    GameObject g = t.m_GameObject;
                    if (!g.m_ActiveSelf || g.m_Dying) return false;
                    if (t.m_Parent == null) return g.m_Scene;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Loop.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Loop.Collect(this, found, true, includeInactive);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Loop.Collect(this, found, false);
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Loop.AddComponent(this, componentType); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { Loop.SendMessage(this, methodName, value, true, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { Loop.SendMessage(this, methodName, null, false, options); }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Dying;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return (object)m_GameObject == null ? null : m_GameObject.m_Transform; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        // Hooks for the engine's own components (scripts get their messages by name instead).
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineLoaded() { }
        internal virtual bool EngineTick(float deltaTime, float unscaledDeltaTime) { return false; }
        internal bool m_Ticking;
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool m_EnabledState;       // OnEnable was sent and OnDisable not since
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if ((object)m_GameObject != null) Loop.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_EnabledState; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal int m_CoroutineCount;

        public Coroutine StartCoroutine(IEnumerator routine) { return Loop.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Loop.FindMessage(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, null); }
            catch (Exception ex) { Loop.Report(ex); return null; }
            return Loop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() { Loop.StopCoroutines(this); }
        public void Invoke(string methodName, float time) { Loop.Invoke(this, methodName, time); }
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        // Kept simple: world position = parent world position + local position.
        public Vector3 position
        {
            // Parent rotation and scale are left out. With a parent at (1,0,0) scaled by 2 and a
            // child at local (1,0,0), this gives (2,0,0), where Unity, mapping through the
            // parent's full transform, gives (3,0,0).
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays) { Loop.SetParent(this, parent, worldPositionStays); }

        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public void SetAsLastSibling()
        {
            List<Transform> siblings = m_Parent != null ? m_Parent.m_Children : null;
            if (siblings != null) { siblings.Remove(this); siblings.Add(this); }
            else if (Loop.s_Roots.Remove(m_GameObject)) Loop.s_Roots.Add(m_GameObject);
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta;

        internal RectTransform() { }

        // Anchors are taken as centred: anchoredPosition is localPosition's x and y.
        public Vector2 anchoredPosition
        {
            get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        /// <summary>
        /// The rect is always centred with size sizeDelta, e.g. (200, 100) gives x −100 and y −50.
        /// In Unity the size also depends on the anchors and the parent's size, and the position on
        /// the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y); } }
    }

    // No screen layout here: a tap's screen point counts from the lower left corner of the rect it lands on (Player.Click).
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // cam is ignored and the result is always true, e.g. (30, 20) on a 200 by 100 rect
            // gives (−70, −30). Unity projects through the camera and returns false when the point
            // misses the rectangle's plane.
            localPoint = new Vector2(screenPoint.x + rect.rect.x, screenPoint.y + rect.rect.y);
            return true;
        }
    }
}
