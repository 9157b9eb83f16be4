/*
 * Wraps the Facebook Unity SDK. The constructor initializes the SDK, or reuses an init that
 * already happened, and init completion logs in automatically when the saved user type is
 * Facebook. A successful login stores the Facebook user id and token in the client save data and
 * raises onFacebookAuthenticationCompleted. It then starts two Graph API requests: profile fields
 * are raised through onFacebookProfileInfoRetrieved, and the picture URL is used to download an
 * image into UserProfilePicture. Authenticate has no effect until initialization has finished.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using Newtonsoft.Json;
using TeltaRex.Client.API;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using System.Collections.Generic;
using UnityEngine;

using HideUnityDelegate = global::Facebook.Unity.HideUnityDelegate;
using InitDelegate = global::Facebook.Unity.InitDelegate;

namespace TeltaRex.Client.Managers.Facebook
{
    public class FacebookManager
    {
        public delegate void FacebookAuthenticationCompleted(string fbUserId, string fbAuthToken);
        /// <summary>
        /// The callback fields start as no-op lambdas, so they can be invoked without a null check
        /// even when nobody has assigned a handler.
        /// </summary>
        public FacebookAuthenticationCompleted onFacebookAuthenticationCompleted = (fbUserId, fbAuthToken) => { };
        public delegate void FacebookProfileInfoRetrieved(FacebookProfileInfo facebookProfileInfo);
        public FacebookProfileInfoRetrieved onFacebookProfileInfoRetrieved = facebookProfileInfo => { };
        public delegate void FacebookAuthenticationCancelled();
        public FacebookAuthenticationCancelled onFacebookAuthenticationCancelled = () => { };

        public Texture2D UserProfilePicture { get; private set; }
        private readonly IClientSaveData clientSaveData;
        private readonly TextureDownloader textureDownloader;
        private bool initialized = false;
        /// <summary>
        /// The only read permission requested at login.
        /// </summary>
        private string[] permissions = new string[] {"email"};

        public FacebookManager(IClientSaveData clientSaveData, TextureDownloader textureDownloader, string facebookAppId)
        {
            this.clientSaveData = clientSaveData;
            this.textureDownloader = textureDownloader;

            // When the SDK is already initialized, OnInit runs here inside the constructor. An
            // automatic login it starts can therefore raise the callbacks before the caller has
            // replaced the default no-op handlers.
            if (IsFbInitialized())
            {
                SPLogger.LogDebug("FacebookManager::ctor Facebook is initialized.");
                OnInit();
            }
            else
            {
                SPLogger.LogDebug("FacebookManager::ctor Calling FB.Init");
                FB.Init(
                    facebookAppId,
                    true,
                    true,
                    true,
                    false,
                    true,
                    null,
                    OnHideUnity,
                    OnInit
                );
            }
        }

        private void OnHideUnity(bool isUnityShown)
        {
            SPLogger.LogDebug("FACEBOOK APPSWITCH FORCED. isUnityShown: " + isUnityShown);
        }

        /// <summary>
        /// Sets the local flag so IsFbInitialized reports true, then logs in automatically only for
        /// users saved as Facebook users.
        /// </summary>
        private void OnInit()
        {
            initialized = true;

            SPLogger.LogDebug("Facebook Init complete.");
            if (clientSaveData.GetUserData().userType == UserType.Facebook)
                Authenticate();
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        private bool IsFbInitialized()
        {
            // Either the SDK's own flag or this instance's OnInit having run counts as
            // initialized.
            return FB.IsInitialized || initialized;
        }

        public void Authenticate()
        {
            // Before initialization this call is silently dropped, and OnInit calls it again for
            // Facebook users. An existing session skips the login dialog and goes straight to
            // OnLogin.
            if (IsFbInitialized())
            {
                if (FB.IsLoggedIn)
                    OnLogin();
                else
                    FB.LogInWithReadPermissions(permissions, LoginCallback);
			}

		}

        /// <summary>
        /// The result object is not inspected, so any outcome that leaves the SDK logged out,
        /// errors included, is reported as a cancellation.
        /// </summary>
        private void LoginCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
                OnLogin();
            else
                onFacebookAuthenticationCancelled();
        }

		/// <summary>
		/// Returns an empty string rather than null when no access token exists;
		/// GetCurrentAccessToken follows the same rule.
		/// </summary>
		private string GetCurrentFbUserId()
		{
			if (AccessToken.CurrentAccessToken != null)
			{
				return AccessToken.CurrentAccessToken.UserId;
			}

			return "";
		}

		private string GetCurrentAccessToken()
		{
			if (AccessToken.CurrentAccessToken != null)
			{
				return AccessToken.CurrentAccessToken.TokenString;
			}
			return "";
		}

        /// <summary>
        /// Reached only when FB.IsLoggedIn is true. The id and token are saved before the
        /// completion callback runs, so handlers see persisted save data. The picture and profile
        /// requests are started afterwards and finish asynchronously.
        /// </summary>
        private void OnLogin()
        {
            clientSaveData.GetUserData().fbUserId = GetCurrentFbUserId();
            clientSaveData.GetUserData().fbAuthToken = AccessToken.CurrentAccessToken.TokenString;
            clientSaveData.Save();
            onFacebookAuthenticationCompleted(GetCurrentFbUserId(), GetCurrentAccessToken());
            LoadProfilePicture();
            GetProfileInfo();
        }

        public void Logout()
        {
            if (IsFbInitialized() && FB.IsLoggedIn)
            {
                SPLogger.LogDebug("Doing FB.Logout");
                FB.LogOut();
            }
            else
            {
                SPLogger.LogDebug($"FB not intialized or logged in. Not logging out. IsInitialized: {IsFbInitialized()} IsLoggedIn: {IsLoggedIn()}");
            }
            // The cached picture is cleared even when no SDK logout happened.
            UserProfilePicture = null;
        }

        private void GetProfileInfo()
        {
            FB.API("/me?fields=id,first_name,gender,locale,timezone", global::Facebook.Unity.HttpMethod.GET, APICallback);
        }
        
        /// <summary>
        /// Failed requests raise nothing. The raw JSON keys match the fields requested in
        /// GetProfileInfo and the public field names of FacebookProfileInfo.
        /// </summary>
        private void APICallback(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                var facebookProfileInfo = JsonConvert.DeserializeObject<FacebookProfileInfo>(result.RawResult);
                onFacebookProfileInfoRetrieved(facebookProfileInfo);
            }
        }

        private void LoadProfilePicture()
        {
            LoadPictureApi(GetPictureUrl("me", 128, 128));
        }

        private void LoadPictureApi(string url)
        {
            // With redirect=false the Graph API answers with JSON holding the image URL rather
            // than the image itself. On error the current picture is left unchanged.
            FB.API(url, global::Facebook.Unity.HttpMethod.GET, result => {
                if (result.Error != null)
                {
                    return;
                }

                string fbProfileImageUrl = DeserializePictureUrlString(result.RawResult);
                textureDownloader.LoadTexture(fbProfileImageUrl, LoadTextureCallback);
            });
        }

        private void LoadTextureCallback(string url, Texture2D texture)
        {
            UserProfilePicture = texture;
        }

        private static string DeserializePictureUrlString(string response)
        {
            return DeserializePictureUrlObject(global::Facebook.MiniJSON.Json.Deserialize(response));
        }

        /// <summary>
        /// Expects a top-level object whose "data" entry is itself an object; any other shape makes
        /// the casts throw. Returns null when "data" has no "url" key.
        /// </summary>
        private static string DeserializePictureUrlObject(object pictureObj)
        {
            var picture = (Dictionary<string, object>)(((Dictionary<string, object>)pictureObj)["data"]);
            object url;

            if (picture.TryGetValue("url", out url))
            {
                return (string)url;
            }

            return null;
        }

        // From https://developers.facebook.com/docs/graph-api/reference/user/picture/
        private static string GetPictureUrl(string facebookID, int? width = null, int? height = null, string type = null)
        {
            // Example: GetPictureUrl("me", 128, 128) builds "/me/picture" and the query
            // "&width=128&height=128&redirect=false", giving
            // "/me/picture?g&width=128&height=128&redirect=false". The query is never empty
            // because redirect=false is always appended.
            string url = string.Format("/{0}/picture", facebookID);
            string query = width != null ? "&width=" + width.ToString() : "";
            query += height != null ? "&height=" + height.ToString() : "";
            query += type != null ? "&type=" + type : "";
            query += "&redirect=false";
            if (query != "") url += ("?g" + query);

            return url;
        }
    }

    /// <summary>
    /// Target type for JsonConvert in APICallback; its field names follow the JSON keys of the
    /// profile response.
    /// </summary>
    public class FacebookProfileInfo
    {
        public string id;
        public string first_name;
        public string gender;
        public string locale;
        public string timezone;

        /// <summary>
        /// [Preserve] keeps this parameterless constructor from being removed by Unity's code
        /// stripping, since JsonConvert creates instances through reflection.
        /// </summary>
        [Preserve]
        public FacebookProfileInfo()
        {

        }
    }
}
