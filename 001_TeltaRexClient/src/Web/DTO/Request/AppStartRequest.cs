/*
 * Request body for the appStart call; the public field names become the JSON keys.
 */
namespace TeltaRex.Client.Web.DTO.Request
{
    public class AppStartRequest
    {
        public string appId;
        public string apiVersion;
        public string os;
        public string deviceType;
        public string deviceName;
        public string deviceId;
        public string locale;
        public string userId;
        public string appVersion;
        public string universeVersion;

        /// <summary>
        /// Takes deviceName before deviceType and deviceId last, so callers must pass values in
        /// this order; universeHash is stored under universeVersion.
        /// </summary>
        public AppStartRequest(string appId, string apiVersion, string os, string deviceName, string deviceType,
            string locale, string userId, string appVersion, string universeHash, string deviceId)
        {
            this.appId = appId;
            this.apiVersion = apiVersion;
            this.os = os;
            this.deviceType = deviceType;
            this.deviceName = deviceName;
            this.deviceId = deviceId;
            this.locale = locale;
            this.userId = userId;
            this.appVersion = appVersion;
            universeVersion = universeHash;
        }
    }
}
