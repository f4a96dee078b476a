/*
 * Builds one promotion queue from a config dictionary and picks which of its event keys run now or
 * are scheduled next. The constructor parses every setting once, and later calls only read the
 * resulting properties. ActiveEvents first checks IsActive, which combines the weekly time window
 * with the queue's conditions, then dispatches by queue type to an in-order or a random selection.
 * NextActiveEvents does the same for future slots. Selected events have ScheduledStartDate and
 * ScheduledEndDate written directly onto them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine;

public class PromotionEventQueue
{
	/// <summary>
	/// Maps lowercase StartDay names to DayOfWeek numbers (Sunday is 0) for date arithmetic; a name
	/// not listed here throws KeyNotFoundException wherever it is looked up.
	/// </summary>
	private static readonly Dictionary<string, int> DayOfWeekIndexMap = new Dictionary<string, int> {
		{"monday",      (int)DayOfWeek.Monday},
		{"tuesday",     (int)DayOfWeek.Tuesday},
		{"wednesday",   (int)DayOfWeek.Wednesday},
		{"thursday",    (int)DayOfWeek.Thursday},
		{"friday",      (int)DayOfWeek.Friday},
		{"saturday",    (int)DayOfWeek.Saturday},
		{"sunday",      (int)DayOfWeek.Sunday}
	};
	
	#region Setup and Getters
	
	/// <summary>
	/// Config is set first because every Parse method reads it; a missing QueueType, Priority,
	/// MaxConcurrent or Queue key throws here.
	/// </summary>
	public PromotionEventQueue(Dictionary<string, object> config)
	{
		Config = config;
		ParseQueueType();
		ParseQueueProperties();
		ParseQueueContent();
		ParseTimeRequirements();
		ParseConditionRequirements();
	}

	public string QueueName { get; protected set; }
	public List<string> Queue { get; protected set; }
	public QueueType Type { get; protected set; }
	public int Priority { get; protected set; }
	public List<string> StartDays { get; protected set; }
	public TimeSpan StartTime { get; protected set; }
	/// <summary>
	/// In minutes, as used with AddMinutes; 0 when absent, which makes InTimeWindow return true at
	/// any time.
	/// </summary>
	public int Duration { get; protected set; }
	public List<Condition> Conditions { get; protected set; }
	public int MaxConcurrent { get; protected set; }
	public Dictionary<string, object> Config { get; private set; }

	public bool IsActive {
		get { 
			if (!InTimeWindow()) return false;
			if (!Condition.AreConditionsValid(Conditions)) return false;
			return true;		
		}
		
	}

	public List<PromotionEvent> ActiveEvents(int max, List<PromotionEvent> active)
	{
		List<PromotionEvent> promoActivationList = new List<PromotionEvent>();
		
		if (!IsActive) return promoActivationList;

		int alreadyActiveCount = active.Where(s => Queue.Contains(s.Key)).Count();
		if (alreadyActiveCount >= MaxConcurrent) {
			return promoActivationList;
		}

		// Example: MaxConcurrent 3, one of this queue's keys already active and max 5 asks linear
		// or random selection for Math.Min(5, 3 - 1) = 2 events.
		if (Type == QueueType.LINEAR)
		{
			return ActiveLinearEvents(Math.Min(max, MaxConcurrent - alreadyActiveCount), active);
		}
		else if (Type == QueueType.CYCLIC)
		{
			return ActiveCyclicEvents(max);
		}
		else if (Type == QueueType.RANDOM)
		{
			return ActiveRandomEvents(Math.Min(max, MaxConcurrent - alreadyActiveCount), active);
		}

		throw new Exception("Type not supported!");
	}

	public List<PromotionEvent> NextActiveEvents(int max, List<PromotionEvent> scheduled)
	{
		if (Type == QueueType.LINEAR)
		{
			return NextActiveLinearEvents(max, scheduled);
		}
		if (Type == QueueType.CYCLIC)
		{
			return new List<PromotionEvent>();
		}
		else if (Type == QueueType.RANDOM)
		{
			return NextActiveRandomEvents(max, scheduled);
		}

		throw new Exception("Type not supported!");
	}
	
	/// <summary>
	/// Returns a date 1 to 7 days later that falls on day, keeping start's time of day. Example:
	/// start Wednesday (3) and day Monday (1) adds (1 - 3 + 7) % 7 = 5; if start is already a
	/// Monday, 7 is added, never 0.
	/// </summary>
	private static DateTime GetNextWeekday(DateTime start, int day) {
		if (start.DayOfWeek == (DayOfWeek)day) {
			//If today is the day they want, return today plus a week
			int addDays = (day - (int)start.DayOfWeek + 7);
			return start.AddDays(addDays);
		} else {
			// The (... + 7) % 7 ensures we end up with a value in the range [0, 6]
			int addDays = (day - (int)start.DayOfWeek + 7) % 7;
			return start.AddDays(addDays);
		}
	}
	
	#endregion

	#region Time Window Checking
	/// <summary>
	/// Places each start day in the current Sunday-based week at StartTime and tests the closed
	/// Duration-minute window, plus the same window one week earlier. Example: Saturday 23:00,
	/// Duration 120, now Sunday 00:30 misses this week's Saturday but falls in last week's, which
	/// ends Sunday 01:00. A nonzero Duration with no start days gives false.
	/// </summary>
	private bool InTimeWindow()
	{
		if (StartDays == null || Duration == 0) return true;
		DateTime now = DateTime.Now;
		
		foreach (var day in StartDays) {
			DateTime dayOfWeek = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek+DayOfWeekIndexMap[day]);
			DateTime dayOfWeekUpdated = new DateTime(dayOfWeek.Year, dayOfWeek.Month, dayOfWeek.Day, 0, 0, 0);
			DateTime startTime = dayOfWeekUpdated + StartTime;
			DateTime endTime = startTime.AddMinutes(Duration);
			if ((DateTime.Now >= startTime && DateTime.Now <= endTime) || (DateTime.Now >= startTime.AddDays(-7) && DateTime.Now <= endTime.AddDays(-7))) {
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Each day's start in this week is moved back a week if still ahead of now (unless Duration is
	/// 0), and the first, in StartDays order, that is no earlier than now minus Duration is
	/// returned. Example: Friday 18:00, Duration 240, now Friday 20:00 returns today 18:00. With no
	/// match it returns DateTime.MinValue when StartTime is zero and throws otherwise.
	/// </summary>
	public DateTime CurrentActiveEventStartDateTime() {
		DateTime now = DateTime.Now;
		
		foreach (var day in StartDays) {
			DateTime dayOfWeek = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek+DayOfWeekIndexMap[day]);
			DateTime dayOfWeekUpdated = new DateTime(dayOfWeek.Year, dayOfWeek.Month, dayOfWeek.Day, 0, 0, 0);
			DateTime startTime = dayOfWeekUpdated + StartTime;
			if (startTime > now && Duration != 0) {
				startTime = startTime.AddDays(-7);
			}
			DateTime endTime = startTime.AddMinutes(Duration);
			var approxLastEndTime = now.AddMinutes(-Duration);
			if (approxLastEndTime <= startTime) {
				return startTime;
			}
		}
		if (StartTime == TimeSpan.Zero) {
			return DateTime.MinValue;
		}
		throw new Exception("Cannot find ActiveQueue start time, and StartTime is specified");
	}
	
	#endregion
		
	#region ActiveEvents Calulation

	/// <summary>
	/// Linear queues reject keys in SeenPromotionalEvents and, when StartTime is set and a stored
	/// end date exists, events whose stored dates exclude now; other types reject keys in
	/// ActivePromotionalEvents. Both then require the event's own conditions.
	/// </summary>
	private bool IsValidActiveEvent(PromotionEvent promoEvent) {
		if (Type == QueueType.LINEAR) {
			if (UserManager.Instance.User.SeenPromotionalEvents.Contains(promoEvent.Key)) {
				return false;
			}
			if (StartTime != TimeSpan.Zero) {
				DateTime? endDate = PromotionEvent.GetEndDateByPromoEventKey(promoEvent.Key);
				DateTime? startDate = PromotionEvent.GetStartDateByPromoEventKey(promoEvent.Key);
				if (endDate.HasValue && endDate.HasValue) {
					if (startDate.HasValue && DateTime.Now < startDate.Value || endDate.HasValue && DateTime.Now > endDate.Value) {
						return false;
					}
				}
			}
			
			if (!Condition.AreConditionsValid(promoEvent.Conditions)) {
				return false;
			}

		} else {
			if (UserManager.Instance.User.ActivePromotionalEvents.Contains(promoEvent.Key)) {
				return false;
			}
			if (!Condition.AreConditionsValid(promoEvent.Conditions)) {
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Walks Queue in configured order, so earlier keys win, taking valid events not in active
	/// until max or MaxConcurrent picks are made. Each pick starts at
	/// CurrentActiveEventStartDateTime and ends Duration minutes later; a queue key with no
	/// matching event throws.
	/// </summary>
	private List<PromotionEvent> ActiveLinearEvents(int max, List<PromotionEvent> active)
	{
		int runningEvents = 0;
		List<PromotionEvent> promoActivationList = new List<PromotionEvent>();
		
		if (runningEvents == max || !IsActive) {
			return promoActivationList;
		}

		List<PromotionEvent> promotionEvents = GameEventManager.Instance.PromotionEvents.Where(s => Queue.Contains(s.Key)).ToList();
		
		foreach (string eventName in Queue)
		{
			PromotionEvent promoEvent = promotionEvents.Find(s => s.Key == eventName);
			if (promoEvent == null) {
				throw new Exception("promotional event is missing, name: " + eventName);
			}
			if (IsValidActiveEvent(promoEvent) && !active.Contains(promoEvent))
			{
				runningEvents++;
				promoEvent.ScheduledStartDate = CurrentActiveEventStartDateTime();
				promoEvent.ScheduledEndDate = promoEvent.ScheduledStartDate.AddMinutes(Duration);
				
				promoActivationList.Add(promoEvent);
				if (runningEvents == max || runningEvents == MaxConcurrent)
				{
					return promoActivationList;
				}
			}
		}
		
		return promoActivationList;
	}

	/// <summary>
	/// Queue events already in the user's ScheduledPromotionalEvents start the count, and at
	/// exactly MaxConcurrent or max nothing is added. Queue is then walked in order, adding valid
	/// events not in scheduled, the user's scheduled list or ActivePromotionEvents(true). Example:
	/// MaxConcurrent 2 with one key already scheduled adds at most one.
	/// </summary>
	private List<PromotionEvent> NextActiveLinearEvents(int max, List<PromotionEvent> scheduled)
	{
		int runningEvents = 0;
		List<PromotionEvent> promoActivationList = new List<PromotionEvent>();

		if (runningEvents == max) {
			return promoActivationList;
		}
		
		List<PromotionEvent> runningEvently = GameEventManager.Instance.ActivePromotionEvents(true);
		List<PromotionEvent> promotionEvents = GameEventManager.Instance.PromotionEvents.Where(s => Queue.Contains(s.Key)).ToList();
		List<PromotionEvent> promotionEventsAvailable = promotionEvents.Where(s => UserManager.Instance.User.ScheduledPromotionalEvents.Contains(s.Key)).ToList();
		
		if (promotionEventsAvailable.Count == MaxConcurrent || promotionEventsAvailable.Count == max) {
			return new List<PromotionEvent>();
		}
		runningEvents = promotionEventsAvailable.Count;
		
		foreach (string eventName in Queue)
		{
			PromotionEvent promoEvent = promotionEvents.Find(s => s.Key == eventName);
			if (IsValidActiveEvent(promoEvent) && 
				scheduled.Where(s => s.Key == promoEvent.Key).Count() == 0 && 
			    promotionEventsAvailable.Where(s => s.Key == promoEvent.Key).Count() == 0)
			{
				bool isFound = false;
				foreach (var run in runningEvently) {
					if (run.Key == promoEvent.Key) {
						isFound = true;
					}
				}
				
				if (!isFound && UserManager.Instance.User.ScheduledPromotionalEvents != null && !UserManager.Instance.User.ScheduledPromotionalEvents.Contains(promoEvent.Key)) {
					runningEvents++;
					//schedule the promotion
					SetEventStartDateTime(promoEvent);
					promoActivationList.Add(promoEvent);
				}
				if (runningEvents == max || runningEvents == MaxConcurrent)
				{
					return promoActivationList;
				}
			}
		}
		
		return promoActivationList;
	}
		
	/// <summary>
	/// Example: on a Friday, startDay "friday" with StartTime 18:00 gives next Friday 18:00 even if
	/// today's 18:00 is still ahead, since GetNextWeekday never returns today.
	/// </summary>
	private DateTime NextStartingDateTime(string startDay)
	{
	    DateTime currentDateTime = DateTime.Now;
		DateTime nextStartDateTime = GetNextWeekday(currentDateTime, DayOfWeekIndexMap[startDay]);
		
		// this line will set the time of the requestdate to 12:00 am
		DateTime beginNextStartDateTime = new DateTime(nextStartDateTime.Year, 
		                                               nextStartDateTime.Month, 
		                                               nextStartDateTime.Day, 0, 0, 0);
		DateTime startDateTime = beginNextStartDateTime + StartTime;
		return startDateTime;
	}

	/// <summary>
	/// Keeps the earliest next start across StartDays, but an existing ScheduledStartDate earlier
	/// than every candidate stays. Example: on a Wednesday with StartDays friday, monday and no
	/// prior date, Friday is set and Monday, being later, is ignored. A zero StartTime resets both
	/// dates to DateTime.MinValue.
	/// </summary>
	private void SetEventStartDateTime(PromotionEvent promoEvent) {
		DateTime currentDateTime = DateTime.Now;
		TimeSpan timeDiff =  currentDateTime - currentDateTime;
		
		foreach (var startDay in StartDays) {
			DateTime currentStartDateTime = NextStartingDateTime(startDay);

			TimeSpan newTimeDiff = currentStartDateTime - currentDateTime;
			
			if (promoEvent.ScheduledStartDate == DateTime.MinValue || currentStartDateTime < promoEvent.ScheduledStartDate) {
				promoEvent.ScheduledStartDate = currentStartDateTime;
				promoEvent.ScheduledEndDate = currentStartDateTime.AddMinutes(Duration);
			}
		}
		
		if (StartTime == TimeSpan.Zero) {
			promoEvent.ScheduledEndDate = DateTime.MinValue;
			promoEvent.ScheduledStartDate = DateTime.MinValue;
		}

	}

	
	private List<PromotionEvent> ActiveCyclicEvents(int max)
	{
		int runningEvents = 0;
		List<PromotionEvent> promoActivationList = new List<PromotionEvent>();

		return promoActivationList;
	}
	
    /// <summary>
    /// Draws keys without replacement from a copy of Queue; Random.Range(int, int) excludes its
    /// upper bound, so the index stays inside the copy. Drawing stops at max, MaxConcurrent or an
    /// empty copy, and picks are stamped like linear ones.
    /// </summary>
    private List<PromotionEvent> ActiveRandomEvents(int max, List<PromotionEvent> active)
	{
		int runningEvents = 0;
		List<PromotionEvent> promoActivationList = new List<PromotionEvent>();

		if (runningEvents == max)
		{
			return promoActivationList;
		}
		
		List<PromotionEvent> promotionEvents = GameEventManager.Instance.PromotionEvents.Where(s => Queue.Contains(s.Key)).ToList();
		
		List<string> queueCopy = new List<string>(Queue);
		while (runningEvents < max && runningEvents < MaxConcurrent && queueCopy.Count > 0)
		{
			int randomIndex = UnityEngine.Random.Range(0, queueCopy.Count);
			string eventName = queueCopy[randomIndex];
			// Remove drops only the first match, so a key listed twice in Queue can be drawn
			// twice.
			queueCopy.Remove(eventName);
			PromotionEvent promoEvent = promotionEvents.Where(s => s.Key == eventName).FirstOrDefault();
			if (promoEvent != null)
			{
				if(IsValidActiveEvent(promoEvent) || active.Where(s => s.Key == eventName).Count() != 0)
				{
					runningEvents++;
					
					promoEvent.ScheduledStartDate = CurrentActiveEventStartDateTime();
					promoEvent.ScheduledEndDate = promoEvent.ScheduledStartDate.AddMinutes(Duration);

					promoActivationList.Add(promoEvent);
				}
			} else {
				throw new Exception("PromoEvents does not contain eventName random selection: " + eventName);
			}
		}
		
		return promoActivationList;
	}

	/// <summary>
	/// When this queue's events already in the user's scheduled list number exactly MaxConcurrent
	/// or max, that list itself is returned; otherwise they start the count and random draws fill
	/// the rest, skipping keys in scheduled and stamping each pick via SetEventStartDateTime.
	/// </summary>
	private List<PromotionEvent> NextActiveRandomEvents(int max, List<PromotionEvent> scheduled)
	{
		int runningEvents = 0;
		List<PromotionEvent> promoActivationList = new List<PromotionEvent>();
		if (runningEvents == max)
		{
			return promoActivationList;
		}
		
		List<PromotionEvent> promotionEvents = GameEventManager.Instance.PromotionEvents.Where(s => Queue.Contains(s.Key) && !scheduled.Contains(s)).ToList();
		List<PromotionEvent> promotionEventsAvailable = promotionEvents.Where(s => UserManager.Instance.User.ScheduledPromotionalEvents.Contains(s.Key)).ToList();

		if (promotionEventsAvailable.Count == MaxConcurrent || promotionEventsAvailable.Count == max) {
			return promotionEventsAvailable;
		}
		runningEvents = promotionEventsAvailable.Count;
		
		List<string> queueCopy = new List<string>(Queue);
		while (runningEvents < max && runningEvents < MaxConcurrent && queueCopy.Count > 0)
		{
			int randomIndex = UnityEngine.Random.Range(0, queueCopy.Count);
			string eventName = queueCopy[randomIndex];
			queueCopy.Remove(eventName);
			PromotionEvent promoEvent = GameEventManager.Instance.PromotionEvents.Where(s => s.Key == eventName).FirstOrDefault();
			if (promoEvent != null)
			{
				if(IsValidActiveEvent(promoEvent) && scheduled.Where(s => s.Key == promoEvent.Key).Count() == 0)
				{
					runningEvents++;
					
					SetEventStartDateTime(promoEvent);
	
					promoActivationList.Add(promoEvent);
				}
			} else {
				throw new Exception("PromoEvents does not contain eventName random selection: " + eventName);
			}
		}
		
		return promoActivationList;
	}
	#endregion

	#region Parsing Configuration
	
	/// <summary>
	/// Case-insensitive; "cyclic" and "cyclical" both give CYCLIC, and any other value throws.
	/// </summary>
	private void ParseQueueType()
	{
		string queueType = Config["QueueType"] as string;
		if (queueType.ToLower() == "linear")
		{
			Type = QueueType.LINEAR;
		}
		else if (queueType.ToLower() == "cyclic" || queueType.ToLower() == "cyclical")
		{
			Type = QueueType.CYCLIC;
		}
		else if (queueType.ToLower() == "random")
		{
			Type = QueueType.RANDOM;
		}
		else
		{
			throw new Exception("Queue Type not found");
		}
	}
	
	private void ParseQueueProperties()
	{
		Priority = Convert.ToInt32(Config["Priority"]);
		MaxConcurrent = Convert.ToInt32(Config["MaxConcurrent"]);
	}

	/// <summary>
	/// This order is the precedence order for linear selection; non-string entries become null.
	/// </summary>
	private void ParseQueueContent()
	{
		var transformed = new List<string>();
		var lobbyQueue = Config["Queue"] as List<object>;
		foreach (var promoEvent in lobbyQueue)
		{
			transformed.Add(promoEvent as string);
		}
		Queue = transformed;
	}

	/// <summary>
	/// Day names are lowercased to match DayOfWeekIndexMap. Only StartTime's time of day is kept:
	/// "18:30" becomes a TimeSpan of 18 hours 30 minutes.
	/// </summary>
	private void ParseTimeRequirements()
	{
		var transformed = new List<string>();
		if (Config.ContainsKey("StartDay"))
		{
			var timers = Config["StartDay"] as List<object>;
			foreach (var time in timers)
			{
				string interval = time as string;
				transformed.Add(interval.ToLower());
			}
		}
		
		StartDays = transformed;
		
		if (Config.ContainsKey("StartTime"))
		{
			string startTime = Config["StartTime"] as string;
			DateTime parsed = DateTime.Parse(startTime);
			DateTime stripped = new DateTime(parsed.Year, parsed.Month, parsed.Day, 0, 0, 0);
			TimeSpan diff = parsed - stripped;
			StartTime = diff;
		}
		if (Config.ContainsKey("Duration"))
		{
			Duration = Convert.ToInt32(Config["Duration"]);
		}
		else
		{
			Duration = 0;
		}
	}

	/// <summary>
	/// Without a Conditions key the list is empty, not null.
	/// </summary>
	private void ParseConditionRequirements()
	{
		//Condition validation
		List<Condition> conditions = Config.ContainsKey("Conditions") ?
		Condition.ParseConditions(Config["Conditions"] as List<object>, string.Empty) : new List<Condition>();
		
		Conditions = conditions;
	}
	
	#endregion
}
