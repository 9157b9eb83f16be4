using System;
using System.Collections.Generic;
using System.Linq;
using landetor.Game;
using landetor.Game.Loot;
using landetor.UserProgress;

namespace landetor.Menu
{
    /// <summary>
    /// Finds the location encounters whose win reward can hold an item, with the average amount a
    /// win gives, worked out from the reward's chests, guaranteed items and loot nodes.
    /// </summary>
    public static class ItemFinder
    {
        /// <summary>
        /// Appends one result per encounter (location and difficulty) that yields the item, dev
        /// locations left out: those the player can start first, then by yield, highest first.
        /// </summary>
        public static void FindLocationsWithItem(string itemId, List<Location> locations, List<FindItemResult> results, UserProgression userProgression)
        {
            var found = new List<FindItemResult>();
            foreach (Location location in locations)
            {
                if (location == null || location.dev || location.GetExperimentLevel() == null)
                {
                    continue;
                }

                int encounters = location.GetExperimentLevel().encounters.Count;
                foreach (Difficulty difficulty in Enum.GetValues(typeof(Difficulty)))
                {
                    if ((int)difficulty >= encounters)
                    {
                        continue;
                    }

                    EncounterReward reward = location.GetReward(difficulty);
                    float yield = reward != null ? GetAverageYield(itemId, reward.lootReward) : 0f;
                    if (yield <= 0f)
                    {
                        continue;
                    }

                    LocationStateResolver.LocationState state = userProgression.locationStateResolver.GetLocationState(location);
                    found.Add(new FindItemResult
                    {
                        location = location,
                        difficulty = difficulty,
                        averageItemYield = yield,
                        userCanPlay = difficulty == Difficulty.Easy ? state.canStart : difficulty == Difficulty.Medium && state.canStartMedium
                    });
                }
            }

            results.AddRange(found.OrderByDescending(r => r.userCanPlay).ThenByDescending(r => r.averageItemYield));
        }

        private static float GetAverageYield(string itemId, LootReward lootReward)
        {
            if (lootReward == null)
            {
                return 0f;
            }

            float yield = 0f;
            if (lootReward.chest != null)
            {
                yield += lootReward.numChests * GetAverageChestYield(itemId, lootReward.chest, 0);
            }

            if (lootReward.guaranteed != null)
            {
                foreach (ItemAmount itemAmount in lootReward.guaranteed)
                {
                    if (itemAmount.item != null && itemAmount.item.id == itemId)
                    {
                        yield += itemAmount.amount;
                    }
                }
            }

            return yield + GetAverageNodeYield(itemId, lootReward.orLoot, 0);
        }

        /// <summary>
        /// Only the last chest of an upgrade chain is given, so an upgrade replaces the chest's
        /// own loot with the upgraded chest's.
        /// </summary>
        private static float GetAverageChestYield(string itemId, Chest chest, int depth)
        {
            float ownYield = GetAverageNodeYield(itemId, chest.lootNode, 0);
            if (chest.upgradeChest == null || chest.upgradeChance <= 0 || depth > MaxDepth)
            {
                return ownYield;
            }

            float upgradeChance = Math.Min(chest.upgradeChance, 100) / 100f;
            return (1f - upgradeChance) * ownYield + upgradeChance * GetAverageChestYield(itemId, chest.upgradeChest, depth + 1);
        }

        private const int MaxDepth = 10;

        /// <summary>
        /// Rolls apply at any level here, as for rewards.
        /// </summary>
        private static float GetAverageNodeYield(string itemId, LootNode lootNode, int depth)
        {
            if (lootNode == null || lootNode.rolls == null || depth > MaxDepth)
            {
                return 0f;
            }

            int totalWeight = 0;
            foreach (LootRoll roll in lootNode.rolls)
            {
                if (roll != null && roll.weight > 0)
                {
                    totalWeight += roll.weight;
                }
            }

            if (totalWeight <= 0)
            {
                return 0f;
            }

            float perRoll = 0f;
            foreach (LootRoll roll in lootNode.rolls)
            {
                if (roll == null || roll.weight <= 0)
                {
                    continue;
                }

                float perDraw = 0f;
                if (roll.itemNode != null && roll.itemNode.item != null && roll.itemNode.item.id == itemId)
                {
                    perDraw += Average(roll.itemNode.min, roll.itemNode.max);
                }
                if (roll.lootNode != lootNode)
                {
                    perDraw += GetAverageNodeYield(itemId, roll.lootNode, depth + 1);
                }

                float draws = roll.minRolls == 0 && roll.maxRolls == 0 ? 1f : Average(roll.minRolls, roll.maxRolls);
                perRoll += (float)roll.weight / totalWeight * draws * perDraw;
            }

            return Average(lootNode.numRollsMin, lootNode.numRollsMax) * perRoll;
        }

        /// <summary>
        /// Mean of a range rolled with both ends included, as LootCalculator rolls it.
        /// </summary>
        private static float Average(int min, int max)
        {
            return max > min ? (min + max) / 2f : min;
        }
    }
}
