using landetor.Content;
using UnityEngine.Audio;

namespace landetor.GameLogic
{
    /// <summary>
    /// Where a level is played: the scene loaded for it, its music and its mixer snapshot.
    /// </summary>
    public class LevelBackground : SPScriptableObject
    {
        public string levelScene;
        public SoundEvent music;
        public AudioMixerSnapshot audioMixerSnapshot;
    }
}
