/*
 * Destroys its GameObject once a countdown set in the inspector runs out.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    [SerializeField]
    float m_Timer = 0.0f;

    void Update()
    {
        // A timer of zero never counts down.
        if(m_Timer != 0.0f)
        {
            m_Timer -= Time.deltaTime;
            if(m_Timer <= 0.0f)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
