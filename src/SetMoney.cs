/*
 * Shows the player's money (value 0) or gem count (any other value) in a Text that is refreshed
 * every frame. The instance with value 1 also initialises the money manager and, while FirstTime
 * reads 0, seeds starting currency, trophies, rank and settings. Five seconds after it starts,
 * that instance posts the local user's name to a promo endpoint and adds any whole number of gems
 * the reply contains.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class SetMoney: MonoBehaviour
{
    Text valueText;
    public int value;

    void Start ()
    {
        valueText = GetComponent<Text>();
        if (value == 1)
        {
            // Invoke looks up the method by name, so renaming CheckPromo would silently stop the
            // check.
            Invoke("CheckPromo", 5f);
            Money.MoneyManager.Awake();
        }

        //Initialize tutorial
        if (PlayerPrefs.GetInt("FirstTime") == 0 && value == 1)
        {
            Money.MoneyManager.SetMoney(28310);
            Money.MoneyManager.SetCustomMoney("Gems", 117);
            Money.MoneyManager.SaveMoney();
            Money.MoneyManager.SaveCustomMoney("Gems");

            PlayerPrefs.SetString("Trophies", "300");
            PlayerPrefs.SetString("LastRank", "Silver I");

            VelvilorEngine.Prefs.AdvancedPrefs.SetBool("MusicEnabled", true);
            VelvilorEngine.Prefs.AdvancedPrefs.SetBool("EffectsEnabled", true);
            VelvilorEngine.Prefs.AdvancedPrefs.SetInt("Notifi", 1);
        }
    }
	
	void Update ()
    {
        if (value == 0)
        {
            valueText.text = "" + Money.MoneyManager.money;
        }
        else
        {
            valueText.text = "" + Money.MoneyManager.GetCustomMoney("Gems");
        }
	}

    void CheckPromo()
    {
        StartCoroutine(IsInPromo());
    }

    IEnumerator IsInPromo()
    {
        WWWForm form = new WWWForm();
        string localName = Social.localUser.userName;
        form.AddField("name", localName);
        WWW promoData = new WWW("http://promo.example/GetPromo.php", form);

        yield return promoData;
        int gems;
        // A reply that does not parse as an int, such as an empty body, adds nothing and sends no
        // second request.
        if (int.TryParse(promoData.text, out gems))
        {
            Money.MoneyManager.AddCustomMoney("Gems", gems);
            Money.MoneyManager.SaveCustomMoney("Gems");

            // Sent only after the gems have been added and saved; its reply is never read.
            WWWForm form1 = new WWWForm();
            form1.AddField("name", localName);
            WWW promoData1 = new WWW("http://promo.example/RemovePromo.php", form1);
        }
    }
}
