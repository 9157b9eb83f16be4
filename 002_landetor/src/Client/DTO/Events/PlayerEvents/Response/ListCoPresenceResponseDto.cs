/*
 * Response listing co-present players: content holds one BasicPlayerInfoDto per player, with id,
 * last played location, level, display name and avatar unit id. content stays null unless filled,
 * because no constructor initializes it.
 */
using System.Collections.Generic;
using TeltaRex.Client.Web.DTO.Response;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.PlayerEvents.Response
{
    public class ListCoPresenceResponseDto : PlayerEventResponseData
    {
        public List<BasicPlayerInfoDto> content;

        [Preserve]
        public ListCoPresenceResponseDto()
        {
        }
    }

    public class BasicPlayerInfoDto
    {
        public string userId;
        public string lastPlayedLocation;
        public int playerLevel;
        public string displayName;
        public string avatarUnitId;
    }
}
