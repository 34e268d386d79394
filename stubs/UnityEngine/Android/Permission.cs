// Stand-in for Unity's UnityEngine.Android namespace: src only names it in a using line and calls
// nothing in it, so this empty Permission type is all there is.
namespace UnityEngine.Android
{
    public struct Permission { }
}
