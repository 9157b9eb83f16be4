/*
 * Immutable pair of error code and message; a null Error means success to its callers. Timeout
 * builds a client_timeout error with an empty message, and FakeError uses a code not listed in
 * ErrorCodes.
 */
using System;

namespace TeltaRex.Client.API.DataTypes
{
    public class Error
    {
        private readonly string errorCode;
        private readonly string message;

        public Error(string errorCode, string message)
        {
            this.errorCode = errorCode;
            this.message = message;
        }

        public static Error Timeout()
        {
            return new Error(ErrorCodes.client_timeout, String.Empty);
        }

        public static Error FakeError()
        {
            return new Error("fake_error", "A fake error.");
        }

        public string ErrorCode
        {
            get
            {
                return errorCode;
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
        }
    }
}
