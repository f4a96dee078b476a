using System.Collections.Generic;

namespace Engine
{
    // The messages shown for a win of Minimum to Maximum times the bet.
    public class WinMessageConfig
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public List<string> Messages { get; set; }
    }
}
