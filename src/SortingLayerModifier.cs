/*
 * Applies the chosen sorting layer and order to this object's Renderer each time it is enabled.
 */
using UnityEngine;

public class SortingLayerModifier : MonoBehaviour
{
    [SortingLayer]
    public string m_SortingLayer;
    public int m_OrderInLayer;

    private void OnEnable()
    {
        GetComponent<Renderer>().sortingLayerName = m_SortingLayer;
        GetComponent<Renderer>().sortingOrder = m_OrderInLayer;
    }
}
