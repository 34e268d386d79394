// Stand-in for Unity's UnityEngine.Material: an asset that keeps its name, shader and color; draws nothing.
namespace UnityEngine
{
    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }
    }
}
