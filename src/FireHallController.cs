/*
 * Swaps the hall to another mesh and material and starts the sibling Fire particles, either on
 * start when the saved FireHall flag is 1 or whenever ChangeHall is called.
 */
using UnityEngine;

public class FireHallController : MonoBehaviour
{
    public Mesh mesh;
    public Material material;
    private void Start()
    {
        if(PlayerPrefs.GetInt("FireHall")==1)
        {
            ChangeHall();
        }
    }
    public void ChangeHall()
    {
        GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<MeshRenderer>().material = material;
        transform.parent.Find("Fire").GetComponent<ParticleSystem>().Play();
    }
}
