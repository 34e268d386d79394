// Stand-in for Unity's UnityEngine.Shader: only a name, so that a Material can be made as in Unity
// (`new Material(Shader.Find("Standard"))`); compiles nothing.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }
}
