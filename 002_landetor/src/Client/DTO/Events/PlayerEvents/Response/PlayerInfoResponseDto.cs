/*
 * Response carrying another player's hero info: level, name, avatar, lineup and units, using the
 * same LineupDto and UnitsDto types as the player state. heroInfo stays null unless assigned.
 */
using landetor.Client.DTO.Common;

using TeltaRex.Client.Web.DTO.Response;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.PlayerEvents.Response
{
    public class PlayerInfoResponseDto : PlayerEventResponseData
    {
        public HeroInfoDto heroInfo;

        [Preserve]
        public PlayerInfoResponseDto()
        {
        }
    }

    public class HeroInfoDto
    {
        public int level;
        public string name;
        public string avatar;
        public LineupDto lineup;
        public UnitsDto units;

        [Preserve]
        public HeroInfoDto()
        {
        }
    }
}
