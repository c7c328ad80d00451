/*
 * Sets Unity Animator parameters from serialized entries, each naming an animator, a parameter,
 * its type and a value. A root object applies its first entry when enabled or when PoolOnStart
 * runs, while a non-root object discards that entry in Awake. PlayAnimator selects entries by ID,
 * and each applied entry goes through PlaySubAnimator, which chooses the setter by parameter type.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventAnimator : MonoBehaviour
{
	#region Types
	[System.Serializable]
	public class AnimatorData
	{
		/// <summary>
		/// Key that PlayAnimator matches; several entries may share one ID.
		/// </summary>
		public int					m_DataID = 0;
		public Animator				m_Animator = null;
		public string 				m_Parameter = null;
		public AnimatorControllerParameterType m_ParameterType;
		public float				m_FloatValue = 0f;
		public int					m_IntValue = 0;
		public bool					m_BoolValue = false;
	}
	#endregion

	#region Members
	public bool m_HideChildrenRendererAtStart = false;
	public bool m_Root = false;
	public AnimatorData m_FirstAnimator = null;
	public List<AnimatorData> m_Animators = new List<AnimatorData>();
	#endregion

	#region Methods
	// Use this for initialization
	void Awake ()
	{
		if (m_HideChildrenRendererAtStart)
		{
			Renderer[] renderer = GetComponentsInChildren<Renderer>();
			foreach (Renderer item in renderer)
			{
				item.enabled = false;
			}
		}

		if (!m_Root)
		{
			m_FirstAnimator = null;
		}
	}

	void OnEnable()
	{
		if (m_Root)
		{
			if (m_FirstAnimator.m_Animator != null)
			{
				PlaySubAnimator(m_FirstAnimator);
			}
		}
	}

	// called a Start() since I cant call Awake because the disable just before
	void PoolOnStart()
	{
		if (m_Root)
		{
			if (m_FirstAnimator.m_Animator != null)
			{
				PlaySubAnimator(m_FirstAnimator);
			}
		}		
	}

	void PlayAnimator(int i_ID)
	{
		foreach (AnimatorData item in m_Animators)
		{
			// Every matching entry is applied rather than just the first, so entries with a
			// duplicate ID play together.
			if (item.m_DataID == i_ID)
			{
				PlaySubAnimator(item);
			}
		}
	}

	void PlaySubAnimator(AnimatorData i_Data)
	{
		// A null or empty parameter name turns the entry into a no-op.
		if (!string.IsNullOrEmpty(i_Data.m_Parameter))
		{
			switch (i_Data.m_ParameterType)
			{
			case AnimatorControllerParameterType.Float:
			{
				i_Data.m_Animator.SetFloat(i_Data.m_Parameter, i_Data.m_FloatValue);
			}break;

			case AnimatorControllerParameterType.Int:
			{
				i_Data.m_Animator.SetInteger(i_Data.m_Parameter, i_Data.m_IntValue);
			}break;

			case AnimatorControllerParameterType.Bool:
			{
				i_Data.m_Animator.SetBool(i_Data.m_Parameter, i_Data.m_BoolValue);
			}break;

			case AnimatorControllerParameterType.Trigger:
			{
				// Triggers take no value, so the float, int and bool fields are ignored here.
				i_Data.m_Animator.SetTrigger(i_Data.m_Parameter);
			}break;
			}
		}
	}
	#endregion
}
