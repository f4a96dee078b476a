/*
 * Spin button component defining its states: Autospin (1) and SlowSpin (2).
 */
using UnityEngine;

public class ClassicSpinButtonUI : MonoBehaviour
{
	public enum States
	{
		Autospin = 1,
		SlowSpin = 2
	}
}
