/*
 * One player's profile as the server returns it, and the list form; playerProfiles has no
 * initializer, so a reply without it leaves null.
 */
using System.Collections.Generic;
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO.Response
{
    public class PlayerProfileResponse
    {
        [Preserve] public PlayerProfileResponse()
        {
        }

        public string userId;
        public string displayName;
        public string profilePictureUrl;
        public string lastCompletedLocation;
        public string lastStartedLocation;
        public int playerLevel;
    }

    public class ListPlayersResponse
    {
        [Preserve] public ListPlayersResponse()
        {
        }

        public List<PlayerProfileResponse> playerProfiles;
    }
}
