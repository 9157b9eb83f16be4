// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// TrailRenderer): renderers keep their materials, sorting and property blocks; nothing is drawn. As in Unity,
// material/materials hand out this renderer's own copies, sharedMaterial the shared ones.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool m_MaterialsInstanced;
        [NonSerialized] private MaterialPropertyBlock m_PropertyBlock;
        private bool m_Enabled = true;
        private int m_SortingLayerID;
        private string m_SortingLayerName = "Default";
        private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material material
        {
            get
            {
                InstanceMaterials();
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
            }
        }

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_MaterialsInstanced = true;
            }
        }

        private void InstanceMaterials()
        {
            if (m_Materials.Length == 0) m_Materials = new Material[] { new Material { name = string.Empty } };
            if (m_MaterialsInstanced) return;
            m_MaterialsInstanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                Material shared = m_Materials[i];
                m_Materials[i] = shared == null ? new Material { name = string.Empty } : new Material(shared) { name = shared.name + " (Instance)" };
            }
        }

        /// <summary>
        /// sortingLayerID and sortingLayerName are stored apart here, so setting one leaves the
        /// other unchanged; in Unity both name the same layer and change together.
        /// </summary>
        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        // Without geometry the bounds are the point where the renderer is.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (m_PropertyBlock == null) properties.Clear();
            else properties.CopyFrom(m_PropertyBlock);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_PropertyBlock = null;
                return;
            }
            if (m_PropertyBlock == null) m_PropertyBlock = new MaterialPropertyBlock();
            m_PropertyBlock.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] m_Bones = new Transform[0];
        private Mesh m_SharedMesh;
        private bool m_UpdateWhenOffscreen;

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }

        public bool updateWhenOffscreen
        {
            get { return m_UpdateWhenOffscreen; }
            set { m_UpdateWhenOffscreen = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
    }
}
