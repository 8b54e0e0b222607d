// Stand-in for UnityEngine.UI's layout parts (LayoutGroup and its kinds, RectOffset, ContentSizeFitter, CanvasScaler): values are stored, children are not moved.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public float preferredWidth { get; protected set; }

        public virtual void CalculateLayoutInputHorizontal()
        {
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // Children keep their own widths (the group does not control child size): the row adds them up with the spacing.
        public override void CalculateLayoutInputHorizontal()
        {
            float total = 0f;
            int count = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    total += child.GetComponent<RectTransform>().sizeDelta.x;
                    count++;
                }
            }
            preferredWidth = padding.left + padding.right + total + spacing * Math.Max(0, count - 1);
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    /// <summary>
    /// Unity's ContentSizeFitter resizes its rect to the preferred size. This one resizes nothing.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
    }

    /// <summary>
    /// The reference resolution and match are only stored. Unlike Unity's CanvasScaler, this stub
    /// never sets the canvas scale factor.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private float m_MatchWidthOrHeight;

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }
}
