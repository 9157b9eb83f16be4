// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioListener; UnityEngine.Audio.AudioMixer,
// AudioMixerSnapshot): audio components and mixers keep the values set on them; nothing is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private float m_Volume = 1f;
        private float m_Pitch = 1f;
        private bool m_Loop;
        private bool m_IsPlaying;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        // Without sound output, a clip "plays" until it is stopped.
        public bool isPlaying { get { return m_IsPlaying; } }

        public void Play() { m_IsPlaying = true; }
        public void PlayDelayed(float delay) { m_IsPlaying = true; }
        public void Stop() { m_IsPlaying = false; }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        internal AudioMixer() { }

        // Sets an exposed parameter (the stand-in's mixer exposes every name it is given).
        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            return true;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot() { }

        public void TransitionTo(float timeToReach)
        {
        }
    }
}
