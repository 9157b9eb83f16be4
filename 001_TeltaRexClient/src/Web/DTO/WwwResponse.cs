/*
 * Outcome of one request; HasError counts a timeout or any non-empty error text.
 */
namespace TeltaRex.Client.Web.DTO
{
    public class WwwResponse
    {
        public string error;
        public bool timeout;
        public string body;
        public string url;

        public bool HasError()
        {
            return timeout || !string.IsNullOrEmpty(error);
        }
    }
}
