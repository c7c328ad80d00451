using System.Collections.Generic;
using UnityEngine;

// Hands out pooled copies of prefabs by name (its list, else Resources/Panel/<name>) and takes them back.
public class PoolManager : Singleton<PoolManager>
{
	public List<GameObject> m_Prefabs = new List<GameObject>();

	private Dictionary<string, GameObject> m_PrefabsByName = new Dictionary<string, GameObject>();
	private Dictionary<string, List<GameObject>> m_Free = new Dictionary<string, List<GameObject>>();
	private Dictionary<string, List<GameObject>> m_InUse = new Dictionary<string, List<GameObject>>();

	public override void Awake()
	{
		base.Awake();
		foreach (GameObject prefab in m_Prefabs)
		{
			// With two prefabs of one name, the later one in the list wins.
			m_PrefabsByName[prefab.name] = prefab;
		}
	}

	// A free copy, else a new one unless i_OnlyPooled; null when there is none.
	public GameObject GetObjectForType(string i_Type, bool i_OnlyPooled = false)
	{
		GameObject go = null;
		List<GameObject> free = ListOf(m_Free, i_Type);
		// Copies destroyed while pooled compare equal to null in Unity and are dropped here, never
		// handed out.
		free.RemoveAll(o => o == null);
		if (free.Count > 0)
		{
			go = free[0];
			free.RemoveAt(0);
		}
		else if (!i_OnlyPooled)
		{
			GameObject prefab;
			if (!m_PrefabsByName.TryGetValue(i_Type, out prefab))
			{
				// A name not in the list is looked up in Resources each time no free copy is left.
				prefab = Resources.Load<GameObject>("Panel/" + i_Type);
			}
			if (prefab == null)
			{
				Debug.LogError("PoolManager: no prefab " + i_Type);
				return null;
			}
			go = Instantiate(prefab);
		}
		// Only reached when i_OnlyPooled and no free copy exists.
		if (go == null)
		{
			return null;
		}
		ListOf(m_InUse, i_Type).Add(go);
		go.SetActive(true);
		// Every handout, new copy or reused, gets PoolOnStart. Objects without that method are
		// allowed.
		go.SendMessage("PoolOnStart", SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public GameObject GetObjectForType(string i_Type, Vector3 i_Position, Quaternion i_Rotation, bool i_OnlyPooled)
	{
		GameObject go = GetObjectForType(i_Type, i_OnlyPooled);
		if (go != null)
		{
			go.transform.position = i_Position;
			go.transform.rotation = i_Rotation;
		}
		return go;
	}

	// Takes a copy back: hidden under the pool until handed out again.
	public void PoolObject(GameObject i_Object)
	{
		// An object this pool never handed out is filed under its name without "(Clone)", as
		// Instantiate names copies; "Popup(Clone)" goes to "Popup".
		string type = i_Object.name.Replace("(Clone)", string.Empty);
		foreach (KeyValuePair<string, List<GameObject>> inUse in m_InUse)
		{
			if (inUse.Value.Remove(i_Object))
			{
				type = inUse.Key;
				break;
			}
		}
		i_Object.SetActive(false);
		i_Object.transform.SetParent(transform, false);
		ListOf(m_Free, type).Add(i_Object);
	}

	// Makes i_Count free copies of a loaded object under that name.
	public void AddLoadedPrefabToPool(GameObject i_Prefab, string i_Name, Transform i_Parent, int i_Count)
	{
		// Replaces any prefab already held under that name.
		m_PrefabsByName[i_Name] = i_Prefab;
		for (int i = 0; i < i_Count; ++i)
		{
			GameObject go = Instantiate(i_Prefab);
			go.SetActive(false);
			go.transform.SetParent(i_Parent != null ? i_Parent : transform, false);
			ListOf(m_Free, i_Name).Add(go);
		}
	}

	public void RemovePrefabFromPool(string i_Name, GameObject i_Prefab)
	{
		if (m_PrefabsByName.ContainsKey(i_Name) && m_PrefabsByName[i_Name] == i_Prefab)
		{
			m_PrefabsByName.Remove(i_Name);
			// Copies still in use are only forgotten, never destroyed.
			foreach (GameObject go in ListOf(m_Free, i_Name))
			{
				Destroy(go);
			}
			m_Free.Remove(i_Name);
			m_InUse.Remove(i_Name);
		}
	}

	// The oldest copy in use, or null.
	public GameObject GetUsePoolFirstObject(string i_Type)
	{
		GameObject[] inUse = GetUsePoolObject(i_Type);
		return inUse != null && inUse.Length > 0 ? inUse[0] : null;
	}

	// Every copy in use, or null when none was handed out.
	public GameObject[] GetUsePoolObject(string i_Type)
	{
		List<GameObject> inUse;
		if (!m_InUse.TryGetValue(i_Type, out inUse))
		{
			return null;
		}
		// Copies are listed in the order they were handed out, oldest first.
		inUse.RemoveAll(o => o == null);
		return inUse.ToArray();
	}

	private static List<GameObject> ListOf(Dictionary<string, List<GameObject>> i_Lists, string i_Type)
	{
		List<GameObject> list;
		if (!i_Lists.TryGetValue(i_Type, out list))
		{
			list = new List<GameObject>();
			i_Lists[i_Type] = list;
		}
		return list;
	}
}
