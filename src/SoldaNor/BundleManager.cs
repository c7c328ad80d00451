/*
 * Downloads a named asset bundle from either the production or the staging base address, through
 * Unity's cache keyed by m_Version. It then hands an instance of the bundle's main asset to a
 * callback. Loading runs as a coroutine on this singleton, so the callback fires on a later frame.
 */
using System.Collections;
using UnityEngine;

namespace SoldaNor
{
    public class BundleManager : Singleton<BundleManager>
    {
        public delegate void BundleLoaded(GameObject i_AssetBundle);

        public bool m_UseProductionServer;
        public string m_ServerProductionName = string.Empty;
        public string m_ServerStagingName = string.Empty;
        public int m_Version = 1;

        public void LoadBundle(string i_BundleName, BundleLoaded i_Callback)
        {
            StartCoroutine(Load(i_BundleName, i_Callback));
        }

        private IEnumerator Load(string i_BundleName, BundleLoaded i_Callback)
        {
            // The address is base + "/" + name + ".unity3d". Raising m_Version makes the cache
            // fetch the bundle again instead of reusing its stored copy.
            WWW www = WWW.LoadFromCacheOrDownload((m_UseProductionServer ? m_ServerProductionName : m_ServerStagingName) + "/" + i_BundleName + ".unity3d", m_Version);

            yield return www;

            if (www.error != null)
            {
                if (i_Callback != null)
                {
                    // On a download error, the callback receives null.
                    i_Callback(null);
                }
            }
            else
            {
                GameObject l_GameObject = www.assetBundle.mainAsset as GameObject;
                if (i_Callback != null)
                {
                    i_Callback(Instantiate(l_GameObject));
                }
                // Unloading with false frees the bundle data but keeps the instantiated object and
                // the assets it uses.
                www.assetBundle.Unload(false);
            }
        }
    }
}
