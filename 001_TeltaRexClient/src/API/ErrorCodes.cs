/*
 * Error codes compared against Error.ErrorCode; each value equals its name. ClientAPI reacts to
 * invalid_session and missing_universe_version, and Error.Timeout uses client_timeout.
 */
namespace TeltaRex.Client.API
{
    public class ErrorCodes
    {
        public const string no_such_user = "no_such_user";
        public const string invalid_session = "invalid_session";
        public const string client_timeout = "client_timeout";
        public const string version_not_yet_on_server = "version_not_yet_on_server";
        public const string missing_universe_version = "missing_universe_version";
        public const string unreadable_error = "unreadable_error";
    }
}
