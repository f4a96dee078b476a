/*
 * Animates a pick-N bonus selection. DoSpin finds the bonus items whose resource names match the
 * spin's winning resources. For each match it queues a coroutine that hops a highlight randomly
 * between items before selecting the winner, plus waits sized to the hop count so later operations
 * follow the animation. A final queued step checks for secondary machines whose non-credit bet
 * resource the user holds and queues their enter transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SimplePickNMachineView : SimpleMachineFeature
{
	public PickNBonusItem[] BonusPrefabs;
	public CreditAmountTarget BetAmountTarget;
	public CreditAmountTarget MultiplierTotalDisplay;
	private List<GameObject> SpawnedObjects = new List<GameObject>();
	private Queue<Engine.Resource> Winnings;
	private Queue<Engine.Resource> NonWinnings;
	private bool IsSelectionSpinning;

	[Serializable]
	public class RevealItem
	{
		public string Name;
		public GameObject RevealObject;
	}

	private Engine.PickNBonusMachine BonusMachine { get; set; }
	private WaitForSelectionOperation SelectOperation { get; set; }
	private double TotalWinnings { get; set; }

	public int CurrentSelectedIndex
	{
		get;
		private set;
	}

	public int CurrentSelectedNum
	{
		get;
		private set;
	}

	public int CurrentBonusSymbolsNum
	{
		get;
		private set;
	}
	
	public override void Init(Engine.ISlotMachine machine, SimpleMachineRoot root)
	{
		if (machine is Engine.PickNBonusMachine)
		{
			this.BonusMachine = machine as Engine.PickNBonusMachine;
			this.OperationQueue.OnQueueEmpty += this.OnQueueEmpty;
			if (this.MultiplierTotalDisplay != null)
			{
				this.MultiplierTotalDisplay.SetAmount(0);
			}
			base.Init(machine, root);
		}
		else
		{
			throw new InvalidOperationException("PickNBonusMachine (View) must have a PickNBonusMachine instance. Is the config correct?");
		}
	}

	/// <summary>
	/// Spinning is always allowed for this view.
	/// </summary>
	public override bool CanSpin()
	{
		return true;
	}

	public override void DoSpin(FeatureActionResult spin)
	{
		List<int> indexes = new List<int>();
		List<int> losingIndexes = new List<int>();

		// For each winning resource, items whose ResourceName matches go into indexes and the
		// others go into losingIndexes.
		foreach(Engine.Resource winning in spin.Spin.Result.WinningResources)
		{
			for (int i = 0; i < BonusPrefabs.Length; i++)
			{
				losingIndexes.Add(i);

				if(winning.Name == BonusPrefabs[i].ResourceName)
				{
					indexes.Add(i);
					losingIndexes.Remove(i);
				}
			}
		}

		AnimateSelection(indexes, losingIndexes);

		OperationQueue.Push(new LambdaOperation(() => CheckForTransition()));
		OperationQueue.Execute(false);
	}

	private void AnimateSelection(List<int> winningIndexes, List<int> losingIndexes)
	{
		foreach(int winningIndex in winningIndexes)
		{
			// Get the number of jumps we need to make.
			int minJumps = BonusMachine.Config.MinJumps;
			int maxJumps = BonusMachine.Config.MaxJumps;
			
			// Throws when the config's MaxJumps is below MinJumps.
			if (maxJumps < minJumps)
				throw new System.Exception("Max Jumps of " + maxJumps + " needs to be larger than min jumps of " + minJumps + " for game " + BonusMachine.Config.Name);
			
			System.Random randomVariance = new System.Random();
			int jumpVariationRange = (maxJumps - minJumps );
			
			// get the jump variation vs position.
			randomVariance.Next(0,jumpVariationRange);
			// Yields a count from MinJumps up to MaxJumps - 1, e.g. 5 and 10 give 5 through 9;
			// equal bounds give exactly MinJumps, since Next(0, 0) returns 0.
			int jumps = randomVariance.Next(0,jumpVariationRange) + minJumps;
			
			OperationQueue.Push(new LambdaOperation(() => { this.StartCoroutine(this.StartSelection(jumps, winningIndex, losingIndexes)); }));

			// Waits 0.5s per jump, plus 1s per jump beyond the midpoint; e.g. min 5 and max 10
			// give half 7, so 9 jumps wait 4.5s and then 2s.
			int half = ((maxJumps - minJumps)/2) + minJumps;
			
			if(jumps <= half)
			{
				OperationQueue.Push(new WaitOperation(jumps*0.5f, true));
			}
			else
			{
				OperationQueue.Push(new WaitOperation(jumps*0.5f, true));
				OperationQueue.Push(new WaitOperation((jumps-half)*1.0f, true));
			}
		}
	}

	/// <summary>
	/// Each step highlights a random item other than the last one, waiting 0.3s after the first
	/// step and 0.1s more after each later step, capped at 2s.
	/// </summary>
	private IEnumerator StartSelection(int jumps, int winningIndex, List<int> losingIndexes)
	{		
		float selectionSpeed = 0.2f;
		int winIndex = winningIndex;
		int fastSelectCounter = 5;
		int previousIndex = 0;
		int showIndex = 0;
		System.Random rnd = new System.Random();

		foreach(PickNBonusItem bonus in BonusPrefabs)
		{
			bonus.Deactivate();
		}


		while (jumps > 0)
		{
			jumps--;
			fastSelectCounter--;
			previousIndex = showIndex;

			// With a single item the loop below could never find a different index, so this case
			// throws.
			if (BonusPrefabs.Length == 1) {
				throw new Exception("For a PickN machine, you must have more than 1 bonus game to pick!");
			}

			while (showIndex == previousIndex) {
				showIndex = rnd.Next(0, BonusPrefabs.Length);
			}

			// Speed things up
			selectionSpeed += 0.1f;
			if (selectionSpeed >= 2.0f)
			{
				selectionSpeed = 2.0f;	
			}

			// Last place we hit need to close it off.
			if (jumps == 0)
			{
				BonusPrefabs[previousIndex].Deactivate();
				SelectionComplete(winIndex);
			}
			// Keep it going
			else
			{
				string machineName = this.BonusMachine.Config.Name;
				this.PlayMachineAudio(machineName, "wheel_tick_hover", string.Empty, false);

				// available indexes are disabled, then enabled.
				BonusPrefabs[previousIndex].Deactivate();
				BonusPrefabs[showIndex].Activate();
			
			}
			yield return new WaitForSeconds(selectionSpeed);
		}
	}

	private void SelectionComplete(int index)
	{
		BonusPrefabs[index].Select();
		string machineName = this.BonusMachine.Config.Name;
		this.PlayMachineAudio(machineName, "wheel_tick_land", string.Empty, false);
		
	}
	
	/// <summary>
	/// Queues the "Enter" plus resource-name transition for each secondary machine with a
	/// non-credit bet resource the user holds, and flushes that machine's background queue.
	/// </summary>
	private void CheckForTransition()
	{
		foreach (SimpleMachineRoot.SecondaryMachine machine in Root.SecondaryMachines)
		{
			if (machine.Config.BetResource != "Credits" && UserManager.Instance.User.GetResource(machine.Config.BetResource).Count > 0) {
				this.OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Enter" + machine.Config.BetResource, true), null, false)); 
				machine.View.FlushBackgroundQueue();
			}
		}
	}
	
	/// <summary>
	/// Forwards an emptied operation queue to OnIdle subscribers, if any.
	/// </summary>
	protected virtual void OnQueueEmpty()
	{
		if (this.OnIdle != null)
		{
			this.OnIdle();
		}
	}
}
