using UnityEngine;

namespace landetor.GameLogic.Services
{
    /// <summary>
    /// Owns the root object that effect players file their debug markers under. It lives as long
    /// as Globals, so the root survives scene loads.
    /// </summary>
    public class EffectManager
    {
        public readonly GameObject effectsRoot;

        public EffectManager()
        {
            effectsRoot = new GameObject("Effects");
            Object.DontDestroyOnLoad(effectsRoot);
        }
    }
}
