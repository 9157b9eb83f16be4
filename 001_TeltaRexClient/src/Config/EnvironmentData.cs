/*
 * Mutable environment name shared by reference: ServiceEndpointData and ClientAPI read the same
 * instance. ChangeEnvironment writes the backing field directly because the property setter is
 * private.
 */
namespace TeltaRex.Client.Config
{
    public class EnvironmentData
    {
        private string environmentName;
        public string EnvironmentName
        {
            get
            {
                return environmentName;
            }
            private set
            {
                environmentName = value;
            }
        }

        public void ChangeEnvironment(string environmentName)
        {
            this.environmentName = environmentName;
        }

        public EnvironmentData(string environmentName)
        {
            this.environmentName = environmentName;
        }
    }
}
