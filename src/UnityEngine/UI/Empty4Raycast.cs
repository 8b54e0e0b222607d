/*
 * A graphic that builds an empty mesh, so nothing is drawn but it still receives UI raycasts.
 */
namespace UnityEngine.UI
{
    /// <summary>
    /// Is not actually drawn.
    /// </summary>
    public class Empty4Raycast : MaskableGraphic
    {
        protected Empty4Raycast()
        {
            useLegacyMeshGeneration = false;
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }
    }
}
