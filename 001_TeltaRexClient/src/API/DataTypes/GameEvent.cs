/*
 * A serializable game event: the payload, ids, type, creation time, universe hash and cheat flags
 * go into JSON, and the completion callback does not.
 */
using Newtonsoft.Json;
using TeltaRex.Client.Web.DTO;

namespace TeltaRex.Client.API.DataTypes
{
    public class GameEvent
    {
        [JsonConverter(typeof(RawJsonConverter))]
        public string eventData;
        public string eventId;
        public string gameEventType;
        public long age;
        public string createdOn;
        // We try to use universeHash instead of universeVersion whenever we can
        public string universeVersion;
        public CheatData cheatData;

        /// <summary>
        /// JsonIgnore keeps the callback out of the JSON, so an event read back from JSON has a
        /// null callback.
        /// </summary>
        [JsonIgnore]
        public GameEventCallback callback;

        [Core.Preserve]
        public GameEvent()
        {}
        
        /// <summary>
        /// The universeHash argument is stored in universeVersion; age is not set here and stays 0.
        /// </summary>
        public GameEvent(string eventData, string eventId, string gameEventType, string createdOn, string universeHash, CheatData cheatData, GameEventCallback callback)
        {
            this.eventData = eventData;
            this.callback = callback;
            this.cheatData = cheatData;
            this.gameEventType = gameEventType;
            this.createdOn = createdOn;
            this.universeVersion = universeHash;
            this.eventId = eventId;
        }
    }
}
