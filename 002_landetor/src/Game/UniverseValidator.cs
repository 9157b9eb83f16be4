using System;
using System.Collections.Generic;
using landetor.Content;
using TeltaRex.Core.Logging;

namespace landetor.Game
{
    /// <summary>
    /// Checks the universe content before any service is built from it. The universe looks
    /// everything up by id in list order, so a duplicate id silently hides the later entry, and
    /// an empty list slot is a missing asset; each such problem is logged as an error.
    /// </summary>
    public class UniverseValidator
    {
        private readonly Universe universe;

        public UniverseValidator(Universe universe)
        {
            this.universe = universe;
        }

        public void ValidateUniverse()
        {
            ValidateIds("items", universe.items, item => item.id);
            ValidateIds("units", universe.units, unit => unit.data.id);
            ValidateIds("locations", universe.locations, location => location.id);
            ValidateIds("levels", universe.levels, level => level.data.id);
            ValidateIds("quests", universe.quests, quest => quest.id);
            ValidateIds("chests", universe.chests, chest => chest.id);
            ValidateIds("recipes", universe.recipes, recipe => recipe.id);
            ValidateIds("rewardSchedules", universe.rewardSchedules, rewardSchedule => rewardSchedule.id);
            ValidateIds("experiments", universe.experiments.experiments, experiment => experiment.experimentId.ToString());
        }

        private static void ValidateIds<T>(string listName, List<T> list, Func<T, string> getId) where T : class
        {
            if (list == null)
            {
                return;
            }

            HashSet<string> ids = new HashSet<string>();
            for (int i = 0; i < list.Count; i++)
            {
                // Unity's null test, so a destroyed or missing asset counts as empty too.
                if (list[i] == null || list[i].Equals(null))
                {
                    SPLogger.LogError("Universe: " + listName + "[" + i + "] is empty");
                    continue;
                }

                string id = getId(list[i]);
                if (!ids.Add(id))
                {
                    SPLogger.LogError("Universe: " + listName + "[" + i + "] repeats the id '" + id + "'; the earlier entry is the one used");
                }
            }
        }
    }
}
