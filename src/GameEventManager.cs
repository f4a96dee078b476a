/*
 * Lazily created singleton that stores plain game events and promotion events and answers which
 * modifiers apply to a machine right now. Promotion queries go through ActivePromotionEvents. It
 * caches the queue manager's active list for 60 seconds, keeps the timestamp on the current user,
 * and calls Activate on each freshly fetched event. The per-machine lookups scan each active
 * promotion event's own modifiers and its Promotion's modifiers. Plain events are judged by their
 * conditions for current and future eligibility, and those checks also drive the remaining-time
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine;

public class GameEventManager
{
    /// <summary>
    /// Refresh job: ThreadFunction only fetches the active list, and OnFinished stores it in the
    /// cache, activates each event and stamps the cache time, so those side effects happen only
    /// when the job finishes.
    /// </summary>
    public class UpdateEvents : ThreadedJob
    {
        private GameEventManager Instance;
        private List<PromotionEvent> LastActivated;
        private DateTime LastStart;

        public UpdateEvents(GameEventManager instance)
        {
            Instance = instance;
            // Starting as done lets UpdateActiveEvents launch the first run.
            IsDone = true;
        }

        protected override void ThreadFunction()
        {
            IsDone = false;
            LastStart = DateTime.Now;
            LastActivated = Instance.UncachedActivePromotionEvents();
        }

        protected override void OnFinished()
        {
            DateTime now = DateTime.Now;
            TimeSpan d = now - LastStart;
            Debug.Log("ActivePromotionEvents: end: " + DateTime.Now + " end not cached, total: " + d);

            // Cache, activation and timestamp are set together, so ActivePromotionEvents treats
            // this list as fresh for the next 60 seconds.
            Instance.CachedActivePromotionEvents = LastActivated;
            LastActivated.ForEach(s => s.Activate());
            UserManager.Instance.User.SetDate("ActivePromotionCached", DateTime.Now);
            IsDone = true;
        }
    }

    /// <summary>
    /// Backing field for Instance, created on first access.
    /// </summary>
    protected static GameEventManager instance = null;
    
    public Dictionary<string, Texture2D> GameEventImages = new Dictionary<string, Texture2D>();
    
    /// <summary>
    /// Maps a machine name to the key of the promotion event whose FeatureAndReleaseMachine lists
    /// it; a later event listing the same machine overwrites the entry.
    /// </summary>
    public Dictionary<string, string> MachineUnlockToEventDict = new Dictionary<string, string>();
    
    private List<PromotionEvent> CachedActivePromotionEvents;
    
    /// <summary>
    /// Seconds a cached active-event list stays fresh, measured from the user's
    /// ActivePromotionCached date.
    /// </summary>
    private const double ACTIVE_EVENT_CACHE_TTL = 60;
    
    private double CachedTimeActivePromotionEvents;
    
    private UpdateEvents EventUpdateJob;
    
    public GameEventManager()
    {
        Events = new List<GameEvent>();
        PromotionEvents = new List<PromotionEvent>();
        PromotionQueueManager = new PromotionEventQueueManager();
        this.EventUpdateJob = new UpdateEvents(this);
    }
    
    public static GameEventManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameEventManager();
            }

            return instance;
        }
    }

    public List<GameEvent> Events { get; private set; }
    public List<PromotionEvent> PromotionEvents { get; private set; }

    public PromotionEventQueueManager PromotionQueueManager { get; set; }

    public void ResetEvents()
    {
        // Replaces only the plain events; promotion events and the machine-to-event map are kept.
        Events = new List<GameEvent>();
    }

    public void AddQueue(PromotionEventQueue queue)
    {
        this.PromotionQueueManager.Queues.Add(queue);
    }

    public void AddEvent(GameEvent e)
    {
        // Promotion events go to their own list and register their feature machines in
        // MachineUnlockToEventDict; every other event goes to Events.
        if (e is PromotionEvent)
        {
            PromotionEvents.Add(e as PromotionEvent);
            if ((e as PromotionEvent).Modifiers != null && (e as PromotionEvent).Modifiers.Count > 0)
            {
                foreach (Modifier mod in (e as PromotionEvent).Modifiers)
                {
                    if (mod is FeatureAndReleaseMachine)
                    {
                        foreach (String s in (mod as FeatureAndReleaseMachine).Machines)
                        {
                            MachineUnlockToEventDict[s] = e.Key;
                        }
                    }
                }
            }
        }
        else
        {
            Events.Add(e);
        }
    }
    
    public GameEvent GetEvent(string key)
    {
        // Promotion events are searched first, so a plain event with the same key is returned only
        // when no promotion event has it; the result is null when neither list has the key.
        GameEvent evt = PromotionEvents.FirstOrDefault(p => p.Key == key);
        if (evt == null)
        {
            evt = Events.FirstOrDefault(p => p.Key == key);
        }

        return evt;
    }
    
    public float GetActiveModifierForMachine(string machine)
    {
        List<PromotionEvent> events = ActivePromotionEvents();
        float modifierPercent = 0f;
        bool first = true;
        // Sums ModifierPercent of every matching RTPKnobModifier across all active events. The
        // Promotion's knobs are added once, at the first modifier of the first event that has any.
        // Example: event knobs of 5 and 3 plus a promotion knob of 2 give 10.
        foreach (PromotionEvent promotionEvent in events)
        {
            
            foreach (Modifier mod in promotionEvent.Modifiers)
            {
                if (mod is RTPKnobModifier)
                {
                    RTPKnobModifier bonus = mod as RTPKnobModifier;
                    if (bonus.AllMachines || bonus.Machines.Contains(machine))
                    {
                        modifierPercent += bonus.ModifierPercent;
                    }
                }

                if (first)
                {
                    first = false;
                    foreach (Modifier promoMod in promotionEvent.Promotion.Modifiers)
                    {
                        if (promoMod is RTPKnobModifier)
                        {
                            RTPKnobModifier promoBonus = promoMod as RTPKnobModifier;
                            if (promoBonus.AllMachines || promoBonus.Machines.Contains(machine))
                            {
                                modifierPercent += promoBonus.ModifierPercent;
                            }
                        }
                    }
                }
            }
        }

        return modifierPercent;
    }

    public BaseBonusFeatureModifier GetActiveBonusMachineEvent(string machine, bool isPrimaryMachine = true)
    {
        List<PromotionEvent> events = ActivePromotionEvents();
        BaseBonusFeatureModifier featureMachineEvent = null;
        bool first = true;
        // Returns the first match in scan order. featureMachineEvent stays null, so the guard
        // below is always true and the event's Promotion modifiers are checked after each of its
        // own modifiers. An event with no modifiers of its own never has its Promotion checked.
        // The result is null when nothing matches.
        foreach (PromotionEvent promotionEvent in events)
        {
            foreach (Modifier mod in promotionEvent.Modifiers)
            {
                if (mod is BaseBonusFeatureModifier)
                {
                    BaseBonusFeatureModifier bonus = mod as BaseBonusFeatureModifier;
                    if (bonus.AllMachines || bonus.Machines.Contains(machine))
                    {
                        if (bonus.IsSubMachineValid(isPrimaryMachine))
                        {
                            return bonus;
                        }
                    }
                }

                if (first || featureMachineEvent == null)
                {
                    first = false;
                    foreach (Modifier promoMod in promotionEvent.Promotion.Modifiers)
                    {
                        if (promoMod is BaseBonusFeatureModifier)
                        {
                            BaseBonusFeatureModifier promoBonus = promoMod as BaseBonusFeatureModifier;
                            if (promoBonus.AllMachines || promoBonus.Machines.Contains(machine))
                            {
                                if (promoBonus.IsSubMachineValid(isPrimaryMachine))
                                {
                                    return promoBonus;
                                }
                            }
                        }
                    }
                }
            }
        }

        return featureMachineEvent;
    }

    public FeatureBetModifier GetFeatureBetModifier(string machine)
    {
        List<PromotionEvent> events = ActivePromotionEvents();
        FeatureBetModifier featureBetModifier = null;
        bool first = true;
        // Same scan order as GetActiveBonusMachineEvent but without the sub-machine check: the
        // first FeatureBetModifier naming the machine, or all machines, wins.
        foreach (PromotionEvent promotionEvent in events)
        {
            foreach (Modifier mod in promotionEvent.Modifiers)
            {
                if (mod is FeatureBetModifier)
                {
                    FeatureBetModifier bonus = mod as FeatureBetModifier;
                    if (bonus.AllMachines || bonus.Machines.Contains(machine))
                    {
                        return bonus;
                    }
                }

                if (first || featureBetModifier == null)
                {
                    first = false;
                    foreach (Modifier promoMod in promotionEvent.Promotion.Modifiers)
                    {
                        if (promoMod is FeatureBetModifier)
                        {
                            FeatureBetModifier promoBonus = promoMod as FeatureBetModifier;
                            if (promoBonus.AllMachines || promoBonus.Machines.Contains(machine))
                            {
                                return promoBonus;
                            }
                        }
                    }
                }
            }
        }

        return featureBetModifier;
    }

    public double GetFeatureBetPercent(string machine)
    {
        FeatureBetModifier bonus = GetFeatureBetModifier(machine);
        // Zero when no feature bet modifier applies to the machine.
        return bonus == null ? 0 : bonus.FeatureBetPercent;
    }

    public double GetQualifyingBet(string machine)
    {
        FeatureBetModifier bonus = GetFeatureBetModifier(machine);
        // Zero when no feature bet modifier applies to the machine.
        return bonus == null ? 0 : bonus.MinQualifyingBet;
    }

    public PromotionEvent GetPromotionEventUsingTopBar()
    {
        // Reads the queue manager's active list directly, bypassing the cache and Activate calls;
        // gives the first event using the top bar, or null.
        return PromotionQueueManager.ActiveEvents.Where(s => s.UsesTopBar).FirstOrDefault();
    }
    
    public List<PromotionEvent> ActivePromotionEvents(bool useCachedCopy = true)
    {
        var start = DateTime.Now;
        // The cache timestamp lives on the user, so with no user an empty list is returned and
        // nothing is cached.
        if (UserManager.Instance.User == null)
        {
            return new List<PromotionEvent>();
        }

        DateTime? cached = UserManager.Instance.User.GetDate("ActivePromotionCached");
        // Refetch when no timestamp is stored, when the caller asks for a fresh copy, or when
        // nothing is cached in memory yet.
        if (!cached.HasValue || !useCachedCopy || this.CachedActivePromotionEvents == null)
        {
            // Stamped before fetching, so the 60 seconds count from the start of this fetch.
            UserManager.Instance.User.SetDate("ActivePromotionCached", DateTime.Now);
            var events = UncachedActivePromotionEvents();
            events.ForEach(s => s.Activate());
            this.CachedActivePromotionEvents = events;
            var now = DateTime.Now;
            TimeSpan d = now - start;
            Debug.Log("ActivePromotionEvents: end: " + DateTime.Now + " end not cached, total: " + d);

            return events;
        }

        DateTime lastCache = cached.Value;
        // Example: stamped 59 seconds ago returns the cached list, while stamped 61 seconds ago
        // falls through to a refetch.
        if (cached.Value.AddSeconds(ACTIVE_EVENT_CACHE_TTL) > DateTime.Now)
        {
            return CachedActivePromotionEvents;
        }

        var end2 = DateTime.Now;
        TimeSpan d2 = end2 - start;
        // Expired cache: restamp, refetch and activate, the same as the first branch.
        UserManager.Instance.User.SetDate("ActivePromotionCached", DateTime.Now);
        var events2 = UncachedActivePromotionEvents();
        events2.ForEach(s => s.Activate());
        this.CachedActivePromotionEvents = events2;
        Debug.Log("ActivePromotionEvents: end: " + DateTime.Now + " end not cached, total: " + d2);
        return events2;
    }
    
    private void UpdateActiveEvents()
    {
        // Starts the refresh only when the previous run has reported done, so a second run is not
        // started while one is in progress.
        if (this.EventUpdateJob.IsDone)
        {
            this.EventUpdateJob.Start();
        }
    }
    
    private List<PromotionEvent> UncachedActivePromotionEvents()
    {
        // Which events count as active is decided by the queue manager; caching and activation are
        // left to the callers.
        List<PromotionEvent> result = this.PromotionQueueManager.ActiveEvents;
        return result;
    }
    
    public List<PromotionEvent> NextScheduledPromotionEvents
    {
        get
        {
            var result = this.PromotionQueueManager.NextScheduledEvents;
            // Every read of this property calls Schedule on each returned event.
            result.ForEach(s => s.Schedule());
            return result;
        }
    }

    public GameEvent ActiveEvent
    {
        get
        {
            // First eligible plain event in insertion order, or null; promotion events are not
            // considered.
            foreach (GameEvent e in Events)
            {
                if (IsEligible(e))
                {
                    return e;
                }
            }

            return null;
        }
    }
    
    public GameEvent NextEvent
    {
        get
        {
            // First plain event that WillBeEligible accepts, in insertion order, or null.
            foreach (GameEvent e in Events)
            {
                if (WillBeEligible(e))
                {
                    return e;
                }
            }

            return null;
        }
    }
    
    public string FormatRemainingTime(GameEvent ev)
    {
        if (!IsEligible(ev))
        {
            return "N/A";
        }

        TimeSpan t = CalculateTimeRemaining(ev);
        // Events with no date range, or whose end has passed, give an empty string; ineligible
        // ones already returned "N/A".
        if (t.TotalSeconds <= 0)
        {
            return string.Empty;
        }

        // Examples: 2 days 5 hours gives "2 Days Remaining"; 1.5 days gives "1 Day Remaining";
        // exactly one day fails this test and shows "24:00:00 Remaining".
        if (t.TotalDays > 1)
        {
            double days = Math.Floor(t.TotalDays);
            string word = days == 1 ? "Day" : "Days";
            return string.Format("{0} {1} Remaining", days, word);
        }

        if (t.TotalHours > 1)
        {
            // Example: 3 h 4 m 5 s gives "3:04:05 Remaining".
            return string.Format("{0}:{1:00}:{2:00} Remaining", (int) Math.Floor(t.TotalHours), t.Minutes, t.Seconds);
        }

        // Under an hour, and also exactly one hour, which shows as "60:00 Remaining"; 45 m 7 s
        // gives "45:07 Remaining".
        return string.Format("{0:00}:{1:00} Remaining", (int) Math.Floor(t.TotalMinutes), t.Seconds);
    }
    
    public TimeSpan CalculateTimeRemaining(GameEvent ev)
    {
        if (!IsEligible(ev))
        {
            return TimeSpan.Zero;
        }

        // Only the first DateRangeCondition sets the end; an eligible event without one reports
        // zero.
        var dateRange = ev.Conditions.OfType<DateRangeCondition>().FirstOrDefault();
        if (dateRange == null)
        {
            return TimeSpan.Zero;
        }

        return dateRange.EndDate - DateTime.Now;
    }
    
    public bool IsEligible(GameEvent ev)
    {
        // Eligibility is whatever Condition.AreConditionsValid decides for the event's condition
        // list.
        if (!Condition.AreConditionsValid(ev.Conditions))
        {
            return false;
        }

        return true;
    }
    
    public bool WillBeEligible(GameEvent ev)
    {
        // Future eligibility: each non-date condition must hold now, each date range must start
        // after now, and each day-of-week condition must be false today. Example: an event with
        // only a date range starting tomorrow returns true, and one already started returns false.
        // An event with no conditions returns true.
        foreach (Condition condition in ev.Conditions)
        {
            if (!(condition is DateRangeCondition) && !(condition is DayOfTheWeekCondition))
            {
                if (!condition.IsValid())
                {
                    return false;
                }
            }
            else if (condition is DateRangeCondition)
            {
                DateRangeCondition dateRangeCondition = condition as DateRangeCondition;
                if (dateRangeCondition.StartDate <= DateTime.Now)
                {
                    return false;
                }
            }
            else if (condition is DayOfTheWeekCondition)
            {
                DayOfTheWeekCondition dayOfTheWeekCondition = condition as DayOfTheWeekCondition;

                if (dayOfTheWeekCondition.IsValid())
                {
                    return false;
                }
            }
        }

        return true;
    }
}
