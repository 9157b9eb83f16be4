/*
 * Session id and user id read from connect and register replies.
 */
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO.Response.Common
{
    public class UserDataDto
    {
        [Preserve] public UserDataDto()
        {
        }

        public string sessionId;
        public string userId;
    }
}
