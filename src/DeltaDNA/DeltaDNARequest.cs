using UnityEngine;

namespace DeltaDNA
{
    /// <summary>A delegate for the response called after a successfull engagement.</summary>
    /// <param name="response">Response from the server.</param>
    /// <param name="statusCode">HTTP status code returned by the server.</param> 
    /// <param name="error">Description of the error that occurred (if any).</param>
    public delegate void EngageResponse( string response, int statusCode, string error );
}
