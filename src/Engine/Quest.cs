/*
 * Tracks a one-time quest on a user resource, marking completion with a flag resource whose key
 * holds the tracked name and the target.
 */
namespace Engine
{
    public class Quest
    {
        public string TrackedResource { get; set; }
        public double ResourceTarget { get; set; }
        public bool AllOrNothing { get; set; }

        /// <summary>
        /// For example, resource Spins with target 50 gives Spins_50_Collected.
        /// </summary>
        private string CompletionKey
        {
            get { return TrackedResource + "_" + ResourceTarget + "_Collected"; }
        }

        public bool IsCollected(User user)
        {
            return user.Resources.ContainsKey(CompletionKey);
        }

        public bool Update(User user, out bool nearCompletion)
        {
            double progress = user.GetResource(TrackedResource).Count;
            // This is set even after collection; with target 50, a progress of 25 counts as near.
            nearCompletion = progress >= ResourceTarget * 0.5;
            if (IsCollected(user) || progress < ResourceTarget)
            {
                return false;
            }
            // Returns true only on the update that first reaches the target, because later calls
            // find the flag.
            user.SetResource(CompletionKey, 1);
            return true;
        }
    }
}
