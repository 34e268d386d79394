// Stand-in for Unity's UnityEngine.Sprite: an asset that keeps nothing; draws nothing.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }
}
