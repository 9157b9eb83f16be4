using UnityEngine;

/// <summary>
/// This script is used when swapping between non-transparent and transparent materials,
///  due to a bug in Unity that doesn't automatically swap back, which is set up as follows:
///  1) Place this script on the GameObject you want to change materials
///  2) Add the SkinnedMeshRenderer to this script's slot
///  3) Add the replacement material to this script's Material slot
///  4) Set the boolean value to 'true' in the inspector
///  5) Enter play mode
/// </summary>

public class SwapMaterial : MonoBehaviour
{
    public Material newMaterial;
    public bool swapMaterial = false;

    SkinnedMeshRenderer skinnedRenderer;

    void Start()
    {
        skinnedRenderer = GetComponent<SkinnedMeshRenderer>();
    }

    /// <summary>
    /// The material is assigned on every physics step while the flag is set, not just once.
    /// </summary>
    void FixedUpdate()
    {
        if (swapMaterial == true)
        {
            // Reading .material gives this renderer its own instance, so the shared material is
            // left unchanged.
            skinnedRenderer.material = newMaterial;
        }
    }
}
