/*
 * Shows the saved BattlePoints value in a Text and eases the displayed number toward it each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattlePointsText : MonoBehaviour
{
    Text text;
    private float value;
    private void Start()
    {
        text = gameObject.GetComponent<Text>();
        value = PlayerPrefs.GetInt("BattlePoints");
    }

    private void Update()
    {
        // A factor of 3*deltaTime closes roughly that fraction of the gap per frame, so changes
        // roll up instead of jumping.
        value = Mathf.Lerp(value, PlayerPrefs.GetInt("BattlePoints"), 3 * Time.deltaTime);
        text.text = Mathf.RoundToInt(value).ToString();
    }
}
