using System.Collections.Generic;
using UnityEngine;

namespace DaltaZo
{
	// Opens windows from Resources/Windows/<id>, keeps the open ones, and offers them the back key from the top down.
	public class WindowManager : Singleton<WindowManager>
	{
		public Transform m_WindowRoot;

		private List<Window> m_Windows = new List<Window>();

		public override void Awake()
		{
			base.Awake();
			if (m_WindowRoot == null)
			{
				m_WindowRoot = new GameObject("WindowRoot").transform;
			}
		}

		public Window AddWindow(WindowID.ID i_ID, object i_Param = null)
		{
			if (i_ID == WindowID.ID.None)
			{
				return null;
			}
			Window window = GetWindow(i_ID);
			if (window != null)
			{
				return window;
			}
			GameObject prefab = Resources.Load<GameObject>("Windows/" + i_ID);
			if (prefab == null)
			{
				Debug.LogError("WindowManager: no prefab Windows/" + i_ID);
				return null;
			}
			GameObject go = Instantiate(prefab);
			go.name = i_ID.ToString();
			go.transform.SetParent(m_WindowRoot, false);
			window = go.GetComponent<Window>();
			window.m_WindowID = i_ID;
			m_Windows.Add(window);
			return window;
		}

		public Window GetWindow(WindowID.ID i_ID)
		{
			m_Windows.RemoveAll(w => w == null);
			return m_Windows.Find(w => w.m_WindowID == i_ID);
		}

		public void RemoveWindow(WindowID.ID i_ID)
		{
			Window window = GetWindow(i_ID);
			if (window != null)
			{
				m_Windows.Remove(window);
				Destroy(window.gameObject);
			}
		}

		public void OnWindowClosed(Window i_Window)
		{
			m_Windows.Remove(i_Window);
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				m_Windows.RemoveAll(w => w == null);
				for (int i = m_Windows.Count - 1; i >= 0; --i)
				{
					if (m_Windows[i].gameObject.activeInHierarchy && m_Windows[i].OnBackButton())
					{
						break;
					}
				}
			}
		}
	}
}
