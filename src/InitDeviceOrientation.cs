using System;
using UnityEngine;

// The game is played in landscape: a portrait window is turned on its side.
public class InitDeviceOrientation : IInitStep
{
	public string Name
	{
		get { return "InitDeviceOrientation"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		if (Screen.height > Screen.width)
		{
			Screen.SetResolution(Screen.height, Screen.width, Screen.fullScreen);
		}
		onComplete();
	}
}
