using UnityEngine;

namespace DaltaZo
{
	// Base of every screen, popup and overlay: NONE until Init, INTRO, IDLE (opened), OUTRO, then removed.
	public class Window : MonoBehaviour
	{
		public enum State
		{
			NONE = StateBase.eStateID.ID_NONE,
			INTRO = StateBase.eStateID.ID_INTRO,
			IDLE = StateBase.eStateID.ID_OPENED,
			OUTRO = StateBase.eStateID.ID_OUTRO,
		}

		// Left by the state machine once the outro has ended
		private const int STATE_ENDED = -1;
		// How long a window takes to go when it is not closed at once (its out transition)
		public const float OUTRO_TIME = 0.25f;

		private float m_OutroTimer;

		[SerializeField]
		protected Animator m_Animator;

		protected StateMachine m_WindowSM;

		[HideInInspector]
		public WindowID.ID m_WindowID = WindowID.ID.None;

		protected virtual void Awake()
		{
			m_WindowSM = new StateMachine();
			m_WindowSM.AddState((int)State.NONE, new StateBase(StateNone_Enter, StateNone_Update, StateNone_Exit));
			m_WindowSM.AddState((int)State.INTRO, new StateBase(StateIntro_Enter, StateIntro_Update, StateIntro_Exit));
			m_WindowSM.AddState((int)State.IDLE, new StateBase(StateIdle_Enter, StateIdle_Update, StateIdle_Exit));
			m_WindowSM.AddState((int)State.OUTRO, new StateBase(StateOutro_Enter, StateOutro_Update, StateOutro_Exit));
			m_WindowSM.SetState((int)State.NONE);
			Init();
		}

		protected virtual void Update()
		{
			m_WindowSM.Update();
		}

		// Starts the intro; does nothing once the window is opening, opened or closing.
		public void Init()
		{
			if (m_WindowSM.CurrentState == (int)State.NONE)
			{
				m_WindowSM.SetState((int)State.INTRO);
			}
		}

		// Holds the window before its intro until Init.
		public void SetNone()
		{
			m_WindowSM.SetState((int)State.NONE);
		}

		// Shows the window and lets it take input.
		public void SetEnable()
		{
			gameObject.SetActive(true);
			Init();
		}

		// Closes the window: OUTRO, then StateOutro_Exit removes it (at once when instant, else after OUTRO_TIME).
		public virtual void Close(bool i_Instant = false)
		{
			if (m_WindowSM.CurrentState == (int)State.OUTRO || m_WindowSM.CurrentState == STATE_ENDED)
			{
				return;
			}
			m_OutroTimer = OUTRO_TIME;
			m_WindowSM.SetState((int)State.OUTRO);
			if (i_Instant)
			{
				EndOutro();
			}
		}

		// The back key; true when the window used it.
		public virtual bool OnBackButton()
		{
			Close();
			return true;
		}

		// Animation event at the end of a fade in.
		public virtual void OnFadeInComplete()
		{
		}

		private void EndOutro()
		{
			if (m_WindowSM.CurrentState == (int)State.OUTRO)
			{
				m_WindowSM.SetState(STATE_ENDED);
			}
		}

		protected virtual void StateNone_Enter() { }
		protected virtual void StateNone_Update() { }
		protected virtual void StateNone_Exit() { }

		protected virtual void StateIntro_Enter() { }
		protected virtual void StateIntro_Update()
		{
			m_WindowSM.SetState((int)State.IDLE);
		}
		protected virtual void StateIntro_Exit() { }

		protected virtual void StateIdle_Enter() { }
		protected virtual void StateIdle_Update() { }
		protected virtual void StateIdle_Exit() { }

		protected virtual void StateOutro_Enter() { }
		protected virtual void StateOutro_Update()
		{
			m_OutroTimer -= Time.unscaledDeltaTime;
			if (m_OutroTimer <= 0.0f)
			{
				EndOutro();
			}
		}
		// The window is gone: unregistered and destroyed.
		protected virtual void StateOutro_Exit()
		{
			if (WindowManager.Exists())
			{
				WindowManager.Instance.OnWindowClosed(this);
			}
			Destroy(gameObject);
		}
	}
}
