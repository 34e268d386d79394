// The scene's managers that every start needs, All first.
using UnityEngine;

public static partial class Scene
{
    public static All all;

    static void BuildManagers()
    {
        all = Obj("All").AddComponent<All>();
    }
}
