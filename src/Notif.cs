/*
 * Keeps a static registry of notifications keyed by ForcedID. Fire records one only while its
 * target time is still ahead, replacing any entry with the same ID, and Cancel removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Notif
{
	private static readonly Dictionary<int, Notif> scheduled = new Dictionary<int, Notif>();

	public DateTime CreationTime;
	public DateTime TargetTime;
	public string Title;
	public string Subtitle;
	public string TitleAndSub;
	public int ForcedID;

	public void Fire()
	{
		if (TargetTime <= DateTime.UtcNow)
		{
			return;
		}
		scheduled[ForcedID] = this;
		Debug.Log("Local notification " + ForcedID + " at " + TargetTime.ToString("u") + ": " + TitleAndSub);
	}

	public void Cancel()
	{
		if (scheduled.Remove(ForcedID))
		{
			Debug.Log("Local notification " + ForcedID + " cancelled");
		}
	}

	public Notif DeepCopy()
	{
		// Every field is a value type or an immutable string, so this shallow clone shares nothing
		// changeable.
		return (Notif)MemberwiseClone();
	}

	public static void ClearAllNotifs()
	{
		foreach (int id in scheduled.Where(kv => kv.Value.TargetTime <= DateTime.UtcNow).Select(kv => kv.Key).ToList())
		{
			scheduled.Remove(id);
		}
	}
}
