/*
 * Pushes the chosen mesh and materials into the CanvasRenderer whenever the component is enabled
 * or its inspector values change, in the editor too.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasRenderer))]
public class SetMeshMaterials : MonoBehaviour
{
    public Mesh TheMesh;
    public List<Material> Materials;

    void ResetData()
    {
        CanvasRenderer canvasRender = GetComponent<CanvasRenderer>();

        canvasRender.SetMesh(TheMesh);
        canvasRender.materialCount = Materials.Count;

        // Material i fills slot i; an empty list leaves the renderer with no materials.
        for (int i = 0; i < Materials.Count; i++)
        {
            canvasRender.SetMaterial(Materials[i], i);
        }
    }

    void OnEnable()
    {
        ResetData();
    }

    void OnValidate()
    {
        ResetData();
    }
}
