/*
 * Drives the presentation of one collapsing reel machine. Init links a CollapsingReelGame to the
 * grid view and, when present, the pay-per-symbol panel. NotifySpinClick writes the current bet
 * into the shared MachineState, runs the game logic and starts ShowResult. ShowResult debits the
 * credit counter, locks betting, waits for the grid animation, refreshes credits, may play a
 * big-win rollup, then unlocks betting and raises IdleEvent. While the grid animates, it calls
 * back into OnMatchesPlaying to grow the win counter and into OnGridEvent to show, hide or spawn
 * hook objects. IsShowingResult keeps results from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Collapsing;
using Engine;
using UnityEngine;

public class CollapsingReelGameView : CollapsingGameView
{
	public CollapsingGridView GridView;
	public List<BigWinViewConfig> BigWins;
	public List<EventViewConfig> EventHooks;
	
	/// <summary>
	/// Keys are lowercased event names. Values are clones of parentless hook targets, kept so the
	/// matching stop event or the next result can destroy them.
	/// </summary>
	private Dictionary<string, GameObject> SpawnedEventObjects;

	public CollapsingReelGame ReelGame {get; private set; }
	public Action IdleEvent { get; set; }

	private float CellWidth {get; set; }
	private float CellHeight {get; set; }
	private bool IsShowingResult {get; set; }
	private CollapsingReelGameResult LastResult { get; set; }

	private void Start()
	{
		SpawnedEventObjects = new Dictionary<string, GameObject>();
		if (GridView == null)
		{
			UnityEngine.Debug.LogError("GridView not set on CollapsingReelGameView");
		}
	}
	
	public void Init(CollapsingReelGame reelGame)
	{
		if (reelGame == null)
		{
			throw new Exception("Invalid reelGame passed to CollapsingReelGameView");
		}
		if (GridView == null)
		{
			throw new Exception("Grid view not set on CollapsingReelGameView");
		}
		
		ReelGame = reelGame;
		// The formatter reads LastResult, which ShowResult assigns before the grid starts
		// animating a result.
		GridView.Init(reelGame.Config, CreditPerCellFormatter);
		GridView.ShowStartingGrid(reelGame.CreateJunkBoard());
		GridView.AllMatchesPlayingEvent += OnMatchesPlaying;
		GridView.NotifyEvent += OnGridEvent;
			
		// The payout panel is only looked up when the UI found a middle-right anchor. It is
		// searched among the UI's children, and its events go through the same OnGridEvent handler
		// as the grid's.
		if (Root.UI.RightAnchor != null)
		{
			GridView.PayoutScalarView = Root.UI.GetComponentInChildren<PayPerSymbolView>();

			if (GridView.PayoutScalarView != null) {
				GridView.PayoutScalarView.NotifyEvent += OnGridEvent;
				// The cast picks the scalar type from the same PayoutScalarClass string the root
				// view used to build ReelGame.PayoutScalar. A null name means
				// PayPerSymbolPayoutScalar, and an unknown name throws.
				if (ReelGame.Config.PayoutScalarClass != null)
				{
					if (ReelGame.Config.PayoutScalarClass == "PayPerCollapseSymbolPayoutScalar") {
						PayPerCollapseSymbolPayoutScalar scalar = ReelGame.PayoutScalar as PayPerCollapseSymbolPayoutScalar;
						GridView.PayoutScalarView.SetConfig(scalar.Config);
					}
					else if (ReelGame.Config.PayoutScalarClass == "ScalePerSymbolScalar") {
						ScalePerSymbolScalar scalar = ReelGame.PayoutScalar as ScalePerSymbolScalar;
						GridView.PayoutScalarView.SetConfig(scalar.Config);
					}
					else {
						throw new Exception("Cannot load scalar class from machine!");
					}
				}
				else {
					PayPerSymbolPayoutScalar scalar = ReelGame.PayoutScalar as PayPerSymbolPayoutScalar;
					GridView.PayoutScalarView.SetConfig(scalar.Config);			
				}
			} else {
				UnityEngine.Debug.Log("No Payout scalar view");
			}
			
		}
	}
	
	/// <summary>
	/// Scales a per-cell multiplier by the last result's credit scalar and formats it with no
	/// decimals. For example, multiplier 3 with scalar 50 gives 150.
	/// </summary>
	private string CreditPerCellFormatter(double creditMultiplier)
	{
		var totalAmount = LastResult.CreditResultScalar * creditMultiplier;
		return Util.CreditFormat(totalAmount, false, false, Util.DecimalFormat.NoDecimals);
	}

	/// <summary>
	/// Sums the payouts of every operation in the batch and takes the entry named "credits" in any
	/// case. It scales that count by CreditResultScalar and adds it to the win counter. For
	/// example, payouts of 2 and 3 credits with scalar 10 add 50.
	/// </summary>
	private void OnMatchesPlaying(List<GridOperationWithResults> results)
	{
		List<Resource> allResources = new List<Resource>();
		foreach (var item in results)
		{
			allResources.AddRange(item.Payouts);
		}
		var sums = allResources.CombineSameResources();
		var creditsWon = sums.FirstOrDefault(r => r.Name.ToLower() == "credits");
		if (creditsWon != null)
		{
			ShowWinAmount(creditsWon.Count * LastResult.CreditResultScalar);
		}
	}
	
	/// <summary>
	/// Hook names are matched case-insensitively, and unknown names or hooks without a target are
	/// ignored. On stop, a spawned clone is destroyed; otherwise the target itself is deactivated.
	/// </summary>
	private void OnGridEvent(string eventName, bool start = true)
	{
		eventName = eventName.ToLower();
		var viewConfig = EventHooks.FirstOrDefault(c => c.Name.ToLower() == eventName);
		if (viewConfig == null || viewConfig.Target == null)
		{
			return;
		}

		if (start)
		{
			// A target with a parent is treated as a scene object and only activated. A parentless
			// target is cloned under the grid, replacing any earlier clone for the same name.
			if (viewConfig.Target.transform.parent != null)
			{
				viewConfig.Target.gameObject.SetActive(true);
			} 
			else
			{
				if (SpawnedEventObjects.ContainsKey(eventName))
				{
					Destroy(SpawnedEventObjects[eventName]);
				}
				var spawned = Instantiate(viewConfig.Target) as GameObject;
				spawned.transform.parent = GridView.transform;
				SpawnedEventObjects[eventName] = spawned;
			}
		}
		else
		{
			if (SpawnedEventObjects.ContainsKey(eventName))
			{
				Destroy(SpawnedEventObjects[eventName]);
				SpawnedEventObjects.Remove(eventName);
			}
			else
			{
				viewConfig.Target.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Runs at the start of each result, so clones from the previous spin's events are removed.
	/// Entries that are already destroyed are skipped.
	/// </summary>
	private void ClearSpawnedEventObjects()
	{
		foreach(var kvp in SpawnedEventObjects)
		{
			if (kvp.Value != null)
			{
				Destroy(kvp.Value);
			}
		}
		SpawnedEventObjects.Clear();
	}

    /// <summary>
    /// The bet is read from the bet view on every spin and stored in MachineState before CanExecute
    /// checks it. If the check fails, the out-of-credits dialog is shown, but MachineState keeps
    /// the new bet values.
    /// </summary>
    public void NotifySpinClick()
    {
		if (ReelGame == null) {
			UnityEngine.Debug.LogError("Spin button pressed before view initialized");
			return;
		}
		if (IsShowingResult)
		{
			return;
		}
 	
		var user = UserManager.Instance.User;

		BetAmountView betView = Root.UI.BetView;

		if (betView != null)
		{
			double betAmount = betView.GetCurrentBetAmount();

			// Update resource
			Root.MachineState.BetResource = new Engine.Resource() { Name = ReelGame.Config.BetResourceName, Count = betAmount};

			// Update Credits
			Root.MachineState.CreditsBet = betAmount;
		}

		if (!ReelGame.CanExecute(Root.MachineState, user)) {
			Root.LegacyUI.DisplayOutOfCreditsDialog();
			return;
		}

		var result = ReelGame.Execute(Root.MachineState, user) as CollapsingReelGameResult;

		// Add bet exp
		UserManager.Instance.User.Exp += GameConfig.Instance.ManagedGameConfig.NoExpOnSpin ? 0 : user.GetExpRewardForSpin(Root.MachineState.CreditsBet, 1);
		UserManager.Instance.Save(true);

		// The game state is already settled at this point; the coroutine only brings the display
		// up to date.
		StartCoroutine(ShowResult(result));
    }
    
	/// <summary>
	/// LastResult must be set before DecrementBetAmount, which reads its BetResource. The early
	/// yield break ignores a second request while one is still animating.
	/// </summary>
	private IEnumerator ShowResult(CollapsingReelGameResult result)
	{
		if (IsShowingResult)
		{
			// Cannot be processing more than once at a time
			yield break;
		}
		ClearSpawnedEventObjects();
		LastResult = result;

		DecrementBetAmount();
		ResetWinAmount();

		IsShowingResult = true;
		LockBetUI(true);
		yield return StartCoroutine(GridView.ShowResult(result));

		// The credit counter is refreshed only after the grid animation, so wins appear once the
		// collapses have played.
		UpdateCreditDisplay();

		yield return StartCoroutine(TryShowBigWin(result));
		LockBetUI(false);
		IsShowingResult = false;

		if (IdleEvent != null)
		{
			IdleEvent();
		}
	}

	/// <summary>
	/// Picks the highest Multiplier that does not exceed the unscaled credits count. For example,
	/// with tiers 10, 50 and 100, a win of 60 plays the 50 tier and a win of 5 plays none. The
	/// rollup counts from 0 to count times CreditResultScalar over RollupSeconds, and it is
	/// destroyed after DisplaySeconds.
	/// </summary>
	private IEnumerator TryShowBigWin(CollapsingReelGameResult result)
	{
		if (BigWins.Count == 0)
		{
			yield break;
		}
		
		Resource creditsWon = result.ResourceGranted.FirstOrDefault(r => r.Name.ToLower() == "credits");
		if (creditsWon == null)
		{
			yield break;
		}

		// Sort configs high to low
		var configs = new List<BigWinViewConfig>(BigWins);
		configs.Sort((a, b) => b.Multiplier.CompareTo(a.Multiplier));

		var configToPlay = configs.FirstOrDefault(c => creditsWon.Count >= c.Multiplier);
		if (configToPlay == null || configToPlay.BigWinRollup == null)
		{
			yield break;
		}

		var instance = UnityEngine.Object.Instantiate(configToPlay.BigWinRollup) as CreditAmountTarget;
		instance.transform.position = GridView.transform.position;
		instance.SetAmount(0);
		var creditAmount = creditsWon.Count * result.CreditResultScalar;
		instance.Increment(creditAmount, false, configToPlay.RollupSeconds);

		yield return new WaitForSeconds(configToPlay.DisplaySeconds);
		UnityEngine.Object.Destroy(instance.gameObject);
	}

	private void ShowWinAmount(double amount)
	{
		if (Root != null && Root.UI != null && Root.UI.WinCounter != null)
		{
			Root.UI.WinCounter.Increment(amount, true, 1.0f);
		}
	}

	private void ResetWinAmount()
	{
		if (Root != null && Root.UI != null && Root.UI.WinCounter != null)
		{
			Root.UI.WinCounter.SetAmount(0);
		}
	}

	private void LockBetUI(bool lockUI)
	{
		if (Root != null && Root.UI != null && Root.UI.BetView != null)
		{
			Root.UI.BetView.AllowBetChanges(!lockUI);
		}
	}

	/// <summary>
	/// Only credit bets are debited on the counter, animated over 0.6 seconds.
	/// </summary>
	private void DecrementBetAmount()
	{
		if (Root != null && Root.UI != null && Root.UI.CreditCounter != null && LastResult.BetResource.Name.ToLower() == "credits")
		{
			Root.UI.CreditCounter.Increment(-(LastResult.BetResource.Count), true, 0.6f);
		}
	}
	
	/// <summary>
	/// Passes the user's current total credits, with false as the second argument, the same as the
	/// big-win rollup that starts from zero.
	/// </summary>
	private void UpdateCreditDisplay()
	{
		if (Root != null && Root.UI != null && Root.UI.CreditCounter != null)
		{
			Root.UI.CreditCounter.Increment(UserManager.Instance.User.Credits, false, 1.0f);
		}
	} 
}

[Serializable]
public class BigWinViewConfig
{
	/// <summary>
	/// Compared against the raw credits count, before CreditResultScalar is applied.
	/// </summary>
	public float Multiplier;
	public CreditAmountTarget BigWinRollup;
	public float RollupSeconds = 2;
	public float DisplaySeconds = 2.7f;
}

[Serializable]
public class EventViewConfig
{
	public String Name;
	public GameObject Target;
}

public static class ResourceCombineEx
{
	/// <summary>
	/// Sums Count per exact, case-sensitive Name into new Resource objects, leaving the input
	/// objects unchanged. An empty list returns an empty list.
	/// </summary>
	public static List<Resource> CombineSameResources(this List<Resource> resources)
	{
		var combined = new Dictionary<string, Resource>();
		foreach (var resource in resources)
		{
			if (!combined.ContainsKey(resource.Name))
			{
				combined.Add(resource.Name, new Resource() { Name = resource.Name, Count = 0 });
			}
			combined[resource.Name].Count += resource.Count;
		}
		return combined.Select(kvp => kvp.Value).ToList();
	}
}
