/*
 * Switches between the town and a training zone. EnterTrainingZone moves and zooms the camera,
 * turns off touch control, swaps canvases and builds one spawn button per available dragon type.
 * ExitTrainingZone restores the camera, destroys those buttons and every spawned dragon, and
 * resets MultiplayerManager's spawned lists and timer. The static isInTrainingZone flag is set on
 * entry and cleared on exit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

public class TrainingZoneManager : MonoBehaviour
{
    public GameObject HUDCanvas;
    public GameObject trainingCampCanvas, trainingZoneCanvas;
    public Transform content;
    public GameObject spawnButtonPrefab, deathParticles;

    public static bool isInTrainingZone;

    public void EnterTrainingZone()
    {
        isInTrainingZone = true;

        // Change camera
        Camera.main.transform.GetComponent<TouchCamera>().target = new Vector3(0, 0, 300);
        // Smaller than the town's 30, so the view is closer.
        Camera.main.orthographicSize = 25;
        Camera.main.transform.GetComponent<TouchCamera>().DeactiveCamera();

        HUDCanvas.SetActive(false);
        trainingCampCanvas.GetComponent<CanvasAnimator>().Close();
        trainingZoneCanvas.SetActive(true);

        SetDragons();
    }

    public void ExitTrainingZone()
    {
        isInTrainingZone = false;

        // Change camera config
        Camera.main.transform.GetComponent<TouchCamera>().target = new Vector3(0.5f, 0, 0);
        Camera.main.orthographicSize = 30;
        Camera.main.transform.GetComponent<TouchCamera>().ActivateCamera();

        HUDCanvas.SetActive(true);
        trainingZoneCanvas.SetActive(false);

        // Clears the buttons so the next SetDragons does not add duplicates.
        foreach (Transform button in content)
        {
            Destroy(button.gameObject);
        }

        // Covers both spawn lists at once; the null check skips entries whose objects are already
        // destroyed.
        foreach (Transform dragon in MultiplayerManager.spawnedDefenseDragons.Union(MultiplayerManager.spawnedMultiplayerDragons))
        {
            if (dragon != null)
            {
                // Each dragon's pool object is destroyed together with the dragon.
                Destroy(dragon.GetComponent<MultiplayerDragon>().pool);
                Destroy(dragon.gameObject);
            }
        }

        MultiplayerManager.spawnedBuildings = new List<Transform>();
        MultiplayerManager.selectedDragon = null;
        // The first drop switched the match timer over; reset, it would run down in the town and end the next battle.
        FindObjectOfType<MultiplayerManager>().firstTimer = 0;
        FindObjectOfType<MultiplayerManager>().firstTimerFinished = false;
    }

    /// <summary>
    /// For each dragon type, counts its dragons that are not breeding and whose parent is not
    /// tagged "Park". Types with none get no button. isAMasterDragon takes its value from the last
    /// matching dragon.
    /// </summary>
    private void SetDragons()
    {
        foreach (Dragon d in All.dragonsPlacement.allDragonsType)
        {
            int count = 0;
            bool isAMasterDragon = false;

            foreach (AllDragon dragon in All.allDragons.allDragons)
            {
                if (d.name == dragon.dragonName && !dragon.isBreeding && dragon.dragonGameobject.transform.parent.tag != "Park")
                {
                    count++;

                    isAMasterDragon = dragon.dragonGameobject.GetComponent<DragonIdentifier>().isAMasterDragon;
                }
            }

            if (count > 0)
            {
                GameObject spawnedButton = Instantiate(spawnButtonPrefab, content);

                spawnedButton.transform.Find("Image").GetComponent<Image>().sprite = d.icon;

                if (!isAMasterDragon)
                {
                    spawnedButton.transform.Find("Text").GetComponent<Text>().text = "x" + count;
                    spawnedButton.GetComponent<DragonButton>().count = count;
                }

                else
                {
                    spawnedButton.transform.Find("Text").GetComponent<Text>().text = "";
                    // Master dragons show no count and store -5 instead.
                    spawnedButton.GetComponent<DragonButton>().count = -5;

                    spawnedButton.GetComponent<RectTransform>().transform.Find("Image").localPosition = new Vector3(0, 0, 0);
                }

                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(FindObjectOfType<SoundsManager>().PlayUIEffect);
                spawnedButton.transform.GetComponent<Button>().onClick.AddListener(
                    () => { FindObjectOfType<MultiplayerManager>().ResizeSpawnButton(spawnedButton, d); }
                );
            }

        }
    }

    /// <summary>
    /// Sets the health of every DragonIdentifier in the scene to 0 and spawns death particles 15
    /// units above each one.
    /// </summary>
    public void KillAllDragons()
    {
        foreach (DragonIdentifier dragon in FindObjectsOfType<DragonIdentifier>())
        {
            dragon.currentHealth = 0;
            Instantiate(deathParticles).transform.position = new Vector3(dragon.transform.position.x, dragon.transform.position.y + 15, dragon.transform.position.z);
        }
    }
}
