// Stand-in for Unity's UnityEngine.Shader: a type only, so that a Material can be made as in Unity
// (`new Material((Shader)null)`); compiles nothing.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
    }
}
