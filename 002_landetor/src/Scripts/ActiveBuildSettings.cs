using UnityEngine;
using landetor.Content;

namespace landetor.Scripts
{
    /// <summary>
    /// All BuildSettings from BuildSettings.asset
    /// </summary>
    public class ActiveBuildSettings : SPScriptableObject
    {
        /// <summary>
        /// Active environment is stored in here.
        /// Load from ingame settings or Resources/BuildSettings.asset
        /// </summary>
        public BuildSettings buildSettings;
        [Tooltip(
            "Game version MAJOR.MINOR.PATCH.BUILD. " +
            "Should be identical to iOS/Android VERSION + .BundleVersionCode/Build in playersettings.")]
        public string gameVersion;
        [Tooltip("Facebook url")]
        public string facebookUrl;
        [Tooltip("Web url")]
        public string webUrl;
    }
}
