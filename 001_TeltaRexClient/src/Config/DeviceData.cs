/*
 * Static device and build facts: the SDK version, API version and app id constants, Unity
 * SystemInfo values, Android values read through Unity's Java bridge, and a bundle of these for
 * tracking.
 */
using UnityEngine;

namespace TeltaRex.Client.Config
{
	public class DeviceData
	{
		public const string clientSdkVersion = "0.0.1";
		public const string apiVersion = "0.0.9";
		public const string appId = "Landetor";

		/// <summary>
		/// Gathers the values below into one object; the sign-in source id and the build string are
		/// fixed values.
		/// </summary>
		public static DeviceDataInfoForTracking GetDeviceDataInfoForTracking()
		{
		    return new DeviceDataInfoForTracking(
		        signInSourceId: GetSignInSourceId(),
		        deviceId: GetDeviceId(),
		        countryCode: GetTwoLetterCountryCode(),
		        manufacturer: GetManufacturer(),
		        model: GetModel(),
		        os: GetOs(),
		        buildString: "ASDF1234"
		    );
		}

        /// <summary>
        /// Returns the same SystemInfo value as GetModel.
        /// </summary>
        public static string GetDeviceName()
        {
            return SystemInfo.deviceModel;
        }

        /// <summary>
        /// Reads the Secure setting android_id through the content resolver of the current Unity
        /// activity.
        /// </summary>
        public static string GetDeviceId()
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject contentResolver = activityObject.Call<AndroidJavaObject>("getContentResolver");

            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            string deviceId = secure.CallStatic<string>("getString", contentResolver, "android_id");

            return deviceId;
        }

        public static string GetModel()
		{
			return SystemInfo.deviceModel;
		}

		public static string GetOs()
		{
			return SystemInfo.operatingSystem;
		}

		public static string GetLocale()
		{
			return LanguageHelper.GetLocale();
		}

		public static string GetTwoLetterCountryCode()
		{
			return LanguageHelper.Get2LetterCountryCode();
		}

		public static int GetSignInSourceId()
		{
		    return 10;
		}

		public enum Platform
		{
			iOS,
			Android,
			Editor,
			Unknown
		}

		/// <summary>
		/// Returns Android on every device; the enum's other values are never produced here.
		/// </summary>
		public static Platform GetPlatform()
		{
		    return Platform.Android;
		}

		/// <summary>
		/// The using block disposes the Java class handle once MANUFACTURER has been read.
		/// </summary>
		public static string GetManufacturer()
		{
			using (AndroidJavaClass build = new AndroidJavaClass("android.os.Build"))
			{
				return build.GetStatic<string>("MANUFACTURER");
			}
		}
	}
}
