/*
 * Effect list asset; the unsaved instantiated flag marks the runtime clones that Effects makes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace landetor.Scripts
{
    [System.Serializable]
    public class EffectPackage : ScriptableObject
    {
        public List<Effect> effects;
        [System.NonSerialized]
        public bool instantiated = false;
    }
}
