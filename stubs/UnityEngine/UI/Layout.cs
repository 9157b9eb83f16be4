// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect, CanvasScaler): layout components keep their settings;
// nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private bool m_Vertical = true;

        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }
}
