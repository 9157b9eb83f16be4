using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Loot;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Content
{
    /// <summary>
    /// Designer asset for a quest: when it can start (unlock criteria and start location), what
    /// must be done (objectives), where it is claimed (end location) and what it gives.
    /// </summary>
    public class Quest : SPScriptableObject
    {
        public string id;
        public string displayName;
        [TextArea]
        public string description;
        [TextArea]
        public string completionText;
        public QuestCategory category;
        /// <summary>
        /// Dev quests only show when dev quests are enabled in the settings.
        /// </summary>
        public bool devOnly;

        public Lock unlockCriteria = new Lock();
        public QuestStart startCriteria = new QuestStart();
        public QuestEnd end = new QuestEnd();
        public List<QuestObjective> objectives = new List<QuestObjective>();
        public QuestReward reward = new QuestReward();

        /// <summary>
        /// Falls back to the asset name when no display name key is set.
        /// </summary>
        public string GetDisplayName()
        {
            return LocalizationUtil.GetString(string.IsNullOrEmpty(displayName) ? name : displayName);
        }

        public string GetDescription()
        {
            return string.IsNullOrEmpty(description) ? string.Empty : LocalizationUtil.GetString(description);
        }

        /// <summary>
        /// Null when the quest is claimed anywhere rather than at a location.
        /// </summary>
        public Location GetClaimLocation()
        {
            return end != null ? end.location : null;
        }

        public bool IsDailyQuest()
        {
            return category == QuestCategory.Daily;
        }

        /// <summary>
        /// The main quests are the story quests.
        /// </summary>
        public bool IsStoryQuest()
        {
            return category == QuestCategory.Main;
        }
    }
}
