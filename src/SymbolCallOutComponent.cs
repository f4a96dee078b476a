using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

// Calls out the machine's featured symbol when it lands in a win: a sound, and an effect over each of its symbols.
public class SymbolCallOutComponent : MonoBehaviour
{
	public AudioClip SFX;
	public AudioMixerGroup MixerGroup;
	public GameObject VFXPrefab;

	private readonly List<GameObject> m_vfxs = new List<GameObject>();

	public void PlaySymbolCallOutAudio()
	{
		if (SFX != null)
		{
			SlotsAudioManager.Instance.Play(SFX, 1f, 0f, -1f, MixerGroup);
		}
	}

	public void TrySpawnVFX(SimpleMachineView view, List<SimpleSymbol> symbols)
	{
		if (VFXPrefab == null)
		{
			return;
		}
		foreach (SimpleSymbol symbol in symbols)
		{
			GameObject vfx = Instantiate(VFXPrefab, symbol.transform.position, Quaternion.identity) as GameObject;
			view.PutGameObjectInSymbolSortOrder(vfx);
			m_vfxs.Add(vfx);
		}
	}

	public void DestroyVFXs()
	{
		foreach (GameObject vfx in m_vfxs)
		{
			if (vfx != null)
			{
				Destroy(vfx);
			}
		}
		m_vfxs.Clear();
	}
}
