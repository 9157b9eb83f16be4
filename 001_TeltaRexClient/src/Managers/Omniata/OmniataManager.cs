/*
 * Starts the analytics SDK for the saved user and routes every tracking call through
 * OmniataBufferedTracker. Events are sent live once the SDK has launched and are written to the
 * buffer file before that. Construction reads the user id, tries to launch, then records the app
 * start, so with no saved user id the om_load event goes to the buffer. User profile data is sent
 * only when it differs from the copy saved for that user id.
 */
using System.Collections.Generic;
using TeltaRex.Client.Config;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;
using UnityEngine;

namespace TeltaRex.Client.Managers.Omniata
{
    public class OmniataManager
    {
        private readonly IClientSaveData clientSaveData;
        private readonly OmniataBufferedTracker omniataBufferedTracker;
        private readonly IOmniataWrapper omniataWrapper;
        private string trackingKey;
        private readonly string appVersion;
        
        private string userId;

        /// <summary>
        /// Set only after AppDidLaunch returns without throwing. BufferOrSendEvent reads it to
        /// choose between sending and buffering.
        /// </summary>
        private bool omniataInitializationComplete = false;
        

        public OmniataManager(IClientSaveData clientSaveData, OmniataBufferedTracker omniataBufferedTracker, IOmniataWrapper omniataWrapper, string trackingKey, string appVersion)
        {
            this.clientSaveData = clientSaveData;
            this.omniataBufferedTracker = omniataBufferedTracker;
            this.omniataWrapper = omniataWrapper;
            this.trackingKey = trackingKey;
            this.appVersion = appVersion;
            var userId = this.userId = clientSaveData.GetUserData().userId;
            InitOmniata(userId);
            TrackAppInstallMaybe();
            TrackAppStart();
            // Subscribed after the first launch attempt; the handler only records the new id.
            clientSaveData.onUserDataSaved += UserIdPossiblyUpdated;
        }

        private void UserIdPossiblyUpdated(string newUserId)
        {
            // A null id, or one equal to the current id, leaves the stored value unchanged.
            var userIdHasChanged = this.userId != newUserId && newUserId != null;
            if (userIdHasChanged)
            {
                this.userId = newUserId;
            }
        }

        public void InitOmniata(string userId)
        {
            // A null or empty id leaves the SDK unlaunched, so events keep being buffered until a
            // call with a real id succeeds.
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }
            // Once the launch has succeeded, further calls do nothing. A launch that throws is
            // logged and leaves the flag false, so a later call can try again.
            if(!omniataInitializationComplete)
            {
                try
                {
                    omniataWrapper.AppDidLaunch(trackingKey, userId, "ORG_ID_PLACEHOLDER", OmniataSDK.Omniata.LogLevel.Debug);
                    omniataInitializationComplete = true;
                }
                catch (System.Exception e)
                {
                    SPLogger.LogError("Failed initializing omniata");
                    SPLogger.LogException(e);
                }
            }
        }

        public void TrackUserData(string countryCode, string dateOfBirth, string gender, string locale, string timezone, string environmentName)
        {
            var trackingUserData = new TrackingUserData(countryCode, dateOfBirth, gender, locale, timezone);
            // environmentName is sent but is not part of the comparison, so a change of
            // environment alone does not resend om_user.
            if (HasChanged(trackingUserData))
            {
                TrackCustomEvent("om_user", new Dictionary<string, string>()
                {
                    {"country_code", trackingUserData.countryCode},
                    {"dob", trackingUserData.dateOfBirth},
                    {"gender", trackingUserData.gender},
                    {"om_locale", trackingUserData.locale},
                    {"om_timezone", trackingUserData.timezone},
                    {"environment", environmentName}
                });
            }
        }

        /// <summary>
        /// Updates both the key this class uses for later launches and the wrapper's own copy.
        /// </summary>
        public void ChangeTrackingKey(string newKey)
        {
            this.trackingKey = newKey;
            omniataWrapper.ChangeTrackingKey(newKey);
        }
        
        public void TrackCustomEvent(string eventName, Dictionary<string, string> trackingParameters)
        {
            BufferOrSendEvent(eventName, OmniataEventType.Other, trackingParameters);
        }

        public void TrackAppStart()
        {
            // Screen size is read when the event is created. A buffered om_load therefore carries
            // the size from when it was recorded, not from when it is replayed.
            BufferOrSendEvent("om_load", OmniataEventType.Load, new Dictionary<string, string>()
            {
                {"ref_code", ""},
                {"om_app_version", appVersion},
                {"screen_width", Screen.width.ToString()},
                {"screen_height", Screen.height.ToString()}
            });
        }

        private void BufferOrSendEvent(string eventName, OmniataEventType eventType, Dictionary<string, string> parameters)
        {
            BufferOrSendEvent(new OmniataEvent(eventName, eventType, parameters));
        }

        private void BufferOrSendEvent(OmniataEvent omniataEvent)
        {
            if (omniataInitializationComplete)
            {
                omniataBufferedTracker.SendEvent(omniataEvent);
            }
            else
            {
                omniataBufferedTracker.BufferEvent(omniataEvent);
            }
        }

        /// <summary>
        /// Compares the new data with a per-user JSON file named from the current saved user id; a
        /// null id gives the name _user_tracking_data.json. When the values differ, the new ones
        /// are saved before returning true, so the same data is reported only once per file.
        /// </summary>
        private bool HasChanged(TrackingUserData trackingUserData)
        {
            var userFileName = clientSaveData.GetUserData().userId + "_user_tracking_data.json";
            var trackingUserDataFromFile = SaveLoad.LoadOrCreateJson<TrackingUserData>(userFileName);

            // IsEqualTo returns false for a null loaded value, and that counts as a change.
            if (trackingUserData.IsEqualTo(trackingUserDataFromFile))
            {
                return false;
            }
            else
            {
                SaveLoad.SaveJson(userFileName, trackingUserData);
                return true;
            }
        }

        private void TrackAppInstallMaybe()
        {
        }
    }

    /// <summary>
    /// Holds five profile fields that are compared by IsEqualTo and stored as the per-user tracking
    /// file.
    /// </summary>
    public class TrackingUserData
    {
        public string countryCode;
        public string dateOfBirth;
        public string gender;
        public string locale;
        public string timezone;

        [Preserve]
        public TrackingUserData()
        {
        }

        public TrackingUserData(string countryCode, string dateOfBirth, string gender, string locale, string timezone)
        {
            this.countryCode = countryCode;
            this.dateOfBirth = dateOfBirth;
            this.gender = gender;
            this.locale = locale;
            this.timezone = timezone;
        }

        public bool IsEqualTo(TrackingUserData otherTrackingUserData)
        {
            if (otherTrackingUserData == null)
            {
                return false;
            }

            // String == compares by value, and two nulls are equal. For example, a gender that is
            // null on both sides counts as a match.
            if (otherTrackingUserData.countryCode == countryCode &&
                otherTrackingUserData.dateOfBirth == dateOfBirth &&
                otherTrackingUserData.gender == gender &&
                otherTrackingUserData.locale == locale &&
                otherTrackingUserData.timezone == timezone)
            {
                return true;
            }

            return false;
        }
    }
}
