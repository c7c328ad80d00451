/// <summary>
/// Loads assetbundles and provides a cache for managing dependencies.
/// </summary>
public class AssetBundleManager : Singleton<AssetBundleManager>
{
    /// <summary>
    /// AssetBundle watcher.
    /// </summary>
    private class LoadedAssetBundle
    {
        /// <summary>
        /// The loaded bundle, or null while the entry is only a placeholder whose download is still
        /// running.
        /// </summary>
        public UnityEngine.AssetBundle m_AssetBundle;
        /// <summary>
        /// Number of outstanding loads; UnLoadAssetBundleCoroutine unloads the bundle only when
        /// this falls to zero. A new entry starts at 1 for the load that created it, and each later
        /// load of a cached name adds 1.
        /// </summary>
        public int m_ReferencedCount;
        /// <summary>
        /// Set only after a successful download; coroutines that find an existing entry wait on
        /// this flag before touching m_AssetBundle.
        /// </summary>
        public bool m_IsLoaded;
        public LoadedAssetBundle(UnityEngine.AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
            m_IsLoaded = false;
        }
    }

    /// <summary>
    /// None loads only the bundle; Scene also loads the first scene in the bundle once it is ready.
    /// No shown caller passes Asset.
    /// </summary>
    private enum KindAsset { None, Asset, Scene }

    /// <summary>
    /// Reports a request's outcome: the bundle, true and an empty message on success, or null,
    /// false and an error text on failure.
    /// </summary>
    public delegate void LoadingBundleCallBack(string i_BundleName, UnityEngine.AssetBundle i_AssetBundle, bool i_IsLoaded, string i_ErrorMessage);

    /// <summary>
    /// Variants which is used to define the active AssetBundles. Set it in inspector.
    /// </summary>
    public string[] bundleVariants;
    /// <summary>
    /// Gate held by a top-level load from WaitLoadBundleCoroutine until its dependencies are
    /// handled, so top-level loads start one at a time; unloads also wait for it.
    /// </summary>
    private bool m_IsLoadingName;
    /// <summary>
    /// Set while UnLoadAssetBundleCoroutine changes a reference count; new loads and unloads wait
    /// until it clears.
    /// </summary>
    private bool m_IsUnloadName;
    /// <summary>
    /// While set, WaitLoadBundleCoroutine drops requests instead of starting them.
    /// </summary>
    private bool m_IsUnloadAll;
    /// <summary>
    /// Base URL ending in the platform folder; each bundle's URL is this plus the bundle name.
    /// </summary>
    private string pathToBundles;

    /// <summary>
    /// The AssetBundleManifest object which can be used to load the dependecies and check suitable assetBundle variants.
    /// </summary>
    private UnityEngine.AssetBundleManifest manifest;

    /// <summary>
    /// Setup your platform here.
    /// </summary>
    private string platform;
    /// <summary>
    /// Cached AssetBundles.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, LoadedAssetBundle> bundles = new System.Collections.Generic.Dictionary<string, LoadedAssetBundle>();

    public bool isReady
    {
        // ReferenceEquals skips Unity's overloaded null check, so this becomes true as soon as
        // LoadManifest assigns a manifest reference.
        get { return !object.ReferenceEquals(manifest, null); }
    }

    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();

        platform = "Android";
        pathToBundles = "file:///" + UnityEngine.Application.dataPath + "/../AssetBundles/";
        pathToBundles = pathToBundles + platform + "/";
        // Loads start only after this coroutine assigns manifest, because WaitLoadBundleCoroutine
        // polls for it.
        StartCoroutine("LoadManifest");
    }

    System.Collections.IEnumerator LoadManifest()
    {
        // The manifest is read from a bundle named after the platform folder, so the URL ends in
        // Android/Android.
        using (UnityEngine.WWW www = new UnityEngine.WWW(pathToBundles + platform))
        {
            yield return www;

            // On a download error manifest stays null, so isReady stays false and every queued
            // load keeps waiting.
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            manifest = (UnityEngine.AssetBundleManifest)www.assetBundle.LoadAsset("AssetBundleManifest", typeof(UnityEngine.AssetBundleManifest));
            yield return null;
            // Unload(false) releases the bundle but keeps the manifest object already taken from
            // it.
            www.assetBundle.Unload(false);
        }
    }

    /// <summary>
    /// Waits for an existing entry to finish loading and hands its bundle to the callback without
    /// changing the reference count. A name with no entry is reported at once as not existing.
    /// </summary>
    System.Collections.IEnumerator GetMyAssetBundle(string bundleName, LoadingBundleCallBack i_MyCallBack = null)
    {
        if (bundles.ContainsKey(bundleName))
        {
            while (!bundles[bundleName].m_IsLoaded)
            {
                yield return null;
            }
            if (i_MyCallBack != null)
            {
                i_MyCallBack(bundleName, bundles[bundleName].m_AssetBundle, true, string.Empty);
            }
            yield break;
        }
        if (i_MyCallBack != null)
        {
            i_MyCallBack(bundleName, null, false, bundleName + " not exist");
        }
    }
    /// <summary>
    /// Returns an asset bundle that was previously loaded via LoadAssetBundle
    /// </summary>
    /// <param name="bundleName"></param>
    /// <returns></returns>
    public UnityEngine.AssetBundle GetAssetBundle(string bundleName)
    {
        // Non-blocking lookup: it gives null both for unknown names and for entries whose download
        // has not finished.
        if (bundles.ContainsKey(bundleName))
        {
            if (bundles[bundleName].m_IsLoaded == true)
                return bundles[bundleName].m_AssetBundle;
            else return null;
        }
        return null;
    }

    public void GetAssetBundle(string bundleName, LoadingBundleCallBack myCallBack = null)
    {
        StartCoroutine(GetMyAssetBundle(bundleName, myCallBack));
    }

    public void UnLoadAssetBundle(string bundleName)
    {
        StartCoroutine(UnLoadAssetBundleCoroutine(bundleName));
    }

    public void UnLoadAllAssetBundle(string bundleName)
    {
        StartCoroutine(UnLoadAllAssetBundleCoroutine());
    }

    /// <summary>
    /// Loads the bundle and then its first scene, replacing the open scenes unless isAdditive is
    /// true.
    /// </summary>
    public void LoadAssetBundleScene(string bundleName, bool isAdditive = false, LoadingBundleCallBack myCallBack = null)
    {
        StartCoroutine(WaitLoadBundleCoroutine(bundleName, null, 0, KindAsset.Scene, isAdditive, myCallBack));
    }
    public void LoadAssetBundle(string bundleName, LoadingBundleCallBack myCallBack = null)
    {
        StartCoroutine(WaitLoadBundleCoroutine(bundleName, null, 0, KindAsset.None, false, myCallBack));
    }

    System.Collections.IEnumerator WaitLoadBundleCoroutine(string bundleName, string assetName, int i_Count, KindAsset i_KindAsset, bool isAdditive, LoadingBundleCallBack i_MyCallBack = null)
    {
        // Serializes top-level requests: it waits until the manifest exists and no other top-level
        // load or unload holds its flag.
        while (manifest == null || m_IsLoadingName || m_IsUnloadName)
        {
            yield return null;
        }

        if (m_IsUnloadAll == true)
            yield break;
        // Taken here and released by LoadBundleCoroutine when i_Count is 0. The load runs as its
        // own coroutine, so this one ends right after starting it.
        m_IsLoadingName = true;

        StartCoroutine(LoadBundleCoroutine(bundleName, assetName, i_Count, i_KindAsset, isAdditive, i_MyCallBack));
    }

    /// <summary>
    /// i_Count is the recursion depth: 0 for the caller's request, higher for dependencies. Only
    /// depth 0 releases m_IsLoadingName.
    /// </summary>
    System.Collections.IEnumerator LoadBundleCoroutine(string bundleName, string assetName, int i_Count, KindAsset i_KindAsset, bool isAdditive, LoadingBundleCallBack i_MyCallBack = null)
    {
        // Cached path: wait for the download, add a reference, report success, release the gate at
        // depth 0, then load the scene if one was asked for.
        if (bundles.ContainsKey(bundleName))
        {
            // When AB is exsist
            while (!bundles[bundleName].m_IsLoaded)
            {
                yield return null;
            }
            bundles[bundleName].m_ReferencedCount++;
            if (i_MyCallBack != null)
            {
                i_MyCallBack(bundleName, bundles[bundleName].m_AssetBundle, true, string.Empty);
            }
            if (i_Count == 0)
                m_IsLoadingName = false;

            switch (i_KindAsset)
            {
                case KindAsset.Scene:
                    {
                        string[] paths = bundles[bundleName].m_AssetBundle.GetAllScenePaths();
                        // The scene name is the first path's file name up to its first dot, e.g.
                        // Assets/Scenes/Level1.unity gives Level1.
                        string[] levelName = System.IO.Path.GetFileName(paths[0]).Split(new char[] { '.' });
                        if (isAdditive == true)
                        {
                            // Stored in the static LoadingWindow.m_AsyncOperation, so code outside
                            // this coroutine can read the operation.
                            LoadingWindow.m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName[0], UnityEngine.SceneManagement.LoadSceneMode.Additive);
                            yield return LoadingWindow.m_AsyncOperation;
                        }
                        else
                        {
                            LoadingWindow.m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName[0]);
                            yield return LoadingWindow.m_AsyncOperation;
                        }

                        break;
                    }
                default:
                    break;
            }
            yield break;
        }
        // The placeholder entry is registered before any yield. Concurrent requests for the same
        // name then take the cached path and wait on m_IsLoaded instead of downloading twice.
        bundles.Add(bundleName, new LoadedAssetBundle(null));
        string[] dependencies = manifest.GetAllDependencies(bundleName);
        for (int i = 0; i < dependencies.Length; i++)
        {
            // Each dependency is loaded, or has its count raised if already cached, one after
            // another before this bundle downloads. Depth i_Count + 1 keeps them from releasing
            // the gate.
            yield return StartCoroutine(LoadBundleCoroutine(dependencies[i], null, i_Count + 1, KindAsset.None, false, null));
        }

        string requestedName = bundleName;
        // The download uses the remapped variant name, while the dictionary entry stays under the
        // requested name; callbacks receive the remapped name.
        bundleName = RemapVariantName(bundleName);

        // Now download the assetbundle.
        string url = pathToBundles + bundleName;

        // The gate is released after dependencies and before the download, so the next top-level
        // request can begin while this one downloads.
        if (i_Count == 0)
            m_IsLoadingName = false;

        // LoadFromCacheOrDownload reuses Unity's cached copy for this URL when the manifest hash
        // matches and downloads again otherwise.
        using (UnityEngine.WWW www = UnityEngine.WWW.LoadFromCacheOrDownload(url, manifest.GetAssetBundleHash(bundleName)))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                if (i_MyCallBack != null)
                {
                    i_MyCallBack(bundleName, null, false, www.error);
                }
                // On failure the placeholder is removed, so a later request starts over.
                bundles.Remove(requestedName);
                yield break;
            }

            bundles[requestedName].m_AssetBundle = www.assetBundle;
            bundles[requestedName].m_IsLoaded = true;

            switch (i_KindAsset)
            {
                case KindAsset.Scene:
                    {
                        string[] paths = www.assetBundle.GetAllScenePaths();
                        string[] levelName = System.IO.Path.GetFileName(paths[0]).Split(new char[] { '.' });
                        if (isAdditive == true)
                        {
                            LoadingWindow.m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName[0], UnityEngine.SceneManagement.LoadSceneMode.Additive);
                            yield return LoadingWindow.m_AsyncOperation;
                        }
                        else
                        {
                            LoadingWindow.m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName[0]);
                            yield return LoadingWindow.m_AsyncOperation;
                        }

                        break;
                    }
                default:
                    break;
            }
            if (i_MyCallBack != null)
            {
                i_MyCallBack(bundleName, www.assetBundle, true, string.Empty);
            }
        }
    }

    /// <summary>
    /// Waits until no load or unload holds its flag, then drops one reference. Names with no entry
    /// are ignored.
    /// </summary>
    System.Collections.IEnumerator UnLoadAssetBundleCoroutine(string bundleName)
    {
        while (m_IsUnloadName || m_IsLoadingName)
        {
            yield return null;
        }

        if (bundles.ContainsKey(bundleName))
        {
            m_IsUnloadName = true;
            // The entry may still be a placeholder, so this waits for its download before touching
            // the bundle.
            while (m_IsLoadingName || bundles[bundleName].m_IsLoaded == false)
            {
                yield return null;
            }

            LoadedAssetBundle bundle = bundles[bundleName];
            // Only this name's count changes; dependencies keep their own entries and counts. At
            // zero, Unload(false) leaves assets already taken from the bundle in memory.
            if (--bundle.m_ReferencedCount == 0)
            {
                bundles[bundleName].m_AssetBundle.Unload(false);
                bundles.Remove(bundleName);
            }
            m_IsUnloadName = false;
        }
    }

    System.Collections.IEnumerator UnLoadAllAssetBundleCoroutine()
    {
        // Blocks new top-level loads for the whole pass.
        m_IsUnloadAll = true;
        foreach (System.Collections.Generic.KeyValuePair<string, LoadedAssetBundle> entry in bundles)
        {
            while (m_IsLoadingName || bundles[entry.Key].m_IsLoaded == false)
            {
                yield return null;
            }
            entry.Value.m_AssetBundle.Unload(false);
        }
        bundles.Clear();
        m_IsUnloadAll = false;
    }

    private void OnDisable()
    {
        // Unloads every cached bundle at once, without waiting for downloads or checking reference
        // counts.
        foreach (System.Collections.Generic.KeyValuePair<string, LoadedAssetBundle> entry in bundles)
        {
            entry.Value.m_AssetBundle.Unload(false);
        }
        bundles.Clear();
    }

    /// <summary>
    /// Picks the variant of a bundle that bundleVariants prefers. Names the manifest does not list
    /// as variant bundles come back unchanged.
    /// </summary>
    private string RemapVariantName(string assetBundleName)
    {
        string[] bundlesWithVariant = manifest.GetAllAssetBundlesWithVariant();

        // If the asset bundle doesn't have variant, simply return.
        if (System.Array.IndexOf(bundlesWithVariant, assetBundleName) < 0)
            return assetBundleName;

        // The text before the first dot is the base name, e.g. ui from ui.sd.
        string[] split = assetBundleName.Split(new char[] { '.' });

        string[] like = System.Array.FindAll(bundlesWithVariant, delegate (string element)
        {
            return element.StartsWith(split[0]);
        });
        // Variants are tried in bundleVariants order and the first that exists wins. With
        // bundleVariants {hd, sd} and bundles ui.sd and ui.hd, a request for ui.sd returns ui.hd.
        // If none matches, the requested name is returned.
        int index = -1;
        for (int i = 0; i < bundleVariants.Length; i++)
        {
            index = System.Array.IndexOf(like, split[0] + "." + bundleVariants[i]);
            if (index != -1)
                return like[index];
        }
        return assetBundleName;
    }
}
