using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Engine
{
    // A managed single-line machine: besides the SlotConfig parts, "PayoutWeights": {payout key: weight} sets how
    // often each outcome comes, and "LossWeight" how often a spin loses (or "Loss" in "PayoutWeights").
    public class SingleLineSlotConfig : SlotConfig
    {
        public SingleLineSlotConfig(Stream stream) : base(stream)
        {
        }

        public bool AllowDuplicateResultsForLosses { get; set; }
        [Newtonsoft.Json.JsonIgnore] public ConfigVariants<Dictionary<string, double>> PayoutConfigs { get; private set; }
        [Newtonsoft.Json.JsonIgnore] public ConfigVariants<double> LossConfigVariants { get; private set; }

        protected override void Load(JObject json)
        {
            base.Load(json);
            PayoutConfigs = ReadVariants(json, "PayoutWeights", t => t.Type == JTokenType.Object ? t.ToObject<Dictionary<string, double>>() : new Dictionary<string, double>());
            LossConfigVariants = ReadOptionalVariants(json, "LossWeight", t => (double)t) ?? new ConfigVariants<double>();
        }
    }
}
