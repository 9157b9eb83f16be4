/*
 * Holds a game-event failure reported by the server and builds a readable message from it.
 */
using System;
using static TeltaRex.Client.Web.DTO.Response.Failure;

namespace TeltaRex.Client.API.DataTypes
{
    public class GameEventFailure
    {
        public string failureType;
        public FailureData failureData;

        public GameEventFailure(string failureType, FailureData failureData)
        {
            this.failureType = failureType;
            this.failureData = failureData;
        }

        /// <summary>
        /// Joins the failure type, the data type and a text with " - ", preferring debugMessage
        /// over message; with no failure data, only the type is returned. Example: type a, data
        /// type b, empty debugMessage and message c give "a - b - c".
        /// </summary>
        public string GetMessage()
        {
            if(failureData == null)
            {
                return failureType;
            }
            else if(!String.IsNullOrEmpty(failureData.debugMessage))
            {
                return failureType + " - " + failureData.type + " - " + failureData.debugMessage;
            }
            else
            {
                return failureType + " - " + failureData.type + " - " + failureData.message;
            }
        }
    }
}
