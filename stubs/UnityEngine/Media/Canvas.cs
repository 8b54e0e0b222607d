// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer, Camera, HorizontalWrapMode and RectTransformUtility (the engine is not rebuilt): values are kept, screen and world share one plane; nothing is drawn.
namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class CanvasRenderer : Component
    {
        public bool cull { get; set; }
        public Mesh mesh { get; private set; }

        public void SetMesh(Mesh mesh)
        {
            this.mesh = mesh;
        }
    }

    public class Camera : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
