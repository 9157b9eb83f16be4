/*
 * Error body shape; WwwWebHelper turns errorCode and message into an Error.
 */
using TeltaRex.Core;

namespace TeltaRex.Client.Web.DTO.Response
{
    public class ErrorResponse
    {
        [Preserve] public ErrorResponse()
        {
        }

        public string errorCode;
        public string message;
    }
}
