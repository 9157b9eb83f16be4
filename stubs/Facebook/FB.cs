// Stand-in for the Facebook Unity SDK (Facebook.Unity): a sign-in that needs no network.
// FB.Init initialises and calls back at once; a login makes up a user id and an access token;
// FB.API answers the profile ("/me?...") and picture ("/me/picture?...") requests with plain
// made-up data in the shape the Graph API gives.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET
    }

    public interface ILoginResult
    {
    }

    public interface IGraphResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }

        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }
    }

    public static class FB
    {
        private class LoginResult : ILoginResult
        {
        }

        private class GraphResult : IGraphResult
        {
            public string Error { get; set; }
            public string RawResult { get; set; }
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests,
            string authResponse, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        private static readonly Random random = new Random();

        /// <summary>
        /// Always succeeds: the user id is made of 11 digits and the token of 32 hex digits.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string userId = "10" + random.Next(100000000, 1000000000);
            AccessToken.CurrentAccessToken = new AccessToken(userId, Guid.NewGuid().ToString("N"));
            callback(new LoginResult());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Without a login, and for any other request, the result carries an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            GraphResult result = new GraphResult();
            AccessToken token = AccessToken.CurrentAccessToken;
            if (token == null)
            {
                result.Error = "No user is logged in.";
            }
            else if (query.StartsWith("/me/picture"))
            {
                result.RawResult = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    {"data", new Dictionary<string, object>
                    {
                        {"url", "https://graph.facebook.example/" + token.UserId + "/picture.png"}
                    }}
                });
            }
            else if (query.StartsWith("/me"))
            {
                result.RawResult = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    {"id", token.UserId},
                    {"first_name", "Player"},
                    {"gender", "unknown"},
                    {"locale", "en_US"},
                    {"timezone", "0"}
                });
            }
            else
            {
                result.Error = "Unsupported request: " + query;
            }
            callback(result);
        }
    }
}
