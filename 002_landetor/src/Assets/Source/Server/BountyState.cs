using landetor.Content;

namespace landetor.Assets.Source.Server
{
    /// <summary>
    /// A generated bounty and how the player stands with it.
    /// </summary>
    public class BountyState
    {
        public Bounty bounty;
        public bool completed;
        /// <summary>
        /// Shown locked while the player is below the villain entry's level.
        /// </summary>
        public bool locked;
    }
}
