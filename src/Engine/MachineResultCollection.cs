using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Engine
{
    // A managed machine's precomputed results: the reel stops of each outcome it may show.
    public class MachineResultCollection
    {
        public List<List<int>> Results { get; private set; } = new List<List<int>>();

        public void ReadFromFile(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                Results = JsonConvert.DeserializeObject<List<List<int>>>(reader.ReadToEnd()) ?? new List<List<int>>();
            }
        }
    }
}
