/*
 * Removes the child named Banana when a banana dragon is created, and keeps it removed on later
 * loads through a saved flag.
 */
using UnityEngine;

public class BananaSlot : MonoBehaviour
{
    private void Start()
    {
        if (PlayerPrefs.GetInt("Banana") == 1)
        {
            Destroy(transform.Find("Banana").gameObject);
        }
    }
    public void BananaDragonCreated()
    {
        PlayerPrefs.SetInt("Banana", 1);
        Destroy(transform.Find("Banana").gameObject);
    }
}
