/*
 * Holds one collection of an album, parsed from its config dictionary and linked back to that
 * album, and tracks completion across its cards. ParseConfig validates four keys, reads the
 * literals and builds one card model per entry, passing its list position as index. CollectReward
 * credits the bonus, sets the flag that HasUserCollectedReward checks and logs the redemption.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RocketCardCollection {

    public RocketCardCollection(RocketCardAlbum album) {
        Album = album;
    }

    // The album the collection is in
    public RocketCardAlbum Album { get; private set; }

    // The collection's index within its album
    public int Index { get; private set; }

    // The collection's name
    public string Name { get; private set; }

    // The bonus reward for completing this collection
    public long CompletionBonus { get; private set; }

    // The identifier for the collection's image asset
    public string ImageName { get; private set; }

    // The cards that belong to this collection
    public List<RocketCardModel> Cards { get; private set; }

    /// <summary>
    /// Returns null when a key is missing, leaving the fields unset; the index is this collection's
    /// position in the album's list.
    /// </summary>
    public RocketCardCollection ParseConfig(int index, Dictionary<string, object> config) {
        if (!ValidateConfig(config)) {
            return null;
        }

        Index = index;
        Name = config["Name"] as string;
        // The config key here is CompletionReward, unlike the album's CompletionBonus key.
        CompletionBonus = Convert.ToInt64(config["CompletionReward"]);
        ImageName = config["ImageName"] as string;
        Cards = (config["Cards"] as List<object>).Select((c, i) => {
            return new RocketCardModel(this).ParseConfig(i, c as Dictionary<string, object>);
        }).ToList();
        return this;
    }

    public bool HasUserCollected(User user) {
        return Cards.All(c => c.HasUserCollected(user));
    }

    public bool HasUserCollectedReward(User user) {
        return user.HasFlag(GenerateCollectionKey());
    }

    public void CollectReward(User user) {
        user.UpdateResource(new Resource() {
            Name = "Credits",
            Count = CompletionBonus
        });
        user.SetFlag(GenerateCollectionKey());

        StatsManager.Instance.LogEvent("RocketCardCollectionRewardRedeemed", new Dictionary<string, object>() {
            { "Collection", Name },
            { "Album", Album.Name },
        });

        user.Stats.TrackInflow(
            "RocketCard_CollectionCompleted_" + Album.Name + "_" + Index,
            CompletionBonus,
            user.GetResource("IsFeatured").Count == 1);
    }

    private string GenerateCollectionKey() {
        // Keyed by album name and list position, so reordering collections in the config moves
        // earned flags onto different collections.
        return "CollectionRewardCollected_" + Album.Name + "_" + Index;
    }

    private static bool ValidateConfig(Dictionary<string, object> config) {
        return config != null
            && config.ContainsKey("Name")
            && config.ContainsKey("CompletionReward")
            && config.ContainsKey("ImageName")
            && config.ContainsKey("Cards");
    }
}
