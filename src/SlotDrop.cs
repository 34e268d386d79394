/*
 * Handles a dragon being dropped onto this slot. A dragon already in the slot is sent back to its
 * original parent. The dragged dragon is then placed here and locked, and its original parent is
 * hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SlotDrop : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        // The slot holds one dragon, so the current occupant has its origin shown again and its
        // movement re-enabled before it moves back there.
        if (transform.childCount > 0)
        {
            transform.GetChild(0).GetComponent<BreedingDragonDrag>().originalParent.gameObject.SetActive(true);
            transform.GetChild(0).GetComponent<BreedingDragonDrag>().canMove = true;
            transform.GetChild(0).SetParent(transform.GetChild(0).GetComponent<BreedingDragonDrag>().originalParent);
        }
        BreedingDragonDrag.draggingDragon.transform.SetParent(transform);
        BreedingDragonDrag.draggingDragon.GetComponent<CanvasGroup>().blocksRaycasts = true;
        BreedingDragonDrag.draggingDragon.transform.GetComponent<BreedingDragonDrag>().originalParent.SetAsLastSibling();
        BreedingDragonDrag.draggingDragon.transform.GetComponent<BreedingDragonDrag>().originalParent.gameObject.SetActive(false);
        BreedingDragonDrag.draggingDragon.transform.GetComponent<BreedingDragonDrag>().canMove = false;

        // While FirstTime reads 0, including when the key is unset, the tutorial is told about the
        // drop.
        if (PlayerPrefs.GetInt("FirstTime") == 0)
        {
            FindObjectOfType<TutorialManager>().FirstDrop();
        }
    }
}
