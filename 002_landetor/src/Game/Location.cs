using System;
using landetor.Content;
using landetor.Game.Loot;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Game
{
    /// <summary>
    /// Designer asset for a place on the world map (or in a dungeon): the level played there,
    /// how it unlocks, when it shows and what happens after it is completed.
    /// </summary>
    public class Location : SPScriptableObject
    {
        // WARNING! The enums below are serialized by ordinal in the content data: the ordinals
        // must not change.
        public enum EncounterType
        {
            Normal = 0,
            Elite = 1,
            Bonus = 2,
            Bounty = 3
        }

        public enum Visibility
        {
            AlwaysShow = 0,
            /// <summary>
            /// Shown once every location leading here (the area starters) is reached and the
            /// story quest claimed here, if any, is started.
            /// </summary>
            ShowWhenAreaReached = 1,
            ShowWhenReached = 2
        }

        public enum AfterCompleteState
        {
            /// <summary>
            /// Stays startable after completion; StartAgain names the same state.
            /// </summary>
            Available = 0,
            StartAgain = Available,
            Locked = 1,
            Hidden = 2
        }

        /// <summary>
        /// Run-time cache kept on the asset, not content: the location's last resolved state.
        /// </summary>
        public class LocationWrapper
        {
            public LocationStateResolver.LocationState locationState;
        }

        public string id;
        public string displayName;
        public string locationMarkerId;
        /// <summary>
        /// States are resolved in ascending order.
        /// </summary>
        public int order;
        public bool dev;

        /// <summary>
        /// Null for a location without a battle, such as a dungeon entrance or a bounty board.
        /// </summary>
        public GameLogic.Level level;
        public EncounterType encounterType;
        public Visibility visibility;
        public AfterCompleteState afterCompleteState;
        public Lock unlockCriteria = new Lock();

        [Header("Play")]
        public bool startRequiresOnline;
        public bool baseDifficultyFollowsPlayerLevel;
        public bool forceAllUnitsUnlocked;
        public bool crusade;

        [Header("Dungeon")]
        public bool isDungeonEntrance;
        public bool completeOnCompletingLocations;
        public bool resetLocationsOnComplete;
        public bool pug;

        [Header("Map")]
        public bool hidePathToThisLocation;

        [NonSerialized]
        public LocationWrapper locationWrapper = new LocationWrapper();

        /// <summary>
        /// Timed events are the locations whose lock has a scheduler.
        /// </summary>
        public bool IsTimedEvent
        {
            get { return unlockCriteria != null && unlockCriteria.scheduler != null; }
        }

        /// <summary>
        /// Empty when no display name key is set; callers then show the level's name.
        /// </summary>
        public string GetDisplayName()
        {
            return string.IsNullOrEmpty(displayName) ? string.Empty : LocalizationUtil.GetString(displayName);
        }

        /// <summary>
        /// The level played here: the one an experiment group the player is in maps this location
        /// to, otherwise the location's own level.
        /// </summary>
        public GameLogic.Level GetExperimentLevel()
        {
            GameLogic.Level experimentLevel = ExperimentConfiguration.GetActiveMappedLevel(this);
            return experimentLevel != null ? experimentLevel : level;
        }

        /// <summary>
        /// The difficulty indexes the level's encounters. 0 without a level or encounter.
        /// </summary>
        public int GetEnergyCost(int difficulty)
        {
            GameLogic.Level experimentLevel = GetExperimentLevel();
            return experimentLevel != null ? experimentLevel.GetEnergyCost(difficulty) : 0;
        }

        /// <summary>
        /// Null without a level or without an encounter at the difficulty.
        /// </summary>
        public EncounterReward GetReward(Difficulty difficulty)
        {
            GameLogic.Level experimentLevel = GetExperimentLevel();
            return experimentLevel != null ? experimentLevel.GetReward((int)difficulty) : null;
        }

        public int GetDifficultyLevel(Difficulty difficulty, Universe universe, int crusadeTier, int playerLevel)
        {
            return GetExperimentLevel().GetDifficultyLevel(difficulty, universe, crusadeTier, playerLevel, crusade, baseDifficultyFollowsPlayerLevel);
        }

        public int GetEncounterPower(Difficulty difficulty, Universe universe, int crusadeTier, int playerLevel)
        {
            return GetExperimentLevel().GetEncounterPower(GetDifficultyLevel(difficulty, universe, crusadeTier, playerLevel));
        }

        /// <summary>
        /// True when completing the given location is one of this location's unlock requirements.
        /// </summary>
        public bool IsUnlockedBy(string locationId)
        {
            if (unlockCriteria == null)
            {
                return false;
            }

            foreach (Location required in unlockCriteria.requiredCompletedOnceLocations)
            {
                if (required != null && required.id == locationId)
                {
                    return true;
                }
            }

            foreach (Location required in unlockCriteria.requiredCurrentlyCompletedLocations)
            {
                if (required != null && required.id == locationId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when a dungeon entrance leads here through the unlock requirements.
        /// </summary>
        public bool IsLocationInDungeon()
        {
            return LocationDatabase.FindClosestEntrance(this) != null;
        }
    }
}
