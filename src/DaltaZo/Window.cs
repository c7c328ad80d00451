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

		[SerializeField]
		protected Animator m_Animator;

		protected StateMachine m_WindowSM;

		[HideInInspector]
		public WindowID.ID m_WindowID = WindowID.ID.None;

		protected virtual void Awake()
		{
			m_WindowSM = new StateMachine();
			m_WindowSM.AddState((int)State.NONE, new StateBase(StateNone_Enter, null, null));
			m_WindowSM.AddState((int)State.INTRO, new StateBase(StateIntro_Enter, StateIntro_Update, StateIntro_Exit));
			m_WindowSM.AddState((int)State.IDLE, new StateBase(StateIdle_Enter, StateIdle_Update, StateIdle_Exit));
			m_WindowSM.AddState((int)State.OUTRO, new StateBase(StateOutro_Enter, StateOutro_Update, StateOutro_Exit));
			Init();
		}

		protected virtual void Update()
		{
			m_WindowSM.Update();
		}

		public void Init()
		{
			m_WindowSM.SetState((int)State.INTRO);
		}

		public void SetNone()
		{
			m_WindowSM.SetState((int)State.NONE);
		}

		public void SetEnable()
		{
			gameObject.SetActive(true);
			if (m_WindowSM.CurrentState == (int)State.NONE)
			{
				Init();
			}
		}

		public virtual void Close(bool i_Instant = false)
		{
			if (m_WindowSM.CurrentState == (int)State.OUTRO || m_WindowSM.CurrentState < 0)
			{
				return;
			}
			m_WindowSM.SetState((int)State.OUTRO);
			if (i_Instant)
			{
				EndOutro();
			}
		}

		public virtual bool OnBackButton()
		{
			Close();
			return true;
		}

		public virtual void OnFadeInComplete()
		{
		}

		// The window ends: leave OUTRO (which runs StateOutro_Exit) without entering another state.
		private void EndOutro()
		{
			if (m_WindowSM.CurrentState == (int)State.OUTRO)
			{
				m_WindowSM.SetState(-1);
			}
		}

		protected virtual void StateNone_Enter() { }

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
			EndOutro();
		}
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
