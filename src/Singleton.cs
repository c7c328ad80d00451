using UnityEngine;

// A manager the game reaches from anywhere: the scene's object when there is one, else one built from
// the prefab Resources/<T> when it exists (a manager configured in the Inspector), else a new object.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static bool m_DontDestroyOnLoad = false;

	private static T s_Instance;
	private static bool s_Destroyed = false;

	public static T Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType<T>();
				if (s_Instance == null)
				{
					GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
					GameObject go = prefab != null ? Instantiate(prefab) : new GameObject(typeof(T).Name);
					go.name = typeof(T).Name;
					// Awake stores the instance; a prefab without the component still gets one
					s_Instance = go.GetComponent<T>() ?? go.AddComponent<T>();
				}
				s_Destroyed = false;
			}
			return s_Instance;
		}
	}

	public static bool Exists()
	{
		return s_Instance != null;
	}

	public static bool IsDestroyed()
	{
		return s_Destroyed;
	}

	public virtual void Awake()
	{
		if (s_Instance != null && s_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		s_Instance = this as T;
		s_Destroyed = false;
		if (m_DontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	public virtual void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
			s_Destroyed = true;
		}
	}
}
