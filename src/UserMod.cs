/*
 * A one-time change to a user's resources, read from JSON. Absolute values are set and deltas are
 * added. It applies only when its version is newer than the version stored on the user.
 */
using System.Collections.Generic;
using System.IO;
using Engine;
using Newtonsoft.Json;

public class UserMod
{
	private const string VersionKey = "UserModVersion";

	public int Version { get; set; }
	public string Message { get; set; }
	public List<Resource> Absolutes { get; set; } = new List<Resource>();
	public List<Resource> Deltas { get; set; } = new List<Resource>();
	public List<Experiment> Experiments { get; set; }

	public UserMod(Stream stream)
	{
		using (StreamReader reader = new StreamReader(stream))
		{
			JsonConvert.PopulateObject(reader.ReadToEnd(), this);
		}
	}

	public bool TryExecuteMod(User user)
	{
		// For example, with stored version 3, a mod of version 3 changes nothing, while version 4
		// applies and stores 4, so the same mod never applies twice.
		if (Version <= user.GetResource(VersionKey).Count)
		{
			return false;
		}
		foreach (Resource resource in Absolutes)
		{
			user.SetResource(resource.Name, resource.Count);
		}
		foreach (Resource resource in Deltas)
		{
			// Passes a new Resource rather than the mod's own object.
			user.UpdateResource(new Resource { Name = resource.Name, Count = resource.Count });
		}
		// Recorded only after all the changes are made.
		user.SetResource(VersionKey, Version);
		return true;
	}
}
