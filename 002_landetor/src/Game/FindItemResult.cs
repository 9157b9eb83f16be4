namespace landetor.Game
{
    /// <summary>
    /// A location encounter where an item can be won: the average amount one win gives, and
    /// whether the player can start it now.
    /// </summary>
    public class FindItemResult
    {
        public Location location;
        public Difficulty difficulty;
        public float averageItemYield;
        public bool userCanPlay;
    }
}
