// Stand-in for UnityEngine's Sprite and UnityEngine.U2D's SpriteAtlas (the engine is not rebuilt): a texture and rectangle, nothing drawn; an atlas hands out a blank sprite for any name.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            return new Sprite { name = name };
        }
    }
}
