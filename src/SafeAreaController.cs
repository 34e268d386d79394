using UnityEngine;

public class SafeAreaController : MonoBehaviour
{
    void Start()
    {
        RectTransform panel = GetComponent<RectTransform>();

        // Only horizontal insets are handled; e.g. width 2436, safe width 2172 shifts the panel
        // 132 right.
        int paddingX = Screen.width - (int)Screen.safeArea.width;

        if(paddingX > 0)
        {
            panel.localPosition = new Vector2(paddingX / 2, 0);
        }
    }
}
