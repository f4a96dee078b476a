using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

// Calls out the winning symbols before the paylines show: a sound, and the machine's call-out effect over each symbol.
public class SymbolCallOutComponent : MonoBehaviour
{
	public const string VFXAssetName = "VFX_SymbolCallOut";

	public AudioClip SFX;
	public AudioMixerGroup MixerGroup;

	private readonly List<GameObject> spawned = new List<GameObject>();

	public void PlaySymbolCallOutAudio()
	{
		if (SFX != null)
		{
			SlotsAudioManager.Instance.Play(SFX, 1f, 0f, -1f, MixerGroup);
		}
	}

	public void TrySpawnVFX(SimpleMachineView view, List<SimpleSymbol> symbols)
	{
		GameObject prefab = view.LoadAsset<GameObject>(VFXAssetName);
		if (prefab == null)
		{
			return;
		}
		foreach (SimpleSymbol symbol in symbols)
		{
			GameObject vfx = Util.InstantiateOnParent(prefab, symbol.transform.parent);
			vfx.transform.position = symbol.transform.position;
			spawned.Add(vfx);
		}
	}

	public void DestroyVFXs()
	{
		foreach (GameObject vfx in spawned)
		{
			if (vfx != null)
			{
				Destroy(vfx);
			}
		}
		spawned.Clear();
	}
}
