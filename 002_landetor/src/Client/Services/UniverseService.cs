/*
 * Uploads universe JSON under a given version to the admin service's update endpoint with the
 * admin basic-auth header, and only logs the outcome to the Unity console.
 */
using UnityEngine;
using System.Security.Cryptography;
using TeltaRex.Client.API;
using TeltaRex.Client.Web.DTO;

using TeltaRex.Core;
using TeltaRex.Core.Logging;
using TeltaRex.Client.Web;
using TeltaRex.Client.Config;
using System.Runtime.CompilerServices;


namespace landetor.Client.Services
{
	public class UniverseService
	{
		private ServiceEndpointData serviceEndpointData;
		private WebSender webSender;

		public UniverseService(ServiceEndpointData serviceEndpointData, WebSender webSender)
		{
			this.serviceEndpointData = serviceEndpointData;
			this.webSender = webSender;
		}

		public void UploadUniverse(string universeVersion, string universeJson)
		{
			// Concatenating the bool turns the query into overwrite=False on every request.
			WWW request = WwwWebHelper.Post(serviceEndpointData.AdminService + "/updateUniverse/universeVersion/" + universeVersion + "?overwrite=" + false, 
				universeJson, 
				WwwWebHelper.GetAdminBasicAuthHeader(),
				"application/json", 
				true);
			webSender.CallWwwWithTimeout(request, OnUploadUniverseResponse, 15000);
		}

		/// <summary>
		/// No caller is notified; success and failure differ only in the logged message.
		/// </summary>
		private void OnUploadUniverseResponse(WwwResponse wwwResponse)
		{
			WwwWebHelper.LogError(wwwResponse, true);

			if(!wwwResponse.HasError())
			{
				Debug.Log("Universe successfully updated: " + wwwResponse.body);
			}
			else
			{
				Debug.Log("Error uploading universe: " + wwwResponse.error);
			}
		}
	}
}
