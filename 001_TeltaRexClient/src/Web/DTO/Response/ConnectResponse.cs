/*
 * Reply to connect and register calls; handlers take userId and sessionId from userData.
 */
using TeltaRex.Client.Web.DTO.Response.Common;
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO.Response
{
    public class ConnectResponse : PlayerEventResponseData
    {
        [Preserve] public ConnectResponse()
        {
        }

        public UserDataDto userData;
    }
}
