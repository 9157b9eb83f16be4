// Stand-in for the Unity engine (UnityEngine.Animation): the legacy animation component. It holds the clips a prefab
// gave it (none here) and keeps the one it was told to play; nothing is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private readonly List<AnimationClip> m_Clips = new List<AnimationClip>();
        private string m_Playing;

        // The clip of the given name, or null when the component holds none by that name.
        public AnimationClip GetClip(string name)
        {
            foreach (AnimationClip clip in m_Clips)
            {
                if (clip != null && clip.name == name) return clip;
            }
            return null;
        }

        public bool Play(string animation)
        {
            if (GetClip(animation) == null) return false;
            m_Playing = animation;
            return true;
        }
    }
}
