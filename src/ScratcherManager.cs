/*
 * Keeps the scratchers parsed from config and which one is selected. Each parse replaces the list
 * and selects its first entry, or null when the list is empty.
 */
using System.Collections.Generic;
using System.Linq;

public class ScratcherManager
{
	public class Scratcher
	{
		public string Key { get; set; }
		public string Name { get; set; }
	}

	private static ScratcherManager instance;

	public static ScratcherManager Instance
	{
		get { return instance ?? (instance = new ScratcherManager()); }
	}

	public List<Scratcher> Scratchers { get; private set; } = new List<Scratcher>();
	public Scratcher SelectedScratcher { get; set; }

	public void ParseScratchers(Dictionary<string, object> config)
	{
		Scratchers = new List<Scratcher>();
		if (config != null && config.ContainsKey("Scratchers"))
		{
			// Entries that aren't dictionaries are skipped.
			foreach (Dictionary<string, object> entry in (config["Scratchers"] as List<object>).OfType<Dictionary<string, object>>())
			{
				string key = entry["Key"] as string;
				// An entry without "Name" uses its key as the display name.
				Scratchers.Add(new Scratcher { Key = key, Name = entry.ContainsKey("Name") ? entry["Name"] as string : key });
			}
		}
		SelectedScratcher = Scratchers.FirstOrDefault();
	}
}
