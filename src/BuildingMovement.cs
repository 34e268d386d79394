/*
 * Lets the player pick an existing building with a raycast, slide it over slots, then commit or
 * undo. StartMoving turns selection on. Update records the clicked building and its start
 * position, and while moving it snaps the building above each hovered valid slot and logs that
 * slot in hittedBuildings. PlaceBuilding reparents each logged building to its slot, and
 * ReturnBack restores the recorded positions. Both clear the flags and give control back to the
 * camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

/// <summary>
/// Pairs a building with its position at selection time and the slot it was last hovered over.
/// </summary>
[System.Serializable]
public class HittedBuilding
{
    public Transform transform;
    public Vector3 originalPosition;
    public Transform slot;

    public HittedBuilding(Transform zTransform, Vector3 zOriginalPosition)
    {
        transform = zTransform;
        originalPosition = zOriginalPosition;
    }
}

public class BuildingMovement : MonoBehaviour
{
    /// <summary>
    /// Gains an entry every frame the cursor rests on a valid slot, so the same building can appear
    /// many times.
    /// </summary>
    List<HittedBuilding> hittedBuildings = new List<HittedBuilding>();

    public FloatingText floatingText;
    public TouchCamera touchCamera;
    public SoundsManager soundsManager;
    public GameObject moveCanvas;
    public GameObject shopCanvas;

    public bool canSelect;
    public bool canMove;
    
    Ray ray;
    RaycastHit hit;

    Transform hittedBuilding;

    Transform slot;
    Vector3 originalPosition;
    HittedBuilding thisHittedBuilding;

    void Update()
    {
        if(canSelect || canMove)
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // IsPointerOverGameObject(0) skips rays that land while the pointer is over UI.
            if (Physics.Raycast(ray, out hit, 100000f) && !EventSystem.current.IsPointerOverGameObject(0))
            {
                if (Input.GetMouseButtonDown(0) && canSelect)
                {
                    // Buildings tagged "Hall" can never be selected.
                    if (hit.transform.GetComponent<IsABuilding>() != null && hit.transform.tag != "Hall")
                    {
                        thisHittedBuilding = new HittedBuilding(hit.transform, hit.transform.position);
                        hittedBuilding = hit.transform;
                        originalPosition = hit.transform.position;
                        canSelect = true;
                        canMove = true;
                    }
                    else if(!canMove)
                    {
                        floatingText.Create("Not a building");
                    }
                }

                // A slot is valid if it holds no building or is the selected building's current
                // parent. The building's own slot stays reachable so it can move back.
                if (canMove && hit.transform.CompareTag("Slot") && (hit.transform.GetComponentInChildren<IsABuilding>() == null || hit.transform == hittedBuilding.parent))
                {
                    thisHittedBuilding.slot = hit.transform;
                    hittedBuildings.Add(thisHittedBuilding);
                    Vector3 slotPosition = hit.transform.position;
                    slot = hit.transform;
                    // Only x and z follow the slot; height is fixed at 5 while moving.
                    hittedBuilding.transform.position = new Vector3(slotPosition.x, 5, slotPosition.z);
                }
            }
        }
    }

    public void StartMoving()
    {
        canSelect = true;
        floatingText.Create("Select a building");
    }

    public void PlaceBuilding()
    {
        if(hittedBuilding != null)
        {
            if (slot != null)
            {
                foreach(HittedBuilding building in hittedBuildings)
                {
                    // Entries are applied in order, so the last slot recorded for a building
                    // becomes its parent.
                    building.transform.parent = building.slot;
                }
                soundsManager.PlayEffect("building");
            }
            
            hittedBuilding = null;
            canMove = false;
            canSelect = false;
            touchCamera.canMove = true;
            thisHittedBuilding = null;
            hittedBuildings = new List<HittedBuilding>();
        }
        else
        {
            floatingText.Create("No building selected");
            canMove = false;
            canSelect = false;
            touchCamera.canMove = true;
        }
    }

    public void ReturnBack()
    {
        if (canMove)
        {
            foreach(HittedBuilding building in hittedBuildings)
            {
                // Every entry for one building shares the position captured at selection, so the
                // building ends where it started.
                building.transform.position = building.originalPosition;
            }
            hittedBuildings = new List<HittedBuilding>();
        }
        canMove = false;
        canSelect = false;
        touchCamera.canMove = true;
    }
}
