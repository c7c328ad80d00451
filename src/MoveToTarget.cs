/*
 * Moves this object toward a target given to SetTarget, then clears m_StartToMove and invokes the
 * optional callback once on arrival. m_SpeedInTime chooses between speed-based stepping with
 * MoveTowards and a timed Lerp from the start position. Both modes use unscaled time, so movement
 * continues while the game is paused. OnApplicationFocus adds time spent out of focus to the timer
 * that the timed mode reads.
 */
using System;
using UnityEngine;

public class MoveToTarget : MonoBehaviour {
	public float m_MovingSpeed;
	public bool m_SpeedInTime;
	public bool m_StartToMove;

	private Transform m_Transform;

	private Vector3 m_InitialPos;
	private Vector3 m_Target;
	private float m_Speed;
	private float m_Timer;
	private float m_TimeSuspended;
	private float m_TimeOfSuspension;
	[SerializeField] public bool m_UseEaseIn = true; //the way we move the target, if true than the speed of the target will grow over time, if false the target will move with the same speed

	private Action m_Callback;

	void Awake() {
		m_Transform = transform;
	}

	void Update() {
		if (m_StartToMove) {
			if (!m_SpeedInTime) {
				if (m_UseEaseIn) {
					// Ease-in: m_Speed grows by m_MovingSpeed each second and is used as the
					// distance per frame, so steps lengthen the longer the move lasts.
					m_Speed += m_MovingSpeed * Time.unscaledDeltaTime;
					m_Transform.position = Vector3.MoveTowards(m_Transform.position, m_Target, m_Speed);
				} else {
					m_Transform.position = Vector3.MoveTowards(m_Transform.position, m_Target, m_MovingSpeed * Time.unscaledDeltaTime);
				}
			} else {
				m_Timer += Time.unscaledDeltaTime;
				// Here m_MovingSpeed is a duration: with 2, one second in puts the object halfway,
				// and Lerp clamps at 1 so it ends exactly on the target.
				m_Transform.position = Vector3.Lerp(m_InitialPos, m_Target, m_Timer / m_MovingSpeed);
			}
			
			if (m_Transform.position == m_Target) {
				m_StartToMove = false;
				if (m_Callback != null)
					m_Callback.Invoke();
			}
		}
	}

	public void SetTarget(Transform i_Target, Action i_Callback = null) {
		// Resetting speed, timer and start position makes each call restart the move from wherever
		// the object currently is.
		m_Speed = 0;
		m_InitialPos = m_Transform.position;
		m_Target = i_Target.position;
		m_StartToMove = true;
		m_Timer = 0.0f;
		m_Callback = i_Callback;
	}

	public void SetTarget(Vector2 i_Position, Action i_Callback = null) {
		m_Speed = 0;
		m_InitialPos = m_Transform.position;
		m_Target = i_Position;
		m_StartToMove = true;
		m_Timer = 0.0f;
		m_Callback = i_Callback;
	}

	private void OnApplicationFocus(bool i_FocusStatus) {
		if(Time.timeScale != 0)
		{
			if (!i_FocusStatus && m_StartToMove) {
				m_TimeOfSuspension = (float)DateTime.Now.TimeOfDay.TotalSeconds;
			}
			else if (i_FocusStatus && m_StartToMove) {
				m_TimeSuspended = (float)DateTime.Now.TimeOfDay.TotalSeconds - m_TimeOfSuspension;
				if (m_TimeSuspended < 0)
					m_TimeSuspended += 86400;
				m_Timer = Mathf.Clamp(m_Timer + m_TimeSuspended, 0, 100);
			}
		}
	}
}
