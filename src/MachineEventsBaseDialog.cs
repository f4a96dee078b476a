using UnityEngine;
using Holoville.HOTween;

public class MachineEventsBaseDialog : DialogView
{
	public override void Open()
	{
		// Only x and y start at 10%; z keeps its current value, and the elastic ease overshoots
		// before settling.
		base.Open();
		
		// Tweens the size the dialog from 10% of original scale to full scale
		Holoville.HOTween.HOTween.From(
			transform, 
			1.25f,
			new TweenParms().Prop("localScale", new Vector3(transform.localScale.x*0.1f, transform.localScale.y*0.1f, transform.localScale.z))
			.Ease(EaseType.EaseOutElastic));
	}
}
