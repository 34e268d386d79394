/*
 * Shows the average frame rate on this object's Text, refreshed once refreshTime seconds have
 * accumulated, as frames counted divided by time elapsed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSUpdater : MonoBehaviour
{
    public float refreshTime = 1;

    Text valueText;
    int frameCounter;
    float timeCounter;
    float currentFramerate;

    // Use this for initialization
    void Start()
    {
        valueText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (timeCounter < refreshTime)
        {
            timeCounter += Time.deltaTime;
            frameCounter++;
        }
        else
        {
            // For example, 58 frames over 1.02 seconds shows "FPS: 56.9"; the frame that does this
            // reset is not counted.
            currentFramerate = frameCounter / timeCounter;
            frameCounter = 0;
            timeCounter = 0.0f;
            valueText.text = "FPS: " + currentFramerate.ToString("F1");
        }
    }
}
