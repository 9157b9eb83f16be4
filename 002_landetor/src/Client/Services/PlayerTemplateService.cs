/*
 * Sends admin-service requests that list, load, save and delete player templates, and does nothing
 * unless the build settings mark a dev build. Each request is built by WwwWebHelper and handed to
 * Call, which runs it through the WebSender with a timeout, logs any error and then passes the
 * response on. Only the list request returns data, raised through the
 * onListPlayerTemplatesCompleted event. Load, save and delete just log a debug line on success.
 */
using System;
using System.Collections.Generic;
using TeltaRex.Client.API;
using TeltaRex.Client.Config;
using TeltaRex.Client.Web;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;
using TeltaRex.Core.Logging;
using UnityEngine;
using Newtonsoft.Json;
using landetor.Client.DTO.PlayerState;
using landetor.Scripts;

namespace landetor.Client.Services
{
    public class PlayerTemplateService
    {
        private readonly IClientAPI clientApi;
        private readonly ServiceEndpointData serviceEndpointData;
        private readonly WebSender webSender;
        private readonly BuildSettings buildSettings;

        public PlayerTemplateService(
            IClientAPI clientApi, 
            ServiceEndpointData serviceEndpointData,
            WebSender webSender,
            BuildSettings buildSettings)
        {
            this.clientApi = clientApi;
            this.serviceEndpointData = serviceEndpointData;
            this.webSender = webSender;
            this.buildSettings = buildSettings;
        }

        /// <summary>
        /// The result arrives later through onListPlayerTemplatesCompleted, not as a return value,
        /// so handlers added after the reply is raised miss it.
        /// </summary>
        public void ListPlayerTemplates()
        {
            if (!buildSettings.devBuild) return;
            // Passing true as the last argument asks LogError to truncate verbose output for this
            // request only.
            Call(
                WwwWebHelper.AdminGet(serviceEndpointData.AdminService + "/listPlayerTemplates"),
                wwwResponse =>
                {
                    if (!wwwResponse.HasError())
                    {
                        onListPlayerTemplatesCompleted(JsonConvert.DeserializeObject<ListPlayerTemplatesResponse>(wwwResponse.body), false);
                    }
                    else
                    {
                        // On failure, listeners get a null response with the error flag set, so
                        // they must check the flag before reading the list.
                        onListPlayerTemplatesCompleted(null, true);
                    }
                },
                true);
        }

        /// <summary>
        /// A failure gives no callback beyond Call's error log, so the caller cannot tell whether
        /// the load happened. Both ids go into the URL path as given.
        /// </summary>
        public void LoadPlayerTemplate(string userId, string playerTemplateId)
        {
            if (!buildSettings.devBuild) return;
            Call(
                WwwWebHelper.AdminGet(serviceEndpointData.AdminService + "/loadPlayerTemplate/userId/" + userId + "/playerTemplateId/" + playerTemplateId),
                wwwResponse =>
                {
                    if (!wwwResponse.HasError())
                    {
                        SPLogger.LogDebug("Player template " + playerTemplateId + " loaded");
                    }
                });
        }

        public void SavePlayerTemplate(string userId, string playerTemplateId, string description, bool overwrite)
        {
            if (!buildSettings.devBuild) return;
            // Only the template id goes through StripSpecialCharacters. The description and user
            // id are sent as given, and the current universe hash is stored with the template as
            // universeVersion.
            var savePlayerTemplateDto = new SavePlayerTemplateDto
            {
                playerTemplateId = WwwWebHelper.StripSpecialCharacters(playerTemplateId),
                userId = userId,
                overwrite = overwrite,
                description = description,
                universeVersion = clientApi.GetUniverseHash()
            };

            Call(
                WwwWebHelper.AdminPost(serviceEndpointData.AdminService + "/savePlayerTemplate", savePlayerTemplateDto, false),
                wwwResponse =>
                {
                    if (!wwwResponse.HasError())
                    {
                        SPLogger.LogDebug("Player template saved");
                    }
                }
            );
        }

        public void DeletePlayerTemplate(string playerTemplateId)
        {
            if (!buildSettings.devBuild) return;
            Call(
                WwwWebHelper.AdminGet(serviceEndpointData.AdminService + "/deletePlayerTemplate/playerTemplateId/" + playerTemplateId),
                wwwResponse =>
                {
                    if (!wwwResponse.HasError())
                    {
                        SPLogger.LogDebug("Player template deleted");
                    }
                }
            );
        }

        /// <summary>
        /// Every callback runs only after WwwWebHelper.LogError has seen the response, whether or
        /// not the request failed. 8000 is the timeout value handed to CallWwwWithTimeout.
        /// </summary>
        private void Call(WWW www, WebSender.WwwResponseCompleted wwwResponseCallback, bool truncateVerboseLog = false)
        {
            webSender.CallWwwWithTimeout(
                www,
                wwwResponse =>
                {
                    WwwWebHelper.LogError(wwwResponse, truncateVerboseLog);

                    wwwResponseCallback(wwwResponse);
                },
                8000);
        }

        [Serializable]
        public class PlayerTemplateResponse
        {
            public string playerTemplateId;
            public string description;
            public string lastUpdatedOn;
            public HeroPlayerStateDto hero;

            /// <summary>
            /// Preserve keeps Unity's code stripping from removing this parameterless constructor,
            /// which JsonConvert calls through reflection.
            /// </summary>
            [Preserve]
            public PlayerTemplateResponse()
            {
            }
        }

        [Serializable]
        public class ListPlayerTemplatesResponse
        {
            /// <summary>
            /// Starts as an empty list, so a reply that omits this field deserializes to an empty
            /// list rather than null.
            /// </summary>
            public List<PlayerTemplateResponse> playerTemplates = new List<PlayerTemplateResponse>();

            [Preserve]
            public ListPlayerTemplatesResponse()
            {
            }
        }
        public delegate void ListPlayerTemplatesCompleted(ListPlayerTemplatesResponse listPlayerTemplatesResponse, bool error);
        /// <summary>
        /// The no-op default handler means raising the event never hits a null delegate, even with
        /// no subscribers.
        /// </summary>
        public event ListPlayerTemplatesCompleted onListPlayerTemplatesCompleted = (a, b) => { };

        [Serializable]
        public class SavePlayerTemplateDto
        {
            public string userId;
            public string playerTemplateId;
            public string description;
            public bool overwrite;
            public string universeVersion;

            [Preserve]
            public SavePlayerTemplateDto()
            {
            }
        }
    }
}
