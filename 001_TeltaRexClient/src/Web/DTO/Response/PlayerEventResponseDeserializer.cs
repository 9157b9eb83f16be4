/*
 * Decodes a player event reply in two passes: the outer JSON is read into a wrapper whose
 * eventResponseData stays raw JSON text, then that text is deserialized into the caller's type,
 * such as ConnectResponse.
 */
using Newtonsoft.Json;
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO.Response
{
    public class PlayerEventResultWrapper
    {
        [Preserve] public PlayerEventResultWrapper()
        {
        }

        public PlayerEventResult eventResult;
    }

    public class PlayerEventResult
    {
        [Preserve] public PlayerEventResult()
        {
        }

        public string eventResultType;
        public Newtonsoft.Json.Linq.JRaw eventResponseData;
    }


    public class PlayerEventResponseData
    {
        [Preserve] public PlayerEventResponseData()
        {
        }

        public string type;
    }

    public static class PlayerEventResponseDeserializer
    {
        public static T DeserializePlayerEvent<T>(string playerEventResultString)
        where T : PlayerEventResponseData
        {
            PlayerEventResultWrapper wrapper = JsonConvert.DeserializeObject<PlayerEventResultWrapper>(playerEventResultString);
            // A reply without eventResult or eventResponseData makes this line throw
            // NullReferenceException, and a JSON null there also leaves nothing to dereference.
            return JsonConvert.DeserializeObject<T>(wrapper.eventResult.eventResponseData.ToString());
        }
    }
}
