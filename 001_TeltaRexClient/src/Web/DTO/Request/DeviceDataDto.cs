/*
 * Copies the seven device fields of a DeviceDataInfoForTracking into a plain object that is
 * serialized inside the connect and register payloads.
 */
using TeltaRex.Client.Config;

namespace TeltaRex.Client.Web.DTO.Request
{
    public class DeviceDataDto
    {
        public int signInSourceId;
        public string deviceId;
        public string countryCode;
        public string manufacturer;
        public string model;
        public string os;
        public string buildString;

        /// <summary>
        /// Fields are copied one by one, so a null deviceDataInfo throws NullReferenceException,
        /// and a field added on either side must be copied here by hand.
        /// </summary>
        public DeviceDataDto(DeviceDataInfoForTracking deviceDataInfo)
        {
            signInSourceId = deviceDataInfo.signInSourceId;
            deviceId = deviceDataInfo.deviceId;
            countryCode = deviceDataInfo.countryCode;
            manufacturer = deviceDataInfo.manufacturer;
            model = deviceDataInfo.model;
            os = deviceDataInfo.os;
            buildString = deviceDataInfo.buildString;
        }
    }
}
