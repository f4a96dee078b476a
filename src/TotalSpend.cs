/*
 * Passes when the user's total spend lies within Min and Max inclusive. Missing stats count as a
 * spend of 0.
 */
using Engine;

public class TotalSpend : Condition
{
	public const string ConfigKey = "TotalSpend";
	
	public TotalSpend(int min, int max)
	{
		Min = min;
		Max = max;
		
		// A Max of 0 or less means no upper bound, since it becomes int.MaxValue.
		if(Max < 1)
		{
			Max = int.MaxValue;
		}
	}
	
	public int Min {get;set;}
	
	public int Max {get;set;}
	
	public override bool IsValid()
	{
		User user = UserManager.Instance.User;

		float totalSpend = user.Stats != null ? (float)user.Stats.TotalSpend : 0;
		
		return totalSpend >= Min && totalSpend <= Max;
	}
}
