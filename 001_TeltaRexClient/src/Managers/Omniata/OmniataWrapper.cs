/*
 * Passes IOmniataWrapper calls straight to the OmniataSDK singleton. The stored tracking key is
 * read only by ChangeUserData, which relaunches the SDK with that key and a new user id.
 * ChangeTrackingKey updates the key for that call without contacting the SDK.
 */
using System.Collections.Generic;
using OmniataSDK;
using UnityEngine;

namespace TeltaRex.Client.Managers.Omniata
{
    public class OmniataWrapper : IOmniataWrapper
    {
        private string trackingKey;

        public OmniataWrapper(string trackingKey)
        {
            this.trackingKey = trackingKey;
        }
        
        public void ChangeTrackingKey(string newKey)
        {
            trackingKey = newKey;
        }

        public void AppDidLaunch(string API_KEY, string UID, string ORG, OmniataSDK.Omniata.LogLevel LOGLEVEL)
        {
            // Uses the key passed in, not the stored field.
            OmniataSDK.Omniata.Instance.appDidLaunch(API_KEY, UID, ORG, LOGLEVEL);
        }

        public void OmTrack(string method, Dictionary<string, string> parameters)
        {
            OmniataSDK.Omniata.Instance.TrackOm(method, parameters);
        }

        public void TrackOmLoad(Dictionary<string, string> parameters)
        {
            OmniataSDK.Omniata.Instance.TrackOmLoad(parameters);
        }

        public void ChangeUserData(string newUid)
        {
            OmniataSDK.Omniata.Instance.appDidLaunch(trackingKey, newUid, "ORG_ID_PLACEHOLDER", OmniataSDK.Omniata.LogLevel.Debug);
        }
    }
}
