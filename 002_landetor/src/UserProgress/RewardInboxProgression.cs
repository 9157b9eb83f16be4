/*
 * Holds loot and experience rewards in the user's saved progression data so they can be handed out
 * later, and rebuilds them as runtime loot objects when they are taken out. AddDelayedLoot turns a
 * loot result plus any dropped chests into item-id and amount records, keeping each chest's chain
 * of upgrades, and appends them as one entry to the saved reward list. PopNextDelayedLoot removes
 * entries in the order they were added, resolves ids through the universe and item database, and
 * saves after each removal. Experience adds up in a single counter that PopAndApplyDelayedXp
 * passes to hero progression and then clears.
 */
using System.Collections.Generic;
using landetor.Client.Services;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.UserProgress.Data;
using TeltaRex.Client.API.DataTypes;
using UnityEngine;
using TeltaRex.Core.Logging;
using TeltaRex.Core;
using TeltaRex;

namespace landetor.UserProgress
{
    public class RewardInboxProgression
    {
        readonly UserProgression userProgression;
        readonly UserProgressionData userProgressionData;
        readonly Universe universe;
        readonly ItemDatabase itemDatabase;

        public RewardInboxProgression(UserProgression userProgression, UserProgressionData userProgressionData, Universe universe, ItemDatabase itemDatabase)
        {
            this.userProgression = userProgression;
            this.userProgressionData = userProgressionData;
            this.universe = universe;
            this.itemDatabase = itemDatabase;
        }

        public void AddDelayedLoot(LootRewardResult lootRewardResult, List<ChestResult> droppedChests = null, bool save = true)
        {
            var chestsFromKills = lootRewardResult.chests;

            // Add dropped chests
            if (droppedChests != null)
                chestsFromKills.AddRange(droppedChests);

            var otherLoot = lootRewardResult.other;
            // One ReceivedReward per call holds both the chests and the other items, so
            // PopNextDelayedLoot later returns them together as a single result.
            var receivedReward = new RewardInboxProgressionData.ReceivedReward();
            for (int i = 0; i < chestsFromKills.Count; i++)
            {
                var chestResult = chestsFromKills[i];
                receivedReward.chests.Add(ToChestResultData(chestResult));
            }
            // Only the item and amount pairs of the other loot are stored; they are rebuilt
            // through ToLootResult when popped.
            receivedReward.other = ToItemsDto(otherLoot.items);
            this.userProgressionData.rewardInboxProgressionData.rewards.Add(receivedReward);
            // Passing save as false lets a caller add several rewards and save once at the end.
            if (save)
            {
                userProgressionData.Save();
            }
        }

        /// <summary>
        /// The counter is not saved here; it persists only when something else calls Save on the
        /// progression data.
        /// </summary>
        public void AddDelayedXp(int xp)
        {
            this.userProgressionData.rewardInboxProgressionData.xpReward += xp;
        }      

        /// <summary>
        /// Returns null when the inbox is empty, otherwise the oldest entry (index 0), so rewards
        /// come out first in, first out.
        /// </summary>
        public LootRewardResult PopNextDelayedLoot()
        {
            LootRewardResult lootRewardResult = null;
            if (userProgressionData.rewardInboxProgressionData.rewards.Count > 0)
            {
                lootRewardResult = new LootRewardResult();
                var receivedReward = userProgressionData.rewardInboxProgressionData.rewards[0];
                foreach (var savedChest in receivedReward.chests)
                {
                    var chest = ToChestResult(savedChest);
                    lootRewardResult.chests.Add(chest);
                    // Only the last chest in an upgrade chain adds its loot to everything; for
                    // chest A upgraded to B upgraded to C, chests receives A with its chain and
                    // everything receives C's loot.
                    while (chest.upgradedChest != null)
                    {
                        chest = chest.upgradedChest;
                    }
                    lootRewardResult.everything.Add(chest.containedLoot);
                }

                lootRewardResult.other = ToLootResult(receivedReward.other);

                // The other loot goes into everything after all chest contents.
                lootRewardResult.everything.Add(lootRewardResult.other);

                // The entry is removed and saved only after it has been fully rebuilt, so a popped
                // reward is not handed out again after a reload.
                userProgressionData.rewardInboxProgressionData.rewards.RemoveAt(0);

                userProgressionData.Save();
            }

            return lootRewardResult;
        }

        /// <summary>
        /// A zero or negative total is returned unchanged but is neither cleared nor applied.
        /// </summary>
        public int PopAndApplyDelayedXp()
        {
            var xp = userProgressionData.rewardInboxProgressionData.xpReward;
            if (xp > 0)
            {
                userProgressionData.rewardInboxProgressionData.xpReward = 0;
                userProgression.heroProgression.ChangeExperienceLocally(xp, true);
            }
            return xp;
        }

        List<RewardInboxProgressionData.ItemAmountData> ToItemsDto(List<ItemAmount> items)
        {
            var returnList = new List<RewardInboxProgressionData.ItemAmountData>();
            foreach (var itemAmount in items)
            {
                returnList.Add(new RewardInboxProgressionData.ItemAmountData { itemId = itemAmount.item.id, amount = itemAmount.amount });
            }

            return returnList;
        }

        /// <summary>
        /// Recursive: each upgrade becomes a nested ChestResultData, so the whole chain is saved; a
        /// chest without contained loot leaves items unset.
        /// </summary>
        RewardInboxProgressionData.ChestResultData ToChestResultData(ChestResult chest)
        {
            var chestResultData = new RewardInboxProgressionData.ChestResultData();
            chestResultData.chestId = chest.chest.id;
            if (chest.containedLoot != null)
            {
                chestResultData.items = ToItemsDto(chest.containedLoot.items);
            }
            if (chest.upgradedChest != null)
            {
                chestResultData.upgradedChest = ToChestResultData(chest.upgradedChest);
            }
            return chestResultData;
        }

        /// <summary>
        /// Each stored id is looked up in the item database again, so an item must still exist in
        /// the database under the same id when the reward is popped.
        /// </summary>
        LootResult ToLootResult(List<RewardInboxProgressionData.ItemAmountData> items)
        {
            var returnResult = new LootResult();
            
            foreach (var item in items)
            {
                returnResult.items.Add(new ItemAmount(itemDatabase.GetItem(item.itemId), item.amount));
            }

            return returnResult;
        }

        /// <summary>
        /// Mirrors ToChestResultData, rebuilding nested upgrades recursively and resolving the
        /// chest id through the universe.
        /// </summary>
        ChestResult ToChestResult(RewardInboxProgressionData.ChestResultData chest)
        {
            var returnResult = new ChestResult();
            returnResult.chest = universe.GetChest(chest.chestId);
            returnResult.containedLoot = new LootResult();
            returnResult.containedLoot = ToLootResult(chest.items);
            if (chest.upgradedChest != null)
            {
                returnResult.upgradedChest = ToChestResult(chest.upgradedChest);
            }

            return returnResult;
        }

    }

}
