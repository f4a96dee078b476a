/*
 * Indexes the prefabs assigned to Prefabs by lowercased name, so lookups ignore case.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabReferences : MonoBehaviour
{
	private Dictionary<string, GameObject> PrefabMap {
        get;
        set;
    }
	
	public List<GameObject> Prefabs;
	
    void Awake ()
    {
        PrefabMap = new Dictionary<string, GameObject>();

        if (Prefabs == null)
            return;

        foreach (GameObject prefab in Prefabs)
        {
            // Skips null entries, and for duplicate names the first prefab wins.
            if (prefab != null && !PrefabMap.ContainsKey(prefab.name.ToLower())) 
			{
				PrefabMap.Add(prefab.name.ToLower(), prefab);
			}
        }
    }

	public bool Contains(string name)
	{
		return PrefabMap.ContainsKey(name.ToLower());
	}

    public GameObject Get(string name)
    {
        // Throws KeyNotFoundException for an unknown name, so check Contains first.
        return PrefabMap[name.ToLower()];
    }

    public Dictionary<string, GameObject> ToLookupMap()
    {
        return new Dictionary<string, GameObject>(PrefabMap);
    }
}
