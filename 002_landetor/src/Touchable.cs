/*
 * UI Graphic subclass whose mesh override clears the mesh, so nothing is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace landetor {
    public class Touchable : Graphic {
        [System.Obsolete]
        protected override void OnPopulateMesh(Mesh m) {
            // not drawing anything
            m.Clear(false);
        }
    }
}
