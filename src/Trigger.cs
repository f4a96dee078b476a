using System;
using System.Collections.Generic;
using Newtonsoft.Json;

// What starts a notification or a special offer. Configs name it by type, "VIPLevelUp" or "VIPLevelUpTrigger",
// as a string or as { "Type": ..., <the trigger's own fields> }.
public class Trigger
{
	public virtual bool IsValid(TriggerParams triggerParams)
	{
		return true;
	}

	public static Trigger ParseTrigger(object data)
	{
		Dictionary<string, object> fields = data as Dictionary<string, object>;
		string name = fields != null ? fields["Type"] as string : data as string;
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		Type type = Type.GetType(name.EndsWith("Trigger") ? name : name + "Trigger");
		if (type == null || !typeof(Trigger).IsAssignableFrom(type))
		{
			throw new ArgumentException("Unknown trigger: " + name);
		}
		return (Trigger)(fields != null ? JsonConvert.DeserializeObject(JsonConvert.SerializeObject(fields), type) : Activator.CreateInstance(type));
	}
}
