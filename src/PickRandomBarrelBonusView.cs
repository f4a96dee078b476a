/*
 * Barrel variant of the pick-random bonus. Each pick reveals the next queued resource in a result
 * object that moves the same way as its barrel, fades the barrel out, and adds credits to the
 * running total. Awake records each barrel's world position so Reset can put the moving barrels
 * back by index. InitWinnings must run before any pick. When the winnings queue empties,
 * CompletionAnimation shows the free-spin dialog and raises completion without revealing unpicked
 * barrels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Engine;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Pick Random Bonus View that uses Barrels instead of cards and also highlights
/// them as a unit when they win.
/// </summary>
public class PickRandomBarrelBonusView : PickRandomBonusView {
    public string[] WinningSpriteNames;

    /// <summary>
    /// Holds one entry per item, in Items order, and Reset reads it back by index, so Items must
    /// keep the same count and order.
    /// </summary>
    private List<Vector3> startPositions;

    void Awake() {
        startPositions = new List<Vector3>();
        foreach(tk2dUIItem item in Items) {
            startPositions.Add(item.transform.position);
        }
    }


    public override void InitWinnings(Queue<Engine.Resource> winnings,Queue<Engine.Resource> nonWinnings) {
        FailImages = new List<GameObject>();
        Winnings = winnings;
        NonWinnings = nonWinnings;
        done = false;
        ready = true;
        foreach(tk2dUIItem item in Items) {
            item.gameObject.SetActive(true);
        }
        TempAssets = new List<GameObject>();
        WinSoFar = 0;
        WinningText.text = "Winnings: 0";
        WinningText.Commit();
    }

    protected override void Picked(tk2dUIItem item) {
        // ready is cleared here and set again only when the colour tween ends, so clicks during
        // the 0.7 s animation are ignored. done blocks picks once the last winning has been taken.
        if(ready && !done) {
            ready = false;
            Resource nextResource = Winnings.Dequeue();


            GameObject trailingText = (GameObject)GameObject.Instantiate(ResultPrefab,Vector3.zero,Quaternion.identity);
            // The result copies the barrel's MovingBarrel direction so both travel the same way,
            // so ResultPrefab must carry a MovingBarrel component.
            trailingText.GetComponent<MovingBarrel>().LeftDirection = item.GetComponent<MovingBarrel>().LeftDirection;
            trailingText.transform.parent = item.transform.parent;
            // The result sits one unit further along local z than the barrel, and TempAssets keeps
            // it so Reset can destroy it.
            trailingText.transform.localPosition = new Vector3(item.transform.localPosition.x,item.transform.localPosition.y,item.transform.localPosition.z + 1);
            TempAssets.Add(trailingText);


            PlaySound("Bonus_Bullet");


            Color c;
            Color s;


            if(nextResource.Name == "Credits") {
                trailingText.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(nextResource.Count,true,true,Util.DecimalFormat.OptionalDecimals);
                // A random entry from WinningSpriteNames is shown for each credit win, so the
                // array must not be empty.
                trailingText.GetComponentInChildren<tk2dSprite>().SetSprite(WinningSpriteNames[UnityEngine.Random.Range(0,WinningSpriteNames.Length)]);
                PlaySound("Bonus_Barrel");

                WinSoFar += nextResource.Count;

                c = new Color(0.0f,1.0f,0.0f,1f);
                s = new Color(0.0f,1.0f,0.0f,0f);

            } else if(nextResource.Name == "EndBonus") {
                trailingText.GetComponentInChildren<tk2dSprite>().SetSprite("wildwest_bonus_bomb");
                trailingText.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
                PlaySound("Bonus_Fail");

                FailImages.Add(trailingText);
                c = new Color(1.0f,0.0f,0.0f,1f);
                s = new Color(1.0f,0.0f,0.0f,0f);
            } else {
                s = new Color(1f,1f,1f);
                c = s;
            }

            trailingText.GetComponentInChildren<tk2dTextMesh>().Commit();
            trailingText.transform.localScale = new Vector3(RewardScale,RewardScale,RewardScale);


            Sequence sequence = new Sequence();
            // The barrel tweens to the opaque colour in 0.2 s and then to the same colour at zero
            // alpha over 0.5 s, after which it is deactivated.
            sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(),0.2f,new TweenParms().Prop("color",c)));
            sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(),0.5f,new TweenParms().Prop("color",s)));

            sequence.AppendCallback(() => {
                item.gameObject.SetActive(false);
                ready = true;
            });
            sequence.Play();

            WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar,false,false,Util.DecimalFormat.OptionalDecimals);
            WinningText.Commit();

            if(Winnings.Count == 0) {
                StartCoroutine(CompletionAnimation());
            }
        }
    }

    public float PlaySound(string sound, float vol = 1.0f, float startOffset = 0.0f) {
        if(SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(sound)) {
            return SlotsAudioManager.Instance.Play(SlotLoader.LatestLoader.Bundle.LoadAsset(sound) as AudioClip,vol,startOffset);
        }
        // This checks the shared "Audio/" folder before the machine-specific one, the reverse of
        // PachinkoHitSound.
        AudioClip clip = Resources.Load("Audio/" + sound) as AudioClip;

        if(clip == null) {
            clip = Resources.Load(MachineName + "Audio/" + sound) as AudioClip;
        }

        if(clip == null) {
            return 0.0f;
        } else {
            return SlotsAudioManager.Instance.Play(clip,vol,startOffset);
        }
    }

    protected override IEnumerator CompletionAnimation() {
        done = true;
        ready = false;

        // Waits 4 s in all, longer than the 0.7 s pick tween, so the last barrel is gone before
        // the dialog appears.
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(3);

        GameLogic.DisplayFreeSpinDialog(WinSoFar);

        yield return new WaitForSeconds(3);

        RaiseComplete();

        yield return null;
    }

    public override void Reset() {
        if(TempAssets != null) {
            TempAssets.ForEach(t => GameObject.Destroy(t));
            TempAssets = null;
        }
        int i = 0;
        foreach(tk2dUIItem item in Items) {
            item.GetComponent<tk2dSprite>().color = Color.white;
            item.gameObject.SetActive(true);
            // Moving barrels return to the world positions captured in Awake.
            item.transform.position = startPositions[i];
            i++;
        }
        WinningText.text = "Winnings: 0";
        WinningText.Commit();
    }

}
