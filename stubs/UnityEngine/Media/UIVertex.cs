// Stand-in for UnityEngine's UIVertex (the engine is not rebuilt): one vertex of a UI mesh; nothing is drawn.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
    }
}
