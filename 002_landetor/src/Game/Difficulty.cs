namespace landetor.Game
{
    // WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
    // the ordinals MUST NOT CHANGE
    public enum Difficulty
    {
        /// <summary>
        /// Ordinals rise with difficulty, and they are fixed by the warning above.
        /// </summary>
        Easy = 0, Medium = 1, Hard = 2
    }
}
