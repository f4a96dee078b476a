/*
 * Shows the raffle results before a bonus: the number of entries collected and an animated count
 * of the winnings. Init reads the event's "Raffle" round data and fills the text. Closing, whether
 * from the OK button or from code, runs the base close and then the callback passed to Init.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using System;

public class MachineEventPreBonusDialog : MachineEventsBaseDialog
{
    public const string PREFAB_NAME = "MachineEventPreBonusDialog";

    public tk2dSprite BackgroundLeft;
    public tk2dSprite BackgroundRight;
    public tk2dSprite Logo;
    public tk2dSprite Graphic;
    public tk2dUIItem OkButton;
    public tk2dTextMesh CollectedText;
    public tk2dTextMesh WinText;
    
    private Action OnClose;

    private int Collected;
    private int Winning;

    /// <summary>
    /// This property exists so HOTween can tween the win count by name. Each set rewrites the text
    /// with grouping, and the getter parses that text back.
    /// </summary>
    public double WinningResource {
        get { return Convert.ToDouble(WinText.text); }
        set { WinText.text = string.Format("{0:n0}", value); }
    }

    public void Init(MachineEvent machineEvent, Action onClose)
    {
        OnClose = onClose;

        // The "Raffle" entry must be a RaffleData, or the cast throws. Collected is its total, and
        // Winning is the number of winnings.
        var raffleData = (RaffleEventTrigger.RaffleData)machineEvent.RoundData()["Raffle"];
        Collected = raffleData.Total;
        Winning = raffleData.Winnings.Count;

        ConfigureText();
        ConfigureButtons();
    }

    private void ConfigureText()
    {
        CollectedText.text = Collected.ToString();
        // The win text starts at 0. With nothing collected it stays at 0 and no animation plays.
        WinningResource = 0;

        if (Collected > 0)
        {
            var sequence = new Sequence();

            // The sequence counts the win text up to Winning over 1s, then scales it up and back
            // to its starting scale over 0.5s each.
            sequence.Append(HOTween.To(this, 1, new TweenParms().Prop("WinningResource", new PlugDouble(Convert.ToDouble(Winning))).Ease(EaseType.EaseOutSine)));
            var startingScale = WinText.transform.localScale;
            sequence.Append(HOTween.To(WinText.transform, 0.5f, new TweenParms().Prop("localScale", new UnityEngine.Vector3(1.15f, 1.15f, 1f), true)));
            sequence.Append(HOTween.To(WinText.transform, 0.5f, new TweenParms().Prop("localScale", startingScale)));

            sequence.Play();
        }
    }

    private void ConfigureButtons()
    {
        OkButton.OnClick += Close;
    }

    public override void Close()
    {
        // The base close runs before the callback, so the callback sees the dialog already closed.
        base.Close();
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
