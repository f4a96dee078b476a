/*
 * A mission built from its data and stage, with nothing added.
 */
using System.Collections.Generic;

public class SpinMission : Mission
{
	public SpinMission(Dictionary<string, object> data, Stage stage) : base(data, stage)
	{
	}
}
