/*
 * Spawns impact particles when the battle standard collides with something, then after half a
 * second starts an aura. While the aura is on, every frame each multiplayer dragon within 15 units
 * gets a shorter attack delay and a larger scale, and boosted dragons outside that range are put
 * back.
 */
using UnityEngine;

public class BattleStandardController : MonoBehaviour
{
    public GameObject collideParticlesPrefab;
    public GameObject battleStandardParticlesPrefab;
    public GameObject rageEffectPrefab;
    bool boost;
    void Start()
    {
    }
    private void OnCollisionEnter(Collision collision)
    {
        Instantiate(collideParticlesPrefab, new Vector3(transform.position.x, transform.position.y - 1, transform.position.z), Quaternion.identity);
        // The half-second delay lets the impact effect play before the aura particles appear and
        // boosting begins.
        Invoke("StartBoost", 0.5f);
    }
    void StartBoost()
    {
        // Placed at ground height y = 0 instead of at the standard's own height.
        Instantiate(battleStandardParticlesPrefab, new Vector3(transform.position.x, 0, transform.position.z), battleStandardParticlesPrefab.transform.localRotation);
        boost = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (boost == true)
        {
            foreach (Transform t in MultiplayerManager.spawnedMultiplayerDragons)
            {
                if (Vector3.Distance(transform.position, t.transform.position) <= 15)
                {
                    // Dragons whose original attack speed is zero are left unchanged.
                    if (t.GetComponent<DragonIdentifier>().originalAttackSpeed != 0)
                    {
                        // Cuts the delay by 20 percent: an original value of 2 gives 2 - 2/100*20
                        // = 1.6.
                        t.GetComponent<DragonIdentifier>().attackDelay = t.GetComponent<DragonIdentifier>().originalAttackSpeed - t.GetComponent<DragonIdentifier>().originalAttackSpeed / 100 * 20;
                        t.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
                        t.GetComponent<MultiplayerDragon>().gotBoosted = true;
                    }
                }
                else
                {
                    // Only dragons flagged as boosted are reset; the flag stays set, so this reset
                    // repeats each frame while they remain out of range.
                    if (t.GetComponent<MultiplayerDragon>().gotBoosted == true)
                    {
                        t.GetComponent<DragonIdentifier>().attackDelay = t.GetComponent<DragonIdentifier>().originalAttackSpeed;
                        t.transform.localScale = Vector3.one;
                    }
                }
            }
        }
    }
}
