namespace TeltaRex.Core.Logging
{
    /// <summary>
    /// Which verbose categories SPLogger writes; the game's Settings implements it.
    /// </summary>
    public interface ILoggingSettings
    {
        bool ShouldLogForCategory(VerboseLoggingFlags loggingCategory);
    }
}
