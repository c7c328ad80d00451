using System.Collections.Generic;
using UnityEngine;

// Hands out pooled copies of prefabs by name.
public class PoolManager : Singleton<PoolManager>
{
	public List<GameObject> m_Prefabs = new List<GameObject>();

	public GameObject GetObjectForType(string i_Type, bool i_OnlyPooled = false)
	{
		return null;
	}

	public GameObject GetObjectForType(string i_Type, Vector3 i_Position, Quaternion i_Rotation, bool i_OnlyPooled)
	{
		return null;
	}

	public void PoolObject(GameObject i_Object)
	{
	}

	public void AddLoadedPrefabToPool(GameObject i_Prefab, string i_Name, Transform i_Parent, int i_Count)
	{
	}

	public void RemovePrefabFromPool(string i_Name, GameObject i_Prefab)
	{
	}

	public GameObject GetUsePoolFirstObject(string i_Type)
	{
		return null;
	}

	public GameObject[] GetUsePoolObject(string i_Type)
	{
		return null;
	}
}
