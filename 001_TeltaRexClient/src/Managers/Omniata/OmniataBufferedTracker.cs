/*
 * Keeps analytics events in a JSON file while they cannot be sent, and replays them before the
 * next live event. BufferEvent appends to the saved list. SendEvent first flushes that list
 * whenever anything may be pending, then sends the new event. Replayed events therefore go out
 * before the new one, in the order they were buffered.
 */
using System.Collections.Generic;
using TeltaRex.Core;
using TeltaRex.Core.SaveLoading;
using UnityEngine;

namespace TeltaRex.Client.Managers.Omniata
{
    public class OmniataBufferedTracker
    {
        private readonly IOmniataWrapper omniataWrapper;
        /// <summary>
        /// Starts false, so the first SendEvent after construction also drains a queue left in the
        /// file by an earlier run.
        /// </summary>
        private bool bufferClear = false;

        private const string filename = "tracking_queue.json";

        public OmniataBufferedTracker(IOmniataWrapper omniataWrapper)
        {
            this.omniataWrapper = omniataWrapper;
        }

        public void SendEvent(OmniataEvent omniataEvent)
        {
            if (!bufferClear)
            {
                FlushAllBufferedEvents();
            }

            DoSendEvent(omniataEvent);
        }
        
        private void DoSendEvent(OmniataEvent omniataEvent)
        {
            switch (omniataEvent.eventType)
            {
                case OmniataEventType.Load:
                    // Null parameters become an empty dictionary before they reach the wrapper.
                    omniataWrapper.TrackOmLoad(omniataEvent.parameters ?? new Dictionary<string, string>());
                    break;
                case OmniataEventType.Revenue:
                    break;
                case OmniataEventType.Other:
                    omniataWrapper.OmTrack(omniataEvent.eventName, omniataEvent.parameters ?? new Dictionary<string, string>());
                    break;
            }
        }

        private void FlushAllBufferedEvents()
        {
            var savedEventQueue = SaveLoad.LoadOrCreateJson<List<OmniataEvent>>(filename);
            foreach (var omniataEvent in savedEventQueue)
            {
                DoSendEvent(omniataEvent);
            }

            // The file is emptied only after every saved event has been passed on. If a send
            // throws, the saved queue and the false flag both stay, so the next SendEvent replays
            // the whole list.
            savedEventQueue.Clear();
            SaveLoad.SaveJson(filename, savedEventQueue);
            bufferClear = true;
        }
        
        public void BufferEvent(OmniataEvent omniataEvent)
        {
            var savedEventQueue = SaveLoad.LoadOrCreateJson<List<OmniataEvent>>(filename);

            savedEventQueue.Add(omniataEvent);
            
            SaveLoad.SaveJson(filename, savedEventQueue);
            // Marks the file as holding unsent events, so the next SendEvent flushes it first.
            bufferClear = false;
        }
    }
    public class OmniataEvent
    {
        public string eventName;
        public OmniataEventType eventType;

        /// <summary>
        /// Preserve keeps this parameterless constructor from being stripped from Unity builds.
        /// </summary>
        [Preserve]
        public OmniataEvent()
        {
        }

        public OmniataEvent(string eventName, OmniataEventType eventType, Dictionary<string, string> parameters)
        {
            this.eventName = eventName;
            this.eventType = eventType;
            this.parameters = parameters;
        }

        public Dictionary<string, string> parameters;
    }
}
