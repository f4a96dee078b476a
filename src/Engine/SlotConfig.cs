/*
 * Builds a machine config from one JSON object. Json.NET first fills the plain properties by name.
 * Load then reads the structured keys into ConfigVariants lists, one entry per machine variant,
 * and Symbols, Layout, Paylines and Payouts show the Current entry. Reels and payouts name
 * symbols, so they are resolved against the symbol list of the matching variant index, and
 * paylines become per-reel row masks. Subclasses extend Load and reuse ReadVariants and
 * ReadOptionalVariants for their own keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Engine
{
    // A reel machine's config, read from JSON: plain values by name, and
    // "Symbols": [{"Name", "Type", "Substitutes"...}],
    // "Reels": [[symbol name or {"Symbol", "Weight", "TotalPieces"}, ...] per reel],
    // "Paylines": [[row on each reel], ...],
    // "Payouts": [{"Symbol", "Type": OrderedLine|UnorderedLine|Scatter, "Count", "Amount", "RewardType"}],
    // "Anticipation": [symbol names]; each of them may instead be given per machine variant as "<Name>Variants": [...].
    public class SlotConfig : MachineConfig
    {
        public SlotConfig()
        {
        }

        /// <summary>
        /// The reader disposes the stream. Load is virtual, so a subclass override runs here,
        /// before the subclass constructor body.
        /// </summary>
        public SlotConfig(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                Load(JObject.Parse(reader.ReadToEnd()));
            }
        }

        public string Name { get; set; }
        /// <summary>
        /// ReadPaylines uses this as the mask height; Populate sets it from the JSON before the
        /// paylines are read.
        /// </summary>
        public int VisibleSymbolsPerReel { get; set; } = 3;
        public string MachineCategory { get; set; }
        public string MachineType { get; set; }
        public string MachineUIType { get; set; }
        /// <summary>
        /// When absent, Load fills in one "0" per reel, comma separated.
        /// </summary>
        public string ReelStartPositions { get; set; }
        public bool Managed { get; set; }
        public bool AutoSpin { get; set; }
        public bool AutoSpinMusicStop { get; set; }
        public bool SpinMusicInstantStop { get; set; }
        public bool AvoidEdgeWilds { get; set; }
        public bool ClassicSlotsLayout { get; set; }
        public bool DisableDragSpin { get; set; }
        public bool FullStopOnSpinClick { get; set; }
        public bool GrantMachineXP { get; set; }
        public bool HasCustomInfoDialog { get; set; }
        public int MachineRarity { get; set; }
        public double BigWinThreshold { get; set; } = 10;
        public double MegaWinThreshold { get; set; } = 25;
        public double UltraWinThreshold { get; set; } = 50;
        public double CreditRollupExponent { get; set; }
        public double HelpDialogMultiplier { get; set; } = 1;
        public int ModulusAlignedSwaps { get; set; }
        public string PaylineLayout { get; set; }
        public List<PaytableEntry> PaytableLayout { get; set; }
        public float SpinningSpeed { get; set; } = 1;
        public string StickyClearPattern { get; set; }
        public float StopBounceDistance { get; set; }
        public float StopBounceDownTime { get; set; }
        public float StopBounceUpTime { get; set; }
        public List<string> SymbolBG { get; set; } = new List<string>();
        public List<int> SymbolUpgradeCosts { get; set; }
        public List<List<float>> PaylineColorValues { get; set; }
        public List<Bet> Bets { get; set; }
        public float SpinTimeBeforeFirstStop { get; set; } = 0.5f;
        public float SpinTimeBetweenEachStop { get; set; } = 0.25f;
        public float AnticiationSpinTimeBetweenEachStop { get; set; } = 1f;
        public float AnticipationSpinningSpeed { get; set; } = 2;
        public bool StopMusicBeforeFinalReel { get; set; }
        public float BigWinDurationOverride { get; set; }
        public float MegaWinDurationOverride { get; set; }
        public float UltraWinDurationOverride { get; set; }
        public bool DisableDimming { get; set; }
        public string ExpandingWild { get; set; }
        /// <summary>
        /// RandomWildMultiplierFeature draws one entry by index.
        /// </summary>
        public List<int> RandomWildMultipliers { get; set; }
        /// <summary>
        /// Empty means no buffs. "ReelRespin" locks all-wild reels, and any other value sticks
        /// wilds. A value ending in "Respin" makes spins free while a buff has turns left.
        /// </summary>
        public string StickyPattern { get; set; }
        public bool StickyWinningReset { get; set; }
        public bool ShowRespinCounter { get; set; }
        public string SymbolCallout { get; set; }
        public float SymbolCalloutDelay { get; set; }
        public List<WinMessageConfig> WinMessages { get; set; }
        public List<RacingConfig> RacingConfigs { get; set; }
        // The locked reels feature's own config, as written; the feature reads it.
        public JToken LockedReelsConfigs { get; set; }
        // The chains over the window's cells (BreakingChainsSlotFeature), as "ChainLayout": {"Grid": [[chains per row] per reel]}.
        public ChainLayout ChainLayout { get; set; }
        // Per symbol, the bonus multiplier of each upgrade level.
        public Dictionary<string, List<double>> SymbolLevels { get; set; } = new Dictionary<string, List<double>>();
        // How many of each symbol have landed so far in the current stop (for the landing sounds).
        [JsonIgnore] public Dictionary<string, int> SymbolHitCounts { get; private set; } = new Dictionary<string, int>();
        /// <summary>
        /// JsonIgnore keeps Populate off these; Load reads them from the JSON by hand.
        /// </summary>
        [JsonIgnore] public List<SuperSymbol> SuperSymbols { get; set; }
        [JsonIgnore] public List<MysterySymbolConfig> MysterySymbolConfigs { get; set; }
        [JsonIgnore] public List<WeightedReelLayout> MechanicWeights { get; set; }

        /// <summary>
        /// These starting lists stand until Load replaces them.
        /// </summary>
        [JsonIgnore] public ConfigVariants<List<Symbol>> SymbolVariants { get; private set; } = new ConfigVariants<List<Symbol>>();
        [JsonIgnore] public ConfigVariants<List<WeightedReelLayout>> LayoutVariants { get; private set; } = new ConfigVariants<List<WeightedReelLayout>>();
        [JsonIgnore] public ConfigVariants<List<Payline>> PaylineVariants { get; private set; } = new ConfigVariants<List<Payline>>();
        [JsonIgnore] public ConfigVariants<List<Payout>> PayoutVariants { get; private set; } = new ConfigVariants<List<Payout>>();
        [JsonIgnore] public ConfigVariants<List<string>> AnticipationVariant { get; private set; } = new ConfigVariants<List<string>>();
        /// <summary>
        /// Null when the JSON has neither the key nor its Variants form.
        /// </summary>
        [JsonIgnore] public ConfigVariants<HypeHint> HypeVariant { get; private set; }
        [JsonIgnore] public ConfigVariants<MultiScatterJackpotConfig> MultiScatterJackpotConfigVariant { get; private set; }
        [JsonIgnore] public ConfigVariants<RacingConfig> RacingConfigVariant { get; private set; }
        [JsonIgnore] public ConfigVariants<JToken> WildBurstOptionsVariants { get; private set; }
        [JsonIgnore] public ConfigVariants<JToken> WildBurstShapeVariants { get; private set; }
        [JsonIgnore] public ConfigVariants<JToken> WildBurstPositionWeightsVariants { get; private set; }

        public List<Symbol> Symbols
        {
            get { return SymbolVariants.Current; }
        }

        public List<WeightedReelLayout> Layout
        {
            get { return LayoutVariants.Current; }
        }

        public List<Payline> Paylines
        {
            get { return PaylineVariants.Current; }
        }

        public List<Payout> Payouts
        {
            get { return PayoutVariants.Current; }
        }

        public int ReelCount
        {
            get { return Layout == null ? 0 : Layout.Count; }
        }

        public int MachineVariants
        {
            // At least 1, even when no reel variants were read.
            get { return Math.Max(1, LayoutVariants.Count); }
        }

        public void ResetSymbolHitCounts()
        {
            SymbolHitCounts.Clear();
        }

        public bool IsManaged()
        {
            return Managed;
        }

        public void OverrideBets(List<Bet> bets)
        {
            // A null list keeps the bets from the JSON.
            if (bets != null)
            {
                Bets = bets;
            }
        }

        public MultiScatterJackpotConfig GetMultiScatterJackpotConfigForMachine(string machineName)
        {
            // The current variant, or null when the JSON had no MultiScatterJackpotConfig.
            return MultiScatterJackpotConfigVariant == null ? null : MultiScatterJackpotConfigVariant.Current;
        }

        protected virtual void Load(JObject json)
        {
            using (JsonReader reader = json.CreateReader())
            {
                // Plain properties come first: ReadPaylines needs VisibleSymbolsPerReel, and the
                // ReelStartPositions check needs the JSON value.
                JsonSerializer.CreateDefault().Populate(reader, this);
            }
            // Symbols come first, since reels, payouts and mechanic weights look symbols up by
            // name.
            SymbolVariants = ReadVariants(json, "Symbols", t => t.ToObject<List<Symbol>>());
            int variant = 0;
            // The nth reels variant uses symbol variant n modulo their count; with 2 symbol
            // variants, 3 reel variants take symbols 0, 1, 0.
            LayoutVariants = ReadVariants(json, "Reels", t => ReadReels(t, SymbolVariants[variant++ % SymbolVariants.Count]));
            PaylineVariants = ReadVariants(json, "Paylines", ReadPaylines);
            variant = 0;
            // Arguments run left to right, so symbols and paylines come from the same n before
            // variant++. The payline count becomes each payout's LineCount.
            PayoutVariants = ReadVariants(json, "Payouts", t => ReadPayouts(t, SymbolVariants[variant % SymbolVariants.Count], PaylineVariants.Count == 0 ? 1 : PaylineVariants[variant++ % PaylineVariants.Count].Count));
            // Absent means an empty list, so Anticipate finds nothing to watch.
            AnticipationVariant = ReadVariants(json, "Anticipation", t => t.ToObject<List<string>>());
            HypeVariant = ReadOptionalVariants(json, "Hype", t => t.ToObject<HypeHint>());
            MultiScatterJackpotConfigVariant = ReadOptionalVariants(json, "MultiScatterJackpotConfig", t => t.ToObject<MultiScatterJackpotConfig>());
            RacingConfigVariant = ReadOptionalVariants(json, "RacingConfig", t => t.ToObject<RacingConfig>());
            WildBurstOptionsVariants = ReadOptionalVariants(json, "WildBurstOptions", t => t);
            WildBurstShapeVariants = ReadOptionalVariants(json, "WildBurstShape", t => t);
            WildBurstPositionWeightsVariants = ReadOptionalVariants(json, "WildBurstPositionWeights", t => t);
            // SuperSymbols stays null when absent, while the next two fall back to empty lists.
            SuperSymbols = json["SuperSymbols"] == null ? null : json["SuperSymbols"].ToObject<List<SuperSymbol>>();
            MysterySymbolConfigs = json["MysterySymbolConfigs"] == null ? new List<MysterySymbolConfig>() : json["MysterySymbolConfigs"].ToObject<List<MysterySymbolConfig>>();
            // Resolved against the current symbol variant only.
            MechanicWeights = json["MechanicWeights"] == null ? new List<WeightedReelLayout>() : ReadReels(json["MechanicWeights"], Symbols);
            if (ReelStartPositions == null)
            {
                // Example: 5 reels give "0,0,0,0,0".
                ReelStartPositions = string.Join(",", Enumerable.Repeat("0", ReelCount));
            }
        }

        /// <summary>
        /// Never returns an empty list: a missing key gives one variant read from an empty JSON
        /// array, such as an empty symbol list.
        /// </summary>
        protected static ConfigVariants<T> ReadVariants<T>(JObject json, string name, Func<JToken, T> read)
        {
            ConfigVariants<T> variants = ReadOptionalVariants(json, name, read) ?? new ConfigVariants<T>();
            if (variants.Count == 0)
            {
                variants.Add(read(new JArray()));
            }
            return variants;
        }

        protected static ConfigVariants<T> ReadOptionalVariants<T>(JObject json, string name, Func<JToken, T> read)
        {
            // The Variants list wins over the single key, and each child of it is one variant.
            JToken list = json[name + "Variants"];
            JToken single = json[name];
            if (list == null && single == null)
            {
                return null;
            }
            ConfigVariants<T> variants = new ConfigVariants<T>();
            foreach (JToken token in list != null ? list.Children().ToList() : new List<JToken> { single })
            {
                variants.Add(read(token));
            }
            return variants;
        }

        protected static Symbol FindSymbol(List<Symbol> symbols, string name)
        {
            Symbol symbol = symbols.FirstOrDefault(s => s.Name == name);
            if (symbol == null)
            {
                // An unknown name fails the whole load rather than leaving a null symbol.
                throw new FormatException("Unknown symbol in machine config: " + name);
            }
            return symbol;
        }

        protected static List<WeightedReelLayout> ReadReels(JToken reels, List<Symbol> symbols)
        {
            List<WeightedReelLayout> layouts = new List<WeightedReelLayout>();
            foreach (JToken reel in reels.Children())
            {
                WeightedReelLayout layout = new WeightedReelLayout();
                foreach (JToken entry in reel.Children())
                {
                    // An entry is either a bare symbol name (weight 1, one piece) or an object
                    // whose Weight and TotalPieces default to 1.
                    bool plain = entry.Type == JTokenType.String;
                    Symbol symbol = FindSymbol(symbols, plain ? (string)entry : (string)entry["Symbol"]);
                    double weight = plain || entry["Weight"] == null ? 1 : (double)entry["Weight"];
                    int pieces = plain || entry["TotalPieces"] == null ? 1 : (int)entry["TotalPieces"];
                    // A piece count n takes n strip positions, SubPiecePosition 1 to n, each with
                    // the full weight. Symbol X with Weight 2 and TotalPieces 3 gives three
                    // entries, 6 of weight in all when stops are drawn.
                    for (int piece = 1; piece <= pieces; piece++)
                    {
                        layout.Add(new WeightedSymbol { Symbol = symbol, Weight = weight, TotalPieces = pieces, SubPiecePosition = piece });
                    }
                }
                layouts.Add(layout);
            }
            return layouts;
        }

        protected List<Payline> ReadPaylines(JToken lines)
        {
            List<Payline> paylines = new List<Payline>();
            foreach (JToken line in lines.Children())
            {
                // Index is the payline's place in the list, set before it is added.
                Payline payline = new Payline { Index = paylines.Count, Mask = new MachineMask(), DisabledMask = new MachineMask() };
                foreach (JToken row in line.Children())
                {
                    ReelMask reel = new ReelMask();
                    // True only at the listed row; a row outside 0 to VisibleSymbolsPerReel - 1
                    // leaves the reel all false.
                    reel.AddRange(Enumerable.Range(0, VisibleSymbolsPerReel).Select(r => r == (int)row));
                    payline.Mask.Add(reel);
                    ReelMask disabled = new ReelMask();
                    disabled.AddRange(Enumerable.Repeat(false, VisibleSymbolsPerReel));
                    payline.DisabledMask.Add(disabled);
                }
                paylines.Add(payline);
            }
            foreach (Payline payline in paylines)
            {
                List<Payline> bucket = paylines.FindAll(p => p.RowOnReel(0) == payline.RowOnReel(0));
                payline.BucketIndex = bucket.IndexOf(payline);
                payline.MaxBucketIndex = bucket.Count;
            }
            return paylines;
        }

        protected static List<Payout> ReadPayouts(JToken entries, List<Symbol> symbols, int lineCount)
        {
            List<Payout> payouts = new List<Payout>();
            foreach (JToken entry in entries.Children())
            {
                // A missing Type is an ordered line. UnorderedLine gets its own class, and any
                // other type, such as Scatter, a plain Payout.
                string type = (string)entry["Type"] ?? "OrderedLine";
                Payout payout = type == "UnorderedLine" ? new UnorderedLinePayout() : new Payout();
                payout.Symbol = FindSymbol(symbols, (string)entry["Symbol"]);
                payout.Type = type;
                payout.Count = (int)entry["Count"];
                payout.Amount = (double)entry["Amount"];
                // RewardType defaults to Credits; SlotMachine.AwardJackpots treats a jackpot tier
                // name here as a progressive win.
                payout.RewardType = (string)entry["RewardType"] ?? "Credits";
                payout.LineCount = lineCount;
                payouts.Add(payout);
            }
            return payouts;
        }
    }
}
