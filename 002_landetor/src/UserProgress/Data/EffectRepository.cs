using UnityEngine;

namespace landetor.UserProgress.Data
{
    /// <summary>
    /// The effect prefabs that the battle views instantiate themselves rather than through a
    /// unit's Effects. Serialized inline in GameViewSetup, so it is always there.
    /// </summary>
    [System.Serializable]
    public class EffectRepository
    {
        /// <summary>
        /// Trail that follows the pointer while a unit is held.
        /// </summary>
        public GameObject selectionTrail;
        /// <summary>
        /// Played at the point where the finishing blow lands.
        /// </summary>
        public GameObject finalHitUnitEffect;
        /// <summary>
        /// Played where a killed unit drops loot.
        /// </summary>
        public GameObject lootDropped;
    }
}
