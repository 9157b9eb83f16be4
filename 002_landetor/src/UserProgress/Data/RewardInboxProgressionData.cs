/*
 * Stores a list of reward records, each grouping chest results and other item amounts, plus one xp
 * total. A ChestResultData's upgradedChest can point to another ChestResultData, so one chest can
 * nest further chests. Reset empties the list and zeroes xp.
 */
using System.Collections.Generic;

namespace landetor.UserProgress.Data
{
    public class RewardInboxProgressionData
    {
        public class ItemAmountData
        {
            public string itemId;
            public int amount;
        }

        public class ChestResultData
        {
            public string chestId;
            public List<ItemAmountData> items = new List<ItemAmountData>();
            public ChestResultData upgradedChest;
        }

        public class ReceivedReward
        {
            public List<ChestResultData> chests = new List<ChestResultData>();
            public List<ItemAmountData> other = new List<ItemAmountData>();
        }

        public List<ReceivedReward> rewards = new List<ReceivedReward>();
        public int xpReward;

        public void Reset()
        {
            rewards.Clear();
            xpReward = 0;
        }
    }
}
