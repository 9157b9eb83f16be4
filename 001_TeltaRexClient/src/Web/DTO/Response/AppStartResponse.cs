/*
 * Reply to appStart; UserServiceClient forwards status, customMessage, serverTime and
 * latestUniverseVersion to its callback unchanged.
 */
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO.Response
{
    public class AppStartResponse
    {
        [Preserve] public AppStartResponse()
        {
        }

        public string status;
        public string customMessage;
        public string serverTime;
        public string latestUniverseVersion;
    }
}
