/*
 * Dialog that hands setup and spins to its MatchXBonusFeatureView and closes itself when the
 * view's OnEnd callback reports that the bonus game ended.
 */
using UnityEngine;

using Engine;


public class MatchXBasicBonusFeatureDialogView : BasicBonusFeatureDialogView
{
	public MatchXBonusFeatureView View;

	public MatchXBasicBonusFeatureDialogView(){}

	/// <summary>
	/// View must already be assigned, because both CreateView and Spin call straight into it.
	/// </summary>
	public void CreateView(MatchXPickFeature feature, SimpleMachineRoot root){
		View.Init (feature, root);
		View.OnEnd = OnEndBonusGame;
	}

	public void Spin(double betAmount){
		View.DoSpin (betAmount);
	}

	public override void InitBasicBonusFeature ()
	{
		
	}

	public void OnEndBonusGame(double betAmount){
		Close ();
	}

	public override void Close ()
	{		
		base.Close ();
	}
}
