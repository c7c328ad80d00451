/*
 * Runs one registered state at a time, keyed by an int id. Each state carries optional enter,
 * update and exit delegates: SetState calls the old state's exit, switches the id, then calls the
 * new state's enter, and Update calls only the current state's update. An id with no registered
 * state runs no hooks.
 */
using System;
using System.Collections.Generic;

namespace DaltaZo
{
	// One state of a StateMachine: its enter, update and exit hooks.
	public class StateBase
	{
		public enum eStateID
		{
			ID_NONE = 0,
			ID_INTRO,
			ID_OPENED,
			ID_OUTRO,
		}

		public Action m_Enter;
		public Action m_Update;
		public Action m_Exit;

		public StateBase(Action i_Enter, Action i_Update, Action i_Exit)
		{
			m_Enter = i_Enter;
			m_Update = i_Update;
			m_Exit = i_Exit;
		}
	}

	public class StateMachine
	{
		private Dictionary<int, StateBase> m_States = new Dictionary<int, StateBase>();
		/// <summary>
		/// -1 holds no state, so the first SetState runs no exit hook.
		/// </summary>
		private int m_CurrentState = -1;

		public int CurrentState
		{
			get { return m_CurrentState; }
		}

		public void AddState(int i_ID, StateBase i_State)
		{
			// Registering an id a second time replaces the earlier state.
			m_States[i_ID] = i_State;
		}

		/// <summary>
		/// Setting the current id again still runs its exit and then its enter.
		/// </summary>
		public void SetState(int i_ID)
		{
			StateBase state;
			if (m_States.TryGetValue(m_CurrentState, out state) && state.m_Exit != null)
			{
				state.m_Exit();
			}
			// The id changes before the enter hook runs, so code inside the hook already sees the
			// new CurrentState.
			m_CurrentState = i_ID;
			if (m_States.TryGetValue(m_CurrentState, out state) && state.m_Enter != null)
			{
				state.m_Enter();
			}
		}

		public void Update()
		{
			StateBase state;
			if (m_States.TryGetValue(m_CurrentState, out state) && state.m_Update != null)
			{
				state.m_Update();
			}
		}
	}
}
