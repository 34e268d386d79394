using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TrophiesText : MonoBehaviour
{
    Text text;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Trophies are stored as a string and shown verbatim, empty when unset.
        text.text = PlayerPrefs.GetString("Trophies");
    }
}
