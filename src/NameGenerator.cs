using UnityEngine;

// Made-up player names, "First L.", for players the game has no name for.
public static class NameGenerator
{
	private static readonly string[] FirstNames = { "Alex", "Betty", "Carlos", "Diane", "Eddie", "Fiona", "George", "Helen", "Ivan", "Julia", "Kevin", "Linda", "Mike", "Nancy", "Oscar", "Paula", "Ray", "Sandra", "Tom", "Vicky" };

	public static string GenerateFirst()
	{
		return FirstNames[Random.Range(0, FirstNames.Length)];
	}

	public static string GenerateLast()
	{
		return ((char)('A' + Random.Range(0, 26))).ToString();
	}

	public static string GenerateName()
	{
		return GenerateFirst() + " " + GenerateLast() + ".";
	}
}
