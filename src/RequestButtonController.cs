/*
 * Each frame, disables the attached Button while the PlayerPrefs string "DonatedDragon" is
 * non-empty and enables it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequestButtonController : MonoBehaviour
{
    Button button;

    void Start()
    {
        button = GetComponent<Button>();
    }

    void Update()
    {
        // A missing key reads as an empty string, so the button stays enabled.
        if (PlayerPrefs.GetString("DonatedDragon") != "")
        {
            button.interactable = false;
        }
        else
        {
            button.interactable = true;
        }
    }
}
