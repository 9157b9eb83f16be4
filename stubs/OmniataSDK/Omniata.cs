// Stand-in for the Omniata analytics SDK (OmniataSDK.Omniata): a component that records and
// logs the events it is given, and sends nothing over the network.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OmniataSDK
{
    public class Omniata : MonoBehaviour
    {
        public enum LogLevel
        {
            Debug
        }

        /// <summary>
        /// One event as it was given: its name and its parameters, with the user it was tracked for.
        /// </summary>
        public class TrackedEvent
        {
            public string eventType;
            public string uid;
            public Dictionary<string, string> parameters;
        }

        /// <summary>
        /// The component last added; the client library calls the SDK through it.
        /// </summary>
        public static Omniata Instance { get; private set; }

        public readonly List<TrackedEvent> trackedEvents = new List<TrackedEvent>();

        private string uid;

        private void Awake()
        {
            Instance = this;
        }

        public void appDidLaunch(string apiKey, string uid, string org, LogLevel logLevel)
        {
            this.uid = uid;
            Debug.Log("Omniata launched for user " + uid + " (api key " + apiKey + ", org " + org + ")");
        }

        public void TrackOmLoad(Dictionary<string, string> parameters)
        {
            TrackOm("om_load", parameters);
        }

        public void TrackOm(string eventType, Dictionary<string, string> parameters)
        {
            trackedEvents.Add(new TrackedEvent { eventType = eventType, uid = uid, parameters = new Dictionary<string, string>(parameters) });
            Debug.Log("Omniata " + eventType + " for user " + uid + ": " +
                      string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()));
        }
    }
}
