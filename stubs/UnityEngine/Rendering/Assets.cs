// Stand-in for the Unity engine (UnityEngine.Sprite, AnimationClip, AudioClip): asset types with nothing to draw or
// play; blank ones stand for the art that is not in the repository.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public sealed class AnimationClip : Object
    {
        internal AnimationClip() { }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        // Seconds of sound: a blank clip has none.
        public float length { get { return 0f; } }
    }
}
