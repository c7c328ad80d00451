/*
 * Declares the app link result interface, which exposes the URL, target URL, ref and extra data,
 * and the generic callback delegate that receives any result based on IResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }

    /// <typeparam name="T">Result type.</typeparam>
    public delegate void FacebookDelegate<T>( T result ) where T : IResult;
}
