/*
 * Runs the same id check over each of the universe's content lists and reports through SPLogger
 * with a "Universe: " prefix. ValidateUniverse is the only entry point. Each list is checked on
 * its own, so the same id may appear in two different lists without an error.
 */
using System;
using System.Collections.Generic;
using landetor.Game;
using TeltaRex.Core.Logging;

namespace landetor.Content
{
    /// <summary>
    /// Checks the universe's content lists at start-up: each list is present and each entry has an id of
    /// its own. Every fault found is logged; nothing is changed and nothing is thrown.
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
            CheckIds("items", universe.items, item => item.id);
            // Units and levels keep their id inside a data object; a missing data object is
            // reported as an entry without an id instead of throwing.
            CheckIds("units", universe.units, unit => unit.data == null ? null : unit.data.id);
            CheckIds("levels", universe.levels, level => level.data == null ? null : level.data.id);
            CheckIds("locations", universe.locations, location => location.id);
            CheckIds("quests", universe.quests, quest => quest.id);
            CheckIds("chests", universe.chests, chest => chest.id);
            CheckIds("loot nodes", universe.lootNodes, lootNode => lootNode.id);
            CheckIds("recipes", universe.recipes, recipe => recipe.id);
            CheckIds("schedulers", universe.schedulers, scheduler => scheduler.id);
            CheckIds("reward schedules", universe.rewardSchedules, rewardSchedule => rewardSchedule.id);
        }

        private static void CheckIds<T>(string listName, List<T> list, Func<T, string> idOf) where T : class
        {
            if (list == null)
            {
                Error("The universe has no " + listName + " list");
                return;
            }

            var ids = new HashSet<string>();
            for (int i = 0; i < list.Count; i++)
            {
                // A null entry counts as having no id, so idOf is never called on null.
                string id = list[i] == null ? null : idOf(list[i]);
                // Empty ids are reported by index because there is no id to name. They are never
                // added to the set, so two such entries give two of these errors and no duplicate
                // error.
                if (string.IsNullOrEmpty(id))
                {
                    Error("The universe's " + listName + " list has an entry without an id at " + i);
                }
                else if (!ids.Add(id))
                {
                    Error("Duplicate id in the universe's " + listName + " list: " + id);
                }
            }
        }

        private static void Error(string message)
        {
            SPLogger.LogError("Universe: " + message);
        }
    }
}
