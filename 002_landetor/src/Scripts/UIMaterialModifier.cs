/*
 * Keeps the _Center float of its Image's material equal to split, in edit mode as well as play
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Scripts
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class UIMaterialModifier : MonoBehaviour
    {
        private Material imageMaterial;
        private int materialSetFloatID;
        [Range(0.01f, 0.99f)]
        public float split = 0.01f;

        private void CloneMaterial()
        {
            var image = transform.GetComponent<Image>();
            // In play mode the material is copied so that setting _Center does not change the
            // shared asset; in the editor the shared material is edited directly.
            if (Application.isPlaying)
            {
                image.material = new Material(image.material);
            }
            imageMaterial = image.material;
        }

        private void Start()
        {
            materialSetFloatID = Shader.PropertyToID("_Center");
            CloneMaterial();
        }

        void Update()
        {
            var image = transform.GetComponent<Image>();
            // If another material is assigned to the Image, that one is adopted (and copied in
            // play mode) so split keeps being applied.
            if (image.material != imageMaterial)
            {
                CloneMaterial();
            }
            AdjustMaterial(split);
        }

        void AdjustMaterial(float split)
        {
            float imgSplit = imageMaterial.GetFloat(materialSetFloatID);
            // The value is written only when it differs from the material's current value.
            if (split != imgSplit)
            {
                imageMaterial.SetFloat(materialSetFloatID, split);
            }
        }
    }
}
