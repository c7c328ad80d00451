/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace QuaneVex
{
    public class DebugMemory : MonoBehaviour
    {

    }
}
