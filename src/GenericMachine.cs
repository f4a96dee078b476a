using UnityEngine;

// A machine view assembled from generic parts: its reels sit under ReelContainer, and its symbols share one win animation.
public class GenericMachine : SimpleMachineView
{
	public GameObject ReelContainer;
	public GameObject SymbolWinAnimation;
}
