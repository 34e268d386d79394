// Stand-in for Unity's UnityEngine.ForceMode: how Rigidbody.AddForce applies its vector (only Force is used).
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0
    }
}
