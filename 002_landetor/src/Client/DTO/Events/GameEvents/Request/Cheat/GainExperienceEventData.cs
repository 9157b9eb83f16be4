/*
 * Cheat request payload carrying a single experience amount, tagged with its own type string.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class GainExperienceEventData : EventRequestData
    {
        public int experience;

        public GainExperienceEventData(int experience)
        {
            this.experience = experience;
            type = "GainExperienceEventData";
        }
    }
}
