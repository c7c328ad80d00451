// Part of the stand-in for Unity: the player loop (messages by name, Start/Update/LateUpdate, coroutines, Invoke, SendMessage, deferred Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UObject = UnityEngine.Object;
using Debug = UnityEngine.Debug;

namespace EngineRuntime
{
    // Marks a serialized Object field the prefab loader leaves null when a file does not set it.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoPlaceholderAttribute : Attribute { }

    internal static class Loop
    {
        struct PendingInvoke
        {
            public MonoBehaviour Target;
            public MethodInfo Method;
            public double Due;
            public int Frame;
        }

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static readonly List<Component> s_Tickers = new List<Component>();
        static readonly List<UObject> s_DestroyQueue = new List<UObject>();
        static readonly List<(string Object, string Method, string Message)> s_JavaMessages = new List<(string, string, string)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();

        internal static double s_Time, s_Realtime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime, s_TimeScale = 1f;
        internal static int s_Frame;
        internal static bool s_InFrame, s_Stopped;
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysQueued = new HashSet<KeyCode>();

        // ---- errors and messages ----

        internal static void Report(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            // Besides the log entry Unity also writes, the exception is kept in Player.Errors. It
            // is first unwrapped from reflection's TargetInvocationException and is also written
            // to standard error.
            Player.Errors.Add(ex);
            Console.Error.WriteLine(ex.ToString());
        }

        // The most-derived method of that name and arity, public or not, inherited included.
        internal static MethodInfo FindMessage(Type type, string name, int arity)
        {
            MethodInfo found;
            if (s_Messages.TryGetValue((type, name, arity), out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == arity) { found = m; break; }
            s_Messages[(type, name, arity)] = found;
            return found;
        }

        // All methods of that name declared by the most-derived type that has one.
        static List<MethodInfo> FindReceivers(Type type, string name)
        {
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; list.Count == 0 && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            return list;
        }

        internal static void Call(UObject target, MethodInfo method, object[] args)
        {
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (Exception ex) { Report(ex); }
        }

        internal static void Send(MonoBehaviour target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message, 0);
            if (m != null) Call(target, m, null);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Destroyed) continue;
                if (arg == null) Send(b, message);
                else { MethodInfo m = FindMessage(b.GetType(), message, 1); if (m != null) Call(b, m, new[] { arg }); }
            }
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy && !go.m_Destroyed)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb.m_Destroyed) continue;
                    List<MethodInfo> candidates = FindReceivers(mb.GetType(), name);
                    if (candidates.Count == 0) continue;
                    received = true;
                    MethodInfo withArg = candidates.Find(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, value));
                    MethodInfo noArg = candidates.Find(m => m.GetParameters().Length == 0);
                    if (hasValue && withArg != null) Call(mb, withArg, new[] { value });
                    else if (noArg != null) Call(mb, noArg, null);
                    else Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the argument does not fit its parameter.");
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver! (on " + go.name + ")");
        }

        static bool Accepts(Type parameter, object value)
        {
            if (value == null) return !parameter.IsValueType || Nullable.GetUnderlyingType(parameter) != null;
            return parameter.IsInstanceOfType(value);
        }

        // An animation event reaches every script on the object; a method with one parameter gets the one of its type.
        internal static void SendAnimationEvent(GameObject go, AnimationEvent ev)
        {
            if (!go.IsLive || string.IsNullOrEmpty(ev.functionName)) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed) continue;
                List<MethodInfo> candidates = FindReceivers(mb.GetType(), ev.functionName);
                // An animation event with no receiver is skipped silently here; Unity logs a "has
                // no receiver" error instead.
                if (candidates.Count == 0) continue;
                MethodInfo m = candidates.Find(x => x.GetParameters().Length == 1) ?? candidates[0];
                if (m.GetParameters().Length == 0) { Call(mb, m, null); continue; }
                Type p = m.GetParameters()[0].ParameterType;
                object arg;
                if (p == typeof(float)) arg = ev.floatParameter;
                else if (p == typeof(int)) arg = ev.intParameter;
                else if (p == typeof(string)) arg = ev.stringParameter;
                else if (p == typeof(AnimationEvent)) arg = ev;
                else if (p.IsEnum) arg = Enum.ToObject(p, ev.intParameter);
                else if (typeof(UObject).IsAssignableFrom(p)) arg = p.IsInstanceOfType(ev.objectReferenceParameter) ? ev.objectReferenceParameter : null;
                else { Debug.LogError("Animation event " + ev.functionName + ": unsupported parameter type " + p.Name); continue; }
                Call(mb, m, new[] { arg });
            }
        }

        // Fires the events in [from, to), or all from 'from' on when the clip ends; stops when the clip is replaced.
        internal static void FireAnimationEvents(Component owner, AnimationEvent[] events, float from, float to, bool end, Func<bool> stillPlaying)
        {
            if (events == null || events.Length == 0) return;
            List<AnimationEvent> due = new List<AnimationEvent>();
            foreach (AnimationEvent ev in events)
                if (ev != null && ev.time >= from && (ev.time < to || end)) due.Add(ev);
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (AnimationEvent ev in due)
            {
                if (!stillPlaying()) return;
                SendAnimationEvent(owner.m_GameObject, ev);
            }
        }

        // ---- object model ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            // This stub throws InvalidOperationException, where Unity raises
            // MissingReferenceException for a destroyed object.
            if (go.m_Destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || typeof(Transform).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: " + type.FullName + " cannot be added as a component.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (required != null && !required.IsAbstract && !typeof(Transform).IsAssignableFrom(required) && go.GetComponent(required) == null)
                        AddComponent(go, required);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            RefreshComponent(c);
            return c;
        }

        // Sends Awake/OnEnable/OnDisable as the object's state now requires, for it and its children.
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) RefreshComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c.m_Destroyed) return;
            GameObject go = c.m_GameObject;
            if (!c.m_Awoken && !c.m_Dying && go.IsLive)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour mb) { s_Behaviours.Add(mb); Send(mb, "Awake"); }
                else c.EngineAwake();
            }
            Behaviour b = c as Behaviour;
            if ((object)b != null && !b.m_Destroyed)
            {
                bool want = b.m_Awoken && !b.m_Dying && b.enabled && go.IsLive;
                if (want && !b.m_EnabledState)
                {
                    b.m_EnabledState = true;
                    MonoBehaviour m = b as MonoBehaviour;
                    if ((object)m != null && !m.m_Started) s_StartQueue.Add(m);
                    if ((object)m != null) Send(m, "OnEnable");
                    if (b.m_EnabledState) b.EngineEnable();
                }
                else if (!want && b.m_EnabledState)
                {
                    b.m_EnabledState = false;
                    if (b is MonoBehaviour m) Send(m, "OnDisable");
                    b.EngineDisable();
                }
            }
            MonoBehaviour owner = c as MonoBehaviour;
            if ((object)owner != null && owner.m_CoroutineCount > 0 && (owner.m_Dying || !go.IsLive)) StopCoroutines(owner);
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, t.m_Parent)) return;
            for (Transform p = parent; p != null; p = p.m_Parent)
                if (ReferenceEquals(p, t)) { Debug.LogError("SetParent: a transform cannot be its own ancestor."); return; }
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Detach(t);
            t.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(t);
            else if (t.m_GameObject.m_Scene) s_Roots.Add(t.m_GameObject);
            if (worldPositionStays) { t.position = position; t.rotation = rotation; }
            Refresh(t.m_GameObject);
        }

        internal static void Detach(Transform t)
        {
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(t.m_GameObject);
            t.m_Parent = null;
        }

        // Components of type T on active objects (or all, includeInactive), depth first, the object itself first.
        internal static bool Collect<T>(GameObject go, List<T> into, bool firstOnly, bool includeInactive = false)
        {
            if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) return false;
            if (typeof(T) == typeof(GameObject)) { into.Add((T)(object)go); if (firstOnly) return true; }
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T t) { into.Add(t); if (firstOnly) return true; }
            foreach (Transform child in go.m_Transform.m_Children)
                if (Collect(child.m_GameObject, into, firstOnly, includeInactive)) return true;
            return false;
        }

        internal static void AddTicker(Component c)
        {
            if (c.m_Ticking) return;
            c.m_Ticking = true;
            s_Tickers.Add(c);
        }

        // ---- destroy ----

        internal static void Destroy(UObject obj)
        {
            if (UObject.IsNull(obj) || obj.m_Placeholder) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (obj.m_IsAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + ")."); return; }
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        static void RunDestroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                UObject[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (UObject obj in batch) DestroyNow(obj);
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_Invokes.RemoveAll(i => i.Target.m_Destroyed);
            }
        }

        static void DestroyNow(UObject obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                go.m_Dying = true;
                Refresh(go);
                List<GameObject> all = new List<GameObject>();
                Subtree(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
                Detach(go.m_Transform);
                foreach (GameObject g in Subtree(go, new List<GameObject>()))
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) MarkDestroyed(c);
                }
            }
            else if (obj is Component comp)
            {
                comp.m_Dying = true;
                RefreshComponent(comp);
                if (comp is MonoBehaviour mb && mb.m_Awoken) Send(mb, "OnDestroy");
                comp.m_GameObject.m_Components.Remove(comp);
                MarkDestroyed(comp);
            }
            else obj.m_Destroyed = true;
        }

        static void MarkDestroyed(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb && mb.m_CoroutineCount > 0) StopCoroutines(mb);
        }

        internal static List<GameObject> Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Subtree(child.m_GameObject, into);
            return into;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed || owner.m_Dying || !owner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            owner.m_CoroutineCount++;
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            object current;
            try
            {
                if (!co.m_Routine.MoveNext()) { Finish(co, true); return; }
                current = co.m_Routine.Current;
            }
            catch (Exception ex) { Report(ex); Finish(co, true); return; }
            if (co.m_Done) return;
            co.m_Wait = current;
            co.m_Frame = s_Frame;
            co.m_EndOfFrame = current is WaitForEndOfFrame;
            if (current is WaitForSeconds w) co.m_ResumeAt = s_Time + w.m_Seconds;
            else if (current is IEnumerator nested)
                co.m_Wait = StartCoroutine(co.m_Owner, nested);
        }

        static void Finish(Coroutine co, bool resumeWaiters)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_CoroutineCount--;
            if (!resumeWaiters) return;
            foreach (Coroutine waiter in s_Coroutines.ToArray())
                if (!waiter.m_Done && ReferenceEquals(waiter.m_Wait, co) && waiter.m_Frame < s_Frame && OwnerLive(waiter)) Advance(waiter);
        }

        static bool OwnerLive(Coroutine co) { return !co.m_Owner.m_Destroyed && !co.m_Owner.m_Dying && co.m_Owner.m_GameObject.IsLive; }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (!co.m_Done && ReferenceEquals(co.m_Owner, owner)) Finish(co, false);
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_Frame >= s_Frame) return false;
            object w = co.m_Wait;
            if (w is WaitForSeconds) return s_Time >= co.m_ResumeAt;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.m_Done;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_EndOfFrame) continue;
                if (!OwnerLive(co)) { Finish(co, false); continue; }
                if (Ready(co)) Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void RunEndOfFrame()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !co.m_EndOfFrame) continue;
                if (!OwnerLive(co)) { Finish(co, false); continue; }
                co.m_EndOfFrame = false;
                Advance(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void QueueJavaMessage(string objectName, string method, string message)
        {
            s_JavaMessages.Add((objectName, method, message));
        }

        // UnitySendMessage's messages, in the order sent, each to the first active object of its name.
        static void RunJavaMessages()
        {
            var messages = s_JavaMessages.ToArray();
            s_JavaMessages.Clear();
            foreach (var m in messages)
            {
                GameObject target = null;
                foreach (GameObject root in s_Roots.ToArray())
                    target = target ?? Subtree(root, new List<GameObject>()).Find(g => g.m_ObjectName == m.Object && g.activeInHierarchy && !g.m_Destroyed);
                if (target != null) SendMessage(target, m.Method, m.Message, true, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Invoke(MonoBehaviour target, string name, float delay)
        {
            MethodInfo m = FindMessage(target.GetType(), name, 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called."); return; }
            s_Invokes.Add(new PendingInvoke { Target = target, Method = m, Due = s_Time + Math.Max(0f, delay), Frame = s_Frame });
        }

        static void RunInvokes()
        {
            List<PendingInvoke> due = s_Invokes.FindAll(i => i.Frame < s_Frame && i.Due <= s_Time);
            if (due.Count == 0) return;
            s_Invokes.RemoveAll(i => i.Frame < s_Frame && i.Due <= s_Time);
            due.Sort((a, b) => a.Due.CompareTo(b.Due));
            foreach (PendingInvoke i in due)
                if (!i.Target.m_Destroyed) Call(i.Target, i.Method, null);
        }

        // ---- the frame ----

        internal static void Step(float seconds)
        {
            if (s_InFrame) throw new InvalidOperationException("Player.Step called from inside a frame");
            if (s_Stopped) return;
            s_InFrame = true;
            try
            {
                s_Frame++;
                s_UnscaledDeltaTime = seconds;
                // Delta time here is the step length times the time scale, with no cap. Unity
                // clamps Time.deltaTime to Time.maximumDeltaTime.
                s_DeltaTime = seconds * s_TimeScale;
                s_Time += s_DeltaTime;
                s_Realtime += seconds;
                s_KeysDown.Clear();
                s_KeysDown.UnionWith(s_KeysQueued);
                s_KeysQueued.Clear();
                RunJavaMessages();

                MonoBehaviour[] starts = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour b in starts)
                {
                    if (b.m_Destroyed || b.m_Started || !b.m_EnabledState) continue;
                    b.m_Started = true;
                    Send(b, "Start");
                }

                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                    if (b.m_Started && b.m_EnabledState && !b.m_Destroyed) Send(b, "Update");

                RunCoroutines();
                RunInvokes();

                foreach (Component c in s_Tickers.ToArray())
                {
                    bool keep = false;
                    if (!c.m_Destroyed)
                    {
                        try { keep = c.EngineTick(s_DeltaTime, s_UnscaledDeltaTime); }
                        catch (Exception ex) { Report(ex); }
                    }
                    if (!keep) { c.m_Ticking = false; s_Tickers.Remove(c); }
                }

                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                    if (b.m_Started && b.m_EnabledState && !b.m_Destroyed) Send(b, "LateUpdate");

                RunEndOfFrame();
                RunDestroys();
            }
            finally
            {
                s_InFrame = false;
                s_KeysDown.Clear();
            }
        }

        // Drops every scene object and all pending work without sending messages.
        internal static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (GameObject g in Subtree(root, new List<GameObject>()))
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            foreach (Component c in s_Tickers) c.m_Ticking = false;
            s_Tickers.Clear();
            s_DestroyQueue.Clear();
            s_JavaMessages.Clear();
            s_Time = s_Realtime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_Frame = 0;
            s_Stopped = false;
            s_KeysDown.Clear();
            s_KeysQueued.Clear();
        }
    }
}
