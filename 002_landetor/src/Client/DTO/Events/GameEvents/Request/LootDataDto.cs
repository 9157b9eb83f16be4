/*
 * Loot report attached to location requests: LootDataDto holds an optional seed and a list of loot
 * events, each tagged by lootEventType. UnitKilledLootEvent sets its tag to "unitKilled" and nests
 * its data under a member named params, written with @ because params is a C# keyword.
 */
using System.Collections.Generic;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class LootDataDto
    {
        public int? offlineRewardSeed;
        public List<LootEvent> lootEvents;

        [Preserve]
        public LootDataDto(int? offlineRewardSeed, List<LootEvent> lootEvents)
        {
            this.offlineRewardSeed = offlineRewardSeed;
            this.lootEvents = lootEvents;
        }
    }

    /// <summary>
    /// Abstract, so only subclasses are created; its parameterless constructor leaves lootEventType
    /// null for the subclass to fill.
    /// </summary>
    public abstract class LootEvent
    {
        public string lootEventType;

        [Preserve]
        public LootEvent()
        {
        }
    }

    public class UnitKilledLootEvent : LootEvent
    {
        public UnitKilledLootEventParams @params;

        [Preserve]
        public UnitKilledLootEvent(string unitId, int unitLevel)
        {
            @params = new UnitKilledLootEventParams(unitId, unitLevel);
            lootEventType = "unitKilled";
        }

        public class UnitKilledLootEventParams
        {
            public string unitId;
            public int unitLevel;

            public UnitKilledLootEventParams(string unitId, int unitLevel)
            {
                this.unitId = unitId;
                this.unitLevel = unitLevel;
            }
        }
    }
}
