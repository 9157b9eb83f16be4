/*
 * Builds Unity WWW requests and interprets their results. Get and Post create requests with
 * headers and debug logging, the Admin variants add a fixed Basic auth header, LogError writes a
 * response to the log, and GetErrorFromResponse turns a failed body into an Error, falling back to
 * unreadable_error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Web.DTO;
using TeltaRex.Client.Web.DTO.Response;
using TeltaRex.Core.Logging;
using UnityEngine;

namespace TeltaRex.Client.Web
{
    public class WwwWebHelper
    {
        public static void LogError(WwwResponse wwwResponse, bool truncateVerboseLog = false)
        {
            // Timeout responses carry no body or error text, and WebSender already logs a warning
            // for them.
            if (!wwwResponse.timeout)
            {
                LogError(wwwResponse.error, wwwResponse.url, wwwResponse.body, truncateVerboseLog);
            }
        }

        public static void LogError(WWW www, bool truncateVerboseLog = false)
        {
            LogError(www.error, www.url, www.text, truncateVerboseLog);
        }

        /// <summary>
        /// Null or empty error text counts as success and is logged at debug level under the
        /// Network flag; otherwise a warning with the URL, error and body is written.
        /// </summary>
        private static void LogError(string wwwError, string wwwUrl, string wwwBody, bool truncateVerboseLog)
        {
            if (string.IsNullOrEmpty(wwwError))
            {
                if (truncateVerboseLog)
                {
                    // With truncation on, only the first 500 characters are logged, so a
                    // 1200-character body logs 500; a null body logs nothing.
                    if (wwwBody != null)
                    {
                        SPLogger.LogDebug(
                            "Response from request: " + wwwUrl + ": " + wwwBody.Substring(0,
                                Math.Min(500, wwwBody.Length)) + " (possibly truncated)", VerboseLoggingFlags.Network);
                    }
                }
                else
                {
                    SPLogger.LogDebug("Response from request: " + wwwUrl + ": " + wwwBody,
                        VerboseLoggingFlags.Network);
                }
            }
            else
            {
                SPLogger.LogWarning("Error in response from request: " + wwwUrl + ": " + wwwError + ": " + wwwBody);
            }
        }

        public static WWW Get(string url, Dictionary<string, string> headers = null)
        {
            SPLogger.LogDebug("Get: " + url, VerboseLoggingFlags.Network);


            // A null post body makes WWW issue a GET.
            return new WWW(url, null, headers);
        }

        public static WWW Post(string url, string postData, Dictionary<string, string> additionalHeaders = null, string contentType = "application/json", bool skipLog = false)
        {
            var newHeaders = new Dictionary<string, string>();

            // Content-Type goes in first and extra headers are added with Add, so an extra
            // Content-Type key throws ArgumentException.
            newHeaders["Content-Type"] = contentType;

            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    newHeaders.Add(header.Key, header.Value);
                }
            }

            // skipLog keeps the body out of the debug log; UploadLogToServer sets it when sending
            // whole log files.
            if (!skipLog)
            {
                SPLogger.LogDebug("Post: " + url + "\r\n" + postData, VerboseLoggingFlags.Network);
            }

            return new WWW(url, GetBytes(postData), newHeaders);
        }

        public static WWW AdminPost<T>(string url, T dto, bool skipLog = false)
        {
            return AdminPost(url, JsonConvert.SerializeObject(dto), "application/json", skipLog);    
        }

        /// <summary>
        /// With no body given, the string "dummy" is posted, which keeps the request a POST.
        /// </summary>
        public static WWW AdminPost(string url, string postJson = "dummy", string contentType = "application/json", bool skipLog = false)
        {
            return Post(url, postJson, GetAdminBasicAuthHeader(), contentType, skipLog);
        }

        public static WWW AdminGet(string url)
        {
            return Get(url, GetAdminBasicAuthHeader());
        }

        private static byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static Dictionary<string, string> GetBasicAuthHeader(string username, string password)
        {
            // The value is Basic plus the Base64 of the ASCII bytes of username:password; for a
            // and b that is Basic YTpi. Non-ASCII characters become question marks before
            // encoding.
            string authorizationValue = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
            string headerName = "Authorization";
            var headers = new Dictionary<string, string>();
            headers.Add(headerName, authorizationValue);
            return headers;
        }

        public static  Dictionary<string, string> GetAdminBasicAuthHeader()
        {
            return GetBasicAuthHeader("admin", "ADMIN_PASSWORD_PLACEHOLDER");
        }

        public static string StripSpecialCharacters(string input)
        {
            // Replaces dots, spaces and slashes with underscores, so "my file/v1.2" becomes
            // "my_file_v1_2"; other characters pass through.
            string output = input;
            output = output.Replace(".", "_");
            output = output.Replace(" ", "_");
            output = output.Replace("/", "_");
            return output;
        }

        private static Error UnreadableError(string wwwError)
        {
            // A null error text becomes an empty string, so the message ends after the colon.
            return new Error(API.ErrorCodes.unreadable_error,
                "Failed to parse error from response: " + (wwwError ?? ""));
        }

        public static Error GetErrorFromResponse(WWW www)
        {
            try
            {
                var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(www.text);
                // A body of null or empty text deserializes to null; a body like {} still gives an
                // Error, with a null code and message.
                if (errorResponse != null)
                {
                    return new Error(errorResponse.errorCode, errorResponse.message);
                }
                return UnreadableError(www.error);
            }
            catch
            {
                // Any parse failure, such as a non-JSON error page, falls back to the unreadable
                // error.
                return UnreadableError(www.error);
            }
        }

        public static Error GetErrorFromResponse(WwwResponse wwwResponse)
        {
            try
            {
                // Checked first because a timeout response has no body to parse.
                if(wwwResponse.timeout)
                    return Error.Timeout();

                var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(wwwResponse.body);
                if (errorResponse != null)
                {
                    return new Error(errorResponse.errorCode, errorResponse.message);
                }
                return UnreadableError(wwwResponse.error);
            }
            catch
            {
                return UnreadableError(wwwResponse.error);
            }
        }
    }
}
