/*
 * Declares the result of an app request, which carries its request ID and the ids it was sent to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }
}
