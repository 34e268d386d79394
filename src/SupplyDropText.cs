using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SupplyDropText : MonoBehaviour
{
    Text text;
    public string supplyDropName;
    string originalText;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<Text>();
        originalText = text.text;
    }

    // Update is called once per frame
    void Update()
    {
        // The label is captured once in Start, so a value of 1 swaps it to "Free" and anything
        // else restores it.
        if(PlayerPrefs.GetInt(supplyDropName) == 1)
        {
            text.text = "Free";
        }
        else
        {
            text.text = originalText;
        }
    }
}
