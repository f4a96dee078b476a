/*
 * Draws chain overlays on top of slot symbols and swaps them as chains break. Start waits for the
 * machine view's init callback and reads the chain grid from the machine's breaking-chains
 * feature. It then spawns one prefab for each cell with a nonzero count. BreakChain later replaces
 * a cell's overlay with the one for its new count and can play a break transition. SpawnChain
 * writes to both SpawnedInstances and InstanceMap, which must stay in step: BreakChain looks
 * overlays up by key, and OnDestroy destroys them from the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Engine;

public class ChainsMachineFeatureView : MonoBehaviour {

    /// <summary>
    /// Indexed by chain count minus one, so element 0 is the prefab for a single chain.
    /// </summary>
    public GameObject[] ChainLevelPrefabs;
    public SimpleTransition BreakGeneric;
    public SimpleTransition BreakFinal;

    public AudioClip BreakAudio;

    /// <summary>
    /// Other views mirrored after each break. They receive the call with a null callback, so they
    /// swap overlays without a transition and do not forward it again.
    /// </summary>
    public ChainsMachineFeatureView[] SharedViews;

    private SimpleMachineView MachineView { get; set; }
    private List<GameObject> SpawnedInstances { get; set; }
    private Dictionary<string, GameObject> InstanceMap { get; set; }

	private void Start() {
		MachineView = GetComponent<SimpleMachineView>();
		if (MachineView == null) {
			Debug.LogError("Failed to initialize Chains Mechanic because the machine view couldnt be found");
			return;
		}

		MachineView.SubscribeToInit(() => {
			BreakingChainsSlotFeature feature = MachineView.Machine.GetFeature<BreakingChainsSlotFeature>();
			if (feature != null && feature.ChainState != null) {
				Init(feature.ChainState);
			}
		});
	}

	/// <summary>
	/// Grid is indexed [reel][row], and only its first Width reels and Height rows are read; cells
	/// holding zero get no overlay.
	/// </summary>
	protected void Init(ChainLayout layout) {
		if (layout == null) {
			return;
		}

		SpawnedInstances = new List<GameObject>();
		InstanceMap = new Dictionary<string, GameObject>();

		for (int reelIndex = 0; reelIndex < layout.Width; reelIndex++) {
			SimpleReelView reelView = MachineView.Reels[reelIndex];
			for (int symbolIndex = 0; symbolIndex < layout.Height; symbolIndex++) {
				int chainCount = layout.Grid[reelIndex][symbolIndex];
				if (chainCount > 0) {
					SpawnChain(reelIndex, symbolIndex, chainCount);
				}
			}
		}
	}

	public void BreakChain(int reelIndex, int symbolIndex, int newChainCount, System.Action onComplete) {
		if (MachineView == null) {
			// Machine is being destroyed before we got this callback
			return;
		}

		// Same "reel:row" key that SpawnChain stores under, e.g. reel 2 row 1 gives "2:1".
		string key = reelIndex + ":" + symbolIndex;

		// A cell without an overlay still completes at once, so the caller's sequence is not held
		// up.
		if (!InstanceMap.ContainsKey(key)) {
			if (onComplete != null) {
				onComplete();
			}
			return;
		}

		// Remove Old Chain
		GameObject oldChain = InstanceMap[key];
		SpawnedInstances.Remove(oldChain);
		InstanceMap.Remove(key);
		Destroy(oldChain);

		// Play break animation
		SimpleTransition breakTransition = BreakGeneric;
		if (newChainCount == 0) {
			breakTransition = BreakFinal;
		}

		// The transition is instanced at the cell and destroys itself when it completes. It plays
		// only on the originating call, never on mirrored calls with a null callback.
		if (breakTransition != null && onComplete != null) {
			GameObject breakTransitionInstance = SpawnPrefab(reelIndex, symbolIndex, breakTransition.gameObject);
			breakTransition = breakTransitionInstance.GetComponent<SimpleTransition>();
			breakTransition.OnComplete += () => {
				Destroy(breakTransitionInstance);
			};
			breakTransition.Trigger();
		}

		// Spawn new Chain
		SpawnChain(reelIndex, symbolIndex, newChainCount);

		// Complete
		if (onComplete != null) {
			onComplete();

			foreach (ChainsMachineFeatureView sharedView in SharedViews) {
				if (sharedView != null) {
					sharedView.BreakChain(reelIndex, symbolIndex, newChainCount, null);
				}
			}
		}
	}

	public void PlayBreakChainAudio() {
		if (BreakAudio != null) {
			SlotsAudioManager.Instance.Play(BreakAudio);
		}
	}

	private void SpawnChain(int reelIndex, int symbolIndex, int chainCount) {
		if (chainCount == 0) {
			return;
		}

		// E.g. chainCount 3 selects ChainLevelPrefabs[2]; a count beyond the array length logs an
		// error and spawns nothing.
		int prefabId = chainCount - 1;

		if (prefabId >= ChainLevelPrefabs.Length) {
			Debug.LogError("ChainLayout contains a level " + chainCount + " chain but ChainLevelPrefabs only contains up to " + ChainLevelPrefabs.Length);
			return;
		}

		GameObject prefab = ChainLevelPrefabs[prefabId];
		GameObject instance = SpawnPrefab(reelIndex, symbolIndex, prefab);

		string key = reelIndex + ":" + symbolIndex;

		SpawnedInstances.Add(instance);
		InstanceMap[key] = instance;
	}

	private GameObject SpawnPrefab(int reelIndex, int symbolIndex, GameObject prefab) {
		SimpleReelView reelView = MachineView.Reels[reelIndex];
		// Parented under the reel's symbol holder so it moves with the reel. If no symbol view
		// exists at that row, it keeps the prefab's own local position.
		GameObject instance = Util.InstantiateOnParent(prefab, reelView.SymbolHolder.transform);
		SimpleSymbol symbolView = reelView.GetSymbolAtIndex(symbolIndex);
		if (symbolView == null) {
			Debug.LogWarning("ChainsMachineFeatureView::SpawnPrefab - symbolView is null at index: " + symbolIndex + "!!!");
		} else {
			instance.transform.localPosition = symbolView.transform.localPosition;
		}
		return instance;
	}

	private void OnDestroy() {
		if (SpawnedInstances == null) {
			return;
		}

		foreach (GameObject instance in SpawnedInstances) {
			Destroy(instance);
		}
	}
}
