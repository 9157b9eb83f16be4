/*
 * Cheat request payload setting a unit's rank to the given integer, with no range check made here.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class SetUnitRankEventData : EventRequestData
    {
        public string unitId;
        public int rank;

        public SetUnitRankEventData(string unitId, int rank)
        {
            this.unitId = unitId;
            this.rank = rank;
            type = "SetUnitRankEventData";
        }
    }
}
