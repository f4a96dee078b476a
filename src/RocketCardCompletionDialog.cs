/*
 * Shows a credit award that counts up. Init stores the target amount. Open opens the view and
 * starts a 2.3-second tween of the Credits property toward the target, and the setter rewrites the
 * text on every step. The dialog also flies in from z 100 after a 0.5-second delay.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

public class RocketCardCompletionDialog : DialogView
{
    public tk2dUIItem CloseButton;
    public tk2dTextMesh CreditsText;

    private Tweener CreditTween;
    private double TargetCredits;

    private double CreditsInternal; // Avoid using property decorators as we want the HOTween plugin

    public double Credits
    {
        get
        {
            return this.CreditsInternal;
        }

        set
        {
            this.CreditsInternal = value;
            // Only positive values update the text, so a zero award keeps the "+0" set in Start.
            if (this.CreditsInternal > 0)
            {
                this.CreditsText.text = $"+{this.CreditsInternal:n0}";
            }
        }
    }
    
    void Start()
    {
        if (this.CloseButton != null)
        {
            this.CloseButton.OnClick += () => { this.Close(); };
        }

        // Shows "+0" before the count-up starts.
        this.CreditsText.text = $"+{0:n0}";
    }

    public void Init(double amount)
    {
        this.TargetCredits = amount;
    }

    public override void Open()
    {
        base.Open();
        this.UpdateCredits(this.TargetCredits);
        // HOTween.From starts the dialog at z 100 and moves it back to its current position.
        HOTween.From(this.transform, 0.3f,  new TweenParms().Prop("localPosition", new Vector3(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, 100f)).Delay(0.5f));
    }

    private void UpdateCredits(double amount)
    {
        // Kills any running tween first so two tweens never drive Credits at once.
        if (this.CreditTween != null)
        {
            this.CreditTween.Kill();
            this.CreditTween = null;
        }

        // Tweens the property by name from its current value, so each step goes through the
        // Credits setter.
        this.CreditTween = HOTween.To(this, 2.3f, new TweenParms().Prop("Credits", new PlugDouble(this.TargetCredits)));
    }
}
