/*
 * A mission type that only passes its data and stage to the base.
 */
using System.Collections.Generic;

public class FreeMaxBetMission : Mission
{
	public FreeMaxBetMission(Dictionary<string, object> data, Stage stage) : base(data, stage)
	{
	}
}
