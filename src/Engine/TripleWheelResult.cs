using System.Collections.Generic;

namespace Engine
{
    // The tickers picked (in pick order), where each spun wheel stopped, each wheel's prize, and the jackpot won, if any.
    public class TripleWheelResult
    {
        public List<Ticker> Tickers { get; set; } = new List<Ticker>();
        public Dictionary<string, int> Indexes { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, double> WheelPrizes { get; set; } = new Dictionary<string, double>();
        public string JackpotType { get; set; }

        public class Ticker
        {
            public string Name { get; set; }
            public int ArrayIndex { get; set; }
        }
    }
}
