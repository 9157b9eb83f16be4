using System.Globalization;
using UnityEngine;

namespace TeltaRex.Client.Config
{
	public static class LanguageHelper
	{
		public static string Get2LetterCountryCode()
		{
			#if UNITY_ANDROID


			AndroidJavaObject androidLocale = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject> ("getDefault");
            
			string countryCode = androidLocale.Call<string>("getCountry");
            
			return countryCode;
			#else
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
			#endif
		}

		public static string GetLocale()
		{
			#if UNITY_ANDROID

			AndroidJavaObject androidLocale = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject> ("getDefault");

			string locale = androidLocale.Call<string>("toString");

			return locale;
			#else
			return CultureInfo.CurrentCulture.Name;
			#endif
		}
	}
}
