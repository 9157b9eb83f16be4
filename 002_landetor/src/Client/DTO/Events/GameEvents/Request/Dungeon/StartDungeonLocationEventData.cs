/*
 * Dungeon request payload that starts a location in a dungeon, carrying the dungeon id and the
 * dungeon location id beside the type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Dungeon
{
    public class StartDungeonLocationEventData : EventRequestData
    {
        public string dungeonId;
        public string dungeonLocationId;

        public StartDungeonLocationEventData(string dungeonId, string dungeonLocationId)
        {
            this.dungeonId = dungeonId;
            this.dungeonLocationId = dungeonLocationId;
            this.type = "StartDungeonLocationEventData";
        }
    }
}
