using System.IO;
using Newtonsoft.Json;

namespace Engine
{
	// What every bonus game's config has; each config reads its JSON ({"Name", "BetResource", ...}) into itself.
	public class BonusBaseConfig : MachineConfig
	{
		public string Name { get; set; }

		protected void Load(Stream stream)
		{
			using (StreamReader reader = new StreamReader(stream))
			{
				JsonConvert.PopulateObject(reader.ReadToEnd(), this);
			}
		}
	}
}
