using System.Collections.Generic;
using TeltaRex.Core;

namespace landetor.Game.Loot
{
    /// <summary>
    /// Rolls loot with a Mersenne Twister seeded by the given seed, so the same seed and the same
    /// sequence of calls always give the same loot (the server rolls rewards from the seeds it
    /// hands out).
    /// </summary>
    public class LootCalculator
    {
        /// <summary>
        /// Rolls made without a level apply whatever their level range.
        /// </summary>
        private const int AnyLevel = -1;

        private readonly IntBasedMersenneTwister random;

        public LootCalculator(int seed)
        {
            random = new IntBasedMersenneTwister(seed);
        }

        /// <summary>
        /// Rolls each node in turn for an enemy of the given level, as for a kill.
        /// </summary>
        public LootResult GenerateLoot(List<LootNode> lootNodes, int level)
        {
            var result = new LootResult();
            if (lootNodes != null)
            {
                for (int i = 0; i < lootNodes.Count; i++)
                {
                    RollNode(lootNodes[i], level, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Opens numChests of the reward's chest, then gives the guaranteed items and rolls the
        /// orLoot node into other. A reward with chests but no chest gives no chests.
        /// </summary>
        public LootRewardResult GenerateLoot(LootReward lootReward)
        {
            var result = new LootRewardResult();
            if (lootReward == null)
            {
                return result;
            }

            if (lootReward.chest != null)
            {
                for (int i = 0; i < lootReward.numChests; i++)
                {
                    AddChest(OpenChest(lootReward.chest), result);
                }
            }

            if (lootReward.guaranteed != null)
            {
                for (int i = 0; i < lootReward.guaranteed.Count; i++)
                {
                    result.other.Add(lootReward.guaranteed[i]);
                }
            }

            RollNode(lootReward.orLoot, AnyLevel, result.other);

            result.everything.Add(result.other);
            return result;
        }

        /// <summary>
        /// Opens each chest in turn; nothing is given outside the chests.
        /// </summary>
        public LootRewardResult GenerateLoot(List<Chest> chests)
        {
            var result = new LootRewardResult();
            if (chests != null)
            {
                for (int i = 0; i < chests.Count; i++)
                {
                    if (chests[i] != null)
                    {
                        AddChest(OpenChest(chests[i]), result);
                    }
                }
            }
            return result;
        }

        private static void AddChest(ChestResult chestResult, LootRewardResult result)
        {
            result.chests.Add(chestResult);
            result.everything.Add(chestResult.GetFinalLoot());
        }

        /// <summary>
        /// Rolls the chest's loot, then its upgrade: with upgradeChance 25 a quarter of the chests
        /// upgrade, and the upgraded chest is opened the same way, so upgrades can chain.
        /// </summary>
        private ChestResult OpenChest(Chest chest)
        {
            var chestResult = new ChestResult();
            chestResult.chest = chest;
            chestResult.containedLoot = new LootResult();
            RollNode(chest.lootNode, AnyLevel, chestResult.containedLoot);

            if (chest.upgradeChest != null && chest.upgradeChance > 0 && random.Next(100) < chest.upgradeChance)
            {
                chestResult.upgradedChest = OpenChest(chest.upgradeChest);
            }

            return chestResult;
        }

        private void RollNode(LootNode lootNode, int level, LootResult result)
        {
            if (lootNode == null || lootNode.rolls == null)
            {
                return;
            }

            int numRolls = RandomInclusive(lootNode.numRollsMin, lootNode.numRollsMax);
            for (int i = 0; i < numRolls; i++)
            {
                LootRoll roll = PickRoll(lootNode.rolls, level);
                if (roll == null)
                {
                    return;
                }

                int draws = roll.minRolls == 0 && roll.maxRolls == 0 ? 1 : RandomInclusive(roll.minRolls, roll.maxRolls);
                for (int draw = 0; draw < draws; draw++)
                {
                    if (roll.itemNode != null && roll.itemNode.item != null)
                    {
                        int amount = RandomInclusive(roll.itemNode.min, roll.itemNode.max);
                        if (amount > 0)
                        {
                            result.Add(new ItemAmount(roll.itemNode.item, amount));
                        }
                    }

                    // A node that lists itself would roll forever.
                    if (roll.lootNode != lootNode)
                    {
                        RollNode(roll.lootNode, level, result);
                    }
                }
            }
        }

        /// <summary>
        /// Picks one of the rolls that apply at the level, by weight; null when none applies.
        /// </summary>
        private LootRoll PickRoll(List<LootRoll> rolls, int level)
        {
            int totalWeight = 0;
            for (int i = 0; i < rolls.Count; i++)
            {
                if (Applies(rolls[i], level))
                {
                    totalWeight += rolls[i].weight;
                }
            }

            if (totalWeight <= 0)
            {
                return null;
            }

            int pick = random.Next(totalWeight);
            for (int i = 0; i < rolls.Count; i++)
            {
                if (Applies(rolls[i], level))
                {
                    pick -= rolls[i].weight;
                    if (pick < 0)
                    {
                        return rolls[i];
                    }
                }
            }

            return null;
        }

        private static bool Applies(LootRoll roll, int level)
        {
            if (roll == null || roll.weight <= 0)
            {
                return false;
            }

            return level == AnyLevel || roll.levelRangeMax <= 0 || (level >= roll.levelRangeMin && level <= roll.levelRangeMax);
        }

        /// <summary>
        /// From min to max, both included; min when max is not above it.
        /// </summary>
        private int RandomInclusive(int min, int max)
        {
            return max > min ? random.Next(min, max + 1) : min;
        }
    }
}
