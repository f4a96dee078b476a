/*
 * Shows one row of spin statistics: a symbol's name, its upgraded artwork and a winnings figure
 * that rolls up to its target. Increment tweens the RollupAmount property linearly, and every
 * tween step goes through its setter, which rewrites the winnings label.
 */
using UnityEngine;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class SpinStatsContainer : MonoBehaviour
{
    public tk2dSprite SymbolPic = null;

    public tk2dTextMesh SymbolName = null;
    public tk2dTextMesh SymbolWinnings = null;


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

    public void Init(Symbol symbol, tk2dSpriteCollectionData artset, double amount, string machineName)
    {
        if (SymbolName != null)
        {
            SymbolName.text = symbol.Name;
        }

        if (SymbolPic != null && artset != null && machineName != null)
        {
            UserManager.Instance.SetUpgradedSymbolAsset(symbol, SymbolPic, artset, machineName);
        }

        if (SymbolWinnings != null)
        {
            // Rolls to the full amount over three seconds instead of adding to the current target.
            Increment(amount, false, 3f);
        }
    }

    public void Increment(double creditAmount, bool delta = false, float durationSeconds = 1)
    {
        // A running tween is killed first so two tweens never drive RollupAmount at once; the new
        // one starts from the value last displayed.
        if (TweenSequence != null)
            TweenSequence.Kill();

        double targetAmount = 0;

        if (!delta)
            targetAmount = creditAmount;
        else
            targetAmount = TargetAmount + creditAmount;

        TargetAmount = targetAmount;

        TweenSequence = new Sequence();
        TweenSequence.Append(HOTween.To(this, durationSeconds, new TweenParms().Prop("RollupAmount", new PlugDouble(TargetAmount)).Ease(EaseType.Linear)));

        TweenSequence.Play();
    }

    void FormatAmount(double creditAmount)
    {
        if (SymbolWinnings != null)
        {
            // Fractional credits are floored before formatting, so 12.9 shows as 12.
            SymbolWinnings.text = Util.CreditFormat(Mathf.Floor((float)creditAmount), false, false, Util.DecimalFormat.NoDecimals);
        }
    }
}
