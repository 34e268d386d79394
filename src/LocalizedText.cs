/*
 * Sets this object's Text once at start to LocalizationManager's value for key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string key;

    private void Start()
    {
        GetComponent<Text>().text =  LocalizationManager.instance.GetLocalizedValue(key);
    }
}
