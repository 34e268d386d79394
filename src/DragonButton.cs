/*
 * Shows "x" plus count on the child "Text" every frame, unless count is negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragonButton : MonoBehaviour
{
    public int count;

    private void Update()
    {
        if(count >= 0)
        {
            transform.Find("Text").GetComponent<Text>().text = "x" + count;
        }  
    }
}
