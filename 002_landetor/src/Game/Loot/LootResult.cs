using System.Collections.Generic;
using System.Text;

namespace landetor.Game.Loot
{
    /// <summary>
    /// Rolled loot: one entry per item, amounts of the same item summed.
    /// </summary>
    public class LootResult
    {
        public readonly List<ItemAmount> items = new List<ItemAmount>();

        /// <summary>
        /// Adds to the entry of the same item, or appends a copy, so the added entry is never
        /// shared. Null and item-less entries are ignored.
        /// </summary>
        public void Add(ItemAmount itemAmount)
        {
            if (itemAmount == null || itemAmount.item == null)
            {
                return;
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].item.id == itemAmount.item.id)
                {
                    items[i].amount += itemAmount.amount;
                    return;
                }
            }

            items.Add(new ItemAmount(itemAmount.item, itemAmount.amount));
        }

        public void Add(LootResult lootResult)
        {
            if (lootResult == null)
            {
                return;
            }

            for (int i = 0; i < lootResult.items.Count; i++)
            {
                Add(lootResult.items[i]);
            }
        }

        /// <summary>
        /// "id x amount" per item, for the log.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder("[");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(", ");
                }
                text.Append(items[i].item.id).Append(" x ").Append(items[i].amount);
            }
            return text.Append("]").ToString();
        }
    }
}
