// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text, Mask, BaseMeshEffect, VertexHelper, CanvasUpdate): nothing is drawn, the state is kept.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount
        {
            get { return m_Verts.Count; }
        }

        public int currentIndexCount
        {
            get { return m_Indices.Count; }
        }

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Verts[i] = vertex;
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices)
            {
                stream.Add(m_Verts[i]);
            }
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            // Unity returns the default UI material when none is set. This stub returns null
            // instead.
            get { return m_Material; }
            set { m_Material = value; }
        }

        public virtual Texture mainTexture
        {
            // Unity returns a white texture here, and Image and Text override it. In this stub
            // only RawImage overrides it, so the other graphics return null.
            get { return null; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>(); }
        }

        protected bool useLegacyMeshGeneration { get; set; }

        /// <summary>
        /// Image has no override here, so unlike Unity's Image it never sizes its rect to the
        /// sprite.
        /// </summary>
        public virtual void SetNativeSize()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void Rebuild(CanvasUpdate update)
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            // Unity's base fills a quad from the rect and the color. This stub leaves the helper
            // empty.
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public override Texture mainTexture
        {
            get { return m_Texture; }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public bool resizeTextForBestFit
        {
            get { return m_BestFit; }
            set { m_BestFit = value; }
        }

        public int resizeTextMinSize
        {
            get { return m_MinSize; }
            set { m_MinSize = value; }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set { m_MaxSize = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        // Measured with a simple font: CJK characters are a square of the font size, others half as wide;
        // best fit measures at the minimum size, as Unity's generator does for an unbounded height.
        private int MeasureSize
        {
            get { return Math.Max(0, m_BestFit ? m_MinSize : m_FontSize); }
        }

        private float LineWidth(string line)
        {
            float width = 0f;
            foreach (char c in line)
            {
                width += c >= 0x2E80 ? MeasureSize : MeasureSize * 0.5f;
            }
            return width;
        }

        public float preferredWidth
        {
            get
            {
                float width = 0f;
                foreach (string line in m_Text.Split('\n'))
                {
                    width = Math.Max(width, LineWidth(line));
                }
                return width;
            }
        }

        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                {
                    return 0f;
                }
                float wrapWidth = m_HorizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float width = LineWidth(line);
                    lines += wrapWidth > 0f && width > wrapWidth ? (int)Math.Ceiling(width / wrapWidth) : 1;
                }
                return lines * MeasureSize;
            }
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }
    }

    /// <summary>
    /// Unity's Mask clips the graphics below it. This stub clips nothing.
    /// </summary>
    public class Mask : UIBehaviour
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
