/*
 * Shows or hides a divider Image each frame from a scroll content's position, but only while the
 * content has children.
 */
using UnityEngine;
using UnityEngine.UI;

public class DividerController : MonoBehaviour
{
    public RectTransform content;
    public bool top;
    void Update()
    {
        if (content.childCount > 0)
        {
            if (top == true)
            {
                // The top divider hides while the content sits at or below its start position 0.
                if (content.anchoredPosition.y <= 0)
                {
                    gameObject.GetComponent<Image>().enabled = false;
                }
                else
                {
                    gameObject.GetComponent<Image>().enabled = true;
                }
            }
            else
            {
                // Each child adds 72.72 plus a gap of 5 between children, minus 283.84; for
                // example, 5 children give 363.6 + 20 - 283.84 = 99.76.
                float bottomValue = content.childCount * 72.72f + (content.childCount-1) * 5 - 283.84f;
                if (content.anchoredPosition.y > bottomValue)
                {
                    gameObject.GetComponent<Image>().enabled = false;
                }
                else
                {
                    gameObject.GetComponent<Image>().enabled = true;
                }
            }
        }
    }
}
