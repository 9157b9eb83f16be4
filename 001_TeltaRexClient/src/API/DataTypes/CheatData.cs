/*
 * Cheat and tracking flags for an event: turning cheats on forces tracking off, so (true, true)
 * stores tracking false.
 */
using TeltaRex.Core;

namespace TeltaRex.Client.API.DataTypes
{
	public class CheatData
	{
        public bool cheatEnabled;
        public bool trackingEnabled;
        
        [Core.Preserve]
        public CheatData(bool cheatEnabled, bool trackingEnabled)
        {
            this.cheatEnabled = cheatEnabled;
            this.trackingEnabled = !cheatEnabled && trackingEnabled;
        }
	}
}
