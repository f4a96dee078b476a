/*
 * Turns a raw list of carousel config entries into LobbyCarouselItem objects held by a lazily
 * created shared instance. Each call to ParseLobbyCarousel replaces the whole list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class LobbyCarouselManager
{
    protected static LobbyCarouselManager instance = null; // Singleton instance

    public LobbyCarouselManager()
    {
        LobbyCarouselItems = new List<LobbyCarouselItem>();
    }

    public static LobbyCarouselManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LobbyCarouselManager();
            }
            return instance;
        }
    }

    public List<LobbyCarouselItem> LobbyCarouselItems
    {
        get;
        private set;
    }


    public void ParseLobbyCarousel(List<object> lobbyCarouselData)
    {
        // When we parse a new set of data we totally replace the old one.
        LobbyCarouselItems = new List<LobbyCarouselItem>();

        // Each element must be a Dictionary<string, object> with a Type key; a wrong element type
        // or a missing Type throws outside the try and aborts the whole parse.
        foreach (Dictionary<string, object> itemData in lobbyCarouselData)
        {
            var lobbyCarouselItem = new LobbyCarouselItem();

            // Determine type
            string type = itemData["Type"] as string;
            try
            {
                // Unknown or null type names and missing Prefab or Data keys all throw here and
                // are caught, so that entry is skipped with the same log message. Conditions is
                // optional and defaults to an empty list, and Data is null when its value is not a
                // dictionary.
                CarouselType carouselType = (CarouselType)Enum.Parse(typeof(CarouselType), type);
                lobbyCarouselItem.CarouselType = carouselType;
                lobbyCarouselItem.Conditions = itemData.ContainsKey("Conditions")
                                                ? Condition.ParseConditions(itemData["Conditions"] as List<object>, string.Empty)
                                                : new List<Condition>();
                lobbyCarouselItem.CarouselPrefab = itemData["Prefab"] as string;
                lobbyCarouselItem.Data = itemData["Data"] as Dictionary<string, object>;
                LobbyCarouselItems.Add(lobbyCarouselItem);
            }
            catch (Exception e)
            {
                Debug.LogError(("Unknown LobbyCarousel type " + type + " found in config.txt. See CarouselType enum for valid entries. \n" + e.Message));
            }
        }
    }
}
