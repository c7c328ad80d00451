/*
 * Fires intro and outro triggers on a list of Animator components, either on every entry or only
 * on those whose m_GroupNumber matches the given group; entries without an Animator are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayAnimator : MonoBehaviour {
	[System.Serializable]
	public class AnimInfo {
		public Animator m_Anim;
		/// <summary>
		/// The attribute names the sibling m_Anim field; the string is a trigger name passed to
		/// SetTrigger.
		/// </summary>
		[AnimatorParameter("m_Anim")]
		public string m_AnimIn;
		[AnimatorParameter("m_Anim")]
		public string m_AnimOut;
		public int m_GroupNumber;
	}

	private Transform m_Transform;

	public List<AnimInfo> m_Anims = new List<AnimInfo>();

	private void Awake() {
		m_Transform = transform;
	}

	public Vector3 position {
		get { return m_Transform.position; }
		set { m_Transform.position = value; }
	}

	public Quaternion rotation {
		get { return m_Transform.rotation; }
		set { m_Transform.rotation = value; }
	}

	public void PlayIn() {
		foreach (AnimInfo anim in m_Anims) {
			if (anim.m_Anim == null) {
				continue;
			}
			// A trigger stays set until a transition consumes it, so one that no transition uses
			// stays pending.
			anim.m_Anim.SetTrigger(anim.m_AnimIn);
		}
	}

	public void PlayIn_Group(int i_Group) {
		foreach (AnimInfo anim in m_Anims) {
			if (anim.m_Anim == null) {
				continue;
			}

			if (anim.m_GroupNumber == i_Group) {
				anim.m_Anim.SetTrigger(anim.m_AnimIn);
			}
		}
	}

	public void PlayOut() {
		foreach (AnimInfo anim in m_Anims) {
			if (anim.m_Anim == null) {
				continue;
			}
			anim.m_Anim.SetTrigger(anim.m_AnimOut);
		}
	}

	public void PlayOut_Group(int i_Group) {
		foreach (AnimInfo anim in m_Anims) {
			if (anim.m_Anim == null) {
				continue;
			}

			if (anim.m_GroupNumber == i_Group) {
				anim.m_Anim.SetTrigger(anim.m_AnimOut);
			}
		}
	}
}
