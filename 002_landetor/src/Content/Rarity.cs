/*
 * Rarity tiers from Poor to Divine, numbered 0 to 6 in ascending order.
 */
using UnityEngine;

namespace landetor.Content
{
    public enum Rarity
    {
        Poor = 0,
        Common = 1,
        Uncommon = 2,
        Rare = 3,
        Epic = 4,
        Legendary = 5,
        Divine = 6
    }
}
