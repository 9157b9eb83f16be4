using System;

namespace TeltaRex.Core
{
    /// <summary>
    /// Marks a member that is only reached through reflection (JSON deserialization), so code
    /// stripping keeps it. It has no effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
