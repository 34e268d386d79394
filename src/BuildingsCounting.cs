using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how many objects carry the given tag against a fixed limit; the count is taken again each
/// frame.
/// </summary>
public class BuildingsCounting : MonoBehaviour
{
    public string building;
    public int limit;
    private GameObject[] existingBuildings;

    Text text;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        existingBuildings = GameObject.FindGameObjectsWithTag(building);

        text.text = "Quantity: " + existingBuildings.Length + " / " + limit;
    }
}
