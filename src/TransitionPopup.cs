/*
 * Runs an animated transition popup between two windows and plays a sound when it starts.
 * TransitionIn removes the stored source window, and TransitionOut adds the target window a frame
 * later. When the fade-in completes, the popup closes itself and enables the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenneVan;
using DaltaZo;

public class TransitionPopup : DaltaZo.Window
{
	private WindowID.ID							m_From;
	private WindowID.ID							m_To;

	public Animator								m_TransitionAnimator;

	public void TransitionFromTo(WindowID.ID i_From, WindowID.ID i_To)
	{
		m_From = i_From;
		m_To = i_To;

		AudioManager.Instance.Play(AudioID_Global.sfx_Skip_Pass_Popup, null);
		m_TransitionAnimator.SetTrigger("TransitionPopup_IN");
	}

	public void TransitionTo(WindowID.ID i_To)
	{
		// m_From is left as it was, so TransitionIn acts on whatever source window was stored
		// before.
		m_To = i_To;

		AudioManager.Instance.Play(AudioID_Global.sfx_Skip_Pass_Popup, null);
		m_TransitionAnimator.SetTrigger("TransitionPopup_IN");
	}

	public void PlayAnimation()
	{
		m_TransitionAnimator.SetTrigger("TransitionPopup_IN");
	}

	public override void OnFadeInComplete()
	{
		base.OnFadeInComplete ();

		Close (true);
		if (m_To != WindowID.ID.Invalid) {
			DaltaZo.Window tWindow = DaltaZo.WindowManager.Instance.GetWindow (m_To);
			tWindow.SetEnable();
		}
	}

	public void TransitionIn ()
	{
		if(m_From != WindowID.ID.Invalid)
			WindowManager.Instance.RemoveWindow(m_From);
	}

	public void TransitionOut ()
	{
		if (m_To != WindowID.ID.Invalid)
			StartCoroutine (TransitionAfterEndOfFrame ());
	}

	IEnumerator TransitionAfterEndOfFrame()
	{
		// Adds the target only after the current frame has finished rendering.
		yield return new WaitForEndOfFrame ();

		WindowManager.Instance.AddWindow (m_To, null);
	}
}
