/*
 * Sums up winnings per symbol. Init walks the machine's symbols alongside the layout's container
 * slots, spawns a SpinStatsContainer row for each pair and adds up what each symbol won. The total
 * then rolls up on the dialog's own label over RollupTimeout seconds, with a looping sound that
 * the sequence stops when the rollup ends. Both Close and Collect close the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;

public class SpinStatsDialog : DialogView
{
    //Built in controls
    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;
    public tk2dUIItem CollectButton;
    public tk2dUIItem InfoButton;
    public tk2dTextMesh TotalAmountText;
    /// <summary>
    /// Slot i shows symbol i; any slots or symbols past the shorter list get no row.
    /// </summary>
    public Transform[] Containers;

    public GameObject StatsContainerPrefab;

    //Tween to update the amount
    Sequence TweenSequence;
    double TargetAmount = 0;

    private double rollup = 0;
    public double RollupAmount
    {
        get
        {
            return rollup;
        }
        set
        {
            rollup = value;
            FormatAmount(rollup);
        }
    }
    public AudioClip RollUpLoopAudio;
    private float StartRollup = 0;
    public float RollupTimeout = 3;
    private AudioSource RollUpLoopSource { get; set; }

    void Awake()
    {
        if (CloseButton != null)
        {
            CloseButton.OnClick += CloseButton_OnClick;
        }

        if (CollectButton != null)
        {
            CollectButton.OnClick += CloseButton_OnClick;
        }

        if (InfoButton != null)
        {
            InfoButton.OnClick += InfoButton_OnClick;
        }
    }

    void CloseButton_OnClick()
    {
        this.Close();
    }

    void InfoButton_OnClick()
    {
        
    }

    // Use this for initialization
    public void Init(SlotConfig config, Dictionary<string, double> results, tk2dSpriteCollectionData artset)
    {
        List<Symbol> symbols = config.Symbols;

        double totalWinnings = 0;
        for (int i = 0; i < Containers.Length; i++)
        {
            // Only indices present in both lists get a row, e.g. 8 slots and 6 symbols fill slots
            // 0 to 5.
            if (i < symbols.Count)
            {
                double symbolWinnings = 0;
                // A symbol absent from results shows 0 instead of throwing.
                if (results.ContainsKey(symbols[i].Name))
                    symbolWinnings = results[symbols[i].Name];

                GameObject go = Util.InstantiateOnParent(StatsContainerPrefab, Containers[i]);
                SpinStatsContainer container = go.GetComponent<SpinStatsContainer>();
                if (container != null)
                {
                    container.Init(symbols[i], artset, symbolWinnings, config.Name);
                    // Winnings count toward the total only when the spawned prefab carries a
                    // SpinStatsContainer.
                    totalWinnings += symbolWinnings;
                }
            }
        }

        Increment(totalWinnings, false, RollupTimeout);
    }

    public void Increment(double creditAmount, bool delta = false, float durationSeconds = 1)
    {
        if (TweenSequence != null)
            TweenSequence.Kill();

        double targetAmount = 0;

        if (!delta)
            targetAmount = creditAmount;
        else
            targetAmount = TargetAmount + creditAmount;

        TargetAmount = targetAmount;

        // The loop sound starts only for a positive amount, so a zero total rolls in silence; in
        // delta mode the increment is checked, not the new total.
        if (RollUpLoopAudio != null && creditAmount > 0)
        {
            RollUpLoopSource = SlotsAudioManager.Instance.Loop(RollUpLoopAudio, 1, 0, 5);
        }

        TweenSequence = new Sequence();
            TweenSequence.Append(HOTween.To(this, durationSeconds, new TweenParms().Prop("RollupAmount", new PlugDouble(TargetAmount)).Ease(EaseType.Linear)));

        // Appended after the tween, so the loop sound stops once the rollup reaches its target.
        TweenSequence.AppendCallback(delegate()
        {
            //End the looping sfx
            if(RollUpLoopSource != null)
                RollUpLoopSource.Stop();
        });

        StartRollup = Time.time;
        TweenSequence.Play();
    }

    void FormatAmount(double creditAmount)
    {
        if (TotalAmountText != null)
        {
            TotalAmountText.text = Util.CreditFormat(creditAmount, false, false, Util.DecimalFormat.NoDecimals);
        }
    }
}
