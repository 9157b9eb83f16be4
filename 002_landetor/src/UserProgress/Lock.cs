using System;
using System.Collections.Generic;
using landetor.Content;
using landetor.Game;

namespace landetor.UserProgress
{
    /// <summary>
    /// Unlock criteria of a location or quest. Every requirement that is set must be met (see
    /// UserProgressionData.IsUnlocked); empty lists, a zero level and unset references require
    /// nothing.
    /// </summary>
    [Serializable]
    public class Lock
    {
        public List<Location> requiredCompletedOnceLocations = new List<Location>();
        public List<Location> requiredCurrentlyCompletedLocations = new List<Location>();
        public int requiredHeroLevel;
        /// <summary>
        /// Only counts when positive and at least requiredHeroLevel.
        /// </summary>
        public int maxHeroLevel;
        public Quest unlockedByQuestCompleted;
        public Quest unlockedWhenQuestIsActive;
        /// <summary>
        /// Must be owned; it is not spent.
        /// </summary>
        public Item itemOwned;
        /// <summary>
        /// Spent (one) when the player opens the lock.
        /// </summary>
        public Item unlockedByItem;
        /// <summary>
        /// Makes the location a timed event, open only in the scheduler's slots.
        /// </summary>
        public Scheduler scheduler;

        /// <summary>
        /// An active lock is one the player opens by hand (ActiveLockMenu): it costs an item or
        /// is bound to a scheduler.
        /// </summary>
        public bool IsActiveLock()
        {
            return unlockedByItem != null || scheduler != null;
        }
    }
}
