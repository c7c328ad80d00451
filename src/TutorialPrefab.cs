/*
 * Displays a tutorial bubble with one or two buttons, an optional icon and a row of animated
 * hearts, all configured from a TutorialPrefabInfo. Buttons start disabled in Awake and are
 * re-enabled one second later through Invoke. Each click disables its button before passing the
 * parsed callback to TutorialManager. Hearts come from the pool and are returned to it in
 * OnDestroy, and OnAnimOutCompleted destroys the object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;

public class TutorialPrefab : MonoBehaviour
{
	[SerializeField] 	private TextMeshProUGUI m_BubbleMessage 				= null;
	[SerializeField] 	private TextMeshProUGUI m_ButtonOneMessage 				= null;
	[SerializeField] 	private TextMeshProUGUI m_ButtonTwoMessage 				= null;
	[SerializeField] 	private GameObject 		m_ButtonTwoGO 					= null;
	[SerializeField] 	private Image 			m_ButtonIcon 					= null;
	[SerializeField] 	private GameObject		m_Hearts						= null;
	[SerializeField] 	private EventButton 	m_ButtonOne						= null;
	[SerializeField] 	private EventButton 	m_ButtonTwo						= null;

	public TutorialPrefabInfo m_TutorialInfo;

	private void Awake()
	{
		if (m_ButtonIcon != null)
		{
			m_ButtonIcon.gameObject.SetActive(false);
		}

		if (m_ButtonOne != null)
		{
			m_ButtonOne.disabled = true;
		}

		if (m_ButtonTwo != null)
		{
			m_ButtonTwo.disabled = true;
		}

		// Invoke finds the method by its name string, so renaming OnAnimInCompleted stops the
		// buttons from being re-enabled.
		Invoke("OnAnimInCompleted", 1.0f);
	}

	private void OnDestroy()
	{
		if (m_Hearts != null && PoolManager.Exists())
		{
			// Returns every heart under the container to the pool, so they are not destroyed along
			// with this object.
			foreach(Transform child in m_Hearts.transform)
			{
				PoolManager.Instance.PoolObject(child.gameObject);
			}
		}
	}

	public void Setup(TutorialPrefabInfo info)
	{
		m_TutorialInfo = info;

		if (m_BubbleMessage != null)
		{
			// The message fields hold localization keys, not display text.
			m_BubbleMessage.text = LocalizationManager.Instance.GetString(m_TutorialInfo.m_BubbleMessage);
		}

		if (m_ButtonOneMessage != null)
		{
			m_ButtonOneMessage.text = LocalizationManager.Instance.GetString(m_TutorialInfo.m_ButtonOneMessage);
		}

		if (m_ButtonTwoMessage != null)
		{
			m_ButtonTwoMessage.text = LocalizationManager.Instance.GetString(m_TutorialInfo.m_ButtonTwoMessage);
		}

		if (m_ButtonTwoGO != null)
		{
			m_ButtonTwoGO.SetActive(m_TutorialInfo.m_ShowButton2);
		}

		if (m_ButtonIcon != null)
		{
			TutorialManager.IconType iconType = m_TutorialInfo.GetIconType();
			// GetIconType throws if m_IconType names no IconType member. None and any other value
			// hide the icon.
			switch (iconType)
			{
				case TutorialManager.IconType.Arrow:
					m_ButtonIcon.sprite = Resources.Load<Sprite>("Tutorial/Icon_go");
					if (m_ButtonIcon != null)
					{							
						m_ButtonIcon.gameObject.SetActive(true);
					}
					break;

				case TutorialManager.IconType.Swap:
					m_ButtonIcon.sprite = Resources.Load<Sprite>("Tutorial/Icon_swap");
					if (m_ButtonIcon != null)
					{							
						m_ButtonIcon.gameObject.SetActive(true);
					}
					break;

				case TutorialManager.IconType.None:
				default:
					m_ButtonIcon.gameObject.SetActive(false);
					break;
			}
		}



		if (m_Hearts != null)
		{
			StartCoroutine(InstantiateHearts());
		}
	}

	private IEnumerator InstantiateHearts()
	{
		// Spawns one heart per maximum life, waiting a frame before parenting, initialising and
		// animating each one. A maximum of 5 takes 15 end-of-frame waits.
		for (int i = 0 ; i < LifeManager.Instance.m_MaxLife ; i++)
		{
			yield return new WaitForEndOfFrame();
			GameObject heart = PoolManager.Instance.GetObjectForType("LifeIcon");
			heart.transform.SetParent(m_Hearts.transform);
			heart.transform.localScale = Vector3.one;
			yield return new WaitForEndOfFrame();
			LifeIcon lifeIcon = heart.GetComponent<LifeIcon>();
			lifeIcon.InitLife(null);
			yield return new WaitForEndOfFrame();
			lifeIcon.StartLifeGainedAnim();
		}
	}

	public void OnButtonClick()
	{
		// The button is disabled first so a second tap cannot send the same callback twice.
		m_ButtonOne.disabled = true;
		TutorialManager.Instance.OnCallback(m_TutorialInfo.GetCallback(m_TutorialInfo.m_CallBackOne));
	}

	public void OnButtonTwoClick()
	{
		m_ButtonTwo.disabled = true;
		TutorialManager.Instance.OnCallback(m_TutorialInfo.GetCallback(m_TutorialInfo.m_CallBackTwo));
	}

	public void OnAnimInCompleted()
	{
		if (m_ButtonOne != null)
		{
			m_ButtonOne.disabled = false;
		}

		if (m_ButtonTwo != null)
		{
			m_ButtonTwo.disabled = false;
		}
	}

	public void OnAnimOutCompleted()
	{
		Destroy(gameObject);
	}
}
