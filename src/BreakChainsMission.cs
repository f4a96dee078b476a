/*
 * A mission built from a data dictionary and a stage, adding nothing to its base.
 */
using System.Collections.Generic;

public class BreakChainsMission : Mission
{
	public BreakChainsMission(Dictionary<string, object> data, Stage stage) : base(data, stage)
	{
	}
}
