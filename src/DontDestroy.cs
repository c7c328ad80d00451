/*
 * Keeps this object across scene loads from its first Start.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
	void Start ()
    {
        DontDestroyOnLoad(this);
	}
}
