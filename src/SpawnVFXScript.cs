/*
 * On enable, clones VFX and uses the prefab's own position as the clone's local position under
 * this object, or under its parent when World is set. Every clone is recorded, so disabling
 * destroys them all. SpawnEffectAt adds further clones the same way.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnVFXScript : MonoBehaviour
{
	public GameObject VFX;
	public bool World = false;

	public List<GameObject> Effects { get; set; }
	
	void OnEnable()
	{	
		Effects = new List<GameObject>();
		
		if ( VFX != null )
		{
			Vector3 pos = VFX.transform.position;
			SpawnEffectAt(pos);
		}
	}
	
	void OnDisable()
	{
		if (VFX != null)
		{
			CleanEffects();
		}
	}

	void CleanEffects()
	{	
		for (int i = Effects.Count, j=0; j < i; j++)
		{
			GameObject go = Effects[j];
			GameObject.Destroy(go);
		}
		Effects.Clear();
	}

	public void SpawnEffectAt(Vector3 position)
	{
		if (VFX != null)
		{
			Transform parent = (World ? this.transform.parent : this.transform);
			GameObject vfxClone = Util.InstantiateOnParent(VFX, parent);
			vfxClone.transform.localPosition = position;
			Effects.Add(vfxClone);
		}
	}
}
