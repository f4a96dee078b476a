using System.Collections.Generic;

// Starting credits that a new user may get instead of the default: one of them, or the default, at random.
public class StartingCreditConfig
{
	public List<double> CreditAmount { get; set; }
}
