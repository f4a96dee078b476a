/*
 * A MaxBet mission; the Mission base constructor reads all of its data.
 */
using System.Collections.Generic;

public class MaxBetMission : Mission
{
	public MaxBetMission(Dictionary<string, object> data, Stage stage) : base(data, stage)
	{
	}
}
