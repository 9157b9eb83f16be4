/*
 * Newtonsoft converter for string members that hold JSON text: writing emits the string as raw
 * JSON instead of a quoted string, and reading loads a JSON object and returns its text.
 */
using Newtonsoft.Json;
using System;
using TeltaRex.Core;
using Newtonsoft.Json.Linq;

namespace TeltaRex.Client.Web.DTO
{
    public class RawJsonConverter : JsonConverter
    {
        [Preserve]
        public RawJsonConverter()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteRawValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // JObject.Load needs the reader at an object, so an array or plain value here throws.
            JObject jsonObject = JObject.Load(reader);
            return jsonObject.ToString();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(string).IsAssignableFrom(objectType);
        }

        public override bool CanRead
        {
            get { return true; }
        }
    }
}
