using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Loot;
using TeltaRex.Core.Logging;

namespace landetor.Content
{
    /// <summary>
    /// Checks the universe's content at start-up and logs an error for each fault found, so bad
    /// data shows before the game uses it. Nothing is changed and nothing is thrown.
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
            var ids = new HashSet<string>();

            ids.Clear();
            foreach (Item item in Entries(universe.items, "items"))
            {
                CheckId("item", item.id, ids);
                switch (item.category)
                {
                    case ItemCategory.CreatureStone:
                        SummoningStoneData stone = item.GetSummoningStoneData();
                        if (stone == null || stone.unlocks == null || stone.numNeeded <= 0)
                        {
                            Error("Summoning stone item " + item.id + " needs summoning stone data with a unit and a positive numNeeded");
                        }
                        break;
                    case ItemCategory.Equipment:
                        if (item.GetEquipmentData() == null)
                        {
                            Error("Equipment item " + item.id + " has no equipment data");
                        }
                        break;
                    case ItemCategory.Rune:
                        if (item.GetRuneData() == null)
                        {
                            Error("Rune item " + item.id + " has no rune data");
                        }
                        break;
                    case ItemCategory.Statue:
                        if (item.GetStatueData() == null || item.GetRuneData() == null)
                        {
                            Error("Statue item " + item.id + " needs statue data and rune data");
                        }
                        break;
                }
            }

            ids.Clear();
            foreach (UnitType unit in Entries(universe.units, "units"))
            {
                if (unit.data == null)
                {
                    Error("Unit " + unit.name + " has no data");
                    continue;
                }
                CheckId("unit", unit.data.id, ids);
            }

            ids.Clear();
            foreach (GameLogic.Level level in Entries(universe.levels, "levels"))
            {
                if (level.data == null)
                {
                    Error("Level " + level.name + " has no data");
                    continue;
                }
                CheckId("level", level.data.id, ids);
            }

            ids.Clear();
            foreach (Location location in Entries(universe.locations, "locations"))
            {
                CheckId("location", location.id, ids);
                if (location.unlockCriteria == null)
                {
                    Error("Location " + location.id + " has no unlock criteria");
                }
                if (location.level != null && (location.level.data == null || location.level.encounters == null || location.level.encounters.Count == 0))
                {
                    Error("Location " + location.id + " has a level without data or encounters");
                }
            }

            ids.Clear();
            foreach (Quest quest in Entries(universe.quests, "quests"))
            {
                CheckId("quest", quest.id, ids);
                foreach (QuestObjective objective in quest.objectives)
                {
                    if (objective.questObjectiveType == QuestObjective.QuestObjectiveType.KillEnemyUnitTypes && objective.killEnemy == null)
                    {
                        Error("Quest " + quest.id + " has a kill objective without a unit");
                    }
                }
            }

            ids.Clear();
            foreach (Chest chest in Entries(universe.chests, "chests"))
            {
                CheckId("chest", chest.id, ids);
                if (chest.lootNode == null)
                {
                    Error("Chest " + chest.id + " has no loot node");
                }
            }

            ids.Clear();
            foreach (LootNode lootNode in Entries(universe.lootNodes, "loot nodes"))
            {
                CheckId("loot node", lootNode.id, ids);
                if (lootNode.numRollsMax < lootNode.numRollsMin)
                {
                    Error("Loot node " + lootNode.id + " has numRollsMax below numRollsMin");
                }
                foreach (LootRoll roll in lootNode.rolls)
                {
                    if (roll == null || roll.weight <= 0)
                    {
                        Error("Loot node " + lootNode.id + " has a roll that can never be picked (missing or weight not positive)");
                    }
                }
            }

            ids.Clear();
            foreach (Recipe recipe in Entries(universe.recipes, "recipes"))
            {
                CheckId("recipe", recipe.id, ids);
                if (recipe.result == null || recipe.result.item == null || recipe.result.itemAmount <= 0)
                {
                    Error("Recipe " + recipe.id + " needs a result item and a positive result amount");
                }
                foreach (Recipe.RecipeItem component in recipe.components)
                {
                    if (component == null || component.item == null)
                    {
                        Error("Recipe " + recipe.id + " has a component without an item");
                    }
                }
            }

            ids.Clear();
            foreach (Scheduler scheduler in Entries(universe.schedulers, "schedulers"))
            {
                CheckId("scheduler", scheduler.id, ids);
            }

            ids.Clear();
            foreach (RewardSchedule rewardSchedule in Entries(universe.rewardSchedules, "reward schedules"))
            {
                CheckId("reward schedule", rewardSchedule.id, ids);
                if (rewardSchedule.scheduler == null)
                {
                    Error("Reward schedule " + rewardSchedule.id + " has no scheduler");
                }
            }

            foreach (BountyVillain villain in Entries(universe.bountyVillains, "bounty villains"))
            {
                foreach (Location encounter in villain.encounters)
                {
                    if (encounter == null || encounter.level == null)
                    {
                        Error("Bounty villain " + villain.title + " has an encounter without a level");
                    }
                }
            }

            if (universe.standardItems == null || universe.standardItems.goldItem == null || universe.standardItems.hcItem == null)
            {
                Error("The universe's standard items need a gold and a hc item");
            }
            if (universe.standardLocations == null || universe.standardLocations.firstLocation == null)
            {
                Error("The universe's standard locations need a first location");
            }
        }

        /// <summary>
        /// The list's entries that are set; a missing list and missing entries are logged.
        /// </summary>
        private static IEnumerable<T> Entries<T>(List<T> list, string listName) where T : class
        {
            if (list == null)
            {
                Error("The universe has no " + listName + " list");
                yield break;
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    Error("The universe's " + listName + " list has an empty entry at " + i);
                    continue;
                }
                yield return list[i];
            }
        }

        private static void CheckId(string kind, string id, HashSet<string> ids)
        {
            if (string.IsNullOrEmpty(id))
            {
                Error("A " + kind + " has no id");
            }
            else if (!ids.Add(id))
            {
                Error("Duplicate " + kind + " id: " + id + " (the first one is used)");
            }
        }

        private static void Error(string message)
        {
            SPLogger.LogError("Universe: " + message);
        }
    }
}
