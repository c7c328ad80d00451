/*
 * Copies the camera's rotation onto the listed objects, or onto this object when the list is
 * empty, so they face the same way as the view. Does nothing without a camera.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    public Camera m_Camera;
    public GameObject[] m_GameObjects;

    public void LookAtCamera()
    {
        if (m_Camera == null)
        {
            return;
        }
        if (m_GameObjects.Length > 0)
        {
            foreach (GameObject go in m_GameObjects)
            {
                // Copies orientation rather than aiming at the camera position, so all targets
                // stay parallel to the view plane.
                go.transform.rotation = m_Camera.transform.rotation;
            }
        }
        else
        {
            transform.rotation = m_Camera.transform.rotation;
        }
    }
}
