/*
 * Component that records a triggered effect's name, matched effects, spawned objects and source,
 * and counts the seconds since the trigger by adding each frame's delta time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace landetor.Scripts
{
    public class EffectTriggeredData : MonoBehaviour
    {
        public string name;
        public List<Effect> correspondingEffects = new List<Effect>();
        public List<GameObject> resultingEffects = new List<GameObject>();

        public GameObject source;
        public float timeSinceTriggered;

        public void Update()
        {
            timeSinceTriggered += Time.deltaTime;
        }
    }

}
