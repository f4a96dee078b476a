/*
 * Runs a pick bonus on a pyramid of six rows of tappable items. Each accepted tap on the current
 * row takes the next prescribed result from the Winnings queue and shows it: credits, a jackpot, a
 * move up one row, or the end. Start parses the XML config, builds the machine and state machine,
 * sorts each row left to right and wires the click handlers. InitWinnings supplies the queues and
 * restarts at row 0. When Winnings runs out, CompletionAnimation plays the ending, reveals the
 * untapped items from NonWinnings, shows the dialog, logs stats and raises OnComplete. The ready
 * and done flags block taps while animations run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Engine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Core;

using Assets.SlotMachineLogic;

public class PyramidProgressiveBonusView : BonusView, IProgressiveBonusView
{
	public tk2dUIItem[] Row0;
	public tk2dUIItem[] Row1;
	public tk2dUIItem[] Row2;
	public tk2dUIItem[] Row3;
	public tk2dUIItem[] Row4;
	public tk2dUIItem[] Row5;
	
	/// <summary>
	/// Indexed by level, 0 to 5, holding Row0 through Row5.
	/// </summary>
	private tk2dUIItem[][] rows;
	
	public string BaseImage;
	public string SelectImage;
	public string BaseRewardImage;
	public string MiniJackpotImage;
	public string MajorJackpotImage;
	public string GrandJackpotImage;
	public string MiniJackpotWinImage;
	public string MajorJackpotWinImage;
	public string GrandJackpotWinImage;
	public string EscalationImage;
	public string LossImage;
	
	public tk2dTextMesh WinningText;
	public tk2dTextMesh PromptText;
	
	public GameObject ResultPrefab;	
	public GameObject[] ProgressRowAnimations;
	
	protected PyramidProgressiveConfig Config;
	protected PyramidProgressiveMachine Machine;
	protected List<GameObject> TempAssets;
	protected int ClickCount;
	/// <summary>
	/// Takes the values "mini", "major", "grand" or "fail" in Picked, and selects the ending in
	/// CompletionAnimation and BuildAnimationForJackpotSymbol.
	/// </summary>
	protected string resultState = string.Empty;
	protected bool done = false;
	protected int m_level = 0;
	protected string jackpotType;
	
	/// <summary>
	/// A tap is only processed while this is true. Picked clears it and restores it when the pick's
	/// animation sequence completes.
	/// </summary>
	protected bool ready = false;
	
	/// <summary>
	/// One entry is dequeued per accepted tap. NonWinnings must hold at least one entry per
	/// untapped item left at the reveal, or Dequeue throws InvalidOperationException.
	/// </summary>
	protected Queue<Resource> Winnings;
	protected Queue<Resource> NonWinnings;
	
	protected GameObject ResultImage;
	private Tweener CreditTween;
	
	/// <summary>
	/// jackpotCredits is the jackpot part of the total. targetCredits is where the counter is
	/// heading. credits is the value currently shown, which the tween moves toward targetCredits.
	/// </summary>
	private double jackpotCredits = 0;
	private double targetCredits = 0;
	private double credits = 0;
	
	public event Action OnComplete;
	
	private void Start()
	{
		TextAsset XML = ConfigAsset;
		// The config asset's bytes are wrapped in a stream for the parser.
		Stream source = new MemoryStream(XML.bytes);
		Config = new PyramidProgressiveConfig(source);		
		Machine = new PyramidProgressiveMachine(Config);
		
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);
		
		rows = new tk2dUIItem[][] { Row0, Row1, Row2, Row3, Row4, Row5 };
		m_level = 0;
		
		for(int y = 0; y < rows.Length; y++)
		{
			// A per-iteration copy, so each click handler keeps its own row index rather than the
			// loop variable.
			int level = y;
			
			Array.Sort(rows[y], delegate(tk2dUIItem left, tk2dUIItem right)
			{
				// The x difference is truncated to int, so items less than one unit apart compare
				// as equal.
				return (int)(left.transform.localPosition.x - right.transform.localPosition.x);
			});
			
			foreach(tk2dUIItem item in rows[y])
			{
				// A fresh local per iteration, so each handler captures its own item.
				tk2dUIItem capturedItem = item;
			
				capturedItem.OnClick += () => {
					Picked(capturedItem, level);
				};
			}
		}
	}
	
	private void FixedUpdate()
	{
		StateMachine.UI.UI.CurrentSlotMachineUI.UpdateProgressiveUI( MachineName );
	}
	
	public virtual void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings)
	{
		Winnings = winnings;
		NonWinnings = nonWinnings;
		
		done = false;
		ready = true;
		
		TempAssets = new List<GameObject>();
		
		credits = 0;
		
		WinningText.text = "Winnings: 0";
		WinningText.Commit();
		PromptText.text = "Find the Jackpot! Tap any green amulet.";
		
		m_level = 0;
		
		// UnlockRow acts only on levels above 0, so this call changes nothing. Row 0 gets its
		// selectable sprite in Reset instead.
		UnlockRow(m_level);
	}
	
	protected void Unlock(tk2dUIItem item, int index)
	{
		tk2dSprite amulet = item.GetComponentInChildren<tk2dSprite>();
		
		// Items are staggered 0.08 s apart, for example 0.24 s for index 3. Each item squashes to
		// zero width in 0.05 s, swaps to SelectImage and widens again in 0.175 s, which reads as a
		// flip.
		float delay = index * 0.08f;
		
		Sequence seq = new Sequence();
		seq.AppendInterval(delay);
		
		seq.Append(HOTween.To(amulet.transform, 0.05f, "localScale", new Vector3(0, 1, 1)));
		
		seq.AppendCallback(delegate() {
			amulet.SetSprite(SelectImage);
		});
		
		seq.Append(HOTween.To(amulet.transform, 0.175f, "localScale", new Vector3(1, 1, 1)));
		seq.Play();
	}
	
	protected void UnlockRow(int level)
	{
		if(level > 0)
		{
			// The row below is locked before this row opens, and m_level follows.
			LockRow(level-1);
	
			tk2dUIItem[] row  = rows[level];
			
			for(int y = 0; y < row.Length; y++)
			{
				Unlock(row[y], y);
			}
			
			m_level = level;
		}
	}
	
	protected void LockRow(int level)
	{
		tk2dUIItem[] row  = rows[level];
		
		for(int y = 0; y < row.Length; y++)
		{
			tk2dUIItem item = row[y];
			
			// Tapped items are deactivated in Picked, so only untapped items are animated here.
			if(item.gameObject.activeSelf)
			{
				tk2dSprite amulet = item.GetComponentInChildren<tk2dSprite>();
				
				float delay = y * 0.08f;
				
				// When the item has shrunk to 0.2 width, it snaps back to full size with
				// BaseImage.
				Sequence seq = new Sequence(new SequenceParms().OnComplete( delegate() {
					amulet.transform.localScale = new Vector3(1, 1, 1);	
					amulet.SetSprite(BaseImage);
				}));
				
				seq.AppendInterval(delay);
				seq.Append(HOTween.To(amulet.transform, 0.16f, "localScale", new Vector3(0.2f, 1, 1)));
		
				seq.Play();
			}
		}
		
	}
	
	protected virtual void Picked(tk2dUIItem item, int level)
	{
		// This counts every tap, including taps that are ignored.
		ClickCount++;
		PromptText.text = "Keep tapping!";
		
		// Taps are accepted only on the current row, only while no pick animation is running, and
		// only before completion starts.
		if(level == m_level && ready && !done)
		{
			ready = false;
			
			Resource winning = Winnings.Dequeue();
				
			GameObject result = Instantiate(ResultPrefab ,Vector3.zero, Quaternion.identity) as GameObject;
			
			result.transform.parent = item.transform.parent;
			
			// The result is placed at the tapped item's spot, one unit nearer in Z so it draws in
			// front.
			result.transform.localPosition = new Vector3(
				item.transform.localPosition.x,
				item.transform.localPosition.y,
				item.transform.localPosition.z - 1);
			
			result.transform.localScale = new Vector3(0,1,1);
			
			TempAssets.Add(result);
				
			double amount = 0;
			
			if(winning.Name == "Credits")
			{
				amount = winning.Count;
				
                SlotsAudioManager.Instance.Play( GameLogic.AudioReferences.Get("GetCoin") );
			}
			else if(winning.Name == "MiniJackpot")
			{
				// The jackpot amount is read from the user's jackpot values for this machine, not
				// from the winning's Count.
				amount = GetStateMachine().User.GetJackpot(Config.Name, "MiniJackpot", 0);
                
				jackpotCredits = amount;
				jackpotType = winning.Name;
				
                SlotsAudioManager.Instance.Play( GameLogic.AudioReferences.Get("GetCoin") );
				ResultImage = result;
				resultState = "mini";
				
				PromptText.text = "You found the Jackpot!";
			}
			else if(winning.Name == "MajorJackpot")
			{
				amount = GetStateMachine().User.GetJackpot(Config.Name, "MajorJackpot", 0);
                
				jackpotCredits = amount;
				jackpotType = winning.Name;
				
                SlotsAudioManager.Instance.Play( GameLogic.AudioReferences.Get("GetCoin") );
				ResultImage = result;
				resultState = "major";
				
				PromptText.text = "You found the Jackpot!";
			}
			else if(winning.Name == "GrandJackpot")
			{
				amount = GetStateMachine().User.GetJackpot(Config.Name, "GrandJackpot", 0);
				
				jackpotCredits = amount;
				jackpotType = winning.Name;
				
                SlotsAudioManager.Instance.Play( GameLogic.AudioReferences.Get("GetCoin") );
				ResultImage = result;
				resultState = "grand";
				
				PromptText.text = "You found the Jackpot!";
			}

			else if(winning.Name == "MoveUp")
			{
				// The level rises now, but the new row opens only in the sequence's OnComplete.
				// Because ready stays false until then, taps on the new row are ignored before it
				// opens.
				m_level++;
				SlotsAudioManager.Instance.Play( GameLogic.AudioReferences.Get("GetCoin") );
			}
			else if(winning.Name == "EndBonus")
			{
				SlotsAudioManager.Instance.Play( GameLogic.AudioReferences.Get("GetFail") );
				ResultImage = result;
				resultState = "fail";
				
				PromptText.text = "You found riches, but not the Jackpot!";
			}
			
			if(amount > 0)
				UpdateCredits(amount);

			SetupResultForWinning(winning, result);

			Color orange = new Color(0,1,0);
			
			result.GetComponentInChildren<tk2dTextMesh>().Commit();			

			// The sequence tints and squashes the tapped item (0.10 s + 0.15 s), then grows the
			// result in 0.15 s. On completion it hides the item and re-enables taps.
			Sequence seq = new Sequence( new SequenceParms().OnComplete( delegate() {
				if(winning.Name == "MoveUp")
				{
					UnlockRow(m_level);
					
					// The row effect is turned off and back on so that it restarts.
					ProgressRowAnimations[m_level].SetActive(false);
					ProgressRowAnimations[m_level].SetActive(true);
				}
				
				item.transform.localScale = new Vector3(1,1,1);				
				item.gameObject.SetActive(false);
				ready = true;
			}));
			
			seq.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.10f, new TweenParms().Prop("color", orange)));
			seq.Append(HOTween.To(item.GetComponent<tk2dSprite>().transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(0,1,1))));	
			
			result.transform.localScale = new Vector3(0,1,1);
			seq.Append(HOTween.To(result.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1,1,1))));	
			
			seq.Play();		
				
			// StartCoroutine runs up to the first yield at once, so done is set before this method
			// returns, without waiting for the reveal sequence.
			if(Winnings.Count == 0)
				StartCoroutine(CompletionAnimation());
		}
	}
	
	/// <summary>
	/// The credit tween drives this property by its name, "Credits", and each step rewrites the
	/// winnings text.
	/// </summary>
	public double Credits
    {
        get
        {
            return credits;
        }

        set
        {
            credits = value;
            WinningText.text = "Winnings: " + Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimals);
            WinningText.Commit();
        }
    }

	public void UpdateCredits(double amount)
	{
		// Amounts add up even while a tween is running. Example: 500 and then 200 within a second
		// kills the first tween, and the new one runs from the shown value to 700 over 1 s.
		targetCredits += amount;
			
		if(CreditTween != null)
		{
			CreditTween.Kill();
			CreditTween = null;
		}
		
		CreditTween = HOTween.To(this, 1.0f, new TweenParms()
	    	.Prop("Credits", new PlugDouble(targetCredits))
	    );
	}
	
	protected virtual void SetupResultForWinning(Resource winning, GameObject result, bool showAnimation = true)
	{
		if(winning.Name == "Credits")
		{
			result.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(winning.Count, true, true, Util.DecimalFormat.NoDecimals);
			result.GetComponentInChildren<tk2dSprite>().SetSprite(BaseRewardImage);
			
			ProgressiveResultItem animItem = result.GetComponent<ProgressiveResultItem>() as ProgressiveResultItem;
			
			// showAnimation is false during the reveal, so unpicked results appear without the
			// effects.
			if(showAnimation)
				animItem.PlayAnim("CoinExplosionAnim");						
		}
		else if(winning.Name == "MoveUp")
		{
			result.GetComponentInChildren<tk2dSprite>().SetSprite(EscalationImage);

			ProgressiveResultItem animItem = result.GetComponent<ProgressiveResultItem>() as ProgressiveResultItem;			
			
			if(showAnimation)
				animItem.PlayAnim("ProgressTapAnim");	
		}
		else if(winning.Name == "MiniJackpot")
		{
			result.GetComponentInChildren<tk2dSprite>().SetSprite(MiniJackpotImage);
		}
		else if(winning.Name == "MajorJackpot")
		{
			result.GetComponentInChildren<tk2dSprite>().SetSprite(MajorJackpotImage);
		}
		else if(winning.Name == "GrandJackpot")
		{
			result.GetComponentInChildren<tk2dSprite>().SetSprite(GrandJackpotImage);
		}	
		else if(winning.Name == "EndBonus")
		{
			result.GetComponentInChildren<tk2dSprite>().SetSprite(LossImage);
			// The loss result shows no text.
			result.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
		}	
	}

	protected virtual IEnumerator CompletionAnimation()
	{
		done = true;
		ready = false;
		
		yield return new WaitForSeconds(1.0f);
		
		string jackpotName = string.Empty;
		
		switch(resultState)
		{
		case "fail":
			// On a loss, the picked result pulses between its size and 1.2 with no end; the Kill
			// further down stops it.
			Tweener tw = HOTween.To(ResultImage.transform, 1.0f, new TweenParms()
		    	.Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
		    	.Loops(-1)
		    );

			tw.loopType = LoopType.Yoyo;
			break;
		case "mini":
			ResultImage = BuildAnimationForJackpotSymbol(MiniJackpotWinImage);
			jackpotName = "Mini Jackpot";
			break;
		case "major":
			ResultImage = BuildAnimationForJackpotSymbol(MajorJackpotWinImage);
			jackpotName = "Major Jackpot";
			break;
		case "grand":
			ResultImage = BuildAnimationForJackpotSymbol(GrandJackpotWinImage);
			jackpotName = "Grand Jackpot";
			break;
		}
		
		// LockRow uses m_level from the last pick.
		LockRow(m_level);
		
		yield return new WaitForSeconds(1.0f);
		
		// DisplayHidden measures its delays from ResultImage, which for a jackpot is by now the
		// object built above.
		DisplayHidden();
		
		yield return new WaitForSeconds(5.0f);
		
		// Kills the endless pulse or yoyo tween on the ending image.
		HOTween.Kill(ResultImage.transform);
		
		GameLogic.DisplayFreeSpinDialog(Credits);
		
		yield return new WaitForSeconds(3.0f);
		
		// The total is captured here so the toaster, shown five seconds later, uses this value.
		double creditsWon = Credits;
		
		if(jackpotName != string.Empty)
		{
			Sequence seq = new Sequence();
			seq.AppendInterval(5.0f);
			
			seq.AppendCallback(delegate() {
                // The toaster title reads, for example, "You just won the Mini Jackpot: 10,000!".
                string me = "You";
                
				GameLogic.UI.ShowProgressiveToaster(new ToasterConfig() 
				{
					Title = me + " just won the " + jackpotName + ": " + string.Format("{0:n0}", creditsWon) + "!"
				});
			});
			
			seq.Play();
		}
		
		SendStats();
		
		RaiseComplete();
		
		yield return null;
	}
	
	protected void SendStats()
    {
		 Dictionary<string,object> param = new Dictionary<string, object>()
		{
			{ "credits", credits },
			{ "non_jackpot_credits", credits - jackpotCredits },
			{ "jackpot_credits", jackpotCredits },
			{ "jackpot_type", jackpotType },
			{ "ending_row", m_level + 1 },
			{ "initial_bet", GetStateMachine().User.BetAmount },
			{ "machine_name", MachineName },
			{ "jackpots_won", GetStateMachine().User.GetResource( "JackpotsWon" ).Count }
		};
		
		StatsManager.Instance.LogEvent( "progressive_jackpot", param );
    }

	
	protected GameObject BuildAnimationForJackpotSymbol(string jackpotImage)
	{
		GameObject result = Instantiate(ResultPrefab ,Vector3.zero, Quaternion.identity) as GameObject;
		
		result.transform.parent = ResultImage.transform.parent;
		
		// The new object starts 10 units nearer in Z than the picked result, at zero scale and
		// fully transparent.
		result.transform.localPosition = new Vector3(
			ResultImage.transform.localPosition.x,
			ResultImage.transform.localPosition.y,
			ResultImage.transform.localPosition.z - 10);
		
		result.transform.localScale = new Vector3(0,0,1);
		
		result.GetComponent<tk2dSprite>().color = new Color(1,1,1,0);
		
		result.GetComponentInChildren<tk2dSprite>().SetSprite(jackpotImage);
		
		TempAssets.Add(result);
		
		tk2dSprite ogImage = ResultImage.GetComponentInChildren<tk2dSprite>();
		// The picked result grows to 2x and fades out, while the new image grows to 1.75, moves to
		// the parent's origin and fades in.
		HOTween.To(ogImage.transform, 0.5f, "localScale", new Vector3(2,2,1));
		HOTween.To(ogImage, 0.25f, new TweenParms().Prop("color", new Color(1,1,1,0)));
		
		HOTween.To(result.transform, 0.5f, "localScale", new Vector3(1.75f,1.75f,1));		
		HOTween.To(result.transform, 0.5f, "localPosition", new Vector3(0,0,result.transform.localPosition.z - 4));		
		HOTween.To(result.GetComponent<tk2dSprite>(), 0.25f, new TweenParms().Prop("color", new Color(1,1,1,1)));	
		
		// After 0.5 s the image pulses endlessly toward (2.2, 2.1); CompletionAnimation kills this
		// tween later.
		Tweener tw = HOTween.To(result.transform, 1f, new TweenParms().Prop("localScale", new Vector3(2.2f,2.1f,1)).Loops(-1).Delay(0.5f));
		tw.loopType = LoopType.Yoyo;
		
		Sequence seq = new Sequence();
		// The win effect starts one second after the symbol is built.
		seq.AppendInterval(1);
		seq.AppendCallback(delegate() {
			ProgressiveResultItem animItem = result.GetComponent<ProgressiveResultItem>() as ProgressiveResultItem;
			switch(resultState)
			{
			case "mini":
				animItem.PlayAnim("GrandJackpotAnim");
				break;
			case "major":
				animItem.PlayAnim("GrandJackpotAnim");
				break;
			case "grand":
				animItem.PlayAnim("GrandJackpotAnim");
				break;
			}
		});
        seq.Play();
		
		return result;
	}
	
	protected virtual void DisplayHidden()
	{
		foreach(tk2dUIItem[] items in rows)
		{
			foreach(tk2dUIItem item in items)
			{
				if(item.gameObject.activeSelf)
				{			
					// Items reveal in order of distance from the ending image. For example, 500
					// units away gives 0.5 s + 2 s = 2.5 s before the reveal, while jackpot items
					// reveal after only 0.5 s.
					float dist = Vector3.Distance(item.gameObject.transform.localPosition, ResultImage.transform.localPosition);
					float delay = dist / 1000.0f;
					
					UnityEngine.Debug.Log(delay);
					
					Color disabled = new Color(1,1,1,0.375f);
					
					Resource resource = NonWinnings.Dequeue();
				
					GameObject result = Instantiate(ResultPrefab ,Vector3.zero, Quaternion.identity) as GameObject;
			
					result.transform.parent = item.transform.parent;
					
					result.transform.localPosition = new Vector3(
						item.transform.localPosition.x,
						item.transform.localPosition.y,
						item.transform.localPosition.z + 1);
					
					TempAssets.Add(result);
					
					SetupResultForWinning(resource, result, false);

					tk2dSprite image = result.GetComponentInChildren<tk2dSprite>();

					image.transform.localScale = new Vector3(0,1,1);

					Sequence seq = new Sequence( new SequenceParms().OnComplete( delegate() {
						item.transform.localScale = new Vector3(1,1,1);				
						item.gameObject.SetActive(false);				
					}));
					
					if(resource.Name.Contains("Jackpot"))
					{
						seq.AppendInterval(0.5f);
					}
					else
					{
						seq.AppendInterval(delay + 2.0f);
					}
					
					seq.Append(HOTween.To(item.gameObject.transform, 0.05f, "localScale", new Vector3(0,1,1)));
					seq.Append(HOTween.To(image.GetComponent<tk2dSprite>(), 0.10f, new TweenParms().Prop("color", disabled)));
					seq.Append(HOTween.To(image.transform, 0.175f, "localScale", new Vector3(1,1,1)));				
				
					if(resource.Name.Contains("Jackpot"))
					{
						// Revealed jackpots pulse three times, 1 s out and 1 s back each time.
						for(int z = 0; z < 3; z++)
						{
							seq.Append(HOTween.To(image.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))));
							seq.Append(HOTween.To(image.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f))));
						}
					}
					
					seq.Play();
				}
			}
		}
	}	
	
	/// <summary>
	/// Destroys every object spawned during the round, reactivates all items at full size and
	/// white, and clears the totals.
	/// </summary>
	public virtual void Reset()
	{
		if(TempAssets != null)
		{
			TempAssets.ForEach( delegate(GameObject t) {
				Destroy(t);
			});
			
			TempAssets = null;
		}
		
		for(int y = 0; y < rows.Length; y++)
		{
			foreach(tk2dUIItem item in rows[y])
			{
				item.gameObject.SetActive(true);
				item.GetComponent<tk2dSprite>().color = Color.white;
				item.transform.localScale = new Vector3(1,1,1);
				
				if(item.GetComponentInChildren<tk2dSprite>() != null)
				{
					// Only row 0 gets the selectable sprite. The other rows get the base sprite
					// and wait for UnlockRow.
					if(y == 0)
					{
						tk2dSprite image = item.GetComponentInChildren<tk2dSprite>();
						image.SetSprite(SelectImage);
					}
					else
					{
						item.GetComponentInChildren<tk2dSprite>().SetSprite(BaseImage);	
					}
				}
			}
		}
		
		WinningText.text = "Winnings: 0";
		WinningText.Commit();
		
		targetCredits = 0;
		
		jackpotType = string.Empty;
		jackpotCredits = 0;
		credits = 0;
		// No row index equals -1, so Picked ignores taps until InitWinnings sets the level to 0.
		m_level = -1;
	}

	protected void RaiseComplete()
	{
		// The null check covers the case with no subscribers.
		if (OnComplete != null)
			OnComplete();
	}
}
