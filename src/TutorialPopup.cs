using System.Collections.Generic;
using DaltaZo;
using UnityEngine;

// Shows the pages of a tutorial, one at a time, each with the page prefab of its TutorialPrefabType: a page comes at
// once, or when its trigger comes for a delayed page; closing the last page finishes the tutorial.
public class TutorialPopup : Window
{
	[FollowEnum(typeof(TutorialManager.TutorialPrefabType))]
	[SerializeField] private List<TutorialPrefab> m_TutorialPrefabs = new List<TutorialPrefab>();
	[SerializeField] private GameObject	m_BG = null;
	[SerializeField] private Transform	m_PageParent = null;

	private TutorialManager.TutorialPrefabInfoLinker	m_Tutorial;
	private int			m_PageIndex;
	private TutorialPrefab	m_Page;

	public void Setup(TutorialManager.TutorialPrefabInfoLinker i_Tutorial)
	{
		m_Tutorial = i_Tutorial;
		m_PageIndex = 0;
		ShowPage();
	}

	public bool IsInTutorial()
	{
		return m_Tutorial != null;
	}

	public bool CheckForTrigger(TutorialManager.TutorialTrigger i_Trigger)
	{
		if (m_Page == null && m_Tutorial.m_TutorialPrefabInfos[m_PageIndex].TestTrigger(i_Trigger))
		{
			ShowPage();
			return true;
		}
		return false;
	}

	public void ClosePrefab()
	{
		m_Page.GetComponent<Animator>().SetTrigger("Out");
		m_Page = null;
		m_BG.SetActive(false);

		++m_PageIndex;
		if (m_PageIndex >= m_Tutorial.m_TutorialPrefabInfos.Count)
		{
			int tutorialIndex = m_Tutorial.m_TutorialIndex;
			m_Tutorial = null;
			Singleton<TutorialManager>.Instance.OnTutorialFinish(tutorialIndex);
		}
		else
		{
			TutorialManager.TutorialType type = m_Tutorial.m_TutorialPrefabInfos[m_PageIndex].GetTutorialType();
			if (type != TutorialManager.TutorialType.Delayed && type != TutorialManager.TutorialType.DelayedEvent)
			{
				ShowPage();
			}
		}
	}

	private void ShowPage()
	{
		TutorialPrefabInfo info = m_Tutorial.m_TutorialPrefabInfos[m_PageIndex];
		m_Page = Instantiate(m_TutorialPrefabs[(int)info.GetTutorialPrefabType()]);
		m_Page.transform.SetParent(m_PageParent, false);
		m_Page.Setup(info);
		m_BG.SetActive(info.m_ShowBG);
	}

	protected override void StateIdle_Update()
	{
		if (m_Tutorial == null)
		{
			TutorialManager.TutorialPrefabInfoLinker tutorial = Singleton<TutorialManager>.Instance.CheckForTutorialCheat();
			if (tutorial != null)
			{
				Setup(tutorial);
			}
		}
	}

	// The back key closes the page shown with its own callback; with no page it goes to the windows below.
	public override bool OnBackButton()
	{
		if (m_Page == null)
		{
			return false;
		}
		Singleton<TutorialManager>.Instance.OnCallback(m_Page.m_TutorialInfo.GetCallback(m_Page.m_TutorialInfo.m_OnClosePanelCallback));
		return true;
	}
}
