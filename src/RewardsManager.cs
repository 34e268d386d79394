/*
 * Manages three daily reward slots. A slot opens for each battle won, up to three, and collecting
 * it adds the rank's battle points. BattleWon, RewardCollected0 to 2 and the UTC timestamp
 * LastRewards live in PlayerPrefs, and RefreshRewards clears them once a day has passed since that
 * timestamp.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardsManager : MonoBehaviour
{
    public GameObject[] rewards;
    public Text refreshingText;
    public Sprite brokenAxeIcon;
    
    public void OpenRewards()
    {
        int battleWon = PlayerPrefs.GetInt("BattleWon");
        if (battleWon > 3)
        {
            battleWon = 3;
        }

        // Needs at least as many rewards entries as the capped count, i.e. three when three or
        // more battles were won.
        for (int i = 0; i < battleWon; i++)
        {
            rewards[i].GetComponent<Button>().interactable = true;
            rewards[i].transform.GetChild(0).gameObject.SetActive(true);
            if (PlayerPrefs.GetInt("RewardCollected" + i) == 1)
            {
                rewards[i].GetComponent<Animator>().SetTrigger("rewardCollected");
                rewards[i].GetComponent<Button>().interactable = false;
                rewards[i].transform.GetChild(0).GetComponent<Image>().sprite = brokenAxeIcon;
                // The third slot has a nested image that also has to show the broken axe.
                if(i == 2)
                {
                    rewards[i].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = brokenAxeIcon;
                }
            }
            else
            {
                rewards[i].GetComponent<Animator>().SetTrigger("reward");
            }
        }

        // Runs after the slots are set up, so an expired day resets and closes the slots this call
        // just opened.
        RefreshRewards();
    }

    public void RefreshRewards()
    {
        TimeSpan difference = TimeSpan.FromDays(10);

        if (PlayerPrefs.GetString("LastRewards") != "")
        {
            // Time left of the 24-hour window; e.g. last reset 23h30m ago leaves 30 minutes, and
            // 25h ago gives minus one hour.
            difference = TimeSpan.FromDays(1) - (DateTime.UtcNow - DateTime.Parse(PlayerPrefs.GetString("LastRewards")));
        }

        // The reset fires when less than a minute remains or no timestamp exists yet, and the
        // timestamp is then restarted at now.
        if (difference.TotalMinutes < 1 || PlayerPrefs.GetString("LastRewards") == "")
        {
            PlayerPrefs.SetInt("BattleWon", 0);
            PlayerPrefs.SetInt("RewardCollected0", 0);
            PlayerPrefs.SetInt("RewardCollected1", 0);
            PlayerPrefs.SetInt("RewardCollected2", 0);
            for (int i = 0; i < rewards.Length; i++)
            {
                rewards[i].GetComponent<Animator>().SetTrigger("rewardCollected");
                rewards[i].GetComponent<Button>().interactable = false;
                rewards[i].transform.GetChild(0).gameObject.SetActive(false);
            }

            PlayerPrefs.SetString("LastRewards", DateTime.UtcNow.ToString());
        }

        difference = TimeSpan.FromDays(1) - (DateTime.UtcNow - DateTime.Parse(PlayerPrefs.GetString("LastRewards")));
        // Recomputed from the possibly new timestamp; Hours and Minutes drop the day part, so
        // right after a reset this shows about 23h 59m.
        refreshingText.text = "Rewards <size=20>refreshing in " + difference.Hours + "h " + difference.Minutes + "m</size>";
    }

    public void GetReward(int id)
    {
        PlayerPrefs.SetInt("RewardCollected" + id, 1);
        // The base is the current rank's per-match reward; slot 2 doubles it, e.g. 50 becomes 100.
        int battlePoints = All.ranksManager.myRank.rewardPerMatch;

        if (id == 2)//Last reward
        {
            battlePoints *= 2;
        }

        PlayerPrefs.SetInt("BattlePoints", PlayerPrefs.GetInt("BattlePoints") + battlePoints);
        rewards[id].GetComponent<Animator>().SetTrigger("rewardCollected");
        rewards[id].GetComponent<Button>().interactable = false;
        rewards[id].transform.GetChild(0).GetComponent<Image>().sprite = brokenAxeIcon;
        if(id == 2)
        {
            rewards[id].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = brokenAxeIcon;
        }
    }
}
