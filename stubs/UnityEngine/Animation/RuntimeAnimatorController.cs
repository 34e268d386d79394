// Stand-in for Unity's UnityEngine.RuntimeAnimatorController: an asset with a name; holds no states.
// Its constructor is public so that the host can make one (Unity's is not).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
