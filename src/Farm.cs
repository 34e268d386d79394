/*
 * Accumulates coins at moneyPerMinute up to maxMoney. Start adds catch-up income for the seconds
 * since lastTime, and FixedUpdate adds one second's share each second. When the cap is reached,
 * Max spawns a coin marker and stops the timer. No income accrues while the building is still
 * under construction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FarmSaves
{
    public float currentMoney;
    public bool upgraded;
    public DateTime lastTime;
}

public class FarmIdentifier : MonoBehaviour
{
    float time = 1;

    public float currentMoney;
    public int maxMoney;
    public int moneyPerMinute;
    public DateTime lastTime;

    public GameObject coinPrefab;
    [HideInInspector] public GameObject instatiedCoin;
    float timer;
    public bool timerActive = true;

    [HideInInspector] public bool upgradedFarm;

    public Mesh upgradedFarmMesh;
    public Material upgradedFarmMaterial;
    public GameObject waterParticles;

    private void Start()
    {

        timer = time;

        // A default lastTime means the farm has never been saved, so there is no catch-up.
        if (lastTime != new DateTime() && !GetComponent<IsABuilding>().isBuilding)
        {
            // Adds one second's income per elapsed second until the cap. For example, 12 per
            // minute over 100 seconds adds 0.2 a step, 20 coins.
            double secondsFromLastTime = Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalSeconds);
            for (int i = 0; i < secondsFromLastTime; i++)
            {
                if (currentMoney < maxMoney)
                {
                    currentMoney += (moneyPerMinute / 60f);
                }
            }
        }

        if (currentMoney >= maxMoney)
        {
            Max();
        }
    }

    void FixedUpdate()
    {
        if (timerActive && !GetComponent<IsABuilding>().isBuilding)
        {
            timer -= Time.fixedDeltaTime;
            if (timer <= 0)
            {
                if (currentMoney < maxMoney)
                {
                    currentMoney += (moneyPerMinute / 60f);
                }
                else
                {
                    // Max runs on the first tick after the cap; clearing timerActive stops further
                    // ticks from spawning more coins.
                    Max();
                }
                timer = time;
            }
        }
    }

    void Max()
    {
        instatiedCoin = Instantiate(coinPrefab, transform);
        instatiedCoin.transform.localPosition = new Vector3(0, 5, 0);

        timerActive = false;
    }

    public void UpgradeFarm()
    {
        GetComponent<MeshFilter>().mesh = upgradedFarmMesh;
        GetComponent<MeshRenderer>().material = upgradedFarmMaterial;

        // An upgraded farm earns 24 per minute up to 720, so it fills from empty in 30 minutes.
        moneyPerMinute = 24;
        maxMoney = 720;
        GetComponent<IsABuilding>().sellValue = 1920;

        Instantiate(waterParticles, transform).transform.localPosition = Vector3.zero;
    }
}
