/*
 * Defines rank tiers by trophy range and, on start, fills a list view with one row per rank. Each
 * frame it finds the tier that holds the player's trophy count and shows that tier's icon. Rank is
 * plain serialized data edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Rank
{
    public string name;
    public Sprite icon;
    public Color color;
    public int rewardPerMatch;
    public int minimumTrophies;
    public int maximumTrophies;
}

public class RanksManager : MonoBehaviour
{
    public List<Rank> allRanks = new List<Rank>();
    public Rank myRank;

    public Image rankImage;

    public Transform content;
    public GameObject rankInfoPrefab;



    void Start()
    {
        foreach(Rank rank in allRanks)
        {
            GameObject rankInfoObject = Instantiate(rankInfoPrefab, content);

            rankInfoObject.transform.Find("Image").GetComponent<Image>().sprite = rank.icon;
            rankInfoObject.transform.Find("Name").GetComponent<Text>().text = rank.name;
            rankInfoObject.transform.Find("Name").GetComponent<Text>().color = rank.color;
            // The prefab text holds the letter "x" as a placeholder; Replace swaps every x in the
            // text, so the template wording must contain no other x.
            rankInfoObject.transform.Find("Reward").GetComponent<Text>().text = rankInfoObject.transform.Find("Reward").GetComponent<Text>().text.Replace("x", rank.rewardPerMatch.ToString());
            rankInfoObject.transform.Find("Trophies").GetComponent<Text>().text = rankInfoObject.transform.Find("Trophies").GetComponent<Text>().text.Replace("x", rank.minimumTrophies.ToString());
            // "x" becomes the minimum and then "y" the maximum, e.g. "x - y" with 1000 and 2000
            // becomes "1000 - 2000".
            rankInfoObject.transform.Find("Trophies").GetComponent<Text>().text = rankInfoObject.transform.Find("Trophies").GetComponent<Text>().text.Replace("y", rank.maximumTrophies.ToString());
        }
    }

    void Update()
    {
        foreach(Rank rank in allRanks)
        {
            int playerTrophies = 0;

            // An empty string falls back to the integer stored under the same key. A non-numeric
            // string is reset to "0" and counts as 0 for this frame, because TryParse outputs 0 on
            // failure.
            if(PlayerPrefs.GetString("Trophies") != "")
            {
                if(int.TryParse(PlayerPrefs.GetString("Trophies"), out playerTrophies) == false)
                {
                    PlayerPrefs.SetString("Trophies", "0");
                }
            }
            else
            {
                playerTrophies = PlayerPrefs.GetInt("Trophies");
            }

            // Ranges are half-open: with tiers 0–1000 and 1000–2000, exactly 1000 trophies falls
            // in the second. If no tier matches, myRank and the icon keep their previous values.
            if(rank.minimumTrophies <= playerTrophies && rank.maximumTrophies > playerTrophies)
            {
                myRank = rank;
                rankImage.sprite = rank.icon;
                return;
            }
        }
    }
}
