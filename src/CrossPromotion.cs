/*
 * A cross-promotion read from a config dictionary: an id, a URL and an image URL for each
 * placement.
 */
using System;
using System.Collections.Generic;

public class CrossPromotion
{
	public enum Placement
	{
		LobbyDialog,
		LobbyCard,
		Machine,
		Ooc,
		OocDialog
	}

	public CrossPromotion(Dictionary<string, object> data)
	{
		// A missing key leaves Id or Url null.
		Id = data.ContainsKey("id") ? data["id"] as string : null;
		Url = data.ContainsKey("url") ? data["url"] as string : null;
		Placements = new Dictionary<Placement, string>();
		Dictionary<string, object> placements = data.ContainsKey("placements") ? data["placements"] as Dictionary<string, object> : null;
		if (placements != null)
		{
			foreach (KeyValuePair<string, object> entry in placements)
			{
				Placement placement;
				// Keys that don't parse as a Placement are skipped, and the parse is
				// case-sensitive: "Machine" maps, but "machine" does not.
				if (Enum.TryParse(entry.Key, out placement))
				{
					// A value that is not a string is stored as null.
					Placements[placement] = entry.Value as string;
				}
			}
		}
	}

	public string Id { get; private set; }
	public string Url { get; private set; }
	public Dictionary<Placement, string> Placements { get; private set; }
}
