/*
 * Plays the expanding-wild effect once the reels land. Init clears earlier spawns and routines,
 * then subscribes to each reel's stop event. When a reel stops showing the configured expanding
 * wild in a visible row, two coroutines start. One instantiates the full-reel wild prefab after
 * SPAWNED_DELAY; the other, after ZOOM_DELAY, spawns three zoom sprites that grow from the wild's
 * row to cover the reel. Spawned objects and routines are tracked in lists so a later Init or
 * OnDestroy can stop and remove them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Engine;

public class ExpandingWildFeatureView : MonoBehaviour {
    const float SPAWNED_DELAY = 0.4f;
    const float ZOOM_DELAY = 0.2f;
    const float ZOOM_DURATION = 0.6f;

    public GameObject ReelPrefab;
    public GameObject ZoomPrefab;

    SimpleMachineView View { get; set; }
    List<StickySymbolBuff> Buffs { get; set; }
    List<GameObject> SpawnedWilds { get; set; }
    List<GameObject> SpawnedZoomEffects { get; set; }
    List<Coroutine> TrackedRoutines { get; set; }

    /// <summary>
    /// Returns before subscribing if the machine has no config or no reel prefab is set.
    /// </summary>
    public void Init(SimpleMachineView view) {
        View = view;

        SlotConfig config = View.Machine.Config;
        if (config == null || ReelPrefab == null) {
            return;
        }

        ClearCoroutines();
        ClearSpawnedZoomEffects();
        ClearSpawnedWilds();

        // Unsubscribing first keeps a repeated Init from adding the handler twice to the same
        // reel.
        UnsubscribeFromReelStops(view);
        ListenForReelStop(view);

        // Created only after ClearCoroutines, which needs the previous list to stop its routines;
        // OnReelStopped adds to this list.
        TrackedRoutines = new List<Coroutine>();
    }

    void ClearCoroutines() {
        if (TrackedRoutines == null || TrackedRoutines.Count == 0) {
            return;
        }

        foreach (Coroutine routine in TrackedRoutines) {
            StopCoroutine(routine);
        }

        TrackedRoutines.Clear();
    }

    void ClearSpawnedWilds() {
        if (SpawnedWilds == null || SpawnedWilds.Count == 0) {
            return;
        }

        foreach (var wild in SpawnedWilds) {
            Destroy(wild);
        }

        // Set to null rather than cleared, because SetNonOverLappingMaskID treats null as no wilds
        // spawned yet.
        SpawnedWilds = null;
    }

    void ClearSpawnedZoomEffects() {
        if (SpawnedZoomEffects == null || SpawnedZoomEffects.Count == 0) {
            return;
        }

        foreach (var zoomEffect in SpawnedZoomEffects) {
            Destroy(zoomEffect);
        }

        SpawnedZoomEffects = null;
    }

    void ListenForReelStop(SimpleMachineView view) {
        foreach (SimpleReelView reelView in view.Reels) {
            reelView.OnReelStopped += OnReelStopped;
        }
    }

    void UnsubscribeFromReelStops(SimpleMachineView view) {
        foreach (SimpleReelView reelView in view.Reels) {
            reelView.OnReelStopped -= OnReelStopped;
        }
    }

    void OnReelStopped(SimpleReelView reelView) {
        // The handler removes itself on the first stop, so each reel is handled once per Init.
        reelView.OnReelStopped -= OnReelStopped;

        foreach (SimpleSymbol symbolView in reelView.GetSymbolViews()) {
            // Only apply wild effect if this is an expanding wild and it's visible on the reels.
            if (symbolView.Symbol.Name == View.Machine.Config.ExpandingWild && symbolView.VisibleIndex >= 0 && symbolView.VisibleIndex < View.Machine.Config.VisibleSymbolsPerReel) {
                TrackedRoutines.Add(StartCoroutine(AddWildSpawn(reelView)));
                TrackedRoutines.Add(StartCoroutine(AddZoomEffect(reelView)));
                break;
            }
        }
    }

    IEnumerator AddWildSpawn(SimpleReelView reelView) {
        yield return new WaitForSeconds(SPAWNED_DELAY);

        SetNonOverLappingMaskID();

        GameObject instance = Util.InstantiateOnParent(ReelPrefab, reelView.SymbolHolder);

        if (SpawnedWilds == null) {
            SpawnedWilds = new List<GameObject>();
        }
        SpawnedWilds.Add(instance);
    }

    /// <summary>
    /// Sets the mask on the prefab before instantiation, so each new wild copies the current id.
    /// With ReelCount 5, the first wild gets 5, the second 4 and the third 3. The first wild sorts
    /// the static object and later wilds the animated object.
    /// </summary>
    void SetNonOverLappingMaskID() {
        SymbolAnimation symbolAnimation = ReelPrefab.GetComponentInChildren<SymbolAnimation>();
        if (SpawnedWilds != null) {
            symbolAnimation.SetMaskId(View.Machine.Config.ReelCount - SpawnedWilds.Count);
            View.PutGameObjectInSymbolSortOrder(symbolAnimation._animatedGameObject);
        }
        else {
            symbolAnimation.SetMaskId(View.Machine.Config.ReelCount);
            View.PutGameObjectInSymbolSortOrder(symbolAnimation._staticGameObject);
        }
    }

    IEnumerator AddZoomEffect(SimpleReelView reelView) {
        yield return new WaitForSeconds(ZOOM_DELAY);
        if (ZoomPrefab != null) {
            // Three copies of the zoom prefab are made: a top layer, a partly transparent bottom
            // layer and a faint explosion layer, each starting as a thin slice.
            GameObject topZoom = Util.InstantiateOnParent(ZoomPrefab, reelView.SymbolHolder);
            var topSpriteSlicedSprite = topZoom.GetComponent<tk2dSlicedSprite>();
            topSpriteSlicedSprite.transform.localScale = new Vector3(0.5f, 0.02f, 1);

            GameObject bottomZoom = Util.InstantiateOnParent(ZoomPrefab, reelView.SymbolHolder);
            var bottomSpriteSlicedSprite = bottomZoom.GetComponent<tk2dSlicedSprite>();
            bottomSpriteSlicedSprite.transform.localScale = new Vector3(0.5f, 0.02f, 11);
            bottomSpriteSlicedSprite.color = new Color(1f, 1f, 1f, 0.6f); // set the bottom image to be partly transparent

            GameObject explosion = Util.InstantiateOnParent(ZoomPrefab, reelView.SymbolHolder);
            var explosionSprite = explosion.GetComponent<tk2dSlicedSprite>();
            explosionSprite.transform.localScale = new Vector3(0.5f, 0.021f, 1);
            explosionSprite.color = new Color(1f, 1f, 1f, 0.2f);
            var spriteRenderer = ReelPrefab.GetComponent<SymbolAnimation>();
            var staticGameObject = spriteRenderer._staticGameObject.GetComponentInChildren<tk2dSprite>();
            var winnings = View.LastSpinResult.Spin.Result.Winnings;

            // All three are placed at the stop position of the first wild symbol on the reel; if
            // none is wild, they keep the prefab's position.
            foreach (SimpleSymbol symbolView in reelView.GetSymbolViews()) {
                if (symbolView.Symbol.IsWild()) {
                    topZoom.transform.localPosition = new Vector3(0, reelView.GetVisibleStopPosition(symbolView.VisibleIndex), ReelPrefab.transform.localPosition.z);
                    bottomSpriteSlicedSprite.transform.localPosition = new Vector3(0, reelView.GetVisibleStopPosition(symbolView.VisibleIndex), ReelPrefab.transform.localPosition.z);
                    explosion.transform.localPosition = new Vector3(0, reelView.GetVisibleStopPosition(symbolView.VisibleIndex), ReelPrefab.transform.localPosition.z);
                    break;
                }
            }

            // Explode
            var expandedEaseType = Holoville.HOTween.EaseType.EaseOutExpo;
            var expandedZoom = new Vector3(1, 1, 1);

            // Each layer tweens to full scale and to y 0 over ZOOM_DURATION with exponential
            // ease-out. Starts are staggered by 0, ZOOM_DELAY/2 and ZOOM_DELAY, i.e. 0, 0.1 and
            // 0.2 seconds.
            Holoville.HOTween.HOTween.To(topZoom.transform, ZOOM_DURATION, new Holoville.HOTween.TweenParms()
                .Prop("localScale", expandedZoom)
                .Ease(expandedEaseType));
            Holoville.HOTween.HOTween.To(topZoom.transform, ZOOM_DURATION, new Holoville.HOTween.TweenParms()
                .Prop("localPosition", new Vector3(0, 0, ReelPrefab.transform.localPosition.z))
                .Ease(expandedEaseType));

            Holoville.HOTween.HOTween.To(bottomSpriteSlicedSprite.transform, ZOOM_DURATION, new Holoville.HOTween.TweenParms()
                .Prop("localScale", expandedZoom)
                .Delay(ZOOM_DELAY / 2)
                .Ease(expandedEaseType));
            Holoville.HOTween.HOTween.To(bottomSpriteSlicedSprite.transform, ZOOM_DURATION, new Holoville.HOTween.TweenParms()
                .Prop("localPosition", new Vector3(0, 0, ReelPrefab.transform.localPosition.z))
                .Delay(ZOOM_DELAY / 2)
                .Ease(expandedEaseType));

            Holoville.HOTween.HOTween.To(explosion.transform, ZOOM_DURATION, new Holoville.HOTween.TweenParms()
                .Prop("localScale", expandedZoom)
                .Delay(ZOOM_DELAY)
                .Ease(expandedEaseType));
            Holoville.HOTween.HOTween.To(explosion.transform, ZOOM_DURATION, new Holoville.HOTween.TweenParms()
                .Prop("localPosition", new Vector3(0, 0, ReelPrefab.transform.localPosition.z))
                .Delay(ZOOM_DELAY)
                .Ease(expandedEaseType));
            if (SpawnedZoomEffects == null) {
                SpawnedZoomEffects = new List<GameObject>();
            }

            SpawnedZoomEffects.Add(topZoom);
            SpawnedZoomEffects.Add(bottomZoom);
            SpawnedZoomEffects.Add(explosion);

            // Re-sorts every tracked zoom object, including those from reels that stopped earlier,
            // not only the three just added.
            foreach (var zoomEffect in SpawnedZoomEffects) {
                View.PutGameObjectInSymbolSortOrder(zoomEffect);
            }
        }
    }

    /// <summary>
    /// Stops tracked routines, then destroys every spawned zoom object and wild.
    /// </summary>
    void OnDestroy() {
        ClearCoroutines();
        ClearSpawnedZoomEffects();
        ClearSpawnedWilds();
    }
}
