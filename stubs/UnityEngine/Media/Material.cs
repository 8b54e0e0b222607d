// Stand-in for UnityEngine's Material, Shader, Font, Mesh and Renderer (the engine is not rebuilt): assets that only keep their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader { get; set; } = new Shader();
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class Font : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Renderer : Component
    {
        private Material _material;

        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }
}
