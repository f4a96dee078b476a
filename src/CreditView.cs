/*
 * Displays a tracked user's credits and animates increases. ListenForChanges moves the
 * subscription to the new user's OnCreditsChanged event, sets the sweepstakes badge and shows the
 * current credits at once. Each change cancels any running tween. A drop is shown immediately,
 * while a gain is tweened through CreditValue, whose setter rewrites the text. PauseUpdates drops
 * change events, and ResumeUpdates catches up by animating from the displayed value to the user's
 * current credits.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class CreditView : MonoBehaviour {
  public tk2dTextMesh CreditText = null;
  public GameObject   SweepstakesDoggler = null;
  
	/// <summary>
	/// Holds credit tweener
	/// </summary>
	protected Tweener CreditTween=null;
  
	private double credits = 0;

  private Engine.User TrackedUser { get; set; }
  private bool PauseUpdate { get; set; }
  
  /// <summary>
  /// HOTween sets this property by name in OnCreditsChanged, so renaming it breaks the tween.
  /// </summary>
  public double CreditValue {
    get { return credits; }
    set {
       // Update the credit count (tk2d)
       credits = value;
       CreditText.text = FormatCurrency(value);
     }
  }
    
  private string FormatCurrency( double amount ) {
    // Groups thousands with no decimals; for example, 1234567 shows as 1,234,567.
    return string.Format ("{0:#,###0}", amount);
  }
  
  public void HideSweepstakesDoggler()
  {
    if ( SweepstakesDoggler != null )
    {
      SweepstakesDoggler.gameObject.SetActive(false);
    }
  }
  
  public void ListenForChanges( Engine.User user ) {
    // If tracking a user, stop tracking them
    if (TrackedUser != null) {
      TrackedUser.OnCreditsChanged -= this.OnCreditsChanged;
      TrackedUser = null;
    }
    
    // if user is null, we're done
    if ( user == null ) {
      return;
    }
    
    // This check comes before subscribing, so a view without a text field never tracks the user.
    if ( CreditText == null ) {
      Debug.LogError ("Credit TextMesh not setup in CreditView");
			return;
    }
    
    if ( SweepstakesDoggler != null )
    {
      SweepstakesEvent activeEvent = SweepstakesMananger.Instance.GetActiveSweepstakesOrNull();
      if ( activeEvent != null )
      {
        SweepstakesDoggler.gameObject.SetActive(true);
      }
      else
      {
        SweepstakesDoggler.gameObject.SetActive(false);
      }
    }
    
    CreditValue = user.Credits;
    
    TrackedUser = user;
    TrackedUser.OnCreditsChanged += this.OnCreditsChanged;
  }
  
  public void PauseUpdates() {
    this.PauseUpdate = true;
  }
  public void ResumeUpdates() {
    this.PauseUpdate = false;
    if ( this.TrackedUser.Credits != this.CreditValue ) {
      this.OnCreditsChanged( this.CreditValue, this.TrackedUser.Credits );
    }
  }

  private void OnCreditsChanged( double oldValue, double newValue )
  {
    if (this.PauseUpdate) {
      return;
    }
    
    // reset any tween
    if (this.CreditTween != null) {
      this.CreditTween.Kill();
      this.CreditTween=null;
    }
    
    double diff = newValue - oldValue;

		if (newValue < oldValue) {
      this.CreditValue = newValue;
		} else {
      // For example, a gain of 120000 takes 5 + 2 = 7 seconds; gains of 300000 or more reach the
      // 10 second cap.
      float duration = 5f + (float)(diff/60000d); // make it take longer for larger jumps
      if (duration > 10.0f) duration=10.0f;
      this.CreditTween=HOTween.To(this,duration,new TweenParms().Prop("CreditValue",new PlugDouble(newValue)).Ease(EaseType.Linear));
    }
  }
  
  void OnDestroy()
  {
    if ( TrackedUser != null )
    {
      TrackedUser.OnCreditsChanged -= this.OnCreditsChanged;
    }
  }
}
