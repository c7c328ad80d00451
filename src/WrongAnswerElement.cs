/*
 * Shows one pooled icon per allowed wrong answer in the current event and switches each icon's
 * sprite by the event's wrong-answer count. Icons are created only in Setup. The wrong-answer
 * callback, subscribed in Start and removed in OnDestroy, only reassigns sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class WrongAnswerElement : MonoBehaviour
{
	[SerializeField] 	private Transform m_Container = null;

	[Header("Wrongs Icons")]
	[SerializeField] 	private Sprite m_AvailableWrongSprite 	= null;
	[SerializeField] 	private Sprite m_OverWrongSprite 		= null;

	private List<Image> m_Image 					= new List<Image>();

	private void Start()
	{
		EventManager.Instance.m_WrongAnswerCallback += SetupWrongs;
		Setup();
	}

	private void OnDestroy()
	{
		if (EventManager.Exists())
		{
			EventManager.Instance.m_WrongAnswerCallback -= SetupWrongs;
		}
	}

	public void Setup()
	{
		CreateWrongs();
		SetupWrongs();
	}

	private void CreateWrongs()
	{
		m_Image.Clear();
		for(int i = 0; i < EventManager.Instance.m_CurrentEvent.m_EventRules.m_WrongLimit; i++)
		{
			GameObject wrongInstance = PoolManager.Instance.GetObjectForType("WrongAnswer");
			wrongInstance.transform.SetParent(m_Container);
			wrongInstance.transform.localScale = Vector3.one;
			m_Image.Add(wrongInstance.GetComponentInChildren<Image>());
		}
	}

	private void SetupWrongs()
	{
		for(int i = 0; i < m_Image.Count; i++)
		{
			// With a limit of 3 and 1 wrong answer, icon 0 gets the available sprite and icons 1
			// and 2 get the over sprite.
			if(i < EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount)
			{
				m_Image[i].sprite = m_AvailableWrongSprite;
			}
			else
			{
				m_Image[i].sprite = m_OverWrongSprite;
			}
		}
	}
}
