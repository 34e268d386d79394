/*
 * Shows the signed-in player's name each frame and hides the parent's background image while no
 * usable name exists.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;

public class PlayerNameText : MonoBehaviour
{
    private Text text;

    private void Start()
    {
        text = GetComponent<Text>();
        text.text = "";
    }

    private void Update()
    {
        text.text = Social.localUser.userName;
        if (text.text == "" || text.text == "Uninitialized" || Social.localUser.authenticated == false)
        {
            transform.parent.GetComponent<Image>().enabled = false;
        }
        else
        {
            transform.parent.GetComponent<Image>().enabled = true;
        }
        // \p{Cs} matches UTF-16 surrogate code units, so characters outside the Basic Multilingual
        // Plane, such as most emoji, are dropped from the shown name.
        text.text = Regex.Replace(text.text, @"\p{Cs}", "");
    }
}
