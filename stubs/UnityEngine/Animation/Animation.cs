// Stand-in for the Unity engine (UnityEngine.Animation, UnityEngine.AnimationState): the legacy animation component.
// It holds the clips a prefab gave it (none here), a state per clip, and keeps the one it was told to play; nothing is
// played.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        private float m_Speed = 1f;

        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        internal AnimationClip clip { get; private set; }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
    }

    public class Animation : Behaviour
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private AnimationState m_Playing;

        // The state of the clip of that name, or null when the component holds none by that name.
        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState state in m_States)
                {
                    if (state.clip != null && state.clip.name == name) return state;
                }
                return null;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Playing = state;
            return true;
        }
    }
}
