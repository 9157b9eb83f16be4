/*
 * Builds each service base URL from the current environment name. Every getter concatenates on
 * each access, so a name changed through EnvironmentData.ChangeEnvironment appears in the next URL
 * read without rebuilding this object.
 */
namespace TeltaRex.Client.Config
{
	public class ServiceEndpointData
	{
		private readonly EnvironmentData environmentData;

		public ServiceEndpointData(EnvironmentData environmentData)
		{
			this.environmentData = environmentData;
		}
		
		public string PlayerService
		{
			get{return "https://api-"+environmentData.EnvironmentName+".sytebexstudios.example/player";}
		}
		
		public string DebugService
		{
			get{ return "https://api-"+environmentData.EnvironmentName+".sytebexstudios.example/debug"; }
		}

        public string UserService
        {
            get { return "https://api-"+environmentData.EnvironmentName+".sytebexstudios.example/user"; }
        }

		public string GameEventService
        {
			get { return "https://api-"+environmentData.EnvironmentName+".sytebexstudios.example/game-event"; }
        }

		/// <summary>
		/// The admin and log endpoints use their own host prefixes instead of the shared api host
		/// used by the other four.
		/// </summary>
		public string AdminService
		{
			get { return "https://admin-"+environmentData.EnvironmentName+".sytebexstudios.example/admin"; }
		}

		public string LogService
		{
			get { return "https://log-"+environmentData.EnvironmentName+".sytebexstudios.example/log"; }
		}
	}
}
