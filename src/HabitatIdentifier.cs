using System.Collections.Generic;
using UnityEngine;
using System;

// Habitat identifier script
public class HabitatIdentifier : MonoBehaviour
{
    // VARIABLES FOR HABITAT SAVE CLASS
    public int space;
    public int maxSpace = 3;
    public List<HabitatDragon> allDragons = new List<HabitatDragon>();

    public string habitatName;
    public float currentMoney;          // How much money it getting from dragons in this habitat
    public int maxMoney;                // If the dragons get more than X amount of money, they can't do more
    public int moneyPerMinute = 0;      // Money per minute

    public Vector3[] spawnPos;          // Only can hold 3 dragons in max

    float timer;

    public bool timerActive = true;
    float time = 1;                    // The timer time of when the dragons generate money

    public DateTime lastTime;

    public GameObject coinPrefab;
    [HideInInspector] public GameObject instatiedCoin;

    // Start function
    void Start()
    {
        timer = time;

        UpdateMoneyPerMinute();

        if (lastTime != DateTime.MinValue)
        {
            // Offline catch-up adds one second's share of the per-minute rate for each whole
            // second away, and stops adding once the cap is reached. For example, 120 seconds at
            // 30 per minute adds 60.
            double seconds = Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalSeconds);

            for (int i = 0; i < seconds; i++)
            {
                if (currentMoney < maxMoney)
                {
                    currentMoney += moneyPerMinute / 60f;
                }
            }
        }

        // If the offline catch-up filled the habitat, the coin is shown at once and the timer is
        // stopped.
        if(currentMoney >= maxMoney)
        {
            Max();
        }
    }

    // Fixed update function
    void FixedUpdate()
    {
        // The rate is recomputed every tick, so dragons that start or stop breeding change the
        // earnings right away.
        UpdateMoneyPerMinute();

        if (timerActive)
        {
            timer -= Time.fixedDeltaTime;

            // Once a second, one sixtieth of the per-minute rate is added. It can overshoot the
            // cap by up to one step.
            if (timer <= 0)
            {
                if (currentMoney < maxMoney)
                {
                    currentMoney += moneyPerMinute / 60f;
                }
                else
                {
                    // Max spawns a coin and switches the timer off. Nothing in this file turns the
                    // timer back on.
                    Max();
                }
                timer = time;
            }
        }
    }

    // If the dragon can't generate more money and it's full, spawn a coin
    void Max()
    {
        instatiedCoin = Instantiate(coinPrefab, transform);
        instatiedCoin.transform.localPosition = new Vector3(0, 5, 0);
        timerActive = false;
    }

    // UPDATE THE MONEY PER MINUTE THAT IS GENERATING
    void UpdateMoneyPerMinute()
    {
        // Breeding dragons earn nothing. An empty habitat earns zero.
        moneyPerMinute = 0;

        foreach (HabitatDragon habitatDragon in allDragons)
        {
            if (!habitatDragon.isBreeding)
            {
                moneyPerMinute += habitatDragon.earning;
            }
        }
    }
}
