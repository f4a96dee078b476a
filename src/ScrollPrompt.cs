/*
 * Bobbing arrow tied to one page of a scrollable area. Start records the starting position,
 * subscribes to page landings and activates only if pageNumber is 0. Landing on this prompt's page
 * activates it and landing on any other page deactivates it. Activate restores full opacity and
 * the start position and loops a yoyo tween, while Deactivate kills the tween and makes the sprite
 * transparent. OnDestroy unsubscribes.
 */
using Holoville.HOTween;
using UnityEngine;

public class ScrollPrompt : MonoBehaviour
{
    public tk2dUIScrollableArea Area;
    public int pageNumber;
    public bool pointingRight;
    
    private bool activated;
    private Tweener tween;
    private Vector3 startPos;

    // Use this for initialization
    void Start ()
    {
	    startPos = this.transform.localPosition;
        if (Area != null)
        {
            Area.OnPageLanded += Area_OnPageLanded;
        }
        if (pageNumber == 0)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
	}

    void OnDestroy()
    {
        if (Area != null)
        {
            Area.OnPageLanded -= Area_OnPageLanded;
        }
    }

    private void Area_OnPageLanded(int page)
    {
        if (page == pageNumber)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    public void Activate()
    {
        // The activated flag keeps repeated landings on the same page from restarting the bob.
        if (!activated)
        {
            if (tween != null)
            {
                tween.Kill();
            }
            GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 1);
            transform.localPosition = startPos;
            // Relative move of 5 units down, looped forever (Loops(-1)) and set to yoyo, so the
            // arrow bobs down and back.
            tween = HOTween.To(transform, 1, new TweenParms().Prop("localPosition", new Vector3(0f, -5f, 0f), true).Loops(-1).Ease(EaseType.EaseInOutSine));
            tween.loopType = LoopType.Yoyo;

            activated = true;
        }
    }

    public void Deactivate()
    {
        if (tween != null)
        {
            tween.Kill();
        }
        // The position is not reset here; Activate resets it to startPos before bobbing again.
        GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        activated = false;
    }
}
