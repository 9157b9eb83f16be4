using Newtonsoft.Json;

namespace King.PublishedSytebex
{
    public static class JsonUtil
    {
        /// <summary>
        /// Writes the values as one JSON array in their order, e.g. ["abc",12,null].
        /// </summary>
        public static string WriteArrayToJson(object[] values)
        {
            return JsonConvert.SerializeObject(values, Formatting.None);
        }
    }
}
