/*
 * Plays named effects on its object, trying its own effects list first and then its effect
 * packages from last to first, stopping when one reports success. Awake creates a private
 * EffectsPlayer and resolves locators under this transform, cloning each package asset on first
 * use. Start plays the auto-start effects, Update ticks the player, and the Play, Stop and Kill
 * methods forward to it with built parameters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace landetor.Scripts
{
    public class Effects : MonoBehaviour
    {
        [System.Serializable]
        public class EffectPackageEntry
        {
            public EffectPackage package;
            public bool overrideColor;
            public Color overrideColorColor;
        }

        public class PlayEffectParameters
        {
            public Vector3 offset = Vector3.zero;
            public Vector3 scale = Vector3.one;
            public Vector3 rotation = Vector3.zero;
            public bool useWorldPos = false;

            public Vector3 worldPos;
            public bool useRotation = false;
            public bool locatorOverridesY = true;
        }


        public List<EffectPackageEntry> effectPackages;


        /// <summary>
        /// Plays the name on each active Effects component in the object and its children; a null
        /// or destroyed object is ignored.
        /// </summary>
        public static void PlayEffectInChildren(GameObject gameObject, string name)
        {
            if (gameObject)
            {
                Effects[] effectsArray = gameObject.GetComponentsInChildren<Effects>();

                foreach (Effects effects in effectsArray)
                {

                    effects.PlayEffect(name);
                }
            }
        }


        public List<Effect> effects;
        EffectsPlayer effectsPlayer;

        public void Awake()
        {
            
            effectsPlayer = new EffectsPlayer();
            FindLocators(transform);
        }

        public void Start()
        {
            // Only the component's own list is checked, so package effects never auto-start; each
            // effect gets fresh default parameters and no color override.
            for (int i = 0; i < effects.Count; ++i)
            {
                if (effects[i].autoStart)
                {
                    EffectTriggeredData data = effectsPlayer.GenerateDebugData(effects[i].name, gameObject);
                    //Don't have any parameters
                    PlayEffectParameters playEffectParameters = new PlayEffectParameters();
                    effectsPlayer.PlayEffect3(effects[i], playEffectParameters, false, Color.white, data, gameObject);
                }
            }
        }
        // Update is called once per frame
        public void Update()
        {
            if (effectsPlayer != null)
            {
                effectsPlayer.Update();
            }
        }

        /// <summary>
        /// Resolves locators against another hierarchy, and does nothing when either object or the
        /// Effects component is missing.
        /// </summary>
        public static void SetupLocators(GameObject effectRoot, GameObject locatorsRootGameObject)
        {
            if (effectRoot && locatorsRootGameObject)
            {
                Effects effect = effectRoot.GetComponent<Effects>();
                if (effect)
                {
                    effect.FindLocators(locatorsRootGameObject.transform);
                }
            }
        }

        public void FindLocators(Transform rootTransform)
        {
            EffectsPlayer.FindLocators(effects, rootTransform);

            for (int i = 0; i < effectPackages.Count; ++i)
            {
                if (effectPackages[i].package)
                {
                    // The clone's flag is set, so later calls such as SetupLocators reuse the
                    // clone; the clone replaces the reference only in this entry, so other
                    // components holding the same asset clone their own.
                    if (!effectPackages[i].package.instantiated)
                    {
                        effectPackages[i].package = Instantiate<EffectPackage>(effectPackages[i].package);
                        effectPackages[i].package.instantiated = true;
                    }

                    EffectsPlayer.FindLocators(effectPackages[i].package.effects, rootTransform);
                }
            }
        }

        public void PlayEffect(string name)
        {
            PlayEffectWithOffset(name, Vector3.zero);
        }

        public EffectsPlayer.ActiveEffect PlayEffectWithOffset(string name, Vector3 offset)
        {
            PlayEffectParameters playEffectParameters = new PlayEffectParameters();
            playEffectParameters.offset = offset;//To keep all backwards compatibility.
            return PlayEffectWithParameters(name, playEffectParameters);
        }

        public EffectsPlayer.ActiveEffect PlayEffectWithParameters(string name, PlayEffectParameters parameters)
        {
            EffectTriggeredData data = effectsPlayer.GenerateDebugData(name, gameObject);

            bool success;
            // Each call writes success, and the loop below stops once a call reports it, so own
            // effects win over packages and later packages win over earlier ones.
            EffectsPlayer.ActiveEffect effect = effectsPlayer.PlayEffectsNamed(name, parameters, effects, false, Color.white, data, gameObject, out success);

            // E.g. with three packages and no own match, index 2 is tried, then 1, then 0; null
            // packages are skipped, and the last attempted result is returned.
            for (int i = effectPackages.Count - 1; !success && i >= 0; --i)
            {
                if (effectPackages[i].package)
                {
                    effect = effectsPlayer.PlayEffectsNamed(name, parameters, effectPackages[i].package.effects, effectPackages[i].overrideColor, effectPackages[i].overrideColorColor, data, gameObject, out  success);
                }
            }

            return effect;
        }

        public void KillEffect(string name)
        {
            // Passes a zero delay, while StopEffect uses 2 seconds and StopEffectWithDelay a
            // caller-chosen one.
            effectsPlayer.StopEffect(name, 0f);
        }

        public void StopEffect(string name)
        {
            effectsPlayer.StopEffect(name, 2f);
        }

        public void StopEffectWithDelay(string name, float delay)
        {
            effectsPlayer.StopEffect(name, delay);
        }

        public void PlayEffectStretched(string name, Vector3 worldPos1, Vector3 worldPos2, Vector3 stretchDimensions)
        {
            Vector3 dir = worldPos2 - worldPos1;
            Vector2 dir2d = new Vector2(dir.x, dir.z);
            // Length uses only x and z, so a height difference between the points does not stretch
            // the effect.
            float length = dir2d.magnitude;

            Vector3 scale = new Vector3();
            // Each axis with a positive stretch value scales by that value times the length, and
            // the others stay 1; e.g. stretch (0,0,1) over points 4 apart gives (1,1,4).
            scale.x = stretchDimensions.x > 0f ? stretchDimensions.x * length : 1f;
            scale.y = stretchDimensions.y > 0f ? stretchDimensions.y * length : 1f;
            scale.z = stretchDimensions.z > 0f ? stretchDimensions.z * length : 1f;

            // 57.29578 converts radians to degrees; Atan2(x, z) is the heading around y from +z,
            // e.g. direction (1,0,1) gives 45.
            float rotationDegrees = 57.29578f * Mathf.Atan2(dir.x, dir.z);

            PlayEffectParameters playEffectParameters = new PlayEffectParameters();
            playEffectParameters.scale = scale;
            playEffectParameters.rotation = new Vector3(0.0f, rotationDegrees, 0.0f);
            playEffectParameters.useWorldPos = true;
            playEffectParameters.useRotation = true;
            playEffectParameters.worldPos = worldPos1;

            PlayEffectWithParameters(name, playEffectParameters);
        }
    }
}
