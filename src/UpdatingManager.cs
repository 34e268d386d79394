/*
 * Button handlers that open the store page, a support chat and the market listing. RateUs also
 * records RatingCanvas as 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdatingManager : MonoBehaviour {
    const string CURRENT_VERSION = "1.1\n";
    WWW githubVersion;

    public GameObject updatingCanavs;
    bool canSee = true;

    void Start ()
    {
	}

    public void GoUpdating()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.cuddlydragons");
    }

    public void Feedback()
    {
        Application.OpenURL("https://telegram.me/ExampleSupport");
    }

    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.example.cuddlydragons");
        // Saved through the project's PlayerPrefs wrapper, so the value goes to AdvancedPrefs.
        PlayerPrefs.SetInt("RatingCanvas", 1);
    }
}
