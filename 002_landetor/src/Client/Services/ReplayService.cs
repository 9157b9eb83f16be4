/*
 * Wraps the log service's game-replay endpoints: listing replay headers, fetching one replay,
 * uploading one and deleting one. Every call builds an admin POST through WwwWebHelper and hands
 * it to the shared WebSender with a timeout, so results arrive later in a response handler.
 * Listing reports through the onListReplaysCompleted event and fetching through a callback passed
 * per call, while upload and delete only log. Each handler logs the response error first, then
 * either deserializes the body with Json.NET or reports a null result with the error flag set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using TeltaRex.Client.API;
using TeltaRex.Client.Web.DTO;

using TeltaRex.Core;
using TeltaRex.Core.Logging;
using TeltaRex.Client.Web;
using TeltaRex.Client.Config;
using Newtonsoft.Json;


namespace landetor.Client.Services
{
	public class ReplayService
	{
		private readonly ServiceEndpointData serviceEndpointData;
		private readonly WebSender webSender;
		#region ListReplays
		/// <summary>
		/// Starts with an empty handler so Invoke never runs on a null delegate, even when nothing
		/// has subscribed.
		/// </summary>
		public event ListReplaysCompleted onListReplaysCompleted = ( list, error ) => {};
		public delegate void ListReplaysCompleted(List<ReplayHeaderResponseDto> listReplaysResponse, bool error);

		[Serializable]
		public class ReplayHeaderResponseDto{
			public string replayId;
			public string replayHeaderData;

			[Preserve]
			public ReplayHeaderResponseDto(){
			}
		}
		#endregion
		public ReplayService(ServiceEndpointData serviceEndpointData, WebSender webSender)
		{
			this.serviceEndpointData = serviceEndpointData;
			this.webSender = webSender;
		}
		/// <summary>
		/// Results reach subscribers of onListReplaysCompleted, not the caller; two calls send two
		/// independent requests and fire the event twice.
		/// </summary>
		public void ListReplays()
		{
			WWW request = WwwWebHelper.AdminPost(serviceEndpointData.LogService + "/listAllGameReplays", "dummy", "application/json", true);
			webSender.CallWwwWithTimeout(request, OnListReplaysResponse, 15000);
		}
		private void OnListReplaysResponse(WwwResponse wwwResponse)
		{
			WwwWebHelper.LogError(wwwResponse, true);
			if(!wwwResponse.HasError())
			{
				string responseString = wwwResponse.body;

				// The body must be a JSON array of objects with replayId and replayHeaderData
				// fields to fill the DTOs.
				List<ReplayHeaderResponseDto> listReplaysResponse = JsonConvert.DeserializeObject<List<ReplayHeaderResponseDto>>(responseString);
				onListReplaysCompleted.Invoke(listReplaysResponse, false);
			}
			else
			{
				onListReplaysCompleted.Invoke(null, true);
			}
		}
		public delegate void GetReplayCompleted(GetReplayResponseDto getReplayResponse, bool error);

		public class GetReplayResponseDto {
			public string replayId;
			public string userId;
			public string replayHeaderData;
			public string replayData;
		}
		/// <summary>
		/// The callback gets the parsed DTO and false on success, or null and true on error;
		/// replayId is concatenated into the URL path as given.
		/// </summary>
		public void GetGameReplay(string replayId, GetReplayCompleted getReplayCompletedCallback)
		{
			WWW request = WwwWebHelper.AdminPost(serviceEndpointData.LogService + "/getGameReplay/replayId/" + replayId, "why_is_this_a_POST", "text/plain", false);
			webSender.CallWwwWithTimeout(request,
				delegate(WwwResponse wwwResponse) {
					WwwWebHelper.LogError(wwwResponse, false);
					if(!wwwResponse.HasError())
					{
						string responseString = wwwResponse.body;
						GetReplayResponseDto getReplayResponse = JsonConvert.DeserializeObject<GetReplayResponseDto>(responseString);
						getReplayCompletedCallback.Invoke(getReplayResponse, false);
					}
					else
					{
						SPLogger.LogDebug("GOT AN ERROR");
						getReplayCompletedCallback.Invoke(null, true);
					}
				}
			, 8000);
		}

		public class AddGameReplayRequestDto
		{
			public string replayHeaderData;
			public string replayData;
		}
		/// <summary>
		/// userId travels in the URL path rather than in the JSON body, which holds only the header
		/// and replay data; the caller is never told the outcome.
		/// </summary>
		public void AddReplay(string replayHeaderData, string userId, string replayData)
		{
			AddGameReplayRequestDto addGameReplayRequestDto = new AddGameReplayRequestDto(){
				replayHeaderData = replayHeaderData,
				replayData = replayData,
			};

			string json = JsonConvert.SerializeObject(addGameReplayRequestDto);

			WWW request = WwwWebHelper.AdminPost(serviceEndpointData.LogService + "/saveGameReplay/userId/" + userId, json, "text/plain", true);
			webSender.CallWwwWithTimeout(request,
				delegate(WwwResponse wwwResponse) {
					WwwWebHelper.LogError(wwwResponse, false);
					if(!wwwResponse.HasError())
					{
						SPLogger.LogDebug("REPLAY UPLOADED");
					}
				}
			, 8000);
		}

		public void DeleteReplay(string replayId)
		{
			// This call uses the AdminPost overload without a content type argument.
			WWW request = WwwWebHelper.AdminPost(serviceEndpointData.LogService + "/deleteGameReplay/replayId/" + replayId, "why_is_this_a_POST", true);
			webSender.CallWwwWithTimeout(request,
				delegate(WwwResponse wwwResponse) {
					WwwWebHelper.LogError(wwwResponse, false);
					if(!wwwResponse.HasError())
					{
						SPLogger.LogDebug("REPLAY DELETED");
					}
				}
			, 8000);

		}
	}


}
