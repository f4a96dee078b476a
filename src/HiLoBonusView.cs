/*
 * Runs the on-screen side of a higher-or-lower card bonus. Start builds the config, machine and
 * BonusStateMachine from the ConfigAsset bytes and hands this view to the state machine. The Hi
 * and Lo buttons only forward a choice through OnHiLoChoice. The public methods set up the
 * paytable, deal cards, gate the buttons and play the ending. DisplayValue keeps the surviving
 * card in CurrentPlayingCard and raises OnDisplayCompleted only once its animation ends. GameOver
 * pulses the paytable entry chosen by CurrentReward before raising OnComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Holoville.HOTween;
using Engine;

public class HiLoBonusView : BonusView, IHiLoBonusView{

    public event System.Action OnComplete;
	public GameObject[] RewardAmounts;
	public tk2dUIItem HiButton;
	public tk2dUIItem LoButton;
    public tk2dSprite HiSprite;
    public tk2dSprite LoSprite;
	public tk2dSprite RewardSprite;
	public GameObject RewardFrame;

	
	public PlayingCard CardPrefab;

	/// <summary>
	/// Paytable tints applied by UpdateRewards: the current entry, entries above the current one,
	/// and entries below it.
	/// </summary>
	public Color PaytableCurrentColor;
	public Color PaytableUnreachedColor;
	public Color PaytableReachedColor;
    HiLoConfig Config;
    HiLoBonusMachine Machine;
    bool ButtonsPressable = false;

	/// <summary>
	/// The card left on the deck after the last initial or winning deal. Each such deal destroys
	/// the previous one and takes its place, and Reset destroys it.
	/// </summary>
	PlayingCard CurrentPlayingCard = null;

	/// <summary>
	/// Index into RewardAmounts of the highlighted paytable step. UpdateRewards sets it and
	/// GameOver reads it to pick the entry to pulse.
	/// </summary>
	public int CurrentReward = 0;

	// Use this for initialization
	void Start () {
		TextAsset theString = ConfigAsset;
		Stream st = new MemoryStream(theString.bytes);
		Config = new HiLoConfig(st);
		Machine = new HiLoBonusMachine(Config);
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);
        // Clicks are accepted or ignored through the tk2dUIItem enabled flags that SetButtonState
        // sets.
        HiButton.OnClick += HiButton_OnClick;
        LoButton.OnClick += LoButton_OnClick;
	}

	void LoButton_OnClick()
	{
        if(OnHiLoChoice != null)
            OnHiLoChoice(Engine.HiLoChoice.Lo);
	}

    void HiButton_OnClick()
    {
        if (OnHiLoChoice != null)
            OnHiLoChoice(Engine.HiLoChoice.Hi);
    }


	/// <summary>
	/// Fills the paytable labels from winTable in order. RewardAmounts must have at least
	/// winTable.Count entries or indexing throws, and any extra entries keep their old text.
	/// </summary>
	public void Init(List<double> winTable)
	{
		for( int i = 0; i < winTable.Count; i++){
			RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(winTable[i], false, false, Util.DecimalFormat.NoDecimals);
            RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().Commit();
		}

		RewardSprite.gameObject.SetActive(false);
		UpdateRewards(0);
	}

	/// <summary>
	/// Clears the table for a new round: removes the current card, hides the result badge and
	/// disables both buttons, dimming both because neither is marked selected.
	/// </summary>
	public void Reset(){
		if(CurrentPlayingCard != null){
			Destroy(CurrentPlayingCard.gameObject);
			CurrentPlayingCard = null;
		}
		RewardSprite.gameObject.SetActive(false);
		SetButtonState(false, false, false, false);
	}
	
	public event Action OnDisplayCompleted;
	

	/// <summary>
	/// value indexes vals at value - 1, so 1 shows "?", 2 to 10 show numbers and 14 shows "A";
	/// values outside 1 to 14 throw. The suit is random and has no effect on play.
	/// OnDisplayCompleted fires only after the chosen animation finishes.
	/// </summary>
	public void DisplayValue(int value, bool initial, bool success)
	{
		// Display the card, animate it
		PlayingCard newCard = Instantiate(CardPrefab) as PlayingCard;
		List<string> vals = new List<string>(){"?", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A"};
		// With int arguments Range excludes the upper bound, so rand is 0 to 3 and the default
		// branch is reached only for 3.
		int rand = UnityEngine.Random.Range(0,4);
		CardSuit suit;
		switch(rand)
		{
		case 0:
			suit = CardSuit.Club;
			break;
		case 1:
			suit = CardSuit.Diamond;
			break;
		case 2:
			suit = CardSuit.Heart;
			break;
		default:
			suit = CardSuit.Spade;
			break;
		}
		newCard.SetCard(vals[value - 1], suit);

		// Position new card
		newCard.transform.localPosition = new Vector3(0.4401665f, 
		                                              69.11105f, 
		                                              1303.539f);
		// Flip card
		newCard.FlipTo(false, () => {}, true); // Face Down
		// The card is first set face down, and everything below runs in the callback of the
		// face-up flip, so no movement starts until the card has been revealed.
		newCard.FlipTo(true, () => { // Face Up


		// Animate new card to top of deck (reveal card)
		Vector3 endpos = new Vector3(-541.6227f,
	                             69.11105f, 
		                         1300f);

		// Start game
		if(initial)
		{
			// Initial deal: slide to the deck position, then take over from any previous card.
			HOTween.To(newCard.transform,0.5f,new TweenParms().Prop("localPosition", endpos).OnComplete(()=>{
					
				if(CurrentPlayingCard != null){
					Destroy(CurrentPlayingCard.gameObject);
				}
				// The old card is destroyed only after the new one has arrived on top of it, so
				// the deck spot is never empty during the slide.
				CurrentPlayingCard = newCard;
				// Restore position (below cards)
				newCard.transform.localPosition = new Vector3(-541.6227f, 
				                                          69.11105f, 
				                                          1303.539f);
				if(OnDisplayCompleted != null)
					OnDisplayCompleted();
			}));
		}
		else
		{
			// Losing guess: the badge flashes twice (show, 0.5 s, hide, 0.5 s, show, 0.5 s, hide).
			// The card then turns 50 degrees and drops off screen over 1.5 s and is destroyed.
			// CurrentPlayingCard is left as it was, so the previous card stays on the deck.
			if(!success)
			{			
				Sequence seq = new Sequence();
				seq.AppendCallback(()=>
				{
					ShowResult(success);
				});
				seq.AppendInterval (0.5f);
				seq.AppendCallback(() =>
				{
					HideResult();
				});
				seq.AppendInterval (0.5f);
				seq.AppendCallback(()=>
				{
					ShowResult(success);
				});
				seq.AppendInterval (0.5f);
				seq.AppendCallback(() =>
				{
					HideResult();
				});
				seq.Append(HOTween.To(newCard.transform, 
				                      1.5f, 
				                      new TweenParms().Prop("localRotation", Quaternion.Euler(new Vector3(0f, 0f, 50f)), true).Prop("localPosition", new Vector3(0.4401665f, 
				                                                                                                                                          -1500.1111f, 
				                                                                                                                                          1303.539f))));
				seq.AppendCallback(()=>
				{
					Destroy(newCard.gameObject);
					
					if(OnDisplayCompleted != null)
						OnDisplayCompleted();
				});
				seq.Play();	
				// The fail sound plays as the sequence starts, not when the card falls.
				SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("GetFail"));
			}
			else	// Success
			{
				// Winning guess: the same double flash, then the new card slides onto the deck and
				// replaces CurrentPlayingCard as in the initial deal.
				Sequence seq = new Sequence();
				seq.AppendCallback(()=>
				{
					ShowResult(success);
				});
				seq.AppendInterval (0.5f);
				seq.AppendCallback(() =>
				{
					HideResult();
				});
				seq.AppendInterval (0.5f);
				seq.AppendCallback(()=>
				{
					ShowResult(success);
				});
				seq.AppendInterval (0.5f);
				seq.AppendCallback(() =>
				{
					HideResult();
				});
				seq.Append(HOTween.To(newCard.transform, 0.5f, new TweenParms().Prop("localPosition", endpos).OnComplete(()=>{
					
					if(CurrentPlayingCard != null)
						Destroy(CurrentPlayingCard.gameObject);
					
					CurrentPlayingCard = newCard;
					
					// Restore position (below cards)
					newCard.transform.localPosition = new Vector3(-541.6227f, 
					                                              69.11105f, 
					                                              1303.539f);
					
					if(OnDisplayCompleted != null)
						OnDisplayCompleted();
				})));
				seq.Play();
				SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("CardSuccess"));
			}
		}
		}, false);
       
	}

    /// <summary>
    /// The sprite is chosen by name before the badge is activated, so each flash in DisplayValue
    /// shows the right art.
    /// </summary>
    public void ShowResult(bool success)
    {
        if (success)
        {
            RewardSprite.SetSprite("choice_correct");
        }
        else
        {
            RewardSprite.SetSprite("choice_wrong");
        }
        RewardSprite.gameObject.SetActive(true);
    }

    public void HideResult()
    {
        RewardSprite.gameObject.SetActive(false);
    }

	public event Action<Engine.HiLoChoice> OnHiLoChoice;

	/// <summary>
	/// The current paytable text scales toward 20 and back in four yoyo loops of 0.5 s, about 2 s.
	/// After 1.5 s more the win dialog shows amount, and OnComplete fires 2 s after that.
	/// UpdateRewards later resets the text scale to 15.
	/// </summary>
	public void GameOver(double amount)
	{
		Tweener t = HOTween.To(RewardAmounts[CurrentReward].GetComponentInChildren<tk2dTextMesh>(), 0.5f, new TweenParms().Prop("scale", new Vector3(20f,20f,20f)).Loops(4));
		t.loopType = LoopType.Yoyo;
		Sequence seq = new Sequence();
		seq.Append(t);
		seq.AppendInterval(1.5f);
		seq.AppendCallback(()=>
		{
            GameLogic.DisplayFreeSpinDialog(amount);
		});
		seq.AppendInterval(2f);
		seq.AppendCallback(()=>{
			if(OnComplete != null)
				OnComplete();
		});
		seq.Play();	
	}

	/// <summary>
	/// pos must be a valid RewardAmounts index. The frame moves to sit one unit in front of that
	/// entry, and the colors change only when the 1 s move completes.
	/// </summary>
	public void UpdateRewards(int pos)
	{
		CurrentReward = pos;
		HOTween.To(RewardFrame.transform, 1f, new TweenParms().Prop("localPosition", RewardAmounts[pos].transform.localPosition + new Vector3(0f, 0f, -1f)).OnComplete(()=>{
			// Example with pos 2: entries 0 and 1 get the reached tint, entry 2 gets the current
			// tint and white text, and entries 3 and up get the unreached tint. Every entry but 2
			// gets gray text.
			for(int i = 0; i < RewardAmounts.Length; i++)
			{
                if (i < pos)
                {
                    RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = PaytableReachedColor;
                }
                else if(i > pos)
                {
                    RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = PaytableUnreachedColor;
                }
                if (pos == i)
				{
					RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().color = Color.white;
					RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = PaytableCurrentColor;
				}
				else
				{
					RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().color = Color.gray;
				}

				RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().scale = new Vector3(15f, 15f, 15f);
                RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().Commit();
			}
		}));
	}

    /// <summary>
    /// Handles of the looping pulse tweens on the Hi and Lo sprites, kept so that SetButtonState
    /// can stop them.
    /// </summary>
    Tweener highButton, lowButton;

    /// <summary>
    /// Enables and pulses each button whose flag is set. A disabled button is dimmed to half alpha
    /// unless its selected flag is set, which keeps the chosen side at full opacity.
    /// </summary>
    public void SetButtonState(bool higher, bool lower, bool highSelected, bool lowSelected)
    {
        // Running pulses are killed and scale and color restored first. Without this, a new
        // endless tween would stack on a running one and a previously dimmed sprite would stay
        // dimmed.
        if (highButton != null)
        {
            highButton.Kill();
            highButton = null;
        }
        if (lowButton != null)
        {
            lowButton.Kill();
            lowButton = null;
        }

        HiSprite.scale = Vector3.one;
        LoSprite.scale = Vector3.one;

        HiSprite.color = new Color(1f, 1f, 1f, 1f);
        LoSprite.color = new Color(1f, 1f, 1f, 1f);
        
        if (higher)
        {
            // Loops(-1) repeats forever, so this tween runs until the next SetButtonState call
            // kills it.
            highButton = HOTween.To(HiSprite, .5f, new TweenParms().Prop("scale", new Vector3(1.1f, 1.1f, 1.1f)).Loops(-1));
            highButton.loopType = LoopType.Yoyo;

            HiButton.enabled = true;
        }
        else
        {
            HiButton.enabled = false;
            if (!highSelected)
            {
                HiSprite.color = new Color(1f, 1f, 1f, 0.5f);
            }
        }

        if (lower)
        {
            lowButton = HOTween.To(LoSprite, .5f, new TweenParms().Prop("scale", new Vector3(1.1f, 1.1f, 1.1f)).Loops(-1));
            lowButton.loopType = LoopType.Yoyo;
            LoButton.enabled = true;
        }
        else
        {
            LoButton.enabled = false;
            if (!lowSelected)
            {
                LoSprite.color = new Color(1f, 1f, 1f, 0.5f);
            }
        }
    }
}
