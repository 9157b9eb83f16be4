/*
 * Draws the attached Renderer's world-space bounds as a yellow wire-cube gizmo; objects without a
 * Renderer draw nothing.
 */
using UnityEngine;

namespace landetor.Menu
{
    public class ShowBounds : MonoBehaviour
    {
        void OnDrawGizmos()
        {
            var renderer = GetComponent<Renderer>();
            if (renderer)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireCube(renderer.bounds.center, renderer.bounds.size);
            }
        }
    }
}
