// The events' part of the start: the prefabs of the game events, offers and messages that the editor would have wired.
using System;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterEvents()
	{
	}
}
