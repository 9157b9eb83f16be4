/*
 * Cheat request payload naming one reward schedule to reset; it carries only the schedule id and
 * the type tag.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class ResetRewardScheduleEventData : EventRequestData
    {
        public string rewardScheduleId;

        public ResetRewardScheduleEventData(string rewardScheduleId)
        {
            this.rewardScheduleId = rewardScheduleId;
            type = "ResetRewardScheduleEventData";
        }
    }
}
