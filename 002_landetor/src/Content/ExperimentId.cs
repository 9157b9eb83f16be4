namespace landetor.Content
{
    // WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
    // the ordinals MUST NOT CHANGE
    // Write Ordinal [0] beside each experiment
    public enum ExperimentId
    {
        /// <summary>
        /// A new experiment takes the next unused ordinal and keeps it for good.
        /// </summary>
        Intro = 0
    }
}
