/*
 * Plays intro, idle and outro clips on a list of legacy Animation components, either on every
 * entry or by group number. PlayIn starts each intro and, where an idle clip exists, a coroutine
 * that switches to it once the intro's length has passed. PlayOut stops those coroutines first so
 * a pending idle cannot replace the outro.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayAnimation : MonoBehaviour {
	[System.Serializable]
	public class AnimInfo {
		public Animation m_Anim;
		public AnimationClip m_AnimIn;
		public AnimationClip m_AnimIdle;
		public AnimationClip m_AnimOut;
		public int m_GroupNumber;

		public void FeedClips(Animation i_Anim) {
			m_Anim = i_Anim;

			if (m_Anim != null) {
				List<AnimationClip> clips = new List<AnimationClip>();

				// Clips follow the order the component enumerates its states: one clip fills only
				// m_AnimIn, two give In and Out, three or more give In, Idle and Out.
				foreach (AnimationState state in m_Anim) {
					clips.Add(state.clip);
				}

				if (clips.Count >= 1) {
					m_AnimIn = clips[0];
					if (clips.Count == 2) {
						m_AnimOut = clips[1];
					} else if (clips.Count >= 3) {
						m_AnimIdle = clips[1];
						m_AnimOut = clips[2];
					}
				}
			}
		}
	}

	private Transform m_Transform;

	public List<AnimInfo> m_Anims = new List<AnimInfo>();

	private void Awake() {
		m_Transform = transform;
	}

	/// <summary>
	/// Mirrors the world transform; usable only after Awake has cached m_Transform.
	/// </summary>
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
			anim.m_Anim.Play(anim.m_AnimIn.name);

			if(anim.m_AnimIdle != null) {
				StartCoroutine(PlayIdle(anim));
			}
		}
	}

	public void PlayIn_Group(int i_Group) {
		foreach (AnimInfo anim in m_Anims) {
			if (anim.m_Anim == null) {
				continue;
			}

			if (anim.m_GroupNumber == i_Group) {
				// Group playback starts no idle coroutine.
				anim.m_Anim.Play(anim.m_AnimIn.name);
			}
		}
	}

	public void PlayOut() {
		StopAllCoroutines();
		foreach (AnimInfo anim in m_Anims) {
			if (anim.m_Anim == null) {
				continue;
			}

			if (anim.m_Anim != null) {
				anim.m_Anim.Play(anim.m_AnimOut.name);
			}
		}
	}

	public void PlayOut_Group(int i_Group) {
		foreach (AnimInfo anim in m_Anims) {
			if (anim.m_Anim == null) {
				continue;
			}

			if (anim.m_GroupNumber == i_Group && anim.m_Anim != null) {
				anim.m_Anim.Play(anim.m_AnimOut.name);
			}
		}
	}

	IEnumerator PlayIdle(AnimInfo i_Info) {
		// WaitForSeconds uses scaled time, so the idle never starts while the time scale is 0.
		yield return new WaitForSeconds(i_Info.m_AnimIn.length);
		i_Info.m_Anim.Play(i_Info.m_AnimIdle);
	}
}
