// Stand-in for the Unity engine (UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage, Text, TextGenerator;
// UnityEngine.HorizontalWrapMode): UI graphics keep their colour, material, sprite, texture or text; nothing is
// drawn, so no mesh is ever built.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public sealed class TextGenerator
    {
        private readonly UI.Text m_Text;

        internal TextGenerator(UI.Text text) { m_Text = text; }

        // Without text layout, best fit uses the largest size it is allowed.
        public int fontSizeUsedForBestFit
        {
            get { return m_Text.resizeTextForBestFit ? m_Text.resizeTextMaxSize : m_Text.fontSize; }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;
        [NonSerialized] private bool m_VerticesDirty;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; SetVerticesDirty(); }
        }

        // The material set on the graphic, or a default one.
        public virtual Material material
        {
            get { return m_Material ?? (m_Material = new Material { name = "Default UI Material" }); }
            set { m_Material = value; }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var canvasRenderer = GetComponent<CanvasRenderer>();
                return canvasRenderer != null ? canvasRenderer : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        // Marks the mesh for a rebuild, which a drawing engine would do before the next frame is drawn.
        public virtual void SetVerticesDirty() { m_VerticesDirty = true; }

        // Tints the canvas renderer; with nothing drawn, the fade ends at once at the target colour.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color current = canvasRenderer.GetColor();
            if (!useAlpha) targetColor.a = current.a;
            canvasRenderer.SetColor(targetColor);
        }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.")]
        protected virtual void OnPopulateMesh(Mesh m)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; SetVerticesDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; SetVerticesDirty(); }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [NonSerialized] private TextGenerator m_Generator;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; SetVerticesDirty(); }
        }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }

        public TextGenerator cachedTextGenerator
        {
            get { return m_Generator ?? (m_Generator = new TextGenerator(this)); }
        }
    }
}
