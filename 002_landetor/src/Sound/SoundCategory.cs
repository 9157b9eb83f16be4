namespace landetor.Sound
{
    // Enum values can't be changed, they are used as index when accessing a lot of material sounds and will break

    /// <summary>
    /// Identifies sound output category for options functionality
    /// </summary>
    public enum SoundCategory
    {
        /// <summary>
        /// These values index arrays of per-material sounds, so renumbering or inserting a member
        /// would select the wrong sounds.
        /// </summary>
        Effect = 0,
        Music = 1,
        Ambience = 2
    }
}
