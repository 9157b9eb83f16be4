/*
 * Defines product assets: an id and icon, a gold and hc cost, and the reward and energy granted. A
 * Products asset groups the full list with named special products.
 */
using System.Collections.Generic;
using landetor.Game.Loot;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Products 
{
    public class Product : ScriptableObject
    {
        public string productId;
        public Sprite icon;
        public ProductCost cost;
        public ProductContent content;
    }

    [System.Serializable]
    public class ProductCost
    {
        public int gold;
        public int hc;

        /// <summary>
        /// With gold 50 and hc 3 this returns "3 diamonds 50 gold". With gold 0 and hc 0 it returns
        /// "nothing", and negative amounts are treated as absent.
        /// </summary>
        public string GetCostString() {
            if (gold > 0 && hc > 0) {
                return hc + " diamonds " + gold + " gold";
            }
            if (gold > 0) {
                return gold + " gold";
            }
            if (hc > 0) {
                return hc + " diamonds";
            }
            return "nothing";
        }
    }

    [System.Serializable]
    public class ProductContent 
    {
        public LootReward lootReward;
        public int energy;
        /// <summary>
        /// Defaults to true, so content requires being online unless the asset says otherwise.
        /// </summary>
        public bool requiresOnline = true;
    }

    public class Products : ScriptableObject
    {
        public List<Product> products;
        public Product endGamePurchase;
        public Product freeEndGamePurchase;
        public Product goldFromGems;
        public Product refillEnergy;
        public Product restartRaid;
    }
}
