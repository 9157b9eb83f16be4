using System.Collections.Generic;
using landetor.Game;
using landetor.UserProgress.Data;

namespace landetor.Content
{
    /// <summary>
    /// The A/B experiments of the universe. A player is in at most one group per experiment; the
    /// group is the debug override from the settings when one is set, otherwise the group saved in
    /// the player's experiment progression. An experiment the player is not assigned to has no
    /// effect.
    /// </summary>
    public class ExperimentConfiguration : SPScriptableObject
    {
        public List<Experiment> experiments = new List<Experiment>();

        /// <summary>
        /// The level that the player's assigned groups map the location to, or null when no
        /// assigned group maps it. The first mapping found, in experiment order, wins.
        /// </summary>
        internal static GameLogic.Level GetActiveMappedLevel(Location location)
        {
            foreach (ExperimentGroup group in GetActiveGroups())
            {
                foreach (ExperimentGroupTestData.LocationLevelMapping mapping in group.experimentGroupTestData.locationLevelMappings)
                {
                    if (mapping.location == location)
                    {
                        return mapping.level;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The item that the player's assigned groups map the item to, or null when no assigned
        /// group maps it.
        /// </summary>
        internal static Item GetActiveMappedItem(Item item)
        {
            foreach (ExperimentGroup group in GetActiveGroups())
            {
                foreach (ExperimentGroupTestData.LootItemMapping mapping in group.experimentGroupTestData.lootItemMappings)
                {
                    if (mapping.fromItem == item)
                    {
                        return mapping.toItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Empty until Globals has built the settings and the user progression, so content read
        /// before that (or without Globals, as in headless tools) uses no experiment.
        /// </summary>
        private static List<ExperimentGroup> GetActiveGroups()
        {
            var groups = new List<ExperimentGroup>();
            Globals globals = Globals.GetDontCreate();
            if (!globals || globals.globalData == null || globals.settings == null || globals.userProgression == null)
            {
                return groups;
            }

            Universe universe = globals.universe;
            if (!universe || !universe.experiments)
            {
                return groups;
            }

            UserProgressionData.ExperimentProgressionData progressionData = globals.userProgression.userProgressionData.experimentProgressionData;
            foreach (Experiment experiment in universe.experiments.experiments)
            {
                int groupIndex = -1;
                Settings.ExperimentsOverrides.ExperimentOverride experimentOverride = globals.settings.GetExperimentOverride(experiment.experimentId);
                if (experimentOverride != null)
                {
                    groupIndex = experimentOverride.groupIndex;
                }
                else
                {
                    string experimentId = experiment.experimentId.ToString();
                    foreach (UserProgressionData.ExperimentProgressionData.ExperimentData data in progressionData.experiments)
                    {
                        if (data.experimentId == experimentId)
                        {
                            groupIndex = data.groupIndex;
                            break;
                        }
                    }
                }

                if (groupIndex >= 0 && groupIndex < experiment.groups.Count && experiment.groups[groupIndex].experimentGroupTestData != null)
                {
                    groups.Add(experiment.groups[groupIndex]);
                }
            }

            return groups;
        }
    }
}
