/*
 * Turns a live-settings album dictionary into an album with its card collections, then draws
 * random cards and settles the album reward. ParseConfig validates the top-level keys and fills
 * the fields in a fixed order, ending with the collections and the card-type lookup built from
 * them. RandomlySelectRocketCard draws a type from the weight ranges and then a card of that type
 * uniformly, while CanDropRocketCardForBet rolls against the rate of the bet's range. Reward state
 * lives in user flags.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
 * These classes are the client representation of the config data sent to us by our live settings service.
 * If the config data changes be sure to update these classes.
 */

// This is the semantic equivalent to the Album data we're fed from our live settings service.
public class RocketCardAlbum {

    public string Name { get; private set; }
    public long CompletionBonus { get; private set; }
    public Dictionary<Range<int>, int> TypeWeights { get; private set; }
    public Dictionary<Range<int>, int> DropRates { get; private set; }
    public List<RocketCardCollection> Collections { get; private set; }

    public Dictionary<int, List<RocketCardModel>> TypeMap { get; private set; }

    /// <summary>
    /// Returns null when a required key is missing; only key presence is checked, not value types,
    /// so a wrong value shows up later in the parse steps.
    /// </summary>
    public RocketCardAlbum ParseConfig(Dictionary<string, object> config) {
        if (!ValidateConfig(config)) {
            return null;
        }
        ParseLiterals(config);
        ParseTypeWeights(config);
        ParseDropRates(config);
        ParseCollections(config);
        return this;
    }

    public RocketCardModel RandomlySelectRocketCard() {
        // Draws 0 to 999, as Unity's integer Random.Range excludes the upper bound; the
        // type-weight spans should cover this range, because First throws when no range contains
        // the roll.
        int typeSelectionRand = UnityEngine.Random.Range(0, 1000);
        
        int randomCardType = TypeWeights.Where(tw => tw.Key.ContainsValue(typeSelectionRand))
            .Select(tw => tw.Value)
            .First();
        return TypeMap[randomCardType][UnityEngine.Random.Range(0, TypeMap[randomCardType].Count)];
    }

    public bool CanDropRocketCardForBet(int bet) {
        // Takes the rate of the first range containing the bet and succeeds when a 0 to 999 roll
        // is at or below it, so a rate of 50 gives 51 chances in 1000.
        return UnityEngine.Random.Range(0, 1000) <= DropRates.Where(dr => dr.Key.ContainsValue(bet))
            .Select(dr => dr.Value)
            .First();
    }

    public bool HasUserCollected(User user) {
        return Collections.All(c => c.HasUserCollected(user));
    }

    public bool HasUserCollectedReward(User user) {
        return user.HasFlag(GenerateAlbumKey());
    }

    public void CollectReward(User user) {
        user.UpdateResource(new Resource() {
            Name = "Credits", 
            Count = CompletionBonus
        });
        user.SetFlag(GenerateAlbumKey());
        
        StatsManager.Instance.LogEvent("RocketCardAlbumRewardRedeemed", new Dictionary<string, object>() {
            { "Album", Name }
        });
        
        // The last argument is true only when the user's IsFeatured resource count is exactly 1.
        user.Stats.TrackInflow("RocketCard_AlbumCompleted_" + Name, CompletionBonus, user.GetResource("IsFeatured").Count == 1);
    }

    private string GenerateAlbumKey() {
        // The key depends only on Name, so two albums with the same name share one reward flag.
        return "AlbumRewardCollected_" + Name;
    }

    #region Helper methods

    private void ParseLiterals(Dictionary<string, object> config) {
        Name = config["Name"] as string;
        CompletionBonus = Convert.ToInt64(config["CompletionBonus"]);
    }

    /// <summary>
    /// Each entry maps a card type (the key) to a width (the value) and gets the next back-to-back
    /// span: with {"3": 700, "5": 300}, type 3 gets 0 to 699 and type 5 gets 700 to 999, in the
    /// dictionary's enumeration order.
    /// </summary>
    private void ParseTypeWeights(Dictionary<string, object> config) {
        int i = 0;

        TypeWeights = new Dictionary<Range<int>, int>();
        foreach (var tw in config["TypeWeights"] as Dictionary<string, object>) {
            int j = i + Convert.ToInt32(tw.Value) - 1;
            TypeWeights.Add(new Range<int>(i, j), Convert.ToInt32(tw.Key));
            i = j + 1;
        }
    }

    private void ParseDropRates(Dictionary<string, object> config) {
        // A missing Min or Max falls back to Int32.MinValue or Int32.MaxValue, leaving that side
        // of the bet range open.
        DropRates = (config["DropRates"] as List<object>).ToDictionary(
            dr => new Range<int>(getMinAsInt(dr as Dictionary<string, object>), getMaxAsInt(dr as Dictionary<string, object>)), // Key
            dr => Convert.ToInt32((dr as Dictionary<string, object>)["Rate"])                                                   // Value
        );
    }

    private void ParseCollections(Dictionary<string, object> config) {
        Collections = (config["Collections"] as List<object>).Select((c, i) => {
            return new RocketCardCollection(this).ParseConfig(i, c as Dictionary<string, object>);
        }).ToList();
        // Must follow the collection parse, since the type map is built from the parsed cards.
        GenerateTypeMap();
    }

    /// <summary>
    /// Groups every card of every collection under its Type in collection then card order;
    /// RandomlySelectRocketCard indexes these lists.
    /// </summary>
    private void GenerateTypeMap() {
        TypeMap = new Dictionary<int, List<RocketCardModel>>();
        foreach (var c in Collections) {
            foreach (var rc in c.Cards) {
                if (!TypeMap.ContainsKey(rc.Type)) {
                    TypeMap[rc.Type] = new List<RocketCardModel>();
                }
                TypeMap[rc.Type].Add(rc);
            }
        }
    }


    private static bool ValidateConfig(Dictionary<string, object> config) {
        return config != null
            && config.ContainsKey("Name")
            && config.ContainsKey("CompletionBonus")
            && config.ContainsKey("TypeWeights")
            && config.ContainsKey("DropRates")
            && config.ContainsKey("Collections");
    }

    private static int getMinAsInt(Dictionary<string, object> config) {
        return config.ContainsKey("Min") ? Convert.ToInt32(config["Min"]) : Int32.MinValue;
    }

    private static int getMaxAsInt(Dictionary<string, object> config) {
        return config.ContainsKey("Max") ? Convert.ToInt32(config["Max"]) : Int32.MaxValue;
    }
    #endregion
}
