using System.Collections.Generic;
using UnityEngine;

namespace DaltaZo
{
	// Opens windows from Resources/Windows/<id>, keeps the open ones, and offers them the back key from the top down.
	public class WindowManager : Singleton<WindowManager>
	{
		public Transform m_WindowRoot;

		private List<Window> m_Windows = new List<Window>();

		// Opens the window at once (its Awake has run on return); an open id or None does nothing.
		public void AddWindow(WindowID.ID i_ID, object i_Param = null)
		{
			if (i_ID == WindowID.ID.None || GetWindow(i_ID) != null)
			{
				return;
			}
			GameObject prefab = Resources.Load<GameObject>("Windows/" + i_ID);
			if (prefab == null)
			{
				Debug.LogError("WindowManager: no prefab Windows/" + i_ID);
				return;
			}
			GameObject go = Instantiate(prefab);
			go.name = i_ID.ToString();
			Window window = go.GetComponent<Window>();
			window.m_WindowID = i_ID;
			m_Windows.Add(window);
			go.transform.SetParent(m_WindowRoot, false);
		}

		public Window GetWindow(WindowID.ID i_ID)
		{
			m_Windows.RemoveAll(w => w == null);
			return m_Windows.Find(w => w.m_WindowID == i_ID);
		}

		// Removes the window at once, without its outro.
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
				Window[] windows = m_Windows.ToArray();
				for (int i = windows.Length - 1; i >= 0; --i)
				{
					if (windows[i] != null && windows[i].gameObject.activeInHierarchy && windows[i].OnBackButton())
					{
						break;
					}
				}
			}
		}
	}
}
