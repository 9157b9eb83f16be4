using System.Collections.Generic;
using landetor.Assets.Source.Server;
using landetor.Game;
using landetor.Game.Loot;
using landetor.UserProgress;
using TeltaRex.Core;
using TeltaRex.Core.Logging;

namespace landetor.Content
{
    /// <summary>
    /// Keeps the current bounties, one per villain of the universe. They live in memory only: a
    /// new set is drawn at start-up and on every refresh.
    /// </summary>
    public class BountyManager
    {
        private readonly Universe universe;
        private readonly UserProgression userProgression;
        private readonly Settings settings;
        private readonly List<BountyState> bounties = new List<BountyState>();

        public BountyManager(Universe universe, UserProgression userProgression, Settings settings)
        {
            this.universe = universe;
            this.userProgression = userProgression;
            this.settings = settings;
        }

        /// <summary>
        /// Draws a new set, dropping the old one with its completions. Each villain gets its
        /// strongest step the player's level has reached (its first step below that) at a random
        /// one of its encounters. Villains without steps or encounters are left out.
        /// </summary>
        public void GenerateBounties()
        {
            bounties.Clear();
            if (universe.bountyVillains == null)
            {
                return;
            }

            var random = new IntBasedMersenneTwister(SeedGenerator.GetSeed());
            int playerLevel = userProgression.heroProgression.GetPlayerLevel();
            foreach (BountyVillain villain in universe.bountyVillains)
            {
                if (villain == null || villain.entries.Count == 0 || villain.encounters.Count == 0)
                {
                    continue;
                }

                int entryIndex = 0;
                for (int i = 1; i < villain.entries.Count; i++)
                {
                    if (villain.entries[i].level <= playerLevel)
                    {
                        entryIndex = i;
                    }
                }

                var bounty = new Bounty(villain, villain.encounters[random.Next(villain.encounters.Count)], entryIndex);
                bounties.Add(new BountyState
                {
                    bounty = bounty,
                    completed = false,
                    locked = !settings.IsCheatMode() && bounty.GetVillainEntry().level > playerLevel
                });
            }
        }

        /// <summary>
        /// The manager's own list: callers must not change it.
        /// </summary>
        public List<BountyState> GetBounties()
        {
            return bounties;
        }

        /// <summary>
        /// Marks the bounty completed and gives the items of its villain entry's reward (its
        /// experience comes with the game result), queued in the reward inbox to be shown on the
        /// map. A bounty already completed, or no longer current, gives nothing.
        /// </summary>
        public void CompleteBounty(Bounty bounty)
        {
            foreach (BountyState state in bounties)
            {
                if (state.bounty == bounty)
                {
                    if (state.completed)
                    {
                        return;
                    }

                    state.completed = true;
                    LootRewardResult loot = userProgression.itemProgression.GenerateAndAddLootLocally(bounty.GetVillainEntry().reward, SeedGenerator.GetSeed(), "CompleteBounty", false);
                    userProgression.rewardInboxProgression.AddDelayedLoot(loot);
                    return;
                }
            }

            SPLogger.LogWarning("Completed a bounty that is not current: " + bounty.villain.title);
        }
    }
}
