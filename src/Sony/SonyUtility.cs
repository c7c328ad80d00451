/*
 * Creates one persistent runner object on the first Delay call and reuses it afterwards; each call
 * starts a coroutine on it that waits i_Seconds of scaled game time, then runs i_Action.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sony
{
	// Runs an action after a delay on the player loop.
	public class SonyUtility : MonoBehaviour
	{
		private static SonyUtility m_Runner;

		public static void Delay(float i_Seconds, Action i_Action)
		{
			if (m_Runner == null)
			{
				m_Runner = new GameObject("SonyUtility").AddComponent<SonyUtility>();
				DontDestroyOnLoad(m_Runner.gameObject);
			}
			m_Runner.StartCoroutine(DelayRoutine(i_Seconds, i_Action));
		}

		private static IEnumerator DelayRoutine(float i_Seconds, Action i_Action)
		{
			yield return new WaitForSeconds(i_Seconds);
			i_Action();
		}
	}
}
