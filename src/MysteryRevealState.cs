/*
 * Plays a mystery reveal after the reels stop. For each reel whose center symbol differs from the
 * actual result, a temporary spinning reel is laid over it and stopped on the actual symbol. The
 * overlay is then removed, the real reel's symbol is swapped and a win effect is spawned. Reels
 * are handled one after another in a single coroutine run by UnityRunner. The state moves to
 * PreBonusCheckAnimationState once the last reel is done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Engine;

public class MysteryRevealState : SlotsGameState {

	public MysteryRevealState() {

	}

	public override void EnterState() {

		// Unity runs a coroutine up to its first yield inside StartCoroutine, so the setup lines
		// of BeginReveal execute before base.EnterState.
		UnityRunner.Instance.StartCoroutine(BeginReveal(LastSpin.Result.MysteryReveal));
		base.EnterState();

	}

	IEnumerator BeginReveal(MysteryReveal reveal) {

		var config = SlotMachine.Config as SingleLineSlotConfig;
		var finalPositions = LastSpin.Result.FinalPositions;
		var actualSymbols = reveal.ActualResults;
		// Middle row of the visible window; with 3 visible symbols it is 1.
		int centerLine = config.VisibleSymbolsPerReel / 2;

		yield return new WaitForSeconds(0.5f);

		for(int reelIndex = 0; reelIndex < config.ReelCount; ++reelIndex) {
			// Final positions name the top visible row, so the center symbol sits centerLine
			// entries further on, wrapping around the strip. Position 20 on a 21-symbol strip with
			// centerLine 1 gives index 0.
			int offsetIndex = (finalPositions[reelIndex] + centerLine) % config.Layout[reelIndex].Count;
			var symbolAtReelIndex = config.Layout[reelIndex][offsetIndex].Symbol;

			// Don't show mystery reels on already revealed reels
			if (symbolAtReelIndex == actualSymbols[reelIndex]) {
				continue;
			}

			GameObject mysteryReelPrefab = View.LoadAsset<GameObject>(config.Name + "_MysteryReel");

			if (mysteryReelPrefab == null) {
				continue;
			}

			GameObject reelObject = GameObject.Instantiate(mysteryReelPrefab);
			reelObject.transform.parent = View.Reels[reelIndex].transform;
			reelObject.transform.localPosition = Vector3.zero;

			// Skips the reveal for this reel if the overlay is not parented or not active in the
			// hierarchy.
			if (reelObject.transform.parent == null || !reelObject.activeInHierarchy) {
				continue;
			}

			PlayAudioOnEvent audioEvent = reelObject.GetComponent<PlayAudioOnEvent>();
			if (audioEvent != null) {
				audioEvent.OnEvent("Spinning");
			}

			ReelView mysteryReel = reelObject.GetComponentInChildren<ReelView>();

			if (mysteryReel == null) {
				continue;
			}

			// The overlay strip is built from the first mystery symbol config's substitutes, in
			// that order; names with no matching symbol are left out.
			var mysterySymbolConfig = config.MysterySymbolConfigs[0];
			var weightedSymbols = new List<WeightedSymbol>();
			foreach(string symbolName in mysterySymbolConfig.Substitutes) {
				var symbol = config.Symbols.FirstOrDefault(s => s.Name == symbolName);

				if (symbol == null)
					continue;

				weightedSymbols.Add(new WeightedSymbol {
					Symbol = symbol
				});
			}

			ReelView existingReel = View.Reels[reelIndex];
			BoxCollider collider = mysteryReel.GetComponent<BoxCollider>();

			mysteryReel.SlotConfig = config;
			mysteryReel.VisibleSymbols = 3;
			mysteryReel.Size = new Vector2(collider.size.x, collider.size.y);
			mysteryReel.ArtSet = existingReel.ArtSet;
			mysteryReel.Symbols = weightedSymbols;
			mysteryReel.SymbolBG = config.SymbolBG;
			mysteryReel.ReelPosition = UnityEngine.Random.Range(0, weightedSymbols.Count - 1);
			mysteryReel.MachineName = config.Name;

			Vector3 position = mysteryReel.transform.localPosition;
			mysteryReel.transform.localPosition = position;

			// Cleared by the OnSpinCompleted handler; the loop below polls it once per frame.
			bool spinning = true;
			mysteryReel.StartSpin(config.SpinningSpeed, true);
			mysteryReel.OnSpinCompleted += ((object o, EventArgs s) => {
				spinning = false;
			});

			yield return new WaitForSeconds(1.5f);

			mysteryReel.ChangeReelSpeeds(mysteryReel.SpinSpeed * 0.5f);
			// Stops one entry before the actual symbol so that symbol lands in the middle of the
			// three visible rows, wrapping to the end. With 4 substitutes and the actual symbol at
			// index 0, -1 becomes 3.
			int stop = mysterySymbolConfig.Substitutes.IndexOf(actualSymbols[reelIndex].Name) - 1;
			if (stop < 0) {
				stop += mysterySymbolConfig.Substitutes.Count;
			}
			mysteryReel.CompleteSpinAt(stop, false);

			while (spinning) {
				yield return null;
			}

			if (audioEvent != null) {
				audioEvent.OnEvent("End");
			}

			yield return new WaitForSeconds(0.1f);

			GameObject.Destroy(reelObject);

			// The overlay is destroyed before the real reel swaps its center symbol for the actual
			// one.
			existingReel.ReplaceSymbols(symbolAtReelIndex, actualSymbols[reelIndex]);

			GameObject VFXPrefab = null;

			VFXPrefab = View.LoadAsset<GameObject>(config.Name+"_VFX_Win");

			if (VFXPrefab!= null) {
				GameObject spineObj = GameObject.Instantiate(VFXPrefab);
				spineObj.transform.parent = View.Reels[reelIndex].transform;
				spineObj.transform.localPosition = Vector3.zero;
			}
		}

		yield return new WaitForSeconds(1.0f);

		// After a 1 second pause following the last reel, continues to the pre-bonus animations,
		// the same state used when no mystery reveal is present.
		StateMachine.TransitionTo(new PreBonusCheckAnimationState());
	}
}
