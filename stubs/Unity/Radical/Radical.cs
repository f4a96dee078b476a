// Stand-in for Radical: the helper extensions the game calls (index of a value in an array, parenting a game object).
using System;
using UnityEngine;

public static class Radical
{
	public static int IndexOf<T>(this T[] array, T value)
	{
		return Array.IndexOf(array, value);
	}

	public static void SetParent(this GameObject child, GameObject parent)
	{
		child.transform.parent = parent != null ? parent.transform : null;
	}
}
