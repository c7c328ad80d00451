/*
 * In Awake, gives the attached Animation's default clip a random playback speed between m_MinSpeed
 * and m_MaxSpeed and, when enabled, a random start time within the clip's length.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationRandomStart : MonoBehaviour
{
	public float m_MinSpeed = 1.0f;
	public float m_MaxSpeed = 1.0f;
	public bool m_RandomFrameStart = true;

	void Awake()
	{
		float randomStartTime = Random.Range(0.0f, GetComponent<Animation>().clip.length);
		float randomSpeed = Random.Range(m_MinSpeed, m_MaxSpeed);

		GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = randomSpeed;
		if (m_RandomFrameStart)
		{
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = randomStartTime;

		}
	}
}
