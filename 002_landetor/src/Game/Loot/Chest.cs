using landetor.Content;
using UnityEngine;

namespace landetor.Game.Loot
{
    /// <summary>
    /// Designer asset for a chest: the loot node rolled when it is opened, and the chance in
    /// percent that it upgrades to another chest when opened.
    /// </summary>
    public class Chest : SPScriptableObject
    {
        public string id;
        public LootNode lootNode;
        [Range(0, 100)]
        public int upgradeChance;
        public Chest upgradeChest;

        public GameObject prefab;
        public string tierText;
        public string qualityText;
    }
}
