/*
 * Switches the object's child mesh renderer and skinned mesh renderer back and forth, choosing one
 * at random at start. Reset shows the chosen renderer and starts a coroutine that flips both flags
 * after a delay and calls Reset again, so the cycle repeats.
 */
using System.Collections;

using UnityEngine;

namespace landetor.Scripts
{
    public class SwitchSkin : MonoBehaviour
    {
        private bool meshRenderer;
        private bool skinRenderer = true;
        private float delay;

        private void Start()
        {
            meshRenderer = Random.value > 0.5f;
            if (meshRenderer)
            {
                skinRenderer = false;
            }
            Reset();
        }

        private void Reset()
        {
            gameObject.GetComponentInChildren<MeshRenderer>().enabled = meshRenderer;
            gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = skinRenderer;
            // The static mesh stays 5 to 10 seconds; the skinned mesh stays 3 seconds while its
            // idle animation plays at a random speed between 1 and 2.
            if (meshRenderer)
            {
                delay = Random.Range(5f, 10f);
            }
            else
            {
                delay = 3;
                GetComponent<Animation>().Play("Snattare_Idle");
                GetComponent<Animation>()["Snattare_Idle"].speed = Random.Range(1f, 2f);
            }
            StartCoroutine(Wait());
        }

        private IEnumerator Wait()
        {
            yield return new WaitForSeconds(delay);
            skinRenderer = !skinRenderer;
            meshRenderer = !meshRenderer;
            Reset();
        }
    }
}
