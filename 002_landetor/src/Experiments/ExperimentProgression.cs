using landetor.Client.Services;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress.Data;
using TeltaRex.Core.Logging;

namespace landetor.Experiments
{
    /// <summary>
    /// Puts the player into the groups of the universe's A/B experiments. A group the player is
    /// already in, from this client or from the server's player state, is kept; the server is
    /// told once the client has seen it. An experiment that the client may assign is assigned here
    /// by the groups' weights and sent to the server. A debug override in the settings wins over
    /// both and is sent as a cheat assignment, so the server rewards the same group.
    /// Group 0 is the one used when the player is in no group.
    /// </summary>
    public class ExperimentProgression
    {
        private readonly ExperimentConfiguration experimentConfiguration;
        private readonly UserProgressionData userProgressionData;
        private readonly GameServices gameServices;
        private readonly Settings settings;

        public ExperimentProgression(ExperimentConfiguration experimentConfiguration, UserProgressionData userProgressionData, GameServices gameServices, Settings settings, UniverseDatabase universeDatabase)
        {
            this.experimentConfiguration = experimentConfiguration;
            this.userProgressionData = userProgressionData;
            this.gameServices = gameServices;
            this.settings = settings;
        }

        public int GetAndAssignGroupForExperiment(ExperimentId experimentId)
        {
            var experimentData = GetExperimentData(experimentId);

            var experimentOverride = settings.GetExperimentOverride(experimentId);
            if (experimentOverride != null)
            {
                if (experimentData == null || experimentData.groupIndex != experimentOverride.groupIndex)
                {
                    SetGroup(experimentId, experimentOverride.groupIndex, true);
                }
                return experimentOverride.groupIndex;
            }

            if (experimentData != null)
            {
                if (!experimentData.acknowledged)
                {
                    experimentData.acknowledged = true;
                    userProgressionData.Save();
                    gameServices.gameEventService.AcknowledgeExperimentGroup(experimentData.experimentId, experimentData.groupIndex);
                }
                return experimentData.groupIndex;
            }

            Experiment experiment = GetExperiment(experimentId);
            if (experiment == null || !experiment.assignableFromClient)
            {
                return 0;
            }

            int groupIndex = PickGroup(experiment);
            SetGroup(experimentId, groupIndex, false);
            return groupIndex;
        }

        /// <summary>
        /// Assigns every experiment that maps this location to a test level, so the location's
        /// level is read for the right group.
        /// </summary>
        public void AssignToGroupIfLocationIsInExperiment(Location location)
        {
            foreach (Experiment experiment in experimentConfiguration.experiments)
            {
                if (MapsLocation(experiment, location))
                {
                    GetAndAssignGroupForExperiment(experiment.experimentId);
                }
            }
        }

        /// <summary>
        /// Assigns every experiment that swaps loot items, so the items shown and given are the
        /// ones of the player's group.
        /// </summary>
        public void AssignToGroupIfExperimentContainsLootMappings()
        {
            foreach (Experiment experiment in experimentConfiguration.experiments)
            {
                if (HasLootMappings(experiment))
                {
                    GetAndAssignGroupForExperiment(experiment.experimentId);
                }
            }
        }

        private static bool MapsLocation(Experiment experiment, Location location)
        {
            foreach (var group in experiment.groups)
            {
                foreach (var locationLevelMapping in group.experimentGroupTestData.locationLevelMappings)
                {
                    if (locationLevelMapping.location == location)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool HasLootMappings(Experiment experiment)
        {
            foreach (var group in experiment.groups)
            {
                if (group.experimentGroupTestData.lootItemMappings.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private Experiment GetExperiment(ExperimentId experimentId)
        {
            foreach (Experiment experiment in experimentConfiguration.experiments)
            {
                if (experiment.experimentId == experimentId)
                {
                    return experiment;
                }
            }
            return null;
        }

        private UserProgressionData.ExperimentProgressionData.ExperimentData GetExperimentData(ExperimentId experimentId)
        {
            string id = experimentId.ToString();
            foreach (var experimentData in userProgressionData.experimentProgressionData.experiments)
            {
                if (experimentData.experimentId == id)
                {
                    return experimentData;
                }
            }
            return null;
        }

        /// <summary>
        /// Draws a group by weight: weights 1 and 3 put a quarter of the players in the first
        /// group. With no weight at all the player stays in group 0.
        /// </summary>
        private static int PickGroup(Experiment experiment)
        {
            int totalWeight = 0;
            foreach (var group in experiment.groups)
            {
                totalWeight += group.weight;
            }
            if (totalWeight <= 0)
            {
                return 0;
            }

            int roll = UnityEngine.Random.Range(0, totalWeight);
            for (int i = 0; i < experiment.groups.Count; i++)
            {
                roll -= experiment.groups[i].weight;
                if (roll < 0)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Stores the group locally, marked as seen, and sends the assignment.
        /// </summary>
        private void SetGroup(ExperimentId experimentId, int groupIndex, bool cheat)
        {
            var experimentData = GetExperimentData(experimentId);
            if (experimentData == null)
            {
                experimentData = new UserProgressionData.ExperimentProgressionData.ExperimentData();
                experimentData.experimentId = experimentId.ToString();
                userProgressionData.experimentProgressionData.experiments.Add(experimentData);
            }
            experimentData.groupIndex = groupIndex;
            experimentData.acknowledged = true;
            userProgressionData.Save();

            SPLogger.LogDebug("Experiment " + experimentId + ": group " + groupIndex + (cheat ? " (override)" : string.Empty));
            gameServices.gameEventService.AssignToExperimentGroup(experimentData.experimentId, groupIndex, cheat);
        }
    }
}
