using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Engine
{
    // The user's buffs on the machines, saved with the User. A buff is granted with TurnsRemaining = TotalTurns and loses a turn
    // on each spin of its machine and bet resource; at 0 that spin was its last, and the next spin takes it away.
    // A null bet resource in a query stands for any.
    public class BuffManager
    {
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<Buff> ActiveBuffs { get; set; } = new List<Buff>();

        public void AddBuff(string machineName, string betResource, Buff buff)
        {
            buff.MachineName = machineName;
            buff.BetResource = betResource;
            buff.TurnsRemaining = buff.TotalTurns;
            ActiveBuffs.Add(buff);
        }

        public List<Buff> GetValidActiveBuffs(string machineName, string betResource)
        {
            return ActiveBuffs.Where(b => IsFor(b, machineName, betResource) && b.TurnsRemaining >= 0).ToList();
        }

        public LockedReelBuff[] GetLockedReels(string machineName, string betResource)
        {
            return GetValidActiveBuffs(machineName, betResource).OfType<LockedReelBuff>().ToArray();
        }

        // A melting wild still on the reels; its last spin (no turn left) counts only when asked.
        public bool HasActiveMeltingWild(string machineName, string betResource, bool includeLastTurn)
        {
            return GetValidActiveBuffs(machineName, betResource).Any(b => b is MeltingStickySymbolBuff && (includeLastTurn || b.TurnsRemaining > 0));
        }

        // A spin of the machine: the buffs that had no turn left go, the others lose one.
        public void Tick(string machineName, string betResource)
        {
            ActiveBuffs.RemoveAll(b => IsFor(b, machineName, betResource) && b.TurnsRemaining <= 0);
            foreach (Buff buff in GetValidActiveBuffs(machineName, betResource))
            {
                buff.TurnsRemaining--;
            }
        }

        public void ClearBuffs(string machineName, string betResource)
        {
            ActiveBuffs.RemoveAll(b => IsFor(b, machineName, betResource));
        }

        private static bool IsFor(Buff buff, string machineName, string betResource)
        {
            return buff.MachineName == machineName && (betResource == null || buff.BetResource == betResource);
        }
    }
}
