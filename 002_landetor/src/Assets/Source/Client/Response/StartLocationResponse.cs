/*
 * Holds the result of starting a location as objects: StartLocationResponse bundles a
 * StartGameSeeds pair, a round id and a RaidState. The seeds and the round id are readonly and
 * fixed at construction. RaidState keeps public writable fields, including a nullable first-raid
 * time that is null when no date is given.
 */
using System;

namespace landetor.Assets.Source.Client.Response
{
    public class StartLocationResponse
    {
        public readonly StartGameSeeds startGameSeeds;
        public readonly string gameRoundId;
        public readonly RaidState raidState;

        public StartLocationResponse(StartGameSeeds startGameSeeds, string gameRoundId, RaidState raidState)
        {
            this.startGameSeeds = startGameSeeds;
            this.gameRoundId = gameRoundId;
            this.raidState = raidState;
        }
    }
}

namespace landetor.Assets.Source.Client.Response
{
    public class RaidState
    {
        public int numRaids;
        public int numRestarts;
        public DateTime? firstRaidedOn;

        public RaidState(int numRaids, int numRestarts, DateTime? firstRaidedOn)
        {
            this.numRaids = numRaids;
            this.numRestarts = numRestarts;
            this.firstRaidedOn = firstRaidedOn;
        }
    }
}

namespace landetor.Assets.Source.Client.Response
{
    public class StartGameSeeds
    {
        public readonly int gameplaySeed;
        public readonly int unitLootSeed;

        public StartGameSeeds(int gameplaySeed, int unitLootSeed)
        {
            this.gameplaySeed = gameplaySeed;
            this.unitLootSeed = unitLootSeed;
        }
    }
}
