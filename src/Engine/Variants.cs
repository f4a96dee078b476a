using System.Collections.Generic;

namespace Engine
{
	// The variants of a config value that an experiment chooses between; variant 0 is the default.
	public class Variants<T>
	{
		public List<T> Values { get; set; } = new List<T>();
		public int Selected { get; set; }

		public T Current
		{
			get { return Values.Count == 0 ? default(T) : Values[Selected < Values.Count ? Selected : 0]; }
		}

		public void SetVariant(int variant)
		{
			Selected = variant >= 0 && variant < Values.Count ? variant : 0;
		}
	}
}
