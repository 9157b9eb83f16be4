/*
 * A serializable pair of an item and a count; the parameterless constructor leaves item null and
 * amount 0.
 */
using System;
using landetor.Content;

namespace landetor.Game.Loot
{
    /// <summary>
    /// An amount of one item.
    /// </summary>
    [Serializable]
    public class ItemAmount
    {
        public Item item;
        public int amount;

        public ItemAmount()
        {
        }

        public ItemAmount(Item item, int amount)
        {
            this.item = item;
            this.amount = amount;
        }
    }
}
