/*
 * A machine view step that stops symbol tint tweens, gives every reel's symbols one tint color,
 * and finishes at once.
 */
using System.Collections;
using UnityEngine;

public class TintReelsOperation : MachineViewOperation
{
	public TintReelsOperation(SimpleMachineView view, Color color)
		: base(view)
	{
		Color = color;
	}

	public Color Color { get; private set; }

	protected override IEnumerator Process()
	{
		View.KillSymbolTintTweens();
		foreach (SimpleReelView reel in View.Reels)
		{
			reel.SetSymbolTint(Color);
		}
		yield break;
	}
}
