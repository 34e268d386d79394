/*
 * Relays two calls to the scene's BuildingMenu: removing the bridge rocks and ending the builder
 * bridge animation.
 */
using UnityEngine;

public class BridgeBuilderController : MonoBehaviour
{
    public void DestroyRock()
    {
        FindObjectOfType<BuildingMenu>().DestroyBridgeRocks();
    }
    public void End()
    {
        FindObjectOfType<BuildingMenu>().EndBuilderBridgeAnimation();
    }
}
