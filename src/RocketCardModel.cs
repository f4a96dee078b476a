/*
 * Holds one card's configuration within its collection and tracks ownership as a per-user resource
 * counter. The counter's key combines the card index, the collection index and the URL-escaped
 * album name. ParseConfig fills the fields from a config dictionary before the model is used.
 */
using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class RocketCardModel {
    public RocketCardModel(RocketCardCollection collection) {
        Collection = collection;
    }

    public RocketCardCollection Collection { get; private set; }

    public string Name { get; private set; }

    public string ImageName { get; private set; }

    public int Type { get; private set; }

    public int Index { get; private set; }

    /// <summary>
    /// Returns null and leaves the fields unset when Name, ImageName or Type is missing.
    /// Convert.ToInt32 accepts Type whatever numeric type the parser produced.
    /// </summary>
    public RocketCardModel ParseConfig(int index, Dictionary<string, object> config) {
        if (!ValidateConfig(config)) {
            return null;
        }

        Name = config["Name"] as string;
        ImageName = config["ImageName"] as string;
        Type = Convert.ToInt32(config["Type"]);
        Index = index;

        return this;
    }

    public void UserCollect(User user) {
        UserUpdate(user, 1);
        StatsManager.Instance.LogEvent("RocketCardGrant", new Dictionary<string, object> {
                { "Name", Name },
                { "Rarity", Type }
            });
    }

    public void UserRemove(User user) {
        UserUpdate(user, -1);
    }

    public bool HasUserCollected(User user) {
        return user.GetResource(GenerateResourceKey()).Count > 0;
    }

    private void UserUpdate(User user, int count) {
        user.UpdateResource(new Resource {
                Name = GenerateResourceKey(),
                Count = count
            });
    }

    /// <summary>
    /// Card 2 in collection 0 of album "Space" gives the key "2_0_Space".
    /// </summary>
    private string GenerateResourceKey() {
        return Index + "_" + Collection.Index + "_" + WWW.EscapeURL(Collection.Album.Name);
    }

    private static bool ValidateConfig(Dictionary<string, object> config) {
        return config != null &&
            config.ContainsKey("Name") &&
            config.ContainsKey("ImageName") &&
            config.ContainsKey("Type");
    }
}
