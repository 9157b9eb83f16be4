/*
 * Deserializes JSON objects into Event instances for Newtonsoft.Json. ReadJson loads the whole
 * object and reads its eventType, but every value takes the default branch and becomes a plain
 * Event. CanConvert accepts Event and any type assignable to it.
 */
using TeltaRex.Core.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using landetor.Client.DTO.Events.GameEvents.Response;

namespace landetor.Client.Conversion
{
	public class EventResponseConverter : JsonConverter {
		public EventResponseConverter()
		{
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new System.NotImplementedException();
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer) {
			var jObject = JObject.Load(reader);
			string eventType = jObject["eventType"].Value<string> ();

			switch (eventType) {
			default:
				return jObject.ToObject<Event>();
			}
		}

		public override bool CanConvert(System.Type objectType)
		{
			if (typeof(Event).IsAssignableFrom(objectType))
				return true;
			return false;
		}
	}
}
