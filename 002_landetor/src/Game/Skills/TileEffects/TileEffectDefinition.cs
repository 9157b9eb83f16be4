/*
 * Asset base for tile effect settings: an id and a visual prefab.
 */
using UnityEngine;

namespace landetor.Game.Skills.TileEffects {
    public abstract class TileEffectDefinition : ScriptableObject {
        public string id;
        public GameObject effect;
    }
}
