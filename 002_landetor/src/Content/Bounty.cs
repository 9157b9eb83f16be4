using landetor.Assets.Source.Server;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// A bounty on a villain, played at one of its encounter locations at one of its strength
    /// steps.
    /// </summary>
    public class Bounty
    {
        public readonly BountyVillain villain;
        public readonly Location encounter;
        private readonly int entryIndex;

        public Bounty(BountyVillain villain, Location encounter, int entryIndex)
        {
            this.villain = villain;
            this.encounter = encounter;
            this.entryIndex = entryIndex;
        }

        public VillainEntry GetVillainEntry()
        {
            return villain.entries[entryIndex];
        }
    }
}
