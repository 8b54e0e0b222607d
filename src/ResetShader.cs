/*
 * On Start, replaces the shader of each material on the Graphics and Renderers in this object and
 * its active children with the shader Shader.Find returns under the same name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetShader :MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Graphic[] graphics = this.GetComponentsInChildren<Graphic>();
        for (int i = 0; i < graphics.Length; i++)
        {
            var m = graphics[i].material;
            m.shader = Shader.Find(m.shader.name);
        }
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            // Renderer.material returns a per-renderer copy, so the shared material asset is not
            // modified.
            var m = renderers[i].material;
            m.shader = Shader.Find(m.shader.name);
        }
    }

}
