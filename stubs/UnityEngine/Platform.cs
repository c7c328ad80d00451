// Part of the stand-in for Unity: the platform (Application, Input, SystemInfo, PlayerPrefs, Debug, Android bridge).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using EngineRuntime;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static NetworkReachability internetReachability
        {
            // Unity reports the device's real connection, but this stub derives it from
            // Player.Offline alone and never answers ReachableViaCarrierDataNetwork.
            get { return Player.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static string persistentDataPath
        {
            get { string p = Player.PersistentDataPath; Directory.CreateDirectory(p); return p; }
        }

        public static string dataPath { get { return Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory); } }

        /// <summary>
        /// Unity opens the URL in a browser, but this stub only records it in Player.OpenedUrls.
        /// </summary>
        public static void OpenURL(string url) { Player.OpenedUrls.Add(url); }
        /// <summary>
        /// Unity closes the player, but this stub only sets Player.QuitRequested.
        /// </summary>
        public static void Quit() { Player.QuitRequested = true; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This stub gives a fixed string, where Unity gives the real model.
        /// </summary>
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;

        // True during the one frame the start (Player.PressBack) pressed the key in.
        public static bool GetKeyDown(KeyCode key) { return Loop.s_KeysDown.Contains(key); }
    }

    // Kept in PlayerPrefs.json under Player.PersistentDataPath, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Player.PersistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values != null && s_LoadedFrom == path) return s_Values;
                s_Values = new Dictionary<string, int>();
                s_LoadedFrom = path;
                if (File.Exists(path))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        JsonElement ints;
                        if (doc.RootElement.TryGetProperty("int", out ints))
                            foreach (JsonProperty p in ints.EnumerateObject())
                                s_Values[p.Name] = p.Value.GetInt32();
                    }
                }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        static void Write()
        {
            Dictionary<string, Dictionary<string, int>> byKind = new Dictionary<string, Dictionary<string, int>> { { "int", s_Values } };
            Directory.CreateDirectory(Player.PersistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(byKind, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>
        /// Unity holds changes in memory until PlayerPrefs.Save or quit, but this stub rewrites the
        /// file on every SetInt.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Write(); }
    }

    // Writes to stderr: stdout is the start's screen.
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    // There is no Java here: a Java class is the stand-in class of the same full name (stubs/Billing holds the one plugin the
    // game calls); a class or method that has none answers null or default, nothing throws.
    public class AndroidJavaObject : IDisposable
    {
        Type m_Class;
        object m_Instance;

        public AndroidJavaObject(string className, params object[] args) { m_Class = Type.GetType(className); }
        AndroidJavaObject(object instance) { m_Instance = instance; m_Class = instance.GetType(); }

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Invoke<ReturnType>(m_Instance, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { CallStatic<object>(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Invoke<ReturnType>(null, methodName, args); }
        /// <summary>
        /// Unity releases the Java reference here, but this stub does nothing.
        /// </summary>
        public void Dispose() { }

        ReturnType Invoke<ReturnType>(object target, string methodName, object[] args)
        {
            System.Reflection.MethodInfo method = m_Class == null ? null : m_Class.GetMethod(methodName);
            if (method == null || method.IsStatic != (target == null)) return default(ReturnType);
            object result = method.Invoke(target, args);
            if (typeof(ReturnType) == typeof(AndroidJavaObject)) return result == null ? default(ReturnType) : (ReturnType)(object)new AndroidJavaObject(result);
            return result is ReturnType r ? r : default(ReturnType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace com.unity3d.player
{
    // The Java side's way back into the game: the message reaches the named object's scripts at the start of the next frame.
    public static class UnityPlayer
    {
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Loop.QueueJavaMessage(gameObjectName, methodName, message);
        }
    }
}
