using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// A delegate used in HideUnity calls.
    /// </summary>
    /// <param name="isUnityShown">Is game being shown.</param>
    public delegate void HideUnityDelegate( bool isUnityShown );

    /// <summary>
    /// The HTTP Method to use.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// Members take implicit values 0, 1, 2 in declared order, so reordering changes them.
        /// </summary>
        GET,
        POST,
        DELETE,
    }
}
