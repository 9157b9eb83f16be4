/*
 * Builds a multi-line diagnostic text with one "Label: value" line per item, drawing on build
 * settings, runtime settings, game services, device data and Unity's Application properties. The
 * KSDK status line is worked out first because it depends on whether useValleMex is on. Every
 * other value is read fresh on each call, so the string is a snapshot of the moment it is built.
 */
using System;
using System.Text;
using TeltaRex.Client.API;
using TeltaRex.Client.Config;
using landetor.Client.Services;
using landetor.Scripts;
using UnityEngine;

namespace landetor.Common
{
	public class DebugData
	{
		private readonly BuildSettings buildSettings;
		private readonly ActiveBuildSettings activeBuildSettings;
		private readonly Settings settings;
		private readonly GameServices gameServices;

		public DebugData( BuildSettings buildSettings, ActiveBuildSettings activeBuildSettings, Settings settings, GameServices gameServices )
		{
			this.buildSettings = buildSettings;
			this.activeBuildSettings = activeBuildSettings;
			this.settings = settings;
			this.gameServices = gameServices;
		}

		/// <summary>
		/// When useValleMex is on, gameServices.ksdkService must be set, because it is dereferenced
		/// without a null check.
		/// </summary>
		public string GetDebugString()
		{
			string ksdkStatus = string.Empty;
			if( buildSettings.useValleMex )
			{
				// Connected is checked before connecting, so a service that reports both shows as
				// connected.
				if( gameServices.ksdkService.IsConnected() )
				{
					ksdkStatus = "KSDK: connected";
				}
				else if( gameServices.ksdkService.IsConnecting() )
				{
					ksdkStatus = "KSDK: connecting...";
				}
				else
				{
					ksdkStatus = "KSDK: not connected";
				}
			}
			else
			{
				ksdkStatus = "KSDK: disabled";
			}

			var strBuilder = new StringBuilder();
			strBuilder.AppendLine ("Env: " + settings.GetEnvironment());
			strBuilder.AppendLine("Connected: " + gameServices.IsConnected ());
			strBuilder.AppendLine("User Id: " + gameServices.GetLoginUser().userId);
			strBuilder.AppendLine(ksdkStatus);
			strBuilder.AppendLine("Sign in source id: " + DeviceData.GetSignInSourceId());
			strBuilder.AppendLine("Device id: " + DeviceData.GetDeviceId());
			strBuilder.AppendLine("Manufacturer: " + DeviceData.GetManufacturer());
			strBuilder.AppendLine("Model: " + DeviceData.GetModel());
			strBuilder.AppendLine("Os: " + DeviceData.GetOs());
			strBuilder.AppendLine("Region: " + DeviceData.GetTwoLetterCountryCode());
			strBuilder.AppendLine("Locale: " + DeviceData.GetLocale());
			strBuilder.AppendLine("System language: " + Application.systemLanguage);
			strBuilder.AppendLine("Messages in queue: " + gameServices.GetGameEventQueueSize());
			strBuilder.AppendLine("Missing universe? " + gameServices.UniverseMissingError(true));
			strBuilder.AppendLine("Build date: " + GetBuildTime ());
			strBuilder.AppendLine("Company name: " +Application.companyName);
			strBuilder.AppendLine("Product name: " + Application.productName);
			strBuilder.AppendLine("App name: " + Application.bundleIdentifier);
			strBuilder.AppendLine("App version: " + Application.version);
			strBuilder.AppendLine("Unity version: " + Application.unityVersion);
			strBuilder.AppendLine("Internet: " + Application.internetReachability);
			strBuilder.AppendLine("SDK version: " + gameServices.GetClientSdkVersion());
			strBuilder.AppendLine("API version: " + "0.0.9");
			strBuilder.AppendLine("Game version: " + activeBuildSettings.gameVersion);
			strBuilder.AppendLine("Universe version: " + gameServices.GetUniverseVersion());

			return strBuilder.ToString ();
		}

		private string GetBuildTime()
		{
			// Reads the assembly version; under .NET automatic versioning, Build counts days since
			// the base date below and Revision counts seconds since midnight divided by two.
			var buildDate = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			var baseDate = new DateTime(2000, 1, 1, 0, 0, 0);
			// The TimeSpan arguments are days, hours, minutes and seconds: Build 100 and Revision
			// 21600 give 100 days plus 43200 seconds, which is noon on day 100 after the base
			// date. The text uses the current culture's format.
			var timeSpan = new TimeSpan(buildDate.Build, 0, 0, buildDate.Revision * 2);
			return baseDate.Add(timeSpan).ToString();
		}
	}
}
