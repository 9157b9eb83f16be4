/*
 * Each frame, pins the object at height zero under its parent's x and z, and holds its rotation at
 * a value captured on the first update and whenever space changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LockShadowTransform : MonoBehaviour
{
    [SerializeField] Space space;
    private Space? m_OldSpace;
    Quaternion m_Rotation = Quaternion.identity;

    void Update()
    {
        transform.position = new Vector3(transform.parent.position.x, 0, transform.parent.position.z);

        if (space != m_OldSpace)
        {
            m_Rotation = space == Space.World ? transform.rotation : transform.localRotation;
            m_OldSpace = space;
        }

        transform.rotation = m_Rotation;
    }
}
