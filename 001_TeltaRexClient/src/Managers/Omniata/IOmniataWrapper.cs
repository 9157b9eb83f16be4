using System.Collections.Generic;

namespace TeltaRex.Client.Managers.Omniata
{
    /// <summary>
    /// The calls the client library makes on the Omniata SDK.
    /// </summary>
    public interface IOmniataWrapper
    {
        void ChangeTrackingKey(string newKey);
        void AppDidLaunch(string API_KEY, string UID, string ORG, OmniataSDK.Omniata.LogLevel LOGLEVEL);
        void OmTrack(string method, Dictionary<string, string> parameters);
        void TrackOmLoad(Dictionary<string, string> parameters);
    }
}
