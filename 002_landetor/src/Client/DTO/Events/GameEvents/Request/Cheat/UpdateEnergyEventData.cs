/*
 * Cheat request payload carrying one signed integer delta for energy, stored unchanged.
 */
using TeltaRex.Client.Web.DTO;

namespace landetor.Client.DTO.Events.GameEvents.Request.Cheat
{
    public class UpdateEnergyEventData : EventRequestData
    {
        public int delta;

        public UpdateEnergyEventData(int delta)
        {
            this.delta = delta;
            type = "UpdateEnergyEventData";
        }
    }
}
