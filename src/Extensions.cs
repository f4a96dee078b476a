using System.Collections.Generic;
using System.Linq;
using Engine;

public static class Extensions
{
	public static string Ordinal(this int number)
	{
		int tens = number % 100;
		int ones = number % 10;
		string suffix = tens >= 11 && tens <= 13 ? "th" : ones == 1 ? "st" : ones == 2 ? "nd" : ones == 3 ? "rd" : "th";
		return number + suffix;
	}

	public static string CreditFormat(this double value, bool roundToThousands = false, bool roundToMillions = false, Util.DecimalFormat decimals = Util.DecimalFormat.OptionalDecimals)
	{
		return Util.CreditFormat(value, roundToThousands, roundToMillions, decimals);
	}

	public static double SumResource(this List<Resource> resources, string name)
	{
		return resources.Where(r => r.Name == name).Sum(r => r.Count);
	}

	public static List<Resource> DeepCopy(this List<Resource> resources)
	{
		return resources.Select(r => new Resource { Name = r.Name, Count = r.Count }).ToList();
	}
}
