/*
 * Dungeon request payload reporting a location inside a dungeon together with a free-form status
 * string; the values status may take are not restricted here.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Dungeon
{
    public class DungeonLocationEventData : EventRequestData
    {
        public string dungeonId;
        public string dungeonLocationId;
        public string status;

        public DungeonLocationEventData(string dungeonId, string dungeonLocationId, string status)
        {
            this.dungeonId = dungeonId;
            this.dungeonLocationId = dungeonLocationId;
            this.status = status;
            this.type = "DungeonLocationEventData";
        }
    }
}
