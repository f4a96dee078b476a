/*
 * Holds one achievement's config and tracks its progress through ordered sub-quests. The current
 * quest is the first one not yet collected for the user. Update advances that quest and raises
 * completion or past-half progress events. UpdateSortValue turns the current quest's progress into
 * a sort key. Above50 makes the progress event fire at most once until a completion resets it.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Achievement
    {
        public event Action<Achievement> OnQuestComplete;
        public event Action<Achievement> OnQuestProgress;

        public string Set { get; set; }
        public List<Quest> SubQuests { get; set; }
        public double SortOrder { get; set; }

        public bool Above50 { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public int Group { get; set; }
        public int Count { get; set; }
        public double CreditReward { get; set; }

        public string GetResourceKey()
        {
            return Set;
        }

        /// <summary>
        /// For example, Set "Water" and Title "First" give "Water_First_Completed", the resource
        /// key AchievementDialog checks for completion.
        /// </summary>
        public string GetCompletionKey()
        {
            return Set + "_" + Title + "_Completed";
        }

        /// <summary>
        /// Returns null when every sub-quest is collected or the list is empty.
        /// </summary>
        public Quest CurrentQuest(User user)
        {
            Quest selected = null;
            for(int i = 0; i < SubQuests.Count; i++)
            {
                if(!SubQuests[i].IsCollected(user))
                {
                    selected = SubQuests[i];
                    break;
                }
            }


            //this happens if this achievement set is complete.
            return selected;
        }

        /// <summary>
        /// An empty SubQuests list counts as complete.
        /// </summary>
        public bool IsComplete(User user)
        {
            foreach (var sq in SubQuests)
            {
                if (!sq.IsCollected(user))
                {
                    return false;
                }
            }

            return true;
        }

        public void Update(User user)
        {
            bool nearCompletion = false;
            var cq = CurrentQuest(user);
            if(cq != null)
            {
                // If quest is complete
                if(cq.Update(user, out nearCompletion))
                {
                    if (OnQuestComplete != null)
                    {
                        OnQuestComplete(this);
                    }
                    if (Above50)
                    {
                        Above50 = false;
                    }
				}
				else if (nearCompletion && !Above50)
				{
				    // Above 50%
				    Above50 = true;
                    // AllOrNothing quests still set the flag but raise no progress event.
                    if ((cq.AllOrNothing == false) && OnQuestProgress != null)
                    {
                        OnQuestProgress(this);
                    }
                }
            }
        }

        public void UpdateSortValue(User user)
        {
            // no more quests, set sort order to highest value -> do not sort it
            var quest = CurrentQuest(user);
            if (quest != null)
            {
                // Inverse the ratio so that 0 progress ends up on top
                double ratio = user.GetResource(quest.TrackedResource).Count / quest.ResourceTarget;
                // Progress is inverted: ratio 0 gives 2000, ratio 0.25 gives 1750, and ratio 1
                // gives 1000.
                SortOrder = ((1 - ratio) * 1000) + 1000;
            }
            else
            {
                // 10000 is above anything the formula gives while ratio stays between 0 and 1, so
                // finished achievements sort after in-progress ones.
                SortOrder = 1000 * 10;
            }
        }


    }
}
