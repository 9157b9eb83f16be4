namespace TeltaRex.Core
{
    /// <summary>
    /// Fresh seeds for the game's random generators when no server seed is used.
    /// </summary>
    public static class SeedGenerator
    {
        private static readonly System.Random random = new System.Random();

        public static int GetSeed()
        {
            return random.Next();
        }
    }
}
