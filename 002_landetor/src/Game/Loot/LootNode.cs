using System.Collections.Generic;
using landetor.Content;

namespace landetor.Game.Loot
{
    /// <summary>
    /// Designer asset for a loot table: rolled between numRollsMin and numRollsMax times, and
    /// each roll picks one of the rolls by weight.
    /// </summary>
    public class LootNode : SPScriptableObject
    {
        public string id;
        public int numRollsMin = 1;
        public int numRollsMax = 1;
        public List<LootRoll> rolls = new List<LootRoll>();
    }
}
