/*
 * Provides player profile data in two ways. Requests to read another player's info, or to change
 * the local player's name and avatar, go out as player events through PlayerEventSender. Their
 * results come back later through callbacks, with the response deserialized and converted into
 * ExtendedPlayerInfo. The local player's own PlayerProfile is assembled on demand from the login
 * user, the client API's profile picture and saved progression data. One shared list holds the
 * profiles that GetPlayers hands out.
 */
using System.Collections.Generic;
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Web;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Client.Web.DTO.Response;
using landetor.Client.Data;
using landetor.Client.DTO.Common;
using landetor.Client.DTO.Events.PlayerEvents.Request;
using landetor.Client.DTO.Events.PlayerEvents.Response;
using landetor.Client.ResponseProcessing;
using landetor.UserProgress.Data;
using landetor.Game;
using UnityEngine;
using TeltaRex.Client.Config;

namespace landetor.Client.Services
{
    public class PlayerProfileService
    {
        /// <summary>
        /// On success playerInfo is set and error is null; on failure playerInfo is null and error
        /// describes what went wrong.
        /// </summary>
        public delegate void GetPlayerProfileCompleted(ExtendedPlayerInfo playerInfo, Error error);

        private readonly IClientAPI clientApi;
        private readonly UserProgressionData userProgressionData;
        private readonly Universe universe;
        private readonly PlayerEventSender playerEventSender;
        /// <summary>
        /// One instance reused by every parameterless GetMyPlayerProfile call, so any reference
        /// taken earlier sees later refreshes.
        /// </summary>
        private readonly PlayerProfile myPlayerProfile = new PlayerProfile();
        /// <summary>
        /// Shared list that UpdatePlayers, GetPlayers and OnUpdatePlayersComplete clear and refill;
        /// GetPlayers returns this list itself.
        /// </summary>
        private readonly List<PlayerProfile> playerProfiles = new List<PlayerProfile>(); 

        public PlayerProfileService(IClientAPI clientApi, UserProgressionData userProgressionData, Universe universe, ServiceEndpointData serviceEndpointData, WebSender webSender, PlayerEventSender playerEventSender)
        {
            this.clientApi = clientApi;
            this.userProgressionData = userProgressionData;
            this.universe = universe;
            this.playerEventSender = playerEventSender;
        }

        public void SetPlayerData(string name, string avatar, System.Action<Error> callback)
        {
            var eventData = new SetPlayerDataEventData(name, avatar);
            // The response is logged before it is checked, and the callback gets null on success
            // or the error parsed from the response.
            playerEventSender.SendPlayerEvent("SET_PLAYER_DATA", eventData, (WwwResponse response) =>
            {
                WwwWebHelper.LogError(response);
                if (!response.HasError())
                {
                    callback(null);
                    return;
                }
                var error = WwwWebHelper.GetErrorFromResponse(response);
                callback(error);
            });
        }

        public void GetPlayerProfile(string requestedUserId, GetPlayerProfileCompleted callback)
        {
            var playerInfoEventData = new PlayerInfoEventData(requestedUserId);
            playerEventSender.SendPlayerEvent("GET_PLAYER_INFO", playerInfoEventData, (WwwResponse response) =>
            {
                WwwWebHelper.LogError(response);
                if (!response.HasError())
                {
                    var playerInfoResponseDto = PlayerEventResponseDeserializer.DeserializePlayerEvent<PlayerInfoResponseDto>(response.body);
                    // The returned info uses requestedUserId as its userId, not any id found in
                    // the response body.
                    var extendedPlayerInfo = ToExtendedPlayerInfo(playerInfoResponseDto, requestedUserId);
                    callback(extendedPlayerInfo, null);
                }
                else
                {
                    var error = WwwWebHelper.GetErrorFromResponse(response);
                    callback(null, error);
                }
            });
        }

        private ExtendedPlayerInfo ToExtendedPlayerInfo(PlayerInfoResponseDto playerInfoResponseDto, string userId)
        {
            var extendedPlayerInfo = new ExtendedPlayerInfo();
            extendedPlayerInfo.userId = userId;
            extendedPlayerInfo.level = playerInfoResponseDto.heroInfo.level;
            extendedPlayerInfo.name = playerInfoResponseDto.heroInfo.name;
            extendedPlayerInfo.avatar = playerInfoResponseDto.heroInfo.avatar;
            // The lineup is copied only when both lineup and its unitLineup are present; otherwise
            // the lineup is left as it is.
            if (playerInfoResponseDto.heroInfo.lineup != null && playerInfoResponseDto.heroInfo.lineup.unitLineup != null)
                ResponseDtoTranslator.ApplyUnitLineup(playerInfoResponseDto.heroInfo.lineup, extendedPlayerInfo.lineup);
            // Units are read without null checks, so heroInfo.units, each unit's statues and its
            // filledRuneSlots must all be present in the response.
            foreach (UnitPlayerStateDto unitStateDto in playerInfoResponseDto.heroInfo.units.units)
            {
                var unitInfo = new UnitInfo
                {
                    unitId = unitStateDto.unitId,
                    rank = unitStateDto.rank,
                    statues = new List<string> {unitStateDto.statues.Left, unitStateDto.statues.Right},
                    filledRuneSlots = new List<int>()
                };
                foreach (int filledRuneSlot in unitStateDto.filledRuneSlots)
                {
                    unitInfo.filledRuneSlots.Add(filledRuneSlot);
                }
                extendedPlayerInfo.units.Add(unitInfo);
            }
            return extendedPlayerInfo;
        }

        /// <summary>
        /// Every field of the shared instance is refreshed from current login, progression and
        /// Globals data on each call. The avatar icon comes from the menu setup, and the level
        /// comes from hero progression in Globals.
        /// </summary>
        public PlayerProfile GetMyPlayerProfile()
        {
            LoginUser loginUser = clientApi.GetLoginUser();
            myPlayerProfile.texture = clientApi.GetProfilePicture();
            myPlayerProfile.userId = loginUser.userId;
            myPlayerProfile.lastPlayedLocation = userProgressionData.latestPlayedLocation;
            myPlayerProfile.me = true;
            myPlayerProfile.avatarIcon = Globals.Get().menuSetup.emblaMapIcon;
            myPlayerProfile.displayName = userProgressionData.heroProgress.name;
            myPlayerProfile.avatarUnitId = userProgressionData.heroProgress.avatar;
            myPlayerProfile.playerLevel = Globals.Get().userProgression.heroProgression.GetPlayerLevel();
            return myPlayerProfile;
        }

        /// <summary>
        /// Resets the shared list so it holds only the local player's profile.
        /// </summary>
        public void UpdatePlayers()
        {
            playerProfiles.Clear();
            playerProfiles.Add(GetMyPlayerProfile());
        }

        /// <summary>
        /// On success the list is replaced by the co-presence entries in response order, and the
        /// local profile is then appended last. On an error response the list is left as it was.
        /// </summary>
        private void OnUpdatePlayersComplete(WwwResponse wwwResponse)
        {
            WwwWebHelper.LogError(wwwResponse);
            if (!wwwResponse.HasError())
            {
                var listCoPresenceResponseDto = PlayerEventResponseDeserializer.DeserializePlayerEvent<ListCoPresenceResponseDto>(wwwResponse.body);
                playerProfiles.Clear();
                foreach (var playerInfoDto in listCoPresenceResponseDto.content)
                {
                    var playerProfile = new PlayerProfile();
                    playerProfile.avatarUnitId = playerInfoDto.avatarUnitId;
                    playerProfile.displayName = playerInfoDto.displayName;
                    playerProfile.lastPlayedLocation = playerInfoDto.lastPlayedLocation;
                    playerProfile.playerLevel = playerInfoDto.playerLevel;
                    playerProfile.userId = playerInfoDto.userId;
                    playerProfiles.Add(playerProfile);
                }
                playerProfiles.Add(GetMyPlayerProfile());
            }
        }

        /// <summary>
        /// Does the same reset as UpdatePlayers. The caller receives the internal list, so the next
        /// call to any of these methods clears and refills it.
        /// </summary>
        public List<PlayerProfile> GetPlayers()
        {
            playerProfiles.Clear();
            playerProfiles.Add(GetMyPlayerProfile());
            return playerProfiles;
        }

        /// <summary>
        /// Returns the id of the first location whose order matches, or an empty string if none
        /// does. With locations ordered 1, 2 and 3, a sortOrder of 3 returns the third location's
        /// id.
        /// </summary>
        private string GetLocationFromSortOrder(int sortOrder)
        {
            foreach (Location location in universe.locations)
            {
                if (location.order == sortOrder)
                {
                    return location.id;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares each profile's userId with the current login user and returns the first match,
        /// or null when the list has no entry for that user.
        /// </summary>
        public PlayerProfile GetMyPlayerProfile(List<PlayerProfile> playerProfiles)
        {
            LoginUser loginUser = clientApi.GetLoginUser();
            for(int i = 0; i < playerProfiles.Count; i++)
            {
                var pp = playerProfiles[i];
                if (pp.userId == loginUser.userId)
                {
                    return pp;
                }
            }
            return null;
        }

        /// <summary>
        /// A null or empty latestPlayedLocation leaves the existing value in place instead of
        /// blanking it.
        /// </summary>
        private void UpdateMyLastPlayedLocation(List<PlayerProfile> playerProfiles)
        {
            PlayerProfile myPlayerProfile = GetMyPlayerProfile(playerProfiles);
            if (myPlayerProfile != null)
            {
                if(!string.IsNullOrEmpty(userProgressionData.latestPlayedLocation))
                {
                    myPlayerProfile.lastPlayedLocation = userProgressionData.latestPlayedLocation;
                }
            }
        }   

        /// <summary>
        /// Plain record for one player. texture, avatarIcon and me are filled only for the local
        /// player, by GetMyPlayerProfile.
        /// </summary>
        public class PlayerProfile
        {
            public string userId;
            public string displayName;
            public Texture2D texture;
            public string lastPlayedLocation;
            public int playerLevel;
            public string avatarUnitId;
            public Sprite avatarIcon;
            public bool me;
        }
    }
}
