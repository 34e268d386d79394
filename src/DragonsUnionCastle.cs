/*
 * Drives a castle that can be rebuilt into an attackable building and that shows the player's clan
 * flag and a supply box. Update polls the "Clan" and "DonatedDragon" prefs and acts only when they
 * differ from the cached values. A clan change checks connectivity, fetches the clan's data and
 * swaps the flag mesh; an empty clan hides the flag. Child 0 holds the flag and child 1 is the
 * supply box. Objects whose name contains "Battle" skip all of this.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

[System.Serializable]
public class DragonsUnionCastleSaves
{
    public bool rebuilt;
}

public class DragonsUnionCastleIdentifer : MonoBehaviour
{
    /// <summary>
    /// Mirrored in DragonsUnionCastleSaves for persistence.
    /// </summary>
    public bool rebuilt;
    string currentClan;
    string currentDonatedDragon;

    public Mesh rebuiltMesh;
    public Material rebuiltMaterial;

    public GameObject fireworks;

    public void Rebuild()
    {
        rebuilt = true;
        transform.name = "DragonsUnionCastle";
        transform.tag = "Castle";
        GetComponent<MeshFilter>().mesh = rebuiltMesh;
        GetComponent<MeshRenderer>().material = rebuiltMaterial;

        // The rebuilt castle becomes a building with 600 max health for multiplayer.
        gameObject.AddComponent<MultiplayerBuilding>().maxHealth = 600;
        gameObject.AddComponent<IsABuilding>();
    }

    public void SpawnFireworks()
    {
        GameObject instantiedFirework = Instantiate(fireworks);
        instantiedFirework.transform.position = new Vector3(transform.position.x, 10, transform.position.z);
        FindObjectOfType<SoundsManager>().PlayEffect("firework");
        // The firework is spawned 10 units up and removed after 5 seconds.
        Destroy(instantiedFirework, 5);
    }

    void Update()
    {
        if (!transform.name.Contains("Battle"))
        {
            // The cached strings start null while PlayerPrefs returns strings, so the first Update
            // always runs both branches; after that they run once per change.
            if (PlayerPrefs.GetString("Clan") != currentClan)
            {
                if (PlayerPrefs.GetString("Clan") != "")
                {
                    StartCoroutine(All.dragonsUnionManager.InternetConnection((success) =>
                    {
                        if (success)
                        {
                            StartCoroutine(SetFlag());
                        }
                    }));
                }
                else
                {
                    transform.GetChild(0).gameObject.SetActive(false);
                }
                currentClan = PlayerPrefs.GetString("Clan");
            }

            if (PlayerPrefs.GetString("DonatedDragon") != currentDonatedDragon)
            {
                // The box is enabled and then disabled again when empty, so it ends up shown only
                // while a donated dragon name is stored.
                EnDisAbleSupplyBox(true);
                if (PlayerPrefs.GetString("DonatedDragon") == "")
                {
                    EnDisAbleSupplyBox(false);
                }
                currentDonatedDragon = PlayerPrefs.GetString("DonatedDragon");
            }
        }
    }

    public IEnumerator SetFlag()
    {
        var values = new WWWForm();
        values.AddField("name", PlayerPrefs.GetString("Clan"));
        WWW www = new WWW("http://dragons-server.example/ClansData.php", values);
        yield return www;
        // The response JSON is parsed as DragonsUnion, and its icon is used as the flag name.
        DragonsUnion thisClan = JsonUtility.FromJson<DragonsUnion>(www.text);
        ChangeFlag(thisClan.icon);
    }

    void ChangeFlag(string flag)
    {
        // Takes the first FlagsManager flag whose name equals the clan icon, then shows and
        // reskins the flag under child 0.
        FlagType thisNewFlag = FindObjectOfType<FlagsManager>().allFlags.Where(x => x.name == flag).ToList()[0];
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(0).GetChild(0).GetComponent<MeshFilter>().mesh = thisNewFlag.mesh;
        transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material = thisNewFlag.material;
    }

    public void EnDisAbleSupplyBox(bool state)
    {
        transform.GetChild(1).gameObject.SetActive(state);
    }
}
