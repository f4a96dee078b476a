/*
 * Drives a two-sided card sprite. FlipTo either snaps the card to a side or runs a HOTween
 * sequence that lifts the card toward the camera, turns it about Y, swaps the visible sprites
 * through ToggleAssets at the midpoint, finishes the turn and sets it back down. SetCard fills in
 * the value text and sets the suit sprites and text colour for the suit. FaceUp is set to the
 * requested side as soon as FlipTo is called, before any animated flip has finished.
 */
using UnityEngine; 

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PlayingCard : MonoBehaviour
{
	public tk2dSprite[] Suits;
    public tk2dTextMesh ValueText;
    public tk2dSprite FrontBG;
    public tk2dSprite BackBG;
	public Color BlackColor;
	public Color RedColor;
	public bool FaceUp = true;
	
	/// <summary>
	/// The animated path calls callback from inside the sequence with no null check, so it needs a
	/// non-null callback; only the instant path tolerates null.
	/// </summary>
	public void FlipTo(bool faceup, System.Action callback, bool instant = false, float speed = .5f)
	{
		if(!instant)
		{	
			float origZ = transform.position.z;
			Sequence seq = new Sequence();
	
			// Suit sprites draw with sorting order 1 for the length of the flip and go back to 0
			// in the final callback.
			foreach(tk2dSprite renderer in Suits)
			{
				renderer.SortingOrder = 1;
			}
			
			seq.Insert(0, HOTween.To(transform, speed, new TweenParms()
			    .Prop("position", new Vector3(transform.position.x, transform.position.y, origZ - 100))
			    .Ease(EaseType.EaseInSine)
				));

			// angleOffset is the angle between +X and the flat (Y zeroed) vector from the lifted
			// card to the origin, so the turn is split by where the card sits. Example:
			// angleOffset 90 with the default speed 0.5 gives yAngle = 90/360*0.5*2 = 0.25 s for
			// the first half, leaving 0.25 s for the second.
			Vector3 relativeZero = -new Vector3(transform.position.x, transform.position.y, origZ - 100);
			relativeZero.y = 0;
			float angleOffset = Vector3.Angle(relativeZero, new Vector3(1, 0, 0));

			float yAngle = ((faceup) ? angleOffset : 180 - angleOffset) / 360 * speed * 2;

			seq.Append(HOTween.To(transform, yAngle, new TweenParms()
			    .Prop("localRotation", new Vector3(0, 180 + angleOffset, 0))                              
				.Ease(EaseType.EaseInSine)
			    ));
			    
			// The sprites are swapped only once the first half of the turn is done, when the card
			// is edge-on.
			seq.AppendCallback(delegate() { ToggleAssets(faceup); });
			
			seq.Append(HOTween.To(transform, speed - yAngle, new TweenParms()
			    .Prop("localRotation", new Vector3(0, (faceup ? 360 : 180), 0))                              
				.Ease(EaseType.EaseOutSine)
			    ));

		    // The drop back to the original Z is placed at time speed*2 on the sequence timeline,
		    // not appended after the rotations.
		    seq.Insert(speed * 2,HOTween.To(transform, speed, new TweenParms()
			   	.Prop("position", new Vector3(transform.position.x, transform.position.y, origZ))
			    .Ease(EaseType.EaseOutSine)
				));

			// The end callback fires at speed*4, after the drop-back that runs from speed*2 to
			// speed*3.
			seq.InsertCallback(speed * 4, delegate {
				foreach(tk2dSprite renderer in Suits)
				{
					renderer.SortingOrder = 0;
				}
				
				callback();
			});
			seq.Play();			
		}
		else
		{
			transform.localRotation = Quaternion.Euler(0, (faceup ? 0 : 180), 0);
			ToggleAssets(faceup);
		}
		
		FaceUp = faceup;
		if(instant && callback != null) callback();
	}
	
	public void ToggleAssets(bool faceup)
	{	
	    BackBG.gameObject.SetActive(!faceup);
		FrontBG.gameObject.SetActive(faceup);

	    // The colour is copied from the side being hidden to the side being shown, so a tint
	    // carries across the flip.
	    if(faceup) FrontBG.color = BackBG.color;
		else BackBG.color = FrontBG.color;

		foreach(tk2dSprite image in Suits)
		{
			image.gameObject.SetActive(faceup);
			// After the copy above, BackBG.color equals the front colour, so the suits take the
			// card's current tint.
			if(faceup)image.color = BackBG.color;
		}
		if(ValueText != null) ValueText.gameObject.SetActive(faceup);
	}
	
    string Value;
    CardSuit Suit;
    
    public void SetCard(string value, CardSuit suit)
    {
        Value = value;
        Suit = suit;
        
        if(ValueText != null) ValueText.text = value;

        // The switch runs once per suit sprite, so the text colour is only set when Suits has at
        // least one entry. A suit outside the four cases leaves the sprites and colour unchanged.
        foreach(tk2dSprite image in Suits)
        {   
            switch(suit)
            {
            	case CardSuit.Club:
	                image.SetSprite("card_club");
                    if(ValueText != null) ValueText.color = BlackColor;
		            break;
	            case CardSuit.Spade:
	                image.SetSprite("card_spade");
                    if(ValueText != null) ValueText.color = BlackColor;
		            break;
	            case CardSuit.Heart:
	                image.SetSprite("card_heart");
                    if(ValueText != null) ValueText.color = RedColor;
		            break;
	            case CardSuit.Diamond:
	                image.SetSprite("card_diamond");
                    if(ValueText != null) ValueText.color = RedColor;
		            break;         
            }
        }
        // Commit applies the text and colour changes to the text mesh.
        if(ValueText != null) ValueText.Commit();
    }
}
