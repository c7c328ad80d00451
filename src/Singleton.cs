using UnityEngine;

// A manager the game reaches from anywhere: the scene's object when there is one, else one built from
// the prefab Resources/<T> when it exists (a manager configured in the Inspector), else a new object.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static bool m_DontDestroyOnLoad = false;

	private static T m_Instance;
	private static bool m_InstanceDestroyed = false;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// FindObjectOfType does not find inactive objects, so an inactive scene copy leads
				// to a new one.
				m_Instance = FindObjectOfType<T>();
				if (m_Instance == null)
				{
					GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
					GameObject go = prefab != null ? Instantiate(prefab) : new GameObject(typeof(T).Name);
					go.name = typeof(T).Name;
					// Awake stores the instance; a prefab without the component still gets one
					m_Instance = go.GetComponent<T>();
					if (m_Instance == null)
					{
						m_Instance = go.AddComponent<T>();
					}
				}
				// Reading Instance again builds a new one, so IsDestroyed is true only until then.
				m_InstanceDestroyed = false;
			}
			return m_Instance;
		}
	}

	public static bool Exists()
	{
		return m_Instance != null;
	}

	public static bool IsDestroyed()
	{
		return m_InstanceDestroyed;
	}

	public virtual void Awake()
	{
		// A second copy destroys its whole GameObject and the first stays the instance.
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		m_Instance = this as T;
		m_InstanceDestroyed = false;
		// The flag is shared by all T and must be set before Awake runs.
		if (m_DontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	public virtual void OnDestroy()
	{
		// A destroyed duplicate leaves the held instance and the flag alone.
		if (m_Instance == this)
		{
			m_Instance = null;
			m_InstanceDestroyed = true;
		}
	}
}
