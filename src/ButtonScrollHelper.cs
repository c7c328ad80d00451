/*
 * Turns a short drag that began on a pressed EventButton back into a pointer-up, so scrolling
 * content does not swallow a tap.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonScrollHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    Vector2 m_StartPos;

    public float m_MaxDistance = 150.0f;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_StartPos = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Squared distance is compared to m_MaxDistance directly, so the default 150 tolerates
        // movement of about 12.2 units.
        if (Vector2.SqrMagnitude(m_StartPos - eventData.position) < m_MaxDistance)  
        {
            // EventButton.OnPointerUp does nothing on a drag, so dragging is cleared first.
            eventData.dragging = false;
            if (EventButton.m_CurrentButton != null)
            {
                EventButton.m_CurrentButton.OnPointerUp(eventData);
            }
        }
    }
}
