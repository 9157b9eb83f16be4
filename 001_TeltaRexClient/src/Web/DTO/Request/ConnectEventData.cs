/*
 * Payload for the CONNECT player event: user id, client secret and device data, with type set to
 * "ConnectEventData".
 */
namespace TeltaRex.Client.Web.DTO.Request
{
    public class ConnectEventData : EventRequestData
    {
        public string userId;
        public string clientSecret;
        
        public DeviceDataDto deviceData;

        public ConnectEventData(string userId, string clientSecret, DeviceDataDto deviceData)
        {
            this.userId = userId;
            this.clientSecret = clientSecret;
            this.deviceData = deviceData;
            
            this.type = "ConnectEventData";
        }
    }
}
