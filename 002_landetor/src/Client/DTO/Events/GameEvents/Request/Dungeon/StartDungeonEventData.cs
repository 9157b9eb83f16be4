/*
 * Dungeon request payload naming the dungeon to start.
 */
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Request.Dungeon
{
    public class StartDungeonEventData : EventRequestData
    {
        public string dungeonId;

        /// <summary>
        /// Leaves dungeonId and the type tag unset; only the other constructor sets both.
        /// </summary>
        [Preserve]
        public StartDungeonEventData()
        {
        }

        public StartDungeonEventData(string dungeonId)
        {
            this.dungeonId = dungeonId;
            this.type = "StartDungeonEventData";
        }
    }
}
