// Stand-in for the Unity engine (UnityEngine.UI.BaseMeshEffect, Shadow, Outline, VertexHelper; UnityEngine.UIVertex):
// effects that change a graphic's vertex stream. Nothing is drawn, so no mesh is built for them to change; they keep
// their settings and do the vertex work when called.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        // The triangles as a flat list of vertices, three per triangle.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in m_Indices) stream.Add(m_Vertices[index]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex vertex in verts)
            {
                m_Indices.Add(m_Vertices.Count);
                m_Vertices.Add(vertex);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] internal Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }

        // Puts a copy of the vertices, moved and recoloured, under the originals.
        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex vertex = verts[i];
                verts.Add(vertex);
                vertex.position = vertex.position + new Vector3(x, y, 0f);
                vertex.color = color;
                verts[i] = vertex;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            ApplyShadow(verts, m_EffectColor, 0, verts.Count, m_EffectDistance.x, m_EffectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }

    public class Outline : Shadow
    {
        // Four shadows, one towards each corner.
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            int start = 0;
            int end = verts.Count;
            ApplyShadow(verts, effectColor, start, end, m_EffectDistance.x, m_EffectDistance.y);
            start = end; end = verts.Count;
            ApplyShadow(verts, effectColor, start, end, m_EffectDistance.x, -m_EffectDistance.y);
            start = end; end = verts.Count;
            ApplyShadow(verts, effectColor, start, end, -m_EffectDistance.x, m_EffectDistance.y);
            start = end; end = verts.Count;
            ApplyShadow(verts, effectColor, start, end, -m_EffectDistance.x, -m_EffectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
