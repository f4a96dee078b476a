/*
 * Runs a pick-to-find-a-pair bonus screen. Start builds the config, machine and state machine, and
 * connects each item's click to Picked. InitWinnings supplies two queues set up in advance. Each
 * pick dequeues the next winning resource, spawns a result object in place of the item and fades a
 * white flash out of it. While the flash runs, no further picks are taken. When the winning queue
 * empties, CompletionAnimation pulses the matched pair, fills the untouched items from the
 * non-winning queue, shows the free-spin dialog and raises OnComplete. Reset destroys the spawned
 * results.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;

public class FindPairBonusView : BonusView
{

    public tk2dUIItem[] Items;
    public tk2dTextMesh WinningText;
    public GameObject ResultPrefab;

    FindPairConfig Config;
    FindPairBonusMachine Machine;

    public float RewardScale;

    /// <summary>
    /// Only the count of the final pick is added here, and that total goes to the free-spin dialog.
    /// </summary>
    double WinSoFar;
    List<GameObject> TempAssets;

    /// <summary>
    /// Set once completion starts, which blocks any further picks.
    /// </summary>
    bool done;

    float flashAmount = 1.0f;

    /// <summary>
    /// Materials of the newest result object. The FlashAmount setter writes to them, so they must
    /// be assigned before FlashAmount is set.
    /// </summary>
    Material curFadeMat;
    Material curFadeTextMat;
    bool ready;

    /// <summary>
    /// Winnings is used one entry per pick. NonWinnings fills the items still left when the round
    /// ends.
    /// </summary>
    Queue<GraphicAndResource> Winnings, NonWinnings;

    List<GameObject> FailImages;

    /// <summary>
    /// The earlier result whose count equals the count of the last queued winning. It forms a pair
    /// with the final pick.
    /// </summary>
    GameObject firstMatch;
    void Start()
    {

        TextAsset ta = ConfigAsset;
        var st = new System.IO.MemoryStream(ta.bytes);
        Config = new FindPairConfig(st);

        Machine = new FindPairBonusMachine(Config);

        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

        foreach (var i in Items)
        {
            // Copied into a local so that each handler captures its own item, whatever foreach
            // capture rules the compiler follows.
            var currentItem = i;
            i.OnClick += () => Picked(currentItem);
        }

    }

    public void InitWinnings(Queue<GraphicAndResource> winnings, Queue<GraphicAndResource> nonWinnings)
    {
        FailImages = new List<GameObject>();
        Winnings = winnings;
        NonWinnings = nonWinnings;
        done = false;
        ready = true;

        foreach (var item in Items)
            item.gameObject.SetActive(true);

        TempAssets = new List<GameObject>();
        WinSoFar = 0;
        WinningText.text = string.Empty;
        WinningText.Commit();

    }
    /// <summary>
    /// Picks are accepted only while ready is true and done is false. Dequeuing from an empty
    /// Winnings queue would throw, but done is set as soon as the queue empties.
    /// </summary>
    void Picked(tk2dUIItem item)
    {

        if (ready)
        {
            if (!done)
            {
                ready = false;
                var winningPair = Winnings.Dequeue();
                GameObject obj = (GameObject)GameObject.Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity);
                obj.transform.parent = item.transform.parent;
                // Placed under the item's parent at the same x and y, one unit further along z.
                obj.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1);
                TempAssets.Add(obj);

                // Only "Credits" resources get their count, sprite and coin sound set. Other names
                // keep the prefab's defaults.
                if (winningPair.Name == "Credits")
                {
                    obj.GetComponentInChildren<tk2dTextMesh>().text = winningPair.Count.ToString();
                    obj.GetComponentInChildren<tk2dSprite>().SetSprite(winningPair.Graphic);

                    SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("GetCoin"));
                }

                obj.GetComponentInChildren<tk2dTextMesh>().Commit();
                obj.transform.localScale = new Vector3(RewardScale, RewardScale, RewardScale);


                curFadeMat = obj.GetComponentInChildren<tk2dSprite>().GetComponent<Renderer>().material;
                curFadeTextMat = obj.GetComponentInChildren<tk2dTextMesh>().GetComponent<Renderer>().material;
                // The flash shader is swapped in for this one result. Its _Amount property drives
                // the white blend.
                curFadeMat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
                curFadeTextMat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");

                item.gameObject.SetActive(false);

                // Starts fully white. HOTween then animates the FlashAmount property by name down
                // to 0 over 0.5s, and its completion callback sets ready again.
                FlashAmount = 1;

                HOTween.To(this, 0.5f, new TweenParms().Prop("FlashAmount", 0f).OnComplete(new TweenDelegate.TweenCallback(() =>
                    {
                        ready = true;
                    })));

                
                // The last pick adds its count and starts completion, so the last result pairs
                // with firstMatch.
                if (Winnings.Count == 0)
                {
                    WinSoFar += winningPair.Count;
                    WinningText.text = WinSoFar.CreditFormat(false, false, Util.DecimalFormat.OptionalDecimals);
                    WinningText.Commit();

                    StartCoroutine(CompletionAnimation(firstMatch, obj));
                }
                else if (Winnings.ToArray()[Winnings.Count - 1].Count == winningPair.Count)
                {
                    firstMatch = obj;
                }

            }

        }
    }

    /// <summary>
    /// Setting the value pushes it into _Amount on both current flash materials.
    /// </summary>
    public float FlashAmount
    {
        set
        {
            flashAmount = value;
            curFadeMat.SetFloat("_Amount", value);
            curFadeTextMat.SetFloat("_Amount", value);
        }
        get
        {
            return flashAmount;
        }
    }

    /// <summary>
    /// Hides every item still active. While NonWinnings has entries, each hidden item gets a
    /// half-transparent result in its place. After the queue runs out, the remaining items just
    /// disappear.
    /// </summary>
    void DisplayHidden()
    {
        foreach (var item in Items)
        {
            if (item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(false);

                if (NonWinnings.Count > 0)
                {
                    GraphicAndResource res = NonWinnings.Dequeue();

                    GameObject obj = (GameObject)GameObject.Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity);
                    obj.transform.parent = item.transform.parent;
                    obj.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1);
                    TempAssets.Add(obj);

                    obj.GetComponentInChildren<tk2dTextMesh>().text = res.Count.ToString();
                    obj.GetComponentInChildren<tk2dSprite>().SetSprite(res.Graphic);
                    obj.GetComponentInChildren<tk2dSprite>().color = new Color(1, 1, 1, .5f);
                    obj.GetComponentInChildren<tk2dTextMesh>().Commit();
                }

            }

        }

    }


    /// <summary>
    /// Timeline: wait 1s, pulse both matched results endlessly, reveal the rest, wait 3s, stop the
    /// pulses, open the free-spin dialog, wait 3s, then raise OnComplete.
    /// </summary>
    IEnumerator CompletionAnimation(GameObject first, GameObject second)
    {
        done = true;
        ready = false;
        yield return new WaitForSeconds(1);

        Tweener matchLoop = HOTween.To(first.transform, 1, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Loops(-1));
        matchLoop.loopType = LoopType.Yoyo;

        Tweener match2Loop = HOTween.To(second.transform, 1, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Loops(-1));
        match2Loop.loopType = LoopType.Yoyo;

        DisplayHidden();

        yield return new WaitForSeconds(3);

        matchLoop.Kill();
        match2Loop.Kill();

        GameLogic.DisplayFreeSpinDialog(WinSoFar);



        yield return new WaitForSeconds(3);

        // Killed tweens stop at whatever scale they reached, so the scale is set back to one here.
        first.transform.localScale = Vector3.one;
        second.transform.localScale = Vector3.one;

        RaiseComplete();

        yield return null;

    }

    /// <summary>
    /// Destroys every spawned result and reactivates all items with a white tint. TempAssets
    /// becomes null, so InitWinnings has to run before the next pick adds to it.
    /// </summary>
    public void Reset()
    {
        if (TempAssets != null)
        {
            TempAssets.ForEach(t =>
                {
                    Destroy(t);
                });

            TempAssets = null;
        }

        foreach (var item in Items)
        {
            item.GetComponent<tk2dSprite>().color = Color.white;
            item.gameObject.SetActive(true);
        }

        WinningText.text = string.Empty;
        WinningText.Commit();
    }
    public event Action OnComplete;
    void RaiseComplete()
    {
        if (OnComplete != null)
            OnComplete();
    }


}
