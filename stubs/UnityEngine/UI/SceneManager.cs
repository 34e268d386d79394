// Stand-in for Unity's UnityEngine.SceneManagement: src only names the namespace in `using`
// lines and calls nothing in it, so this empty class is all that is needed.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
