using Engine;
using UnityEngine;

// The wheel before the free spins: a memory wheel whose turn is introduced by PreFSWheelBonusOperation (the full sequence at a
// round's first turn, the quick one after).
public class PreFSWheelMachine : SimpleMachineFeature
{
	public GameObject StartGUI;
	public GameObject RemainingGUI;
	public GameObject QuickGUI;
	public GameObject SelectionRemainingGUI;
	public GameObject StartTitle;
	public GameObject StartPart1;
	public GameObject StartPart2;
	// The turn's slice (its text and what it paid) and the round's win so far.
	public tk2dTextMesh SliceText;
	public tk2dTextMesh WinText;

	private bool m_removeOnQueueEmpty;
	private double m_roundWin;

	public SimpleMemoryWheelConfig Config
	{
		get { return ((SimpleMemoryWheelBonusMachine)Machine).Config; }
	}

	public SimpleMemoryWheelResult BonusResult { get; private set; }
	public int CurrentBonusSymbolsNum { get; private set; }

	public void InitOrDisableGUISection(string section, bool enable)
	{
		GameObject target = section == "StartGUI" ? StartGUI : section == "RemainingGUI" ? RemainingGUI : section == "QuickGUI" ? QuickGUI : null;
		if (target != null)
		{
			target.SetActive(enable);
		}
	}

	public void RemoveOnQueueEmpty()
	{
		m_removeOnQueueEmpty = true;
	}

	protected override void OnQueueEmpty()
	{
		if (m_removeOnQueueEmpty)
		{
			m_removeOnQueueEmpty = false;
			gameObject.SetActive(false);
		}
		if (OnIdle != null)
		{
			OnIdle();
		}
	}

	public override void DoSpin(FeatureActionResult spin)
	{
		gameObject.SetActive(true);
		BonusResult = ((SimpleMemoryWheelBonusMachine)Machine).LastResult;
		bool first = BonusResult.PreviouslyEliminated.Count == 0;
		if (first)
		{
			CurrentBonusSymbolsNum = (int)UserManager.Instance.User.GetResource(Machine.GetBetResourceName()).Count + 1;
		}
		OperationQueue.Push(new PreFSWheelBonusOperation(this, !first));
		m_roundWin = (first ? 0 : m_roundWin) + spin.Spin.GetCreditsAwarded();
		double roundWin = m_roundWin;
		SimpleMemoryWheelPayout slice = Config.Payouts[BonusResult.Selected[0]];
		OperationQueue.Push(new LambdaOperation(() =>
		{
			SliceText.text = slice.Text + ": " + Util.CreditFormat(spin.Spin.GetCreditsAwarded(), false, false, Util.DecimalFormat.NoDecimals);
			WinText.text = Util.CreditFormat(roundWin, false, false, Util.DecimalFormat.NoDecimals);
		}));
		OperationQueue.Push(new WaitOperation(1f, true));
		if (UserManager.Instance.User.GetResource(Machine.GetBetResourceName()).Count <= 0)
		{
			// The round's last turn: the credits and the win show what it paid, and the view leaves for the reels once its queue is done.
			OperationQueue.Push(new LambdaOperation(() =>
			{
				Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, true);
				Root.UI.CurrentSlotMachineUI.UpdateWin(roundWin, false, false);
			}));
			RemoveOnQueueEmpty();
			OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Exit" + Machine.GetBetResourceName(), false), this, true));
		}
		base.DoSpin(spin);
	}
}
