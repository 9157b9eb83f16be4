/*
 * Data asset describing a sound event as a list of containers. SoundManager plays each container's
 * sounds all together, or plays one of them chosen at random.
 */
using System;
using System.Collections.Generic;
using landetor.Sound;
using UnityEngine;

namespace landetor
{
    public class SoundEvent : ScriptableObject
    {
        [Serializable]
        public class Sound
        {
            public GameObject sound;
            public SoundCategory category;
            [Range(0, 1)]
            public float chance = 1;
            [Range(0, 2)]
            public float volumeScaleMin = 1;
            [Range(0, 2)]
            public float volumeScaleMax = 1;
            [Range(0, 2)]
            public float pitchMin = 1;
            [Range(0, 2)]
            public float pitchMax = 1;
            /// <summary>
            /// Fade and delay times are in milliseconds, and SoundManager caps fades at 2 seconds.
            /// </summary>
            public int fadeInTime;
            public int fadeOutTime;
            public int delayMin;
            public int delayMax;
            public bool disabled;
        }

        [Serializable]
        public class SoundContainer
        {
            /// <summary>
            /// Minimum time in milliseconds between sounds started from this container; zero
            /// disables the gate.
            /// </summary>
            public int gate;
            public bool random;
            /// <summary>
            /// How many recent random picks the container tries not to repeat.
            /// </summary>
            public int randomDontRepeatLastCount;
            public List<Sound> sounds;
        }

        public List<SoundContainer> soundContainers;
    }
}
