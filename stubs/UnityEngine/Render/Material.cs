// Stand-in for Unity's UnityEngine.Material: an asset that keeps its name and color; draws nothing.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            color = source.color;
            name = source.name;
        }
    }
}
