/*
 * Logs a user in with the username and password kept in the save data and, on success, writes the
 * confirmed identity back. Connect sends the stored user id, client secret, username and password
 * through UserServiceClient. The constructor sets that client's completion callback to
 * OnPgConnect.
 */
using System;
using TeltaRex.Client.API;
using TeltaRex.Client.API.DataTypes;
using TeltaRex.Client.Config;
using TeltaRex.Client.Session;
using TeltaRex.Client.Web;
using Error = TeltaRex.Client.API.DataTypes.Error;

namespace TeltaRex.Client.Connectors
{
	public class PgConnector
	{
		private readonly UserServiceClient userServiceClient;
		private readonly IClientSaveData clientSaveData;
		private readonly IGameStateSynchronizer gameStateSynchronizer;

		public ConnectCompleted onConnectCompleted = delegate {};

		public PgConnector(UserServiceClient userServiceClient, IClientSaveData clientSaveData, IGameStateSynchronizer gameStateSynchronizer)
		{
			this.userServiceClient = userServiceClient;
			this.clientSaveData = clientSaveData;
			this.gameStateSynchronizer = gameStateSynchronizer;

			RegisterEvents();
		}

		private void RegisterEvents()
		{
			// Plain assignment, so this replaces any handler already set on the service client's
			// callback.
			userServiceClient.onPgConnectCompleted = OnPgConnect;
		}


	    public void Connect()
	    {
	        userServiceClient.PgConnect(clientSaveData.GetUserData().userId, clientSaveData.GetUserData().clientSecret,
	            clientSaveData.GetUserData().pgUsername, clientSaveData.GetUserData().pgPassword);
	    }

	    /// <summary>
	    /// On success the session id is stored first. Progression is reset only when a different
	    /// username was already saved (stored userA, returned userB), not when none was saved. The
	    /// save data is then overwritten, marked PG and saved before the result is reported. On
	    /// error nothing is stored and the user id passed on is null.
	    /// </summary>
	    private void OnPgConnect(string userId, string username, string pgPassword, string sessionId, Error error)
		{
			if(error == null)
			{
				SessionHandler.SessionId = sessionId;


				if (clientSaveData.GetUserData().pgUsername != null &&  
					!clientSaveData.GetUserData().pgUsername.Equals(username))
				{
					gameStateSynchronizer.ResetProgression();
				}

				clientSaveData.GetUserData().pgPassword = pgPassword;
				clientSaveData.GetUserData().pgUsername = username;
				clientSaveData.GetUserData().userId = userId;
				clientSaveData.GetUserData().userType = UserType.PG;

				clientSaveData.Save();
				onConnectCompleted(userId, null);
			}
			else
			{
				onConnectCompleted(null, error);
			}
		}
	}
}
