/*
 * Serializable data for a named effect: flags for auto start, looping and overriding, a list of
 * spawned-object components with locator, color, sorting layer, scale and delay options, and a
 * list of sound components.
 */
using UnityEngine;
using System.Collections.Generic;

namespace landetor.Scripts
{
    [System.Serializable]
    public class EffectComponent
    {
        public GameObject effect;
        public string locatorId;
        /// <summary>
        /// Not serialized, so it starts null on each load and is filled at runtime.
        /// </summary>
        [System.NonSerialized]
        public Transform locator;
        public bool followLocator;
        [UnityEngine.Serialization.FormerlySerializedAs("useColor")]
        public bool inheritColor;
        public bool inheritSortingLayer;
        public Color color = Color.white;
        public float scale = 1f;
        public float delay = 0f;
    }
    [System.Serializable]
    public class EffectSoundComponent
    {
        public SoundEvent soundEvent;
        public bool stopOnEffectStop;
        public bool followParent;
    }

    [System.Serializable]
    public class Effect
    {
        public string name;
        public bool autoStart;
        public bool looping;
        public bool overrides;
        public List<EffectComponent> components;
        public List<EffectSoundComponent> soundComponents;
    }
}
