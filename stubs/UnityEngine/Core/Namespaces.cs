// Stand-in for the Unity engine (UnityEngine.Scripting.PreserveAttribute, UnityEngine.Scripting.APIUpdating.
// MovedFromAttribute, UnityEngine.Profiling.Profiler, UnityEngine.Serialization.FormerlySerializedAsAttribute):
// code-stripping, API-updating and serialization markers, and the profiler's sample markers (the stand-in profiles
// nothing).
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}

namespace UnityEngine.Scripting.APIUpdating
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public class MovedFromAttribute : Attribute
    {
        public MovedFromAttribute(string sourceNamespace) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        private readonly string m_oldName;

        public FormerlySerializedAsAttribute(string oldName) { m_oldName = oldName; }

        public string oldName { get { return m_oldName; } }
    }
}
