using UnityEngine;

public class ClassicSpinButtonUI : MonoBehaviour
{
	public enum States
	{
		Autospin,
		SlowSpin
	}
}
