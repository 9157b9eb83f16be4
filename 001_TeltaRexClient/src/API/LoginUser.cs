/*
 * Snapshot of the logged-in user, refilled by ClientAPI.GetLoginUser.
 */
using System;

namespace TeltaRex.Client.API
{
    public class LoginUser
    {
        public UserType userType;
        public String userId;
        public String pgUsername;
    }
}
