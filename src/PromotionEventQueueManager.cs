/*
 * Works out which promotion events a user should see now and which come next, from the user's
 * active and scheduled event keys, the event list from GameEventManager and a set of
 * condition-gated, priority-ranked queues. Both ActiveEvents and NextScheduledEvents first run
 * ExpireEvents, which purges keys with no matching event, removes duplicates and moves finished
 * events to the user's seen list. Each getter then starts from the user's own keys and tops up
 * from the queues in descending priority, passing the remaining capacity and the list built so
 * far. ActiveEvents also changes user state: scheduled events whose window has begun are taken out
 * of the scheduled list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine;

/// <summary>
/// MaxRunningEvents is not set here, so it starts at 0 until a caller assigns it.
/// </summary>
public class PromotionEventQueueManager
{
	public PromotionEventQueueManager() {
		Reset();
	}
	
	public int MaxRunningEvents { get; set; }
	public List<PromotionEventQueue> Queues { get; set; }
	
	public void Reset() {
		Queues = new List<PromotionEventQueue>();
	}

	#region Calulate Active Events
	/// <summary>
	/// Keeps only queues whose Conditions pass, highest Priority first; OrderByDescending is
	/// stable, so tied queues keep their order in Queues.
	/// </summary>
	public List<PromotionEventQueue> PrioritySortedValidQueues {
		get {
			List<PromotionEventQueue> empty = new List<PromotionEventQueue>();
			List<PromotionEventQueue> validEventsQueues = new List<PromotionEventQueue>(); 
			foreach (var queue in Queues) {
				if (Condition.AreConditionsValid(queue.Conditions)) {
					validEventsQueues.Add(queue);
				}
			}

			if (validEventsQueues != null && validEventsQueues.Count() > 0) {
				return  validEventsQueues.OrderByDescending(o => o.Priority).ToList();
			}

			return empty;
		}

	}	

	/// <summary>
	/// User-owned events are added before the cap is applied, so maxLeft can go below zero.
	/// Example: MaxRunningEvents 3 and four active keys gives maxLeft -1.
	/// </summary>
	public List<PromotionEvent> ActiveEvents
	{
		get
		{
			List<PromotionEvent> promoActivationList = new List<PromotionEvent>();
			
			if (UserManager.Instance.User == null) {
				return promoActivationList;
			} 
			int maxLeft = MaxRunningEvents;
			
			// ExpireEvents reads the user's lists without a null check, so it must run after the
			// User test. After it, both lists are non-null and hold no duplicates.
			ExpireEvents();

			if (UserManager.Instance.User.ActivePromotionalEvents != null) {
				foreach(string activeEvent in UserManager.Instance.User.ActivePromotionalEvents) {
					foreach (var gameEvent in GameEventManager.Instance.PromotionEvents) {
						// The Where test stops an event from being added twice when more than one
						// entry in PromotionEvents has the same key.
						if(gameEvent.Key == activeEvent && promoActivationList.Where(s => s.Key == activeEvent).Count() == 0) {
							promoActivationList.Add(gameEvent);
							maxLeft--;
						}
					}
				}
								
			}
			List<string> passedConditions = new List<string>();
			
			if (UserManager.Instance.User.ScheduledPromotionalEvents != null) {
				foreach (string scheduledEvent in UserManager.Instance.User.ScheduledPromotionalEvents) {
					foreach (var gameEvent in GameEventManager.Instance.PromotionEvents) {
						if(gameEvent.Key == scheduledEvent) {
							// This window uses the event's own StartDate and EndDate, while
							// ExpireEvents uses the end date from GetEndDateByPromoEventKey.
							if (gameEvent.StartDate <= DateTime.Now) {
								if (gameEvent.EndDate >= DateTime.Now) {
									if (promoActivationList.Where(s => s.Key == scheduledEvent).Count() == 0) {
										promoActivationList.Add(gameEvent);
										maxLeft--;
									}
									// The key is recorded even when the event was already in the
									// list from the active keys, so it still leaves the scheduled
									// list.
									passedConditions.Add(gameEvent.Key);
								}
							}
						}
					}
				}
			}		
			
			// Removal waits until the loop ends because changing a List during foreach throws.
			foreach (string pass in passedConditions) {
				UserManager.Instance.User.ScheduledPromotionalEvents.Remove(pass);
			}
			
			List<PromotionEventQueue> sortedQueues = PrioritySortedValidQueues.ToList();
			foreach (PromotionEventQueue queue in sortedQueues)
			{
				var activeEvents = queue.ActiveEvents(maxLeft, promoActivationList);
				promoActivationList.AddRange(activeEvents);
				// The cap is checked before maxLeft is reduced by this queue's events. Example:
				// Max 3, one active event gives maxLeft 2; a queue that returns two events makes
				// Count 3, so the method returns.
				if (promoActivationList.Count == MaxRunningEvents || maxLeft <= 0)
				{
					return promoActivationList;
				}

				maxLeft -= activeEvents.Count;
			}
			
			return promoActivationList;
		}
	}
	

	#endregion
	
	#region Calulate Next Scheduled Events
	
	public List<PromotionEvent> NextScheduledEvents
	{
		get
		{
			if (UserManager.Instance.User == null) {
				return new List<PromotionEvent>();
			}
			ExpireEvents();
			List<PromotionEvent> nextScheduledEvents = new List<PromotionEvent>();
			int currentlyScheduled = 0;
			
			if (UserManager.Instance.User.ScheduledPromotionalEvents != null) {
				currentlyScheduled = UserManager.Instance.User.ScheduledPromotionalEvents.Count;
				foreach(string key in UserManager.Instance.User.ScheduledPromotionalEvents) {
					// PurgeInvalidEvents has already dropped scheduled keys with no matching
					// event, so FirstOrDefault finds one here unless PromotionEvents changes in
					// between.
					PromotionEvent existingEvent = GameEventManager.Instance.PromotionEvents.Where(s => s.Key == key).FirstOrDefault();
					nextScheduledEvents.Add(existingEvent);
				}
			}
			
			
			// Scheduled events use up capacity first. Example: Max 3 with one scheduled key leaves
			// 2 for the queues.
			int maxLeft = MaxRunningEvents - currentlyScheduled;
			
			foreach (PromotionEventQueue queue in PrioritySortedValidQueues)
			{
				
				// The check runs before each queue, so a full or negative capacity returns without
				// asking any queue.
				if (nextScheduledEvents.Count == MaxRunningEvents || maxLeft <= 0)
				{
					return nextScheduledEvents;
				}
				
				var activeEvents = queue.NextActiveEvents(maxLeft, nextScheduledEvents);
				nextScheduledEvents.AddRange(activeEvents);
				maxLeft -= activeEvents.Count;
			}
			
			return nextScheduledEvents;
			
		}

	}
	
	#endregion

	#region Update Schedule Events
	/// <summary>
	/// A key missing from PromotionEvents, whether scheduled or active, is removed from the
	/// scheduled list and passed to PromotionEvent.Expire.
	/// </summary>
	private void PurgeInvalidEvents() {
		if (UserManager.Instance.User == null) return;
		List<string> toRemove = new List<string>();
		if (UserManager.Instance.User.ScheduledPromotionalEvents != null) {
			foreach (var scheduledKey in UserManager.Instance.User.ScheduledPromotionalEvents) {
				int foundActiveCount  = GameEventManager.Instance.PromotionEvents.Where(s => s.Key == scheduledKey).Count();
				if (foundActiveCount == 0) {
					toRemove.Add(scheduledKey);
				}
			}
		}
		if (UserManager.Instance.User.ActivePromotionalEvents != null) {
			foreach (var activeKey in UserManager.Instance.User.ActivePromotionalEvents) {
				int foundActiveCount  = GameEventManager.Instance.PromotionEvents.Where(s => s.Key == activeKey).Count();
				if (foundActiveCount == 0) {
					toRemove.Add(activeKey);
				}
			}
		}
		
		foreach (string remove in toRemove) {
			UserManager.Instance.User.ScheduledPromotionalEvents.Remove(remove);
            PromotionEvent.Expire(remove);
        }
		
		// Distinct keeps the first occurrence of each key in its original order; nothing is
		// sorted. A null list becomes an empty one.
		List<string> uniqueSortedSchduledEvents = (UserManager.Instance.User.ScheduledPromotionalEvents ?? new List<string>()).Distinct().ToList();
        List<string> uniqueSortedActiveEvents = (UserManager.Instance.User.ActivePromotionalEvents ?? new List<string>()).Distinct().ToList();
        UserManager.Instance.User.ActivePromotionalEvents = uniqueSortedActiveEvents;		
		UserManager.Instance.User.ScheduledPromotionalEvents = uniqueSortedSchduledEvents;
	}

	/// <summary>
	/// An event with StartDate equal to DateTime.MinValue has no start time and depends on its
	/// conditions, so it expires as soon as they fail. Any other event expires once its stored end
	/// date has passed.
	/// </summary>
	public void ExpireEvents() {
		PurgeInvalidEvents();
		
		List<string> toRemove = new List<string>();
		foreach (string scheduledKey in UserManager.Instance.User.ScheduledPromotionalEvents) {
			DateTime? dBEndDate = PromotionEvent.GetEndDateByPromoEventKey(scheduledKey);
			PromotionEvent promoEvent = GameEventManager.Instance.PromotionEvents.Where(s => s.Key == scheduledKey).FirstOrDefault();
			//if this event's start date is min and the conditions have not been met, then expire it 
			if (promoEvent != null && promoEvent.StartDate == DateTime.MinValue && !Condition.AreConditionsValid(promoEvent.Conditions)) {
				UserManager.Instance.User.SeenPromotionalEvents.Add(scheduledKey);
				toRemove.Add(scheduledKey);
			} else {
				if (promoEvent != null && dBEndDate != null && dBEndDate.HasValue) {
					if (DateTime.Now >= dBEndDate.Value) {
						if (promoEvent.StartDate != null) {
							UserManager.Instance.User.SeenPromotionalEvents.Add(scheduledKey);
							toRemove.Add(scheduledKey);
						}
					}
				}
			}
		}
		// Expired keys are taken out after the loop to avoid changing the list while it is
		// enumerated.
		foreach (string remove in toRemove) {
			UserManager.Instance.User.ScheduledPromotionalEvents.Remove(remove);
            PromotionEvent.Expire(remove);
        }
		
		toRemove = new List<string>();
		// Active keys follow the same rules as scheduled ones and are removed from the active
		// list.
		foreach (string activeKey in UserManager.Instance.User.ActivePromotionalEvents) {
			DateTime? dBEndDate = PromotionEvent.GetEndDateByPromoEventKey(activeKey);
			PromotionEvent promoEvent = GameEventManager.Instance.PromotionEvents.Where(s => s.Key == activeKey).FirstOrDefault();

			//if this event start date is min and the conditions have not been met, then expire it
			if (promoEvent != null && promoEvent.StartDate == DateTime.MinValue && !Condition.AreConditionsValid(promoEvent.Conditions)) {
				UserManager.Instance.User.SeenPromotionalEvents.Add(activeKey);
				toRemove.Add(activeKey);
			} else {
				if (promoEvent != null && dBEndDate != null && dBEndDate.HasValue) {
					if (DateTime.Now >= dBEndDate.Value) {
						if (promoEvent.StartDate != null) {
							UserManager.Instance.User.SeenPromotionalEvents.Add(activeKey);
							toRemove.Add(activeKey);
						}
					}
				}
			}
		}
		foreach (string remove in toRemove) {
			UserManager.Instance.User.ActivePromotionalEvents.Remove(remove);
            PromotionEvent.Expire(remove);
        }
	}

	#endregion
}
