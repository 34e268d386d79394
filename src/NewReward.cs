/*
 * Each frame, shows this Image and its first child's Image while the number of battles won exceeds
 * the number of collected rewards.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewReward : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        int countOpenRewards=0;
        // Only the keys RewardCollected0 to RewardCollected2 are counted; for example, BattleWon 2
        // with one collected shows the images, and with two collected hides them.
        for (int i = 0; i < 3; i++)
        {
            if(PlayerPrefs.GetInt("RewardCollected" + i)==1)
            {
                countOpenRewards++;
            }
        }
        if(PlayerPrefs.GetInt("BattleWon")>=1 && countOpenRewards<PlayerPrefs.GetInt("BattleWon"))
        {
            GetComponent<Image>().enabled = true;
            transform.GetChild(0).GetComponent<Image>().enabled = true;
        }
        else
        {
            GetComponent<Image>().enabled = false;
            transform.GetChild(0).GetComponent<Image>().enabled = false;
        }
    }
}
