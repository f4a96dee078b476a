/*
 * Base pick-random bonus screen. Each click on a tk2dUIItem dequeues the next prize from Winnings,
 * shows it in a ResultPrefab copy beside the item, flashes and fades the item, and adds credits to
 * WinSoFar. Start builds the config, machine and BonusStateMachine from ConfigAsset and wires the
 * clicks; InitWinnings then loads the queues and opens picking. An "EndBonus" entry is a losing
 * pick. When the queue empties, CompletionAnimation pulses the failure images, reveals the
 * unpicked items from NonWinnings, shows the free-spin dialog and fires OnComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Base Pick Random Bonus View.
/// </summary>
public class PickRandomBonusView : BonusView, IPickRandomBonusView {
    public tk2dUIItem[] Items;
    public tk2dTextMesh WinningText;
    public GameObject ResultPrefab;

    protected Engine.PickRandomConfig Config;
    protected Engine.PickRandomBonusMachine Machine;

    public float RewardScale;
    public String SuccessSprite;
    public String FailureSprite;

    #region IPickRandomBonusView implementation
    /// <summary>
    /// Running credit total for the current round, to which only "Credits" picks add.
    /// </summary>
    protected double WinSoFar;

    protected List<GameObject> TempAssets;

    /// <summary>
    /// done is true once the round is finishing, and ready is false while a pick animates. Picked
    /// proceeds only when ready is true and done is false.
    /// </summary>
    protected bool done = false;
    protected bool ready = false;

    protected Queue<Resource> Winnings;
    protected Queue<Resource> NonWinnings;

    /// <summary>
    /// Holds the result objects of "EndBonus" picks, which pulse during CompletionAnimation.
    /// </summary>
    protected List<GameObject> FailImages;

    void Start() {
        TextAsset f = ConfigAsset;
        var stream = new MemoryStream(f.bytes);
        Config =new PickRandomConfig(stream);
        Machine = new PickRandomBonusMachine(Config);
        StateMachine = new BonusStateMachine(Machine,UserManager.Instance.User,this,GameLogic);

        // Add Listeners
        foreach(tk2dUIItem o in Items) {
            // Copied to a local so each handler keeps its own item rather than sharing the loop
            // variable.
            tk2dUIItem currentItem = o;
            o.OnClick += () => Picked(currentItem);
        }

    }

    /// <summary>
    /// Must be called before any pick, because Picked and DisplayHidden dequeue from these queues
    /// and add to TempAssets and FailImages, which this method creates.
    /// </summary>
    public virtual void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings) {
        FailImages = new List<GameObject>();
        Winnings = winnings;
        NonWinnings = nonWinnings;
        done = false;
        ready = true;
        foreach(tk2dUIItem o in Items) {
            o.gameObject.SetActive(true);
        }
        TempAssets = new List<GameObject>();
        WinSoFar = 0;
        WinningText.text = "Winnings: 0";
        WinningText.Commit();
    }



    protected virtual void Picked(tk2dUIItem item) {
        if(ready && !done) {
            ready = false;
            // The queue must hold at least one entry here, since the round ends as soon as the
            // pick that empties it runs.
            Resource nextResource = Winnings.Dequeue();


            GameObject trailingText  = (GameObject)GameObject.Instantiate(ResultPrefab,Vector3.zero,Quaternion.identity);
            trailingText.transform.parent = item.transform.parent;
            trailingText.transform.localPosition = new Vector3(item.transform.localPosition.x,item.transform.localPosition.y,item.transform.localPosition.z + 1);
            TempAssets.Add(trailingText);

            Color c;
            Color s;

            if(nextResource.Name == "Credits") {
                trailingText.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(nextResource.Count,true,true,Util.DecimalFormat.OptionalDecimals);
                trailingText.GetComponentInChildren<tk2dSprite>().SetSprite(SuccessSprite);
                SlotsAudioManager.Instance.Play(this.GameLogic.AudioReferences.Get("GetCoin"));
                WinSoFar += nextResource.Count;
                c = new Color(0.0f,1.0f,0.0f,1.0f);
                s = new Color(0.0f,1.0f,0.0f,0.0f);
            } else if(nextResource.Name == "EndBonus") {
                trailingText.GetComponentInChildren<tk2dSprite>().SetSprite(FailureSprite);
                trailingText.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;

                SlotsAudioManager.Instance.Play(this.GameLogic.AudioReferences.Get("GetFail"));
                FailImages.Add(trailingText);
                c = new Color(1.0f,0.0f,0.0f,1.0f);
                s = new Color(1.0f,0.0f,0.0f,0.0f);
            } else {
                s = new Color(1f,1f,1f);
                c = s;
            }

            trailingText.GetComponentInChildren<tk2dTextMesh>().Commit();
            trailingText.transform.localScale = new Vector3(RewardScale,RewardScale,RewardScale);


            Sequence sequence = new Sequence();
            // The item tweens to the flash colour in 0.2 s and then fades over 0.5 s, after which
            // it is hidden and picking reopens. For example, a credit pick goes to opaque green
            // and then to transparent green.
            sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(),0.2f,new TweenParms().Prop("color",c)));
            sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(),0.5f,new TweenParms().Prop("color",s)));

            sequence.AppendCallback(() => {
                item.gameObject.SetActive(false);
                ready = true;
            });
            sequence.Play();

            WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar,false,false,Util.DecimalFormat.OptionalDecimals);
            WinningText.Commit();

            // Checked after the dequeue, so the last pick starts the ending while its own tween is
            // still running.
            if(Winnings.Count == 0) {
                StartCoroutine(CompletionAnimation());
            }
        }
    }



    /// <summary>
    /// Dims every item to half alpha. Each still-active (unpicked) item then takes one NonWinnings
    /// entry and shows it with SuccessSprite, so NonWinnings needs at least as many entries as
    /// there are unpicked items.
    /// </summary>
    protected virtual void DisplayHidden() {
        foreach(tk2dUIItem item in Items) {
            item.GetComponent<tk2dSprite>().color = new Color(1.0f,1.0f,1.0f,0.5f);

            if(item.gameObject.activeSelf) {

                // Get Loss Option
                Resource nextResource = NonWinnings.Dequeue();

                // Replace Object with Card with Loss Option
                GameObject trailingText  = (GameObject)GameObject.Instantiate(ResultPrefab,Vector3.zero,Quaternion.identity);
                trailingText.transform.parent = item.transform.parent;
                trailingText.transform.localPosition = new Vector3(item.transform.localPosition.x,item.transform.localPosition.y,item.transform.localPosition.z + 1);
                TempAssets.Add(trailingText);

                trailingText.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(nextResource.Count,true,true,Util.DecimalFormat.OptionalDecimals);
                trailingText.GetComponentInChildren<tk2dSprite>().SetSprite(SuccessSprite);
                trailingText.GetComponentInChildren<tk2dTextMesh>().Commit();
            }

        }
    }

    protected virtual IEnumerator CompletionAnimation() {
        done = true;
        ready = false;

        // The 1 s wait outlasts the 0.7 s pick tween, so the last picked item is already inactive
        // when DisplayHidden checks activeSelf.
        yield return new WaitForSeconds(1);

        foreach(GameObject failure in FailImages) {
            // Loops(-1) with Yoyo makes each failure grow to 1.2 and back without end until
            // HOTween.Kill stops it 3 s later.
            Tweener t = HOTween.To(failure.transform,1f,new TweenParms()
                                   .Prop("localScale",new Vector3(1.2f,1.2f,1.2f))
                                   .Loops(-1));
            t.loopType = LoopType.Yoyo;
        }

        DisplayHidden();

        yield return new WaitForSeconds(3);

        foreach(GameObject failure in FailImages) {
            HOTween.Kill(failure.transform);
        }


        GameLogic.DisplayFreeSpinDialog(WinSoFar);

        yield return new WaitForSeconds(3);

        RaiseComplete();

        yield return null;
    }

    /// <summary>
    /// TempAssets is null before the first InitWinnings and after an earlier Reset, and in those
    /// cases the null check skips destruction.
    /// </summary>
    public virtual void Reset() {
        if(TempAssets != null) {
            TempAssets.ForEach(t => GameObject.Destroy(t));
            TempAssets = null;
        }
        foreach(tk2dUIItem item in Items) {
            item.GetComponent<tk2dSprite>().color = Color.white;
            item.gameObject.SetActive(true);
        }
        WinningText.text = "Winnings: 0";
        WinningText.Commit();
    }
    #endregion


    public event System.Action OnComplete;

    /// <summary>
    /// Invokes OnComplete only if something has subscribed. It is called at the end of
    /// CompletionAnimation.
    /// </summary>
    protected void RaiseComplete() {
        if(OnComplete != null) OnComplete();
    }
}
