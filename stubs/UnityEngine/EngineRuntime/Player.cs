// Part of the stand-in for Unity: what only the start (host/) and the tests use: run frames, tap an object by name, press back, read the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace EngineRuntime
{
    public static class Player
    {
        const float TapFrame = 1f / 30f;

        static string s_PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        // Application.persistentDataPath; PlayerPrefs.json lives there.
        public static string PersistentDataPath
        {
            get { return s_PersistentDataPath; }
            set { s_PersistentDataPath = Path.GetFullPath(value); Directory.CreateDirectory(s_PersistentDataPath); PlayerPrefs.Reload(); }
        }

        // Where Resources.Load reads.
        public static string ResourcesPath { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Application.internetReachability is NotReachable while true; starts true when JEOPARDY_OFFLINE=1.
        public static bool Offline { get; set; } = Environment.GetEnvironmentVariable("JEOPARDY_OFFLINE") == "1";

        // The deeplink of the push the phone was opened from (JEOPARDY_PUSH), or null; the Swrve stand-in hands it on.
        public static string Push { get; set; } = Environment.GetEnvironmentVariable("JEOPARDY_PUSH");

        public static bool QuitRequested { get; set; }                      // set by Application.Quit
        public static List<string> OpenedUrls { get; } = new List<string>();  // Application.OpenURL appends
        public static List<Exception> Errors { get; } = new List<Exception>();   // thrown by script callbacks, caught by the loop

        public static IReadOnlyList<GameObject> SceneRoots { get { return Loop.s_Roots.ToArray(); } }

        // One frame of that many seconds (Time.deltaTime is that times Time.timeScale).
        public static void Step(float seconds) { Loop.Step(seconds); }

        // Frames of 'step' seconds until 'seconds' of unscaled time have passed.
        public static void Run(float seconds, float step = 1f / 30f)
        {
            if (step <= 0f) throw new ArgumentOutOfRangeException("step");
            double left = seconds;
            while (left > 1e-6 && !Loop.s_Stopped)
            {
                float dt = (float)Math.Min(step, left);
                Step(dt);
                left -= dt;
            }
        }

        // Taps the topmost active object of that name that has a pointer handler (or the nth of them in screen order, from 1),
        // as the EventSystem does, then runs a frame; the tap lands at that fraction of the object's width (0 its left edge).
        public static bool Click(string name, float across = 0.5f, int nth = 0)
        {
            List<GameObject> targets = new List<GameObject>();
            foreach (GameObject root in Loop.s_Roots.ToArray())
                foreach (GameObject g in Loop.Subtree(root, new List<GameObject>()))
                    if (g.m_ObjectName == name && IsTappable(g)) targets.Add(g);
            if (targets.Count == 0 || nth > targets.Count) return false;
            GameObject target = targets[nth > 0 ? nth - 1 : targets.Count - 1];
            RectTransform rect = target.transform as RectTransform;
            PointerEventData data = new PointerEventData();
            data.position = data.pressPosition = new Vector2(across * (rect != null ? rect.rect.width : 0f), 0f);
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Send<IPointerExitHandler>(target, h => h.OnPointerExit(data));
            Step(TapFrame);
            return true;
        }

        // The phone's back key: Input.GetKeyDown(KeyCode.Escape) is true during the frame this runs.
        public static void PressBack()
        {
            Loop.s_KeysQueued.Add(KeyCode.Escape);
            Step(TapFrame);
        }

        // The non-empty texts of the active, enabled Text and TMP_Text components under root (root included), depth first.
        public static List<string> Texts(GameObject root)
        {
            List<string> texts = new List<string>();
            if (root != null) CollectTexts(root, texts);
            return texts;
        }

        // The names of the active objects under root (root included) that Click can tap.
        public static List<string> Buttons(GameObject root)
        {
            List<string> names = new List<string>();
            if (root == null) return names;
            foreach (GameObject g in Loop.Subtree(root, new List<GameObject>()))
                if (IsTappable(g)) names.Add(g.m_ObjectName);
            return names;
        }

        // Sends OnApplicationQuit to every script; later frames do nothing until Reset.
        public static void Quit()
        {
            Loop.SendToAll("OnApplicationQuit", null);
            Loop.s_Stopped = true;
        }

        // For tests: drops every scene object (no messages) and all pending work; time, caches and logs start over.
        public static void Reset()
        {
            Loop.Reset();
            Assets.Clear();
            Errors.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            PlayerPrefs.Reload();
        }

        static bool IsTappable(GameObject g)
        {
            if (g.m_Destroyed || !g.activeInHierarchy) return false;
            foreach (Component c in g.m_Components)
                if ((c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler) && Receives(c)) return true;
            return false;
        }

        static bool Receives(Component c) { return !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled); }

        static void Send<T>(GameObject g, Action<T> call) where T : class
        {
            foreach (Component c in g.m_Components.ToArray())
            {
                T handler = c as T;
                if (handler == null || !Receives(c)) continue;
                try { call(handler); }
                catch (Exception ex) { Loop.Report(ex); }
            }
        }

        static void CollectTexts(GameObject g, List<string> into)
        {
            if (g.m_Destroyed || !g.activeInHierarchy) return;
            foreach (Component c in g.m_Components)
            {
                string text = null;
                if (c is Text t && t.enabled && !t.m_Destroyed) text = t.text;
                else if (c is TMP_Text tmp && tmp.enabled && !tmp.m_Destroyed) text = tmp.text;
                if (!string.IsNullOrEmpty(text)) into.Add(text);
            }
            foreach (Transform child in g.m_Transform.m_Children) CollectTexts(child.m_GameObject, into);
        }
    }
}
