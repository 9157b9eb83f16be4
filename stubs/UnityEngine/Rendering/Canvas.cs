// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasRenderer, CanvasGroup): UI canvases keep their settings;
// nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        private Camera m_WorldCamera;
        private int m_SortingLayerID;
        private string m_SortingLayerName = "Default";
        private int m_SortingOrder;

        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
        /// <summary>
        /// sortingLayerID and sortingLayerName are separate fields here, so setting one leaves the
        /// other as it was, unlike Unity, where both name the same sorting layer.
        /// </summary>
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        private Material[] m_Materials = new Material[0];
        private Mesh m_Mesh;

        public Color GetColor() { return m_Color; }
        public void SetColor(Color color) { m_Color = color; }

        public int materialCount
        {
            get { return m_Materials.Length; }
            set
            {
                var materials = new Material[value < 0 ? 0 : value];
                for (int i = 0; i < materials.Length && i < m_Materials.Length; i++) materials[i] = m_Materials[i];
                m_Materials = materials;
            }
        }

        public void SetMaterial(Material material, int index)
        {
            if (index >= m_Materials.Length) materialCount = index + 1;
            m_Materials[index] = material;
        }

        public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        private bool m_Interactable = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }
}
