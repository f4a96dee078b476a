/*
 * Card variant of the pick-random bonus. Each pick flips a PlayingCard to reveal the next queued
 * prize on the card itself, and both the winnings text and its shadow update once the flip ends.
 * FlippedCards records which cards are already face up, so each card can be picked only once and
 * the end reveal skips it. FlippedCards is created only in Reset, so Reset must run before the
 * first pick, and InitWinnings then loads the queues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine;
using Holoville.HOTween;

public class PickRandomCardBonusView : PickRandomBonusView {
    public string[] WinningSpriteNames;

    public tk2dTextMesh WinningTextShadow;

    /// <summary>
    /// Cards turned face up this round, whether they were picked or revealed at the end.
    /// </summary>
    List<PlayingCard> FlippedCards;


    public string EndSprite;
    public GameObject[] VFX;



    public override void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings) {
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
        WinningTextShadow.text = "Winnings: 0";
        WinningTextShadow.Commit();
    }






    protected override void Picked(tk2dUIItem item) {
        PlayingCard c = item.GetComponent<PlayingCard>();
        // Ignores clicks on a face-up card, clicks while a flip runs, and clicks after the round
        // ends.
        if(ready && !done && !FlippedCards.Contains(c)) {
            tk2dTextMesh textObj = item.GetComponentInChildren<tk2dTextMesh>();
            // Suits[0] serves as the card's backing sprite; it gets the prize art and is then
            // deactivated.
            tk2dSprite backingObj = c.Suits[0];

            ready = false;
            Resource nextResource = Winnings.Dequeue();

            if(nextResource.Name == "Credits") {
                textObj.text = Util.CreditFormat(nextResource.Count,true,true,Util.DecimalFormat.OptionalDecimals);
                backingObj.SetSprite(WinningSpriteNames[UnityEngine.Random.Range(0,WinningSpriteNames.Length)]);
                backingObj.gameObject.SetActive(false);


                SlotsAudioManager.Instance.PlaySound("GetCoin",MachineName);

                WinSoFar += nextResource.Count;

                //---------- VFX ---------//
                if(VFX != null) {
                    foreach(GameObject o in VFX) {
                        Vector3 pos = o.transform.position;

                        // Each VFX template is cloned onto the picked card and takes the
                        // template's world position as its local offset from the card.
                        GameObject g = (GameObject)GameObject.Instantiate(o);
                        g.transform.parent = c.transform;
                        g.transform.localPosition = pos;
                    }
                }

            } else if(nextResource.Name == "EndBonus") {
                backingObj.SetSprite(EndSprite);
                backingObj.gameObject.SetActive(false);
                textObj.text = string.Empty;

                SlotsAudioManager.Instance.Play(this.GameLogic.AudioReferences.Get("GetFail"));
            }


            textObj.Commit();

            // The totals are written, and ready returns, only when the flip finishes, so the text
            // lags the pick by the length of the flip.
            c.FlipTo(true,() => {
                ready = true;
                WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar,false,false,Util.DecimalFormat.OptionalDecimals);
                WinningText.Commit();

                WinningTextShadow.text = "Winnings: " + Util.CreditFormat(WinSoFar,false,false,Util.DecimalFormat.OptionalDecimals);
                WinningTextShadow.Commit();
            },false,0.5f);

            FlippedCards.Add((PlayingCard)item.GetComponent<PlayingCard>());

            // The last pick starts the ending at once, and CompletionAnimation's 1 s wait comes
            // before the remaining cards are revealed.
            if(Winnings.Count == 0) {
                StartCoroutine(CompletionAnimation());
            }
        }
    }

    protected override void DisplayHidden() {
        foreach(tk2dUIItem item in Items) {
            PlayingCard c = item.GetComponent<PlayingCard>();
            // Each face-down card takes one NonWinnings entry, has all its child sprites dimmed to
            // half alpha, and flips up showing a random winning sprite.
            if(!FlippedCards.Contains(c)) {
                tk2dTextMesh textObj = item.GetComponentInChildren<tk2dTextMesh>();
                tk2dSprite backingObj = c.Suits[0];
                tk2dSprite[] s = item.GetComponentsInChildren<tk2dSprite>();
                foreach(tk2dSprite s1 in s) {
                    s1.color = new UnityEngine.Color(1f,1f,1f,0.5f);
                }
                Resource nextResource = NonWinnings.Dequeue();
                textObj.text = Util.CreditFormat(nextResource.Count,true,true,Util.DecimalFormat.OptionalDecimals);
                textObj.Commit();

                backingObj.SetSprite(WinningSpriteNames[UnityEngine.Random.Range(0,WinningSpriteNames.Length)]);
                backingObj.gameObject.SetActive(false);

                c.FlipTo(true,() => { }, false,0.5f);
                FlippedCards.Add((PlayingCard)item.GetComponent<PlayingCard>());
            }
        }
    }

    protected override IEnumerator CompletionAnimation() {
        done = true;
        ready = false;

        yield return new WaitForSeconds(1);

        //FIRST MAKE SURE THAT ALL CARDS ARE FLIPPED : Hiding all unpiceked ones
        DisplayHidden();

        // Leaves 5 s to view the revealed cards before the free-spin dialog, then 3 s more before
        // OnComplete.
        yield return new WaitForSeconds(5);

        this.GameLogic.DisplayFreeSpinDialog(WinSoFar);

        yield return new WaitForSeconds(3);

        RaiseComplete();

        yield return null;
    }

    public override void Reset() {

        foreach(tk2dUIItem item in Items) {
            tk2dSprite[] s = item.GetComponentsInChildren<tk2dSprite>();
            foreach(tk2dSprite s1 in s) {
                s1.color = new UnityEngine.Color(1f,1f,1f,1f);
            }
            // Every child sprite returns to full alpha and each card flips face down. FlippedCards
            // is then emptied so every card can be picked again.
            item.GetComponent<PlayingCard>().FlipTo(false,() => { },true,0.5f);

            tk2dTextMesh textObj = item.GetComponentInChildren<tk2dTextMesh>();
        }
        WinningText.text = "Winnings: 0";
        WinningText.Commit();

        WinningTextShadow.text = "Winnings: 0";
        WinningTextShadow.Commit();

        FlippedCards = new List<PlayingCard>();
    }
}
