/*
 * Dungeon request payload naming the dungeon to complete.
 */
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Request.Dungeon
{
    public class CompleteDungeonEventData : EventRequestData
    {
        public string dungeonId;

        /// <summary>
        /// Leaves dungeonId and the type tag unset; only the other constructor sets both.
        /// </summary>
        [Preserve]
        public CompleteDungeonEventData()
        {
        }

        public CompleteDungeonEventData(string dungeonId)
        {
            this.dungeonId = dungeonId;
            this.type = "CompleteDungeonEventData";
        }
    }
}
