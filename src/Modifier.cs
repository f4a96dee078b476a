/*
 * Base type for event modifiers, plus static helpers that collect the modifiers in force and build
 * modifiers from parsed config. ActiveModifiers joins the current plain event's modifiers with the
 * active promotion events' modifiers, and the typed getters filter that list. ParseModifiers maps
 * each config entry's Type string to a concrete subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine;

public class Modifier
{
    public static List<Modifier> ActiveModifiers
    {
        get
        {
            // A new list on each call, so callers can change it without touching the events;
            // plain-event modifiers come first, so GetFirstActive prefers them.
            List<Modifier> modifiers = GameEventManager.Instance.ActiveEvent != null
                ? new List<Modifier>(GameEventManager.Instance.ActiveEvent.Modifiers)
                : new List<Modifier>();
            
            List<PromotionEvent> events = GameEventManager.Instance.ActivePromotionEvents();
            if (events != null && events.Count > 0)
            {
                var i = 0;
                foreach (PromotionEvent evt in events)
                {
                    // Only the first promotion event adds its Promotion's modifiers, placed before
                    // that event's own; later events add only their own. Example: events A and B
                    // give plain-event mods, A.Promotion mods, A mods, then B mods.
                    if (i == 0 && evt.Promotion != null && evt.Promotion.Modifiers != null)
                    {
                        modifiers.AddRange(evt.Promotion.Modifiers);
                    }
                    
                    if (evt.Modifiers != null)
                    {
                        modifiers.AddRange(evt.Modifiers);
                    }

                    i++;
                }
            }

            return modifiers;
        }
    }

    public static T GetFirstActive<T>() where T : Modifier
    {
        // ConfigManager's intervention XP modifier takes precedence over any event BonusXP
        // whenever it is set.
        if (typeof(T) == typeof(BonusXPModifier) && ConfigManager.Instance.InterventionXP != null)
        {
            return ConfigManager.Instance.InterventionXP as T;
        }

        // The order of ActiveModifiers decides which one is returned; null when none of type T is
        // active.
        return ActiveModifiers.OfType<T>().FirstOrDefault();
    }

    public static List<T> GetAllActive<T>() where T : Modifier
    {
        return ActiveModifiers.OfType<T>().ToList();
    }

    public static List<Modifier> ParseModifiers(List<object> config, Dictionary<string, object> parentConfig)
    {
        List<Modifier> modifiers = new List<Modifier>();
        foreach (object obj in config)
        {
            // Each entry is a dictionary whose Type picks the subclass. The keys that type reads
            // must be present, because the dictionary indexer throws on a missing key. The
            // exceptions are UseDefaultDialog, CooldownMultiplier and CreditsMultiplier, which are
            // checked first.
            Dictionary<string, object> entry = obj as Dictionary<string, object>;
            string type = entry["Type"] as string;
            switch (type)
            {
                case "BonusXP":
                    // BonusXP and UnlockMachines take a comma-separated machine string, while the
                    // other machine-based types take a list.
                    modifiers.Add(new BonusXPModifier(entry["Machines"] as string,
                        Convert.ToDouble(entry["XPMultiplier"])));
                    break;
                case "UnlockMachines":
                    modifiers.Add(new UnlockMachinesModifier(entry["Machines"] as string));
                    break;
                case "PurchaseDialog":
                    modifiers.Add(new PurchaseDialogModifier(entry["Action"] as string));
                    break;
                case "FeatureAndReleaseMachine":
                    modifiers.Add(new FeatureAndReleaseMachine(entry["Machines"] as List<object>,
                        entry["LobbyCard"] as string));
                    break;
                case "RTPKnob":
                    modifiers.Add(new RTPKnobModifier(entry["Machines"] as List<object>,
                        (float) Convert.ToDouble(entry["ModifierPercent"])));
                    break;
                case "FeatureBetModifier":
                    modifiers.Add(new FeatureBetModifier(entry["Machines"] as List<object>, entry["BonusType"] as string,
                        Convert.ToDouble(entry["FeatureBetPercent"]), Convert.ToDouble(entry["QualifyingBet"])));
                    break;
                case "MatchXPickBonus":
                    modifiers.Add(new MatchXBonusFeatureModifier(entry["Machines"] as List<object>,
                        entry["FeatureName"] as string, Convert.ToInt32(entry["MatchesRequired"]),
                        Convert.ToDouble(entry["DropRate"]),
                        Convert.ToDouble(entry["HitRate"]), entry["CollectionName"] as string,
                        entry["Results"] as List<object>));
                    break;
                case "Watermark":
                    modifiers.Add(new WatermarkBonusFeatureModifier(entry["Machines"] as List<object>,
                        entry["SubMachines"] as List<object>, entry["Offset"] as List<object>,
                        entry["FeatureName"] as string, entry["sfx"] as List<object>,
                        Convert.ToDouble(entry["DropRate"]),
                        Convert.ToDouble(entry["HitRate"]), Convert.ToDouble(entry["TeaseRate"]),
                        Convert.ToDouble(entry["WatermarkPercent"]), entry["CollectionName"] as string,
                        entry["Results"] as List<object>));
                    break;
                case "StartSale":
                    modifiers.Add(new StartSaleModifier(entry["SaleName"] as string, entry["LobbyCard"] as string,
                        entry["SalePagePromo"] as string,
                        entry.ContainsKey("UseDefaultDialog") ? Convert.ToBoolean(entry["UseDefaultDialog"]) : false,
                        parentConfig["Name"] as string));
                    break;
                case "HourlyBonus":
                    modifiers.Add(new HourlyBonusModifier(
                        entry.ContainsKey("CooldownMultiplier") ? Convert.ToDouble(entry["CooldownMultiplier"]) : 1.0,
                        entry.ContainsKey("CreditsMultiplier") ? Convert.ToDouble(entry["CreditsMultiplier"]) : 1.0
                    ));
                    break;
                default:
                    // Unknown types are logged and skipped, so the rest of the list still parses.
                    Debug.LogError("Type not recognized: " + entry["Type"]);
                    break;
            }
        }

        return modifiers;
    }
}
