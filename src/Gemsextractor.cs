/*
 * Accumulates gems at moneyPerMinute up to maxMoney, the same way the farm accrues coins. Start
 * adds catch-up for each second elapsed since lastTime, and FixedUpdate adds one second's share
 * per second. At the cap, Max spawns a gem marker and stops the timer. Nothing accrues while the
 * building is under construction.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GemsextractorSaves
{
    public float currentMoney;
    public bool upgraded;
    public DateTime lastTime;
}

public class GemsextractorIdentifier : MonoBehaviour
{
    float time = 1;

    public float currentMoney;
    public int maxMoney;
    public float moneyPerMinute;
    public DateTime lastTime;

    public GameObject gemPrefab;
    [HideInInspector] public GameObject instatiedGem;
    float timer;
    public bool timerActive = true;

    [HideInInspector] public bool upgradedGemsExtractor;

    public Mesh upgradedGemsExtractorMesh;
    public Material upgradedGemsExtractorMaterial;
    public GameObject gemsParticles;

    private void Start()
    {

        timer = time;

        // A default lastTime means no save exists yet, so offline catch-up is skipped.
        if (lastTime != new DateTime() && !GetComponent<IsABuilding>().isBuilding)
        {
            double secondsFromLastTime = Mathf.Abs((float)(lastTime - DateTime.UtcNow).TotalSeconds);
            // Each elapsed second adds moneyPerMinute/60 while below the cap. A fractional rate
            // accrues slowly, for example 1 per minute needs 60 seconds per gem.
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
                    // Max is reached on the first tick at or above the cap; turning the timer off
                    // prevents repeated gem markers.
                    Max();
                }
                timer = time;
            }
        }
    }

    void Max()
    {
        instatiedGem = Instantiate(gemPrefab, transform);
        instatiedGem.transform.localPosition = new Vector3(0, 5, 0);

        timerActive = false;
    }

    public void UpgradeGemsExtractor()
    {
        GetComponent<MeshFilter>().mesh = upgradedGemsExtractorMesh;
        GetComponent<MeshRenderer>().material = upgradedGemsExtractorMaterial;

        // The upgrade raises only the cap, to 18, and the sell value; the rate stays unchanged.
        maxMoney = 18;
        GetComponent<IsABuilding>().sellValue = 15120;

        GameObject instatiatedParticles = Instantiate(gemsParticles, transform);
        instatiatedParticles.transform.localPosition = Vector3.zero;
        instatiatedParticles.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
