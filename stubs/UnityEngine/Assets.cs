// Part of the stand-in for Unity: assets (Resources from plain files, TextAsset; no asset bundles, no scenes).
using System;
using System.Text;
using EngineRuntime;

namespace UnityEngine
{
    // Resources/<path>.json is a prefab (see EngineRuntime/PrefabLoader.cs), <path>.png a blank Sprite or Texture2D,
    // <path>.wav/.ogg/.mp3 a blank AudioClip, any other <path>.<ext> a TextAsset. Loaded once per path and type.
    public static class Resources
    {
        public static Object Load(string path) { return Assets.Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Assets.Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance) { return Assets.Load(path, systemTypeInstance); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
    }

    public sealed class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
        public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    // Never made here: every bundle load fails before one exists.
    public sealed class AssetBundle : Object
    {
        AssetBundle() { }

        public Object mainAsset { get { return null; } }
        public Object LoadAsset(string name, Type type) { return null; }
        public string[] GetAllScenePaths() { return new string[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class AssetBundleManifest : Object
    {
        AssetBundleManifest() { }

        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
        public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    // There are no scenes: loading one is done at once and changes nothing.
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return new AsyncOperation(true); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return new AsyncOperation(true); }
    }
}
