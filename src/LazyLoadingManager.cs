/*
 * Caches event textures by asset ID and lets many callers wait on a single load. A null entry in
 * m_AssetsLoaded marks a load in progress, and requests made during it are queued in
 * m_AssetLoadedCallback. The first request creates a "LazyLoader" object under the given parent
 * and starts EventManager's loading coroutine. OnAssetLoaded then destroys that loader, stores the
 * texture and flushes the queue. CleanAssets destroys every cached texture and drops all pending
 * callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class LazyLoadingManager : Singleton<LazyLoadingManager>
{
    private Dictionary<string, Texture2D> m_AssetsLoaded = new Dictionary<string, Texture2D>();
    private Dictionary<string, List<System.Action<string, Texture2D>>> m_AssetLoadedCallback = new Dictionary<string, List<System.Action<string, Texture2D>>>();


    /// <summary>
    /// Pending callbacks are dropped too; when a load that was in flight finishes, OnAssetLoaded
    /// adds its entry again.
    /// </summary>
    public void CleanAssets()
    {
        foreach (KeyValuePair<string,Texture2D> eventTexture in m_AssetsLoaded)
        {
            Destroy(eventTexture.Value);
        }
        m_AssetsLoaded.Clear();
        m_AssetLoadedCallback.Clear();
    }

    public void LoadAsset(Transform parent, string i_AssetID, System.Action<string, Texture2D> callback)
    {
        // Three cases: loading in progress (queue the callback), already loaded (answer at once),
        // or unknown (queue the callback and start a load).
        if (m_AssetsLoaded.ContainsKey(i_AssetID))
        {
            if (m_AssetsLoaded[i_AssetID] == null)
            {
                if(m_AssetLoadedCallback.ContainsKey(i_AssetID))
                    m_AssetLoadedCallback[i_AssetID].Add(callback);
                else
                {
                    List<System.Action<string, Texture2D>> callbackGroup = new List<System.Action<string, Texture2D>>();
                    callbackGroup.Add(callback);
                    m_AssetLoadedCallback.Add(i_AssetID, callbackGroup);
                }
            }
            else
            {
                // Any callbacks still queued for a loaded asset are flushed first, then this
                // caller is answered directly.
                if(m_AssetLoadedCallback.ContainsKey(i_AssetID))
                {
                    if(m_AssetLoadedCallback[i_AssetID] != null)
                    {
                        CallCallbacks(i_AssetID);
                    }
                }
                if (callback != null)
                    callback(i_AssetID, m_AssetsLoaded[i_AssetID]);
            }
        }
        else
        {
            if(!m_AssetLoadedCallback.ContainsKey(i_AssetID))
            {
                List<System.Action<string, Texture2D>> callbackGroup = new List<System.Action<string, Texture2D>>();
                callbackGroup.Add(callback);
                m_AssetLoadedCallback.Add(i_AssetID, callbackGroup);
            }
            else
            {
                m_AssetLoadedCallback[i_AssetID].Add(callback);
            }

            GameObject loader = CreateLazyLoadingAsset(parent);
            StartCoroutine(Singleton<EventManager>.Instance.LoadSingleEventGraphic(i_AssetID, loader, OnAssetLoaded));
            // The null placeholder tells later calls that this ID is already being loaded.
            m_AssetsLoaded.Add(i_AssetID, null);
        }
    }

    /// <summary>
    /// Invokes each non-null queued callback with the cached texture, then replaces the list with
    /// an empty one so each callback fires only once.
    /// </summary>
    void CallCallbacks(string i_AssetID)
    {
        foreach (var actionCallback in m_AssetLoadedCallback[i_AssetID])
        {
            if (actionCallback != null)
                actionCallback(i_AssetID, m_AssetsLoaded[i_AssetID]);
        }
        m_AssetLoadedCallback[i_AssetID] = new List<System.Action<string, Texture2D>>();
    }

    #region Asset Loading
    private void OnAssetLoaded(string i_AssetID, GameObject i_Loader, Texture2D i_Texture)
	{
        // The loader object only exists while the load runs, so it is destroyed as soon as a
        // result arrives.
        Destroy(i_Loader);
        if (!m_AssetsLoaded.ContainsKey(i_AssetID))
            m_AssetsLoaded.Add(i_AssetID, null);

        m_AssetsLoaded[i_AssetID] = i_Texture;
        if (m_AssetLoadedCallback.ContainsKey(i_AssetID))
            if (m_AssetsLoaded.ContainsKey(i_AssetID))
                if (m_AssetLoadedCallback[i_AssetID] != null)
                {
                    CallCallbacks(i_AssetID);
                }
    }
    #endregion

    /// <summary>
    /// Places the loader at the parent's origin with unit scale, so it shows where the texture will
    /// appear.
    /// </summary>
    private GameObject CreateLazyLoadingAsset(Transform i_Parent)
    {
        var loaderPrefab = Resources.Load<GameObject>("LazyLoader");
        var loader = GameObject.Instantiate<GameObject>(loaderPrefab);
        loader.transform.SetParent(i_Parent);
        loader.transform.localScale = Vector3.one;
        loader.transform.localPosition = Vector3.zero;
        loader.SetActive(true);

        return loader;
    }
}
