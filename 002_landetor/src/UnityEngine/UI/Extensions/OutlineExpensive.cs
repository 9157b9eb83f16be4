/*
 * Outlines a UI graphic by stamping eight offset copies of its mesh in the effect color: four
 * diagonals, then left, right, up and down. Each pass appends pristine copies of the block it
 * processes and turns that block into a shifted, recolored shadow, so the original mesh ends up
 * last and draws on top. The property setters rebuild the mesh by marking the graphic's vertices
 * dirty.
 */
using UnityEngine;
using System.Collections.Generic;


namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI//Outline Expensive")]
    public class OutlineExpensive : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 1f);

        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set
            {
                m_EffectColor = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set
            {
                // Each offset component is clamped to the range -600 to 600, and an unchanged
                // value returns before dirtying the mesh.
                if (value.x > 600)
                    value.x = 600;
                if (value.x < -600)
                    value.x = -600;

                if (value.y > 600)
                    value.y = 600;
                if (value.y < -600)
                    value.y = -600;

                if (m_EffectDistance == value)
                    return;

                m_EffectDistance = value;

                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
            set
            {
                m_UseGraphicAlpha = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            UIVertex vt;

            // Doubling the count is enough room, since at most the current count of copies is
            // appended below.
            var neededCapacity = verts.Count * 2;
            if (verts.Capacity < neededCapacity)
                verts.Capacity = neededCapacity;

            for (int i = start; i < end; ++i)
            {
                vt = verts[i];
                // The untouched copy goes to the end of the list, and the slot at i is then
                // overwritten with the shadow.
                verts.Add(vt);

                Vector3 v = vt.position;
                v.x += x;
                v.y += y;
                vt.position = v;
                var newColor = color;
                if (m_UseGraphicAlpha)
                    newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
                vt.color = newColor;
                verts[i] = vt;
            }
        }

        protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            var neededCapacity = verts.Count * 2;
            if (verts.Capacity < neededCapacity)
                verts.Capacity = neededCapacity;

            ApplyShadowZeroAlloc(verts, color, start, end, x, y);
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            // An inactive effect leaves the mesh exactly as the helper built it.
            if (!IsActive())
                return;

            var verts = new System.Collections.Generic.List<UIVertex>();
            vh.GetUIVertexStream(verts);

            Text text = GetComponent<Text>();
            float scaleFactor = 1f;
            if (text && text.resizeTextForBestFit)
            {
                // Best-fit text scales the offsets by the font size actually used over the maximum
                // size minus one: 19 used with maximum 20 gives 1.
                scaleFactor = (float)(text.cachedTextGenerator.fontSizeUsedForBestFit) / (float)(text.resizeTextMaxSize - 1);
            }

            float moveX = effectDistance.x * scaleFactor;
            float moveY = effectDistance.y * scaleFactor;

            int start = 0;
            int end = verts.Count;
            // Each pass shifts only the block of pristine copies appended by the previous pass;
            // start and end track that block.
            ApplyShadow(verts, effectColor, start, verts.Count, moveX, moveY);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, moveX, -moveY);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, -moveX, moveY);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, -moveX, -moveY);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, moveX, 0);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, -moveX, 0);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, 0, moveY);
            start = end;
            end = verts.Count;

            ApplyShadow(verts, effectColor, start, verts.Count, 0, -moveY);
            // The helper is refilled from the triangle stream, now nine times the original vertex
            // count: eight outline copies followed by the original.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }

    }
}
