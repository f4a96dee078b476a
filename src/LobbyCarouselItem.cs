/*
 * Holds one parsed carousel entry: its type, display conditions, prefab name and extra key-value
 * data.
 */
using System.Collections.Generic;



public class LobbyCarouselItem
{
    public CarouselType CarouselType { get; set; }
    public List<Condition> Conditions { get; set; }
    public string CarouselPrefab { get; set; }
    public Dictionary<string, object> Data { get; set; }
}
