/*
 * Extensions that keep a user's VIP points in the VIPPoints resource, total each addition per
 * source in the user's stats, and map points to a tier index.
 */
using System.Collections.Generic;
using Engine;

public static class VIPUserEx
{
	public const string VIPLevelNone = "None";
	private const string VIPPointsResource = "VIPPoints";

	public static double GetVIPPoints(this User user)
	{
		return user.GetResource(VIPPointsResource).Count;
	}

	public static void AddVIPPoints(this User user, double amount, string source)
	{
		user.UpdateResource(new Resource { Name = VIPPointsResource, Count = amount });
		Dictionary<string, double> inflow = user.Stats.VIPPointInflow;
		// A source seen for the first time starts from 0.
		inflow[source] = (inflow.ContainsKey(source) ? inflow[source] : 0) + amount;
	}

	public static int CalculateVIPTier(this User user, VIPTier[] tiers = null)
	{
		if (tiers == null)
		{
			VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
			if (config == null || config.Tiers == null)
			{
				return 0;
			}
			tiers = config.Tiers;
		}

		double points = user.GetVIPPoints();
		int tier = 0;
		// Keeps the last index whose requirement is met: requirements 0, 100, 500 and 250 points
		// give tier 1.
		for (int i = 0; i < tiers.Length; i++)
		{
			if (points >= tiers[i].PointRequirement)
			{
				tier = i;
			}
		}
		return tier;
	}
}
