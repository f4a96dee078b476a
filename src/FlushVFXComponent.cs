/*
 * Finds and spawns flush effects, where a configured symbol fills a block of visible rows on a
 * reel. FillVerticalGrid scans the reels for runs of the symbol. FilterOverlappingHeightSpawnData
 * merges those candidates into a final list, keeping the first entry per cell.
 * TrySpawnFlushSymbols then instantiates the matching effect for one reel at a time. The caller
 * owns both the final spawn data list and the list that collects spawned instances.
 */
using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Non-monobehavior component for flush VFX.
/// </summary>
public class FlushVFXComponent {
    public void TrySpawnFlushSymbols(SimpleMachineView view, SimpleReelView reelView, List<FlushSpawnDatum> finalFlushSpawnData, List<GameObject> FlushVFXInstances) {
        // Only data whose X equals this reel's index in the machine are spawned here.
        int reelIndex = view.Reels.IndexOf(reelView);
        float flushVFXZ = -5;
        if (finalFlushSpawnData != null) {
            foreach (FlushSpawnDatum datum in finalFlushSpawnData) {
                if (reelIndex == datum.X) {
                    // E.g. a datum for symbol "A" with height 3 and width 1 loads "<config
                    // name>Animations/VFX_Flush_A_3x1".
                    string heightXWidthSuffix = view.Machine.Config.Name + "Animations/VFX_Flush_" + datum.Symbol.Name + "_" + datum.Height + "x" + datum.Width;
                    GameObject flushVFX = view.LoadAsset<GameObject>(heightXWidthSuffix);
                    // The effect sits on the start row's symbol, with z fixed at -5 in the reel's
                    // local space.
                    Transform symbolToSpawnOn = reelView.GetSymbolAtIndex(datum.Y).gameObject.transform;
                    if (flushVFX != null) {
                        // With a null instance list nothing is instantiated; only the
                        // missing-asset warning can still fire.
                        if (FlushVFXInstances != null) {
                            GameObject instance = Util.InstantiateOnParent(flushVFX, view.Reels[reelIndex].transform);
                            instance.transform.localPosition = new Vector3(symbolToSpawnOn.localPosition.x, symbolToSpawnOn.localPosition.y, flushVFXZ);
                            FlushVFXInstances.Add(instance);
                        }
                    }
                    else {
                        Debug.LogWarning("Flush symbol data is specified in config but VFX is not found: " + heightXWidthSuffix);
                    }
                }
            }
        }
    }
    
    // Adds spawn data only if no data at the same reel and row has already been added.
    public List<FlushSpawnDatum> FilterOverlappingHeightSpawnData(List<FlushSpawnDatum> unfilteredFlushSpawnData, List<FlushSpawnDatum> finalFlushSpawnData) {

        // Entries already in the final list, and entries accepted earlier in this call, take
        // precedence. The final list is modified in place and also returned.
        foreach (FlushSpawnDatum flushSpawnData in unfilteredFlushSpawnData) {
            bool blocked = false;
            foreach (FlushSpawnDatum alreadyFilteredSpawnData in finalFlushSpawnData) {
                if (flushSpawnData.X == alreadyFilteredSpawnData.X && flushSpawnData.Y == alreadyFilteredSpawnData.Y) {
                    blocked = true;
                    break;
                }
            }
            if (!blocked) {
                finalFlushSpawnData.Add(flushSpawnData);
            }
        }
        return finalFlushSpawnData;
    }
    
    public List<FlushSpawnDatum> FillVerticalGrid(FlushVFXConfig flushConfig, List<SimpleReelView> reelsOfMachineSymbols, int visibleSymbolsPerReel, Payline payline) {
        int Columns = reelsOfMachineSymbols.Count;
        List<FlushSpawnDatum> unfilteredFlushSpawnData = new List<FlushSpawnDatum>();

        for (int reelIndex = 0; reelIndex < Columns; reelIndex++) {
            
            // Excluded reels produce no data.
            if (flushConfig.ExcludedReels.Contains(reelIndex)) {
                continue;
            }

            int startIndex = -1;
            int segmentHeight = 0;

            SimpleReelView currReelView = reelsOfMachineSymbols[reelIndex];
            for (int visibleSymbolIndex = 0; visibleSymbolIndex < visibleSymbolsPerReel; visibleSymbolIndex++)
            {
                // A row counts only if it shows the flush symbol and is not disabled in the
                // payline mask; any other row ends the current run.
                if (flushConfig.Symbol.Name == currReelView.GetSymbolAtIndex(visibleSymbolIndex).SymbolName && !payline.DisabledMask[reelIndex][visibleSymbolIndex]) {
                    segmentHeight++;
                    if (startIndex < 0) {
                        startIndex = visibleSymbolIndex;
                    }

                    // Runs are cut into blocks of exactly Height rows. With Height 2 and matches
                    // on rows 0 to 4, blocks start at rows 0 and 2, and row 4 is left over.
                    if (segmentHeight == flushConfig.Height) {
                        // Width is copied from the config; this scan checks only vertical runs.
                        unfilteredFlushSpawnData.Add(new FlushSpawnDatum(flushConfig.Symbol, reelIndex, startIndex, flushConfig.Height, flushConfig.Width));
                        startIndex = -1;
                        segmentHeight = 0;
                    }
                }
                else {
                    startIndex = -1;
                    segmentHeight = 0;
                }
            }
        }
        return unfilteredFlushSpawnData;
    }
}
