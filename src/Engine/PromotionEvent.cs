/*
 * Tracks a promotional event whose state is stored on the current user as resources and dates
 * named by the event Key plus the suffixes "_active", "_scheduled", "_StartDate" and "_EndDate".
 * Schedule sets the scheduled flag and adds the Key to the pending list. Activate sets the active
 * flag, moves the Key from the pending list to the active list, stores the time box and logs the
 * event with its modifiers. IsActive and HasBeenScheduled read the flags back as counts above
 * zero, and the static Expire sets both flags to zero by key alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    public class PromotionEvent : GameEvent
    {
        public PromotionEvent(string key, string imageURL, Color fontColor, string comingSoon, string notifTitle, string notifSubtitle, List<Condition> conditions, List<Modifier> modifiers, string targetedMachine = "", string buyActionPackage = "", Promotion promo = null, bool usesTopBar = false)
        : base(key, imageURL, fontColor, comingSoon, notifTitle, notifSubtitle, conditions, modifiers)
        {
            this.Promotion = promo;
            this.UsesTopBar = usesTopBar;
            TargetedMachine = targetedMachine;
            BuyActionPackage = buyActionPackage;
        }

        public Promotion Promotion { get; set; }

        public bool UsesTopBar { get; set; }

        public DateTime ScheduledStartDate { get; set; }

        public DateTime ScheduledEndDate { get; set; }

        public string TargetedMachine { get; set; }

        public string BuyActionPackage { get; set; }

        public void Activate()
        {
            UserManager.Instance.User.SetResource(Key + "_active", 1d);

            // The check stops a second Activate call from listing the same Key twice among active
            // events.
            if (!UserManager.Instance.User.ActivePromotionalEvents.Contains(Key))
            {
                UserManager.Instance.User.ActivePromotionalEvents.Add(Key);
            }

            // for pending events
            if (UserManager.Instance.User.ScheduledPromotionalEvents.Contains(Key))
            {
                UserManager.Instance.User.ScheduledPromotionalEvents.Remove(Key);
            }

            // SetTimeBox also sets the "_scheduled" flag to 1, so an event activated without
            // Schedule still reports HasBeenScheduled as true.
            SetTimeBox();

            // send the activation logging
            Dictionary<string, object> customData = new Dictionary<string, object>();
            customData["Key"] = Key;
            customData["ScheduledStartDate"] = ScheduledStartDate;
            customData["ScheduledEndDate"] = ScheduledEndDate;

            // Event modifiers and promotion modifiers are numbered separately from zero, so two of
            // each give EventModifier0, EventModifier1, PromotionModifier0 and PromotionModifier1.
            if (Modifiers != null)
            {
                for (int i = 0; i < Modifiers.Count; i++)
                {
                    customData["EventModifier" + i] = Modifiers[i].ToString();
                }
            }
            if (Promotion != null && Promotion.Modifiers != null)
            {
                for (int i = 0; i < Promotion.Modifiers.Count; i++)
                {
                    customData["PromotionModifier" + i] = Promotion.Modifiers[i].ToString();
                }
            }

            // Optional fields are logged only when they hold text, so their keys are absent for
            // events without them.
            if (!String.IsNullOrEmpty(BuyActionPackage))
            {
                customData["BuyActionPackage"] = BuyActionPackage;
            }

            if (!String.IsNullOrEmpty(TargetedMachine))
            {
                customData["TargetedMachine"] = TargetedMachine;
            }

            StatsManager.Instance.LogEvent("activatePromotionEvent", customData);
        }

        // This method is used for reloading the time-box if the time-box is expired but the promo is scheduled
        private void SetTimeBox()
        {
            UserManager.Instance.User.SetResource(Key + "_scheduled", 1d);

            //time box
            if (this.ScheduledStartDate != DateTime.MinValue && this.ScheduledEndDate != DateTime.MinValue)
            {
                UserManager.Instance.User.SetDate(Key + "_StartDate", ScheduledStartDate);
                UserManager.Instance.User.SetDate(Key + "_EndDate", ScheduledEndDate);
            }
        }

        public void Schedule()
        {
            UserManager.Instance.User.SetResource(Key + "_scheduled", 1d);
            // No Contains check is made here, so scheduling twice lists the Key twice; Activate's
            // List.Remove then takes out one occurrence.
            UserManager.Instance.User.ScheduledPromotionalEvents.Add(Key);

            //time box
            SetTimeBox();
        }

        public bool HasBeenScheduled()
        {
            Resource resource = UserManager.Instance.User.GetResource(Key + "_scheduled");
            // A null resource means the flag was never set, which counts as not scheduled.
            return resource != null && resource.Count > 0;
        }

        public virtual bool IsActive()
        {
            Resource resource = UserManager.Instance.User.GetResource(Key + "_active");

            return resource != null && resource.Count > 0;
        }

        public override DateTime GetNextStartDate()
        {
            // A date stored on the user takes precedence over the configured ScheduledStartDate.
            return UserManager.Instance.User.GetDate(Key + "_StartDate") ?? ScheduledStartDate;
        }


        /// <summary>
        /// Static so the stored date can be read for any event key without building the event.
        /// </summary>
        public static DateTime? GetStartDateByPromoEventKey(string key)
        {
            return UserManager.Instance.User.GetDate(key + "_StartDate");
        }

        public static DateTime? GetEndDateByPromoEventKey(string key)
        {
            return UserManager.Instance.User.GetDate(key + "_EndDate");
        }

        public DateTime? StartDate
        {
            get
            {
                return GetStartDateByPromoEventKey(Key);
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return GetEndDateByPromoEventKey(Key);
            }
        }

        /// <summary>
        /// Only the two flags are zeroed; the Key stays in the user's event lists and the stored
        /// dates remain.
        /// </summary>
        public static void Expire(string key)
        {
            UserManager.Instance.User.SetResource(key + "_active", 0d);
            UserManager.Instance.User.SetResource(key + "_scheduled", 0d);
        }
    }
}
