/*
 * Init stores the parent and starts Reveal. Reveal goes through Parent.Winnings, waiting
 * RevealDelay seconds and playing the gift sound for each value, then reports their sum to
 * Parent.Complete. For example, wins of 2, 3 and 5 report 10 after three delays.
 */
using System.Collections;
using UnityEngine;

public class BaseMachineEventBonusMachine : MonoBehaviour
{
	public float RevealDelay = 1f;
	protected MainMachineEventBonusMachine Parent;

	public virtual void Init(MainMachineEventBonusMachine parent)
	{
		Parent = parent;
		StartCoroutine(Reveal());
	}

	protected virtual IEnumerator Reveal()
	{
		double multiplier = 0;
		// With no winnings, Complete(0) is reported at once.
		foreach (double win in Parent.Winnings)
		{
			yield return new WaitForSeconds(RevealDelay);
			Parent.PlaySound(MachineEventSound.OPEN_GIFT);
			multiplier += win;
		}
		Parent.Complete(multiplier);
	}
}
