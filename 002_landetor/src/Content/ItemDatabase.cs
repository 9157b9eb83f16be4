using System.Collections.Generic;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// Item lookups over the universe's item list, built once. On a duplicate id the earlier item
    /// wins, as in the universe's own lookups.
    /// </summary>
    public class ItemDatabase
    {
        private readonly List<Item> items = new List<Item>();
        private readonly Dictionary<string, Item> itemsById = new Dictionary<string, Item>();

        public ItemDatabase(Universe universe)
        {
            foreach (Item item in universe.items)
            {
                if (item == null)
                {
                    continue;
                }

                items.Add(item);
                if (item.id != null && !itemsById.ContainsKey(item.id))
                {
                    itemsById.Add(item.id, item);
                }
            }
        }

        /// <summary>
        /// Null for an unknown or null id.
        /// </summary>
        public Item GetItem(string itemId)
        {
            Item item;
            if (itemId != null && itemsById.TryGetValue(itemId, out item))
            {
                return item;
            }

            return null;
        }

        /// <summary>
        /// A new list, in universe order.
        /// </summary>
        public List<Item> GetItemsOfType(ItemCategory category)
        {
            var result = new List<Item>();
            foreach (Item item in items)
            {
                if (item.category == category)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// The first summoning stone item, in universe order, that unlocks the unit type; null
        /// when there is none.
        /// </summary>
        public Item GetSummoningStone(UnitType unitType)
        {
            if (unitType == null)
            {
                return null;
            }

            foreach (Item item in items)
            {
                if (item.category != ItemCategory.CreatureStone)
                {
                    continue;
                }

                SummoningStoneData data = item.GetSummoningStoneData();
                if (data != null && data.unlocks != null && data.unlocks.data.id == unitType.data.id)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
