/*
 * Request payload claiming from one reward schedule, offering a parameterless constructor and one
 * that fills the schedule id.
 */
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class ClaimScheduledRewardEventData : EventRequestData
    {
        public string rewardScheduleId;

        /// <summary>
        /// Leaves both rewardScheduleId and the type tag unset; only the other constructor assigns
        /// the tag.
        /// </summary>
        [Preserve]
        public ClaimScheduledRewardEventData()
        {
        }

        public ClaimScheduledRewardEventData(string rewardScheduleId)
        {
            this.type = "ClaimScheduledRewardEventData";
            this.rewardScheduleId = rewardScheduleId;
        }
    }
}
