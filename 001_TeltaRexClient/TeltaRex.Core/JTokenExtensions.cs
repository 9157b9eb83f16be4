using Newtonsoft.Json.Linq;

namespace TeltaRex.Core
{
    public static class JTokenExtensions
    {
        /// <summary>
        /// True for a missing token, JSON null, an empty object, array or string.
        /// </summary>
        public static bool IsNullOrEmpty(this JToken token)
        {
            return token == null ||
                   token.Type == JTokenType.Null ||
                   token.Type == JTokenType.Undefined ||
                   (token.Type == JTokenType.Object && !token.HasValues) ||
                   (token.Type == JTokenType.Array && !token.HasValues) ||
                   (token.Type == JTokenType.String && token.ToString() == string.Empty);
        }
    }
}
