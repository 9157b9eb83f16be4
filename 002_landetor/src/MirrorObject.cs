/*
 * Poses this object as the reflection of another across a mirror plane each frame, in edit mode
 * too. It passes the plane's world-to-local matrix to this shared material, then copies the source
 * pose, negates its scale, half-turns it about the plane's up axis and reflects its position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MirrorObject : MonoBehaviour
{
    public GameObject objectInFrontOfMirror;
    public GameObject mirrorPlane;

    void Update()
    {

        if(null != mirrorPlane)
        {
            GetComponent<Renderer>().sharedMaterial.SetMatrix("_WorldToMirror", mirrorPlane.GetComponent<Renderer>().worldToLocalMatrix);

            if (null != objectInFrontOfMirror)
            {
                transform.position = objectInFrontOfMirror.transform.position;
                transform.rotation = objectInFrontOfMirror.transform.rotation;
                transform.localScale = -objectInFrontOfMirror.transform.localScale;

                transform.RotateAround(objectInFrontOfMirror.transform.position, mirrorPlane.transform.TransformDirection(new Vector3(0, 1, 0)), 180); //Mirror the object

                // force y-flip
                Vector3 objectInMirrorSpace = mirrorPlane.transform.InverseTransformPoint(objectInFrontOfMirror.transform.position);
                // Negating local y reflects the point across the plane's local XZ surface, keeping
                // its position on the plane.
                objectInMirrorSpace.y = -objectInMirrorSpace.y;
                transform.position = mirrorPlane.transform.TransformPoint(objectInMirrorSpace);
            }
        }
    }
}
