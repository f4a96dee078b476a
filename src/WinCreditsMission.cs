/*
 * A Mission whose During is read from data by enum name, case-insensitively; with no During key it
 * is All.
 */
using System;
using System.Collections.Generic;

public class WinCreditsMission : Mission
{
	public enum DuringType
	{
		All,
		FreeSpin,
		Bonus
	}

	public WinCreditsMission(Dictionary<string, object> data, Stage stage) : base(data, stage)
	{
		During = data.ContainsKey("During") ? (DuringType)Enum.Parse(typeof(DuringType), data["During"] as string, true) : DuringType.All;
	}

	public DuringType During { get; private set; }
}
