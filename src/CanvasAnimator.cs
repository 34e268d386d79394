/*
 * Animates a panel's contents in and out through an Animator on its second child. Start shifts
 * every child except AntiInteract down 300 units. Each time the panel is enabled, children from
 * index 2 onward are moved under child 1 and its entry trigger fires. Close fires exit, then
 * returns them to the root and deactivates the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanvasAnimator : MonoBehaviour
{
    private void Start()
    {
        Posizionate();
    }
    void Posizionate()
    {
        foreach (Transform t in transform)
        {
            if (t.transform.name != "AntiInteract")
            {
                t.GetComponent<RectTransform>().anchoredPosition = new Vector2(t.GetComponent<RectTransform>().anchoredPosition.x, t.GetComponent<RectTransform>().anchoredPosition.y - 300);
            }
        }
    }
    void Open()
    {
        int childAmount = transform.childCount;
        List<Transform> validTransforms = new List<Transform>();
        // Indexes 0 and 1 are skipped, and the list is built first because reparenting inside the
        // loop would shift the indexes.
        for (int i = 2; i < childAmount; i++)
        {
            validTransforms.Add(transform.GetChild(i));
        }
        validTransforms.ForEach(x => { x.SetParent(transform.GetChild(1)); });
        transform.GetChild(1).GetComponent<Animator>().SetTrigger("entry");
    }
    private void OnEnable()
    {
        Invoke("Open", 0.04f);
    }
    public void Close()
    {
        transform.GetChild(1).GetComponent<Animator>().SetTrigger("exit");
        Invoke("Dechildren", 0.34f);
    }
    void Dechildren()
    {
        List<Transform> validTransforms = new List<Transform>();
        foreach (Transform t in transform.GetChild(1))
        {
            validTransforms.Add(t);
        }
        foreach (Transform t in validTransforms)
        {
            t.SetParent(transform);
            // Putting each child last keeps children 0 and 1 in front, so the next Open finds the
            // moved children at index 2 and up again.
            t.SetAsLastSibling();
        }
        gameObject.SetActive(false);
    }
}
