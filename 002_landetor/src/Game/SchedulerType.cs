namespace landetor.Game
{
    // WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
    // the ordinals MUST NOT CHANGE
    public enum SchedulerType
    {
        /// <summary>
        /// The only member is 3, so default(SchedulerType), which is 0, names no member.
        /// </summary>
        Generic = 3,
    }
}
