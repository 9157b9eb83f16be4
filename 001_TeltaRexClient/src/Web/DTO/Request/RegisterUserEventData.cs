/*
 * Payload for the REGISTER_USER player event: client secret plus device data, with type set to
 * "RegisterUserEventData".
 */
namespace TeltaRex.Client.Web.DTO.Request
{
    public class RegisterUserEventData : EventRequestData
    {
        public string clientSecret;
        
        public DeviceDataDto deviceData;

        public RegisterUserEventData(string clientSecret, DeviceDataDto deviceData)
        {
            this.clientSecret = clientSecret;
            this.deviceData = deviceData;

            this.type = "RegisterUserEventData";
        }
    }
}
