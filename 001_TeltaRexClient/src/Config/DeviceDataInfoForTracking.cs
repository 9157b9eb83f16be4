/*
 * Plain data object holding the device facts that DeviceData.GetDeviceDataInfoForTracking
 * collects; the constructor sets the public fields, which stay writable afterwards.
 */
namespace TeltaRex.Client.Config
{
    public class DeviceDataInfoForTracking
    {
        public int signInSourceId;
        public string deviceId;
        public string countryCode;
        public string manufacturer;
        public string model;
        public string os;
        public string buildString;

        /// <summary>
        /// DeviceData passes named arguments matching these parameter names, so renaming one here
        /// means renaming it there too.
        /// </summary>
        public DeviceDataInfoForTracking(int signInSourceId, string deviceId, string countryCode, string manufacturer, string model, string os, string buildString)
        {
            this.signInSourceId = signInSourceId;
            this.deviceId = deviceId;
            this.countryCode = countryCode;
            this.manufacturer = manufacturer;
            this.model = model;
            this.os = os;
            this.buildString = buildString;
        }
    }
}
